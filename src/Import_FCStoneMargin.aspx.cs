/*
 * Uploads a margin file chosen in the browser, passes a stored copy of it to the
 * [Import_FCStoneMargin] stored procedure, and reports the outcome through client startup scripts.
 * BtnSave_Click writes the upload to a temporary file and copies it to the folder named by the
 * SaveCSVsql setting. It then sends that copy's path, along with session values, to the procedure
 * through the three parallel Input arrays, which ClearArray resets first. In mode M, a non-empty
 * first result table means success; in the other mode, that table's rows go to
 * ExportToExcel_Generic as a workbook. Both file copies are deleted in a finally block whatever
 * the outcome.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;

public partial class Import_FCStoneMargin : System.Web.UI.Page
{
    string data;
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    DataSet ds = new DataSet();
    ExcelFile objExcel = new ExcelFile();
    Converter.Converter oconverter = new Converter.Converter();
    /// <summary>
    /// Parallel parameter arrays: index i of InputName, InputType and InputValue together describe
    /// one procedure argument. Each array has 20 slots, and BtnSave_Click fills indices 0 to 6.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    string path = "";
    string[] arrobj = new string[2];
    string[] farr = new string[2];
    string[] srrd = new string[4];
    string[] yy1 = new string[4];
    DataTable dt1 = new DataTable();
    string stringdate = "";
    DataTable dt = new DataTable();

    string[] date = new string[0];
    string[] date1 = new string[0];
    System.IO.FileInfo FFIXCSV;
    /// <summary>
    /// Runs only on the first request: the full request URL is passed to
    /// DBEngine.Call_CheckPageaccessebility, and postbacks skip the check.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string path;
            path = HttpContext.Current.Request.Url.ToString();
            this.oDBEngine.Call_CheckPageaccessebility(path);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // When there is no userid in session, the client-side SignOff() is scheduled, but the
        // method keeps going, so height() is registered either way.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>PageLoad();</script>");
        }

    }

    System.IO.FileInfo scriptxt;
    string OutPut;
    /// <summary>
    /// Kept as a field so the finally block in BtnSave_Click can find and delete the temporary
    /// upload.
    /// </summary>
    string UploadPath;
    string strCon;
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        // Declared outside the try so the finally block can delete the copy. It stays null when no
        // file is chosen, and File.Exists returns false for a null path, so cleanup then does
        // nothing.
        String SaveCSv = null;
        try
        {
            if (OFDSelectFile.HasFile)
            {
                string strExt, FullPath, FileName;

                strExt = Path.GetExtension(OFDSelectFile.FileName);
                FullPath = Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
                FileName = Path.GetFileName(OFDSelectFile.PostedFile.FileName);
                // The temporary name is a new GUID in N format plus .tmp, so uploads do not
                // collide. The SaveCSV setting is joined by plain concatenation, so it must end
                // with a separator.
                UploadPath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N") + ".tmp");
                OFDSelectFile.PostedFile.SaveAs(UploadPath);
                FFIXCSV = new FileInfo(UploadPath);
                // The copy keeps the user's file name behind a GUID and an underscore, and this
                // path is what the procedure receives. Path.Combine inserts the separator here.
                SaveCSv = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], Guid.NewGuid().ToString("N") + "_" + FileName);
                FFIXCSV = new FileInfo(UploadPath);
                File.Copy(UploadPath, SaveCSv, true);
                ExportCSV.Classes.ClsSQLCSV oClsSQLCSV = new ExportCSV.Classes.ClsSQLCSV();

                DBEngine objEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);

                // With no session user, nothing reaches the database and no message is shown, but
                // the finally block still removes both files.
                if (Session["userid"] != null)
                {
                    ClearArray();
                    InputName[0] = "FilePath";InputName[1] = "CompanyID";InputName[2] = "SegmentID";InputName[3] = "ModifyUser";
                    InputName[4] = "ImportType";InputName[5] = "Type";InputName[6] = "FinYear";

                    InputType[0] = "V";InputType[1] = "V";InputType[2] = "V";InputType[3] = "I";InputType[4] = "C";InputType[5] = "C";InputType[6] = "V";

                    // Indices 0 to 6 pair with the names above. A missing LastCompany, usersegid
                    // or LastFinYear session entry throws on ToString, and the catch turns that
                    // into the generic failure alert.
                    InputValue[0] = SaveCSv.ToString().Trim();
                    InputValue[1] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                    InputValue[2] = HttpContext.Current.Session["usersegid"].ToString();
                    InputValue[3] = HttpContext.Current.Session["userid"].ToString();
                    // Mode M sends ImportType M with an empty Type. Any other selection sends C,
                    // with Type A when rdball is checked and D otherwise.
                    if (ddlImport_Compare.SelectedValue == "M")
                    {
                        InputValue[4] = "M";
                        InputValue[5] = "";
                    }
                    else
                    {
                        InputValue[4] = "C";
                        if (rdball.Checked)
                            InputValue[5] = "A";
                        else
                            InputValue[5] = "D";
                    }
                    InputValue[6] = HttpContext.Current.Session["LastFinYear"].ToString();
                    DataSet dsImp = SQLProcedures.SelectProcedureArrDS("[Import_FCStoneMargin]", InputName, InputType, InputValue);
                   
                    // If the procedure returns no tables at all, no message is registered.
                    if (dsImp.Tables.Count > 0)
                    {
                        if (ddlImport_Compare.SelectedValue == "M")
                        {
                            if (dsImp.Tables[0].Rows.Count > 0)
                            {
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript12", @"<script language='javascript'>Page_Load();</script>");
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", @"<script language='javascript'>alert('Import Successfully');</script>");
                            }
                            else
                            {
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript12", @"<script language='javascript'>Page_Load();</script>");
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", @"<script language='javascript'>alert('File Not Imported. May Be Some Problem With File Format. Please Check Once and ReTry!!!');</script>");
                            }
                        }
                        else
                        {
                            if (dsImp.Tables[0].Rows.Count > 0)
                            {
                                // Only this branch produces a file; the version string "2007" is
                                // handed to GenericExcelExport unchanged.
                                ExportToExcel_Generic(dsImp.Tables[0], "2007");
                            }
                            else
                            {
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript16", @"<script language='javascript'>Page_Load();</script>");
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", @"<script language='javascript'>alert('No Record Found');</script>");
                            }
                        }
                    }
                }
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", @"<script language='javascript'>alert('Please Choose File First!!!');</script>");
                // The return still runs the finally block before the method exits.
                return;
            }
        }
        catch (Exception )
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript16", @"<script language='javascript'>Page_Load();</script>");
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", @"<script language='javascript'>alert('Some Problem With Import/Compare.Sorry For InConvienence. Please try again');</script>");
        }
        finally
        {
            if (File.Exists(UploadPath))
            {
                File.Delete(UploadPath);
            }
            if (File.Exists(SaveCSv))
            {
                File.Delete(SaveCSv);
            }
        }


    }
    /// <summary>
    /// Array.Clear with count Length - 1 resets indices 0 through 18 of each 20-slot array. The
    /// caller then fills indices 0 to 6.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    /// <summary>
    /// Builds a workbook from the result table with fixed column formats, a timestamped file name
    /// and three title lines, then writes it to the site's Documents folder.
    /// </summary>
    private void ExportToExcel_Generic(DataTable Dt, string ExcelVersion)
    {
        DBEngine objDB = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
        
        GenericExcelExport oGenericExcelExport = new GenericExcelExport();
        string sFilePath = "";
        string[] strHeaderDataType;
        string[] strHeaderDataLength;
        string[] strHeaderSize;

        // Three parallel column arrays of twelve entries each: two V columns followed by ten N
        // columns of length 18,4, with display widths in strHeaderSize given in the same order.
        strHeaderDataType = new string[] { "V", "V", "N", "N", "N", "N", "N", "N", "N", "N" ,"N","N"};
        strHeaderDataLength = new string[] { "20", "10", "18,4", "18,4", "18,4", "18,4", "18,4", "18,4", "18,4", "18,4","18,4","18,4"};
        strHeaderSize = new string[] { "15", "15", "18", "15","15", "15", "18", "15", "20", "20","15","15" };
       
        // Looks up the current company's name. If no row matches, Rows[0] throws and the caller's
        // catch shows the failure alert.
        DataTable dtCompName = objDB.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + HttpContext.Current.Session["LastCompany"].ToString() + "'");
        String currentDateTime = objDB.GetDate(113).ToString();
        // Colons and spaces are removed from the timestamp so it can form part of the file name,
        // giving ImportFCStoneMargin_ followed by the compacted text.
        string currDate = currentDateTime.Replace(":", "");
        currDate = currDate.Replace(" ", "");

        // The title lines are the unmodified timestamp, then the company name and session segment
        // name joined by " - ", then the fixed caption "Cash Balance".
        String[] TitleMain = { currentDateTime, dtCompName.Rows[0][0].ToString() + " - " + HttpContext.Current.Session["Segmentname"].ToString(), "Cash Balance" };
        string FileHeader = "ImportFCStoneMargin_" + currDate;
        sFilePath = "~/Documents/";
        // The virtual folder ~/Documents/ is mapped to a physical path before being passed, and
        // the final argument is null.
        oGenericExcelExport.ExportToExcel(strHeaderDataType, strHeaderDataLength, strHeaderSize, Dt, Server.MapPath(sFilePath), ExcelVersion, FileHeader, TitleMain, null);
    }
}
