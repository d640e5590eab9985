/*
 * Accepts a .txt upload and saves it under the web-mapped SaveCSV folder. A copy goes to the
 * SaveCSVsql folder, and IMPORT_BSECRIP is called with a module name, the user, the exchange
 * segment and the copy's path. A result whose first cell contains "Old" is reported as a rejection
 * naming who imported the newer data and when. Any other result, or none, is reported as success.
 * Procedure parameters go through the parallel InputName, InputType and InputValue arrays, which
 * ClearArray resets before they are filled.
 */
using ExportCSV.Classes;
using MyCompnay.CommonTasks;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class management_frmScriptIsinZALVITRO : Page, IRequiresSessionState
{
  /// <summary>
  /// Index i of each array in a set describes one procedure parameter. Only the first four slots of
  /// the first set are filled here.
  /// </summary>
  public string[] InputName = new string[20];
  public string[] InputType = new string[20];
  public string[] InputValue = new string[20];
  public string[] InputName1 = new string[20];
  public string[] InputType1 = new string[20];
  public string[] InputValue1 = new string[20];
  public string[] InputName2 = new string[46];
  public string[] InputType2 = new string[46];
  public string[] InputValue2 = new string[46];
  private string trade_date;
  private string TableName;
  private string fileDate = "";
  private string[] arrobj = new string[2];
  private string[] farr = new string[2];
  private string[] srrd = new string[4];
  private string[] yy1 = new string[4];
  private string t1;
  private string path;
  private string UploadPath1;
  private string bb;
  private DataTable dt1 = new DataTable();
  private DataTable dt = new DataTable();
  private DBEngine oDBEngine = new DBEngine(string.Empty);
  private FileInfo FFIXCSV;
  private FileInfo securitytxt;
  private FileInfo IXCSV;
  private string[] arr;
  private string UploadPath;
  private string stringdate = "";
  private GenericMethod oGM = new GenericMethod();
  private int k;
  private string[,] strdate;

  protected void Page_Load(object sender, EventArgs e)
  {
    // The height script is registered only on the first load, not on postbacks.
    if (this.IsPostBack)
      return;
    ScriptManager.RegisterStartupScript(this, this.GetType(), "JSct", "height();", true);
  }

  protected void BtnSave_Click(object sender, EventArgs e)
  {
    string destFileName = null;
    try
    {
      if (!this.OFDSelectFile.HasFile)
        return;
      // Only the extension is checked, case-insensitively. The file content is not inspected.
      if (Path.GetExtension(this.OFDSelectFile.FileName).ToLower() == ".txt")
      {
        Path.GetFullPath(this.OFDSelectFile.PostedFile.FileName);
        string fileName = Path.GetFileName(this.OFDSelectFile.PostedFile.FileName);
        // The setting is joined to the file name by plain concatenation, so it must end with a
        // path separator.
        this.UploadPath = this.Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N") + "_" + fileName);
        this.OFDSelectFile.PostedFile.SaveAs(this.UploadPath);
        FileInfo FIXCSV = new FileInfo(this.UploadPath);
        // Path.Combine with no MapPath, so this setting must already be a physical path. The
        // procedure reads this copy.
        destFileName = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], Guid.NewGuid().ToString("N") + "_" + fileName);
        this.FFIXCSV = new FileInfo(this.UploadPath);
        // Overwrites an existing copy with the same name.
        System.IO.File.Copy(this.UploadPath, destFileName, true);
        if (this.IsValidFile(FIXCSV))
        {
          new ClsSQLCSV();
          DBEngine dbEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
          // Without a user id nothing is imported and the status is left unchanged, but both
          // copies are still deleted in the finally.
          if (this.Session["userid"] != null)
          {
            this.ClearArray();
            this.Session["userlastsegment"].ToString();
            this.InputName[0] = "Module";
            this.InputName[1] = "ModifyUser";
            this.InputName[2] = "ExcSegmt";
            this.InputName[3] = "FilePath";
            this.InputType[0] = "V";
            this.InputType[1] = "V";
            // The segment is passed as type "I" and the other three parameters as "V".
            this.InputType[2] = "I";
            this.InputType[3] = "V";
            this.InputValue[0] = "InsertTradeDataZALVITRO";
            this.InputValue[1] = this.Session["userid"].ToString();
            this.InputValue[2] = HttpContext.Current.Session["ExchangeSegmentID"].ToString();
            this.InputValue[3] = destFileName.ToString().Trim();
            DataTable result = SQLProcedures.SelectProcedureArr("[IMPORT_BSECRIP]", this.InputName, this.InputType, this.InputValue);
            if (!this.oGM.isObjNull("DT", result, 1))
            {
              // A case-sensitive match. Columns 1 and 2 of that row hold the earlier importer and
              // the import date.
              if (result.Rows[0][0].ToString().Contains("Old"))
              {
                this.importstatus.ForeColor = System.Drawing.Color.Red;
                this.importstatus.Text = "Can Not Import Old File.\nLatest File Data already in Database.\nImport By : " + HttpUtility.HtmlEncode(result.Rows[0][1].ToString()) + "\nOn Date :" + HttpUtility.HtmlEncode(result.Rows[0][2].ToString());
              }
              else
              {
                this.importstatus.ForeColor = System.Drawing.Color.Green;
                this.importstatus.Text = "File:  " + HttpUtility.HtmlEncode(fileName) + "  Successfully Uploaded !";
              }
            }
            else
            {
              this.importstatus.ForeColor = System.Drawing.Color.Green;
              this.importstatus.Text = "File:  " + HttpUtility.HtmlEncode(fileName) + "  Successfully Uploaded !";
            }
          }
        }
      }
      else
        this.importstatus.Text = "Only .txt Files Allowed!";
    }
    catch (Exception ex)
    {
      // Encoded for the same reason as the success text, since "<br>" is meant to render as
      // markup.
      this.importstatus.Text = HttpUtility.HtmlEncode(ex.Message.ToString()) + "<br>";
      this.importstatus.Text += "Error importing. Please try again";
    }
    finally
    {
      // Both copies go whether the import succeeded or threw.
      if (System.IO.File.Exists(this.UploadPath))
        System.IO.File.Delete(this.UploadPath);
      if (System.IO.File.Exists(destFileName))
        System.IO.File.Delete(destFileName);
    }
  }

  /// <summary>
  /// Checks only that the path text is non-empty, and sets the status message when it fails.
  /// </summary>
  private bool IsValidFile(FileInfo FICSV)
  {
    if (FICSV.FullName.Length > 0)
      return true;
    this.importstatus.Text = "No File Selected!";
    return false;
  }

  /// <summary>
  /// Resets the parameter arrays before a fill, so values from earlier use of the arrays do not
  /// carry over.
  /// </summary>
  public void ClearArray()
  {
    Array.Clear(this.InputName, 0, this.InputName.Length - 1);
    Array.Clear(this.InputType, 0, this.InputType.Length - 1);
    Array.Clear(this.InputValue, 0, this.InputValue.Length - 1);
  }
}
