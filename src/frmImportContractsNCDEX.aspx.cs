/*
 * Imports a contracts CSV uploaded by the user through a stored procedure. BtnSave_Click validates
 * the upload, saves it under a unique name in the SaveCSV web folder and copies it to the
 * SaveCSVsql location, whose path is handed to SP_INSUP_NCDEXContractsCSV. Both copies are removed
 * afterward whether or not the import succeeded. The InputName, InputType and InputValue arrays
 * are shared parameter buffers reset by ClearArray before the call.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Web.SessionState;
using System.IO;

public partial class management_frmImportContractsNCDEX : System.Web.UI.Page
{
    /// <summary>
    /// Holds the copy location passed to the procedure, and is deleted again in the finally block.
    /// </summary>
    private string path;
    private string path1;
    private string FileName;
    private string s;
    private string time;
    private string cannotParse;
    /// <summary>
    /// Parallel 20-slot parameter buffers; the import fills only the first four.
    /// </summary>
    public String[] InputName = new String[20];
    public String[] InputType = new String[20];
    public String[] InputValue = new String[20];
    DataTable dt1 = new DataTable();

    protected void Page_Load(object sender, System.EventArgs e)
    {

        // Load continues after SignOff is queued. A later BtnSave then throws on
        // Session["userid"].ToString(), and the error is reported through its catch block.
        if (Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");

        }
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string filepath = null;
        try
        {
            // A non-empty file without a .csv extension is rejected here. An empty file of any
            // extension reaches the blank-file message. The extension is lower-cased first, so
            // ".CSV" is accepted.
            if (NCDEXSelectFile.FileContent.Length != 0 && Path.GetExtension(NCDEXSelectFile.FileName).ToLower() != ".csv")
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Only .csv Files Allowed!');</script>");
            }
            else if (NCDEXSelectFile.FileContent.Length != 0)
            {
                path = string.Empty;
                path1 = string.Empty;
                FileName = string.Empty;
                s = string.Empty;
                time = string.Empty;
                cannotParse = string.Empty;
                string fileByExtension = Path.GetFullPath(NCDEXSelectFile.PostedFile.FileName);
                // The GUID in "N" format (32 hex digits) prefixes the name, so uploads with the
                // same file name do not overwrite each other.
                FileName = Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(NCDEXSelectFile.PostedFile.FileName);
                filepath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
                NCDEXSelectFile.PostedFile.SaveAs(filepath);
                FileInfo finfo = new FileInfo(filepath);
                path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

                // The copy overwrites any existing file with the same name at the destination.
                File.Copy(filepath, path, true);


                ClearArray();
                InputName[0] = "Module";
                InputName[1] = "FilePath";
                InputName[2] = "ModifyUser";
                InputName[3] = "CommodityExchangeID";

                InputType[0] = "V";
                InputType[1] = "V";
                InputType[2] = "I";
                InputType[3] = "I";

                InputValue[0] = "InsertNCDEXCSV";
                InputValue[1] = path.ToString().Trim();
                InputValue[2] = Session["userid"].ToString();
                InputValue[3] = System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim();

                // The result is discarded; the success alert shows whenever the call returns
                // without throwing.
                SQLProcedures.SelectProcedureArr("SP_INSUP_NCDEXContractsCSV", InputName, InputType, InputValue);
                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully');</script>");
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
            }
        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode keeps quotes and newlines in the message from ending the
            // alert string literal early.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\\nError importing. Please try again');</script>");
        }
        finally
        {
            // filepath is still null when the upload was never saved, and File.Exists(null)
            // returns false, so nothing is deleted in that case.
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
    public void ClearArray()
    {
        // A count of Length - 1 clears indices 0 through 18 of each 20-slot array.
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
}
