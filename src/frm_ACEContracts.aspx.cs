/*
 * Imports an uploaded contracts CSV. The posted file is saved under a random name in the folder
 * mapped from the SaveCSV setting, then copied under a GUID-prefixed name into the folder from
 * SaveCSVsql. The copy's path goes to stored procedures through the shared parameter arrays. A
 * check procedure decides whether the modified or the plain import procedure runs. The finally
 * block deletes both files whatever the outcome, and a script alert reports success, an empty
 * upload or the error.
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
using System.IO;
using EntityLayer.CommonELS;


public partial class frm_ACEContracts : System.Web.UI.Page
{
    /// <summary>
    /// Parallel parameter arrays: index i of InputName, InputType and InputValue together describe
    /// one stored-procedure parameter, so all three must be filled at the same indices.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    public string[] InputName1 = new string[20];
    public string[] InputType1 = new string[20];
    public string[] InputValue1 = new string[20];
    System.IO.FileInfo FIICXCSV;
    DataTable dt1 = new DataTable();
    DBEngine oDBEngine = new DBEngine(string.Empty);
    System.IO.FileInfo securitytxt;
    string TableName;
    string t1;
    string[] lineSplit;
    string BenAccountNumber;
    string dpId;
    string date;
    string isin;
    string settlementId;
    string path;
    string path1;
    string FileName;
    string s;
    string pathHolding;
    string pathRemat;
    string time;
    string cannotParse;
    protected void Page_PreInit(object sender, EventArgs e)
    {

        // The page access check runs only on the first request, not on postbacks.
        if (!IsPostBack)
        {

            string path;
            path = HttpContext.Current.Request.Url.ToString();

            oDBEngine.Call_CheckPageaccessebility(path);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // When no user id is in session, a SignOff() call is sent to the client, but server-side
        // processing of the request still continues.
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
            //import ace contracts
            if (ACESelectFile.FileContent.Length != 0)
            {
                // The finally block reads path, so it is reset here before any step that can fail.
                path = string.Empty;
                path1 = string.Empty;
                FileName = string.Empty;
                s = string.Empty;
                time = string.Empty;
                cannotParse = string.Empty;
                TransctionDescription td = new TransctionDescription();
                var fullPath = System.IO.Path.GetFullPath(ACESelectFile.PostedFile.FileName);
                // The 32-hex-digit GUID prefix ("N" format, no hyphens) keeps uploads with the
                // same original name from colliding in the shared folder.
                FileName = Guid.NewGuid().ToString("N") + "_" + System.IO.Path.GetFileName(ACESelectFile.PostedFile.FileName);


                // MapPath turns the virtual SaveCSV folder into a physical path; the saved file is
                // named by a bare GUID, without the original name or extension.
                SaveLocation = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N"));
                ACESelectFile.PostedFile.SaveAs(SaveLocation);

                System.IO.FileInfo objFile = new System.IO.FileInfo(SaveLocation);

                // This path, not SaveLocation, is what the procedures receive as FilePath.
                path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

                FIICXCSV = new System.IO.FileInfo(SaveLocation);





                // Passing true replaces any existing file at path instead of throwing.
                System.IO.File.Copy(SaveLocation, path, true);

                ClearArray();
                DBEngine db = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

                // Indices pair the entries, not the assignment order: 0 is Module, 1 is FilePath
                // and 2 is ModifyUser, each with the type code at the same index.
                InputName[0] = "Module";
                InputName[2] = "ModifyUser";
                InputName[1] = "FilePath";

                InputType[0] = "V";
                InputType[2] = "I";
                InputType[1] = "V";

                InputValue[0] = "InsertACECSV";
                // A missing session user id throws here, and the catch below reports it as an
                // import error.
                InputValue[2] = Session["userid"].ToString();
                InputValue[1] = path.ToString().Trim();

                DataTable dt = SQLProcedures.SelectProcedureArr("[CheckACEContractsCSV]", InputName, InputType, InputValue);
                // The first cell of the check result picks the import: any value other than "0"
                // runs Import_ACEContractsCSVModified, and "0" runs Import_ACEContractsCSV, both
                // with the same three parameters.
                if (dt.Rows[0][0].ToString() != "0")
                {
                    SQLProcedures.SelectProcedureArr("[Import_ACEContractsCSVModified]", InputName, InputType, InputValue);

                }
                else
                {
                    SQLProcedures.SelectProcedureArr("[Import_ACEContractsCSV]", InputName, InputType, InputValue);

                }
                Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
            }
        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode escapes quotes and line breaks so the message fits inside the
            // single-quoted alert string; "\\n" reaches the script as \n, a line break in the
            // alert.
            Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\\nError importing. Please try again');</script>");
        }
        finally
        {
            // File.Exists returns false for a null or empty path, so each delete is skipped when
            // that file was never created.
            if (System.IO.File.Exists(SaveLocation))
            {
                System.IO.File.Delete(SaveLocation);
            }
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
    }

    /// <summary>
    /// Array.Clear with a count of Length - 1 resets indices 0 to 18 of each array to null.
    /// </summary>
    public void ClearArray()
    {

        System.Array.Clear(InputName, 0, InputName.Length - 1);
        System.Array.Clear(InputType, 0, InputType.Length - 1);
        System.Array.Clear(InputValue, 0, InputValue.Length - 1);

    }
}
