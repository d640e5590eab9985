/*
 * Imports an uploaded contracts CSV through a stored procedure. BtnSave_Click saves the upload
 * under a fresh name in the SaveCSV folder and copies it into the SaveCSVsql folder. It then
 * passes the copy's path, a module name and the session user id to Import_IINXContractCSV using
 * parallel name, type and value arrays. The result is shown in a client alert, and both files are
 * deleted afterwards whether the import worked or not.
 */
using System;
using System.Configuration;
using System.Web;
using System.IO;
using System.Data;
using System.Data.OleDb;

public partial class management_frm_IINXContracts : System.Web.UI.Page
{
    /// <summary>
    /// Parallel parameter lists for the stored procedure call: index i in InputName, InputType and
    /// InputValue together describes one parameter.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    public string[] InputName1 = new string[20];
    public string[] InputType1 = new string[20];
    public string[] InputValue1 = new string[20];
    DataTable dt1 = new DataTable();
    DBEngine oDBEngine = new DBEngine(string.Empty);
    FileInfo FIICXCSV;
    private string TableName;
    private string t1;
    private FileInfo securitytxt;
    private string[] lineSplit;
    private string BenAccountNumber;
    private string dpId;
    private string date;
    private string isin;
    private string settlementId;
    string path, path1;
    string FileName, s = string.Empty, pathHolding, pathRemat;
    string time, cannotParse = string.Empty;

    /// <summary>
    /// On the first request, before the page is built, hands the full request URL to the engine's
    /// page access check.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string path = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(path);

        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // With no user id in session, a startup script calls SignOff(); height() is registered on
        // every request.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string SaveLocation = null;
        try
        {
            // An empty upload, including none chosen, goes to the 'cannot be blank' alert.
            if (IINXSelectFile.FileContent.Length != 0)
            {
                path = string.Empty;
                path1 = string.Empty;
                FileName = string.Empty;
                s = string.Empty;
                time = string.Empty;
                cannotParse = string.Empty;
                TransctionDescription tobj = new TransctionDescription();


                string getfolderpath = Path.GetFullPath(IINXSelectFile.PostedFile.FileName);

                // The saved name is a new GUID in 32-digit hex form plus .csv, so the user's file
                // name plays no part in the path and separate uploads get separate files.
                FileName = Guid.NewGuid().ToString("N") + ".csv";

                SaveLocation = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
                IINXSelectFile.PostedFile.SaveAs(SaveLocation);
                FileInfo p = new FileInfo(SaveLocation);

                path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

                FIICXCSV = new FileInfo(SaveLocation);

                // Overwrites any file of the same name. The copy's path, not SaveLocation, is the
                // one passed to the procedure.
                File.Copy(SaveLocation, path, true);

                ClearArray();

                DBEngine objEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                InputName[0] = "Module";
                InputName[1] = "FilePath";
                InputName[2] = "ModifyUser";


                InputType[0] = "V";
                InputType[1] = "V";
                InputType[2] = "I";

                InputValue[0] = "InsertIINXCSV";
                InputValue[1] = path.ToString().Trim();
                // If userid is missing from session, ToString throws and the catch reports the
                // error.
                InputValue[2] = Session["userid"].ToString();

                SQLProcedures.SelectProcedureArr("Import_IINXContractCSV", InputName, InputType, InputValue);

                Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
            }
        }
        catch (Exception ex)
        {
            // The exception text is JavaScript-string-encoded so quotes or line breaks in it keep
            // the alert script well formed.
            Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\\nError importing. Please try again');</script>");
        }
        finally
        {
            // Both files are removed on success and failure alike. File.Exists returns false for a
            // null or empty path, so a failure before either path was set skips the delete.
            if (File.Exists(SaveLocation))
            {
                File.Delete(SaveLocation);
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
    /// <summary>
    /// Resets the three parameter arrays before they are filled for a call.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
}
