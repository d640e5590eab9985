/*
 * Imports an uploaded CSV into the database through stored procedures. BtnSave_Click saves the
 * upload under the SaveCSV folder with a GUID-prefixed name and copies it to the SaveCSVsql
 * location. It then runs Import_VAR_MCXSX with that copy's path and with the user, segment and
 * company taken from session. btnYes_Click saves the posted file again under the name kept in
 * hdfname and runs Import_MCXSXFOClosingRates. Both handlers fill the shared InputName, InputType
 * and InputValue arrays by position, so ClearArray runs before each fill.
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
using BusinessLogicLayer;
using System.Data.SqlClient;
using System.IO;

public partial class management_dailyvariframe_MCXSX : System.Web.UI.Page
{
    #region "private"
    /// <summary>
    /// Parallel parameter arrays: slot i of InputName, InputType and InputValue together describe
    /// one procedure argument (its name, a type code such as "V" or "I", and its value). A slot
    /// filled in one array must be filled at the same index in the other two.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    public string[] InputName1 = new string[20];
    public string[] InputType1 = new string[20];
    public string[] InputValue1 = new string[20];
    private System.IO.FileInfo FIICXCSV;
    DataTable dt1 = new DataTable();
    private string FilePath = "";
    /// <summary>
    /// Built with an empty connection string; in this class it is used only for the page-access
    /// check in Page_PreInit.
    /// </summary>
    private DBEngine oDBEngine = new DBEngine(string.Empty);
    private string TableName;
    #endregion
    string t1;
    private System.IO.FileInfo securitytxt;
    private string[] lineSplit;
    private string BenAccountNumber;
    private string dpId;
    private string date;
    private string isin;
    private string settlementId;
    private string path;
    private string path1;
    private string FileName;
    private string s;
    private string pathHolding;
    private string pathRemat;
    private String time;
    private String cannotParse;

    #region Protected Data Member
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The access check runs only on the first request, not on postbacks, and is given the full
        // request URL.
        if (!IsPostBack)
        {
            string str = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(str);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing user id does not stop the method; it only queues the client SignOff() call,
        // and the rest of the load still runs.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        // The Yes/No confirmation row is hidden on every request, postbacks included, before any
        // button handler of that postback runs.
        trYesNo.Visible = false;
        

        if (!IsPostBack)
        {
            // On first load, a missing segment or an empty company makes the page call
            // parent.URL() in the browser.
            if (System.Web.HttpContext.Current.Session["usersegid"] == null || System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim() == "")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>parent.URL();</script>");

            }
        }
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string DestFilePath = "";
        try
        {
            // The extension test runs only for a non-empty upload; an empty upload skips it and
            // reaches the blank-file alert at the end. Case is ignored, so "DATA.CSV" passes.
            if (MarketStatsSelectFile.FileContent.Length != 0 && System.IO.Path.GetExtension(MarketStatsSelectFile.FileName).ToLower() != ".csv")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Only .csv Files Allowed!');</script>");
            }
            else if (MarketStatsSelectFile.FileContent.Length != 0)
            {
                path = string.Empty;
                path1 = string.Empty;
                FileName = string.Empty;
                s = String.Empty;
                time = String.Empty;
                cannotParse = String.Empty;
                TransctionDescription td = new TransctionDescription();
                FilePath = System.IO.Path.GetFullPath(MarketStatsSelectFile.PostedFile.FileName);
                // Only the file-name part of the client path is kept. The GUID prefix in "N" form
                // (32 hex digits and an underscore) keeps two uploads with the same name from
                // overwriting each other.
                FileName = Guid.NewGuid().ToString("N") + "_" + System.IO.Path.GetFileName(FilePath);
                // The generated name is kept in the hidden field so that btnYes_Click can find the
                // same file under SaveCSV on a later postback.
                hdfname.Value = FileName;
                DestFilePath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);

                MarketStatsSelectFile.PostedFile.SaveAs(DestFilePath);
                System.IO.FileInfo securitytxt = new System.IO.FileInfo(DestFilePath);
                // The procedure is handed this SaveCSVsql copy as FilePath, not the SaveCSV
                // original; the finally block removes both.
                path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
                FIICXCSV = new System.IO.FileInfo(DestFilePath);
                System.IO.File.Copy(DestFilePath, path, true);

                // Resets the shared arrays before filling them, so no value from an earlier fill
                // is sent with this call.
                ClearArray();
                DBEngine myDB = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                #region DBParameters
                               
                // Slots are assigned out of order but line up across the three arrays: 0 is
                // Module/V/InsertSTT, 1 is FilePath/V/copy path, 2 is ModifyUser/I/user id, 3 is
                // ExcSegmt/I/segment id, and 4 is ExchangeTrades_CompanyID/V/company.
                InputName[0] = "Module";
                InputName[2] = "ModifyUser";
                InputName[1] = "FilePath";
                InputName[3] = "ExcSegmt";
                InputName[4] = "ExchangeTrades_CompanyID";

                InputType[0] = "V";
                InputType[2] = "I";
                InputType[1] = "V";
                InputType[3]="I";
                InputType[4] = "V";

                InputValue[0] = "InsertSTT";
                // Session values are read with ToString, so a missing entry throws, and the catch
                // block shows the error alert instead of importing.
                InputValue[2] = Session["userid"].ToString();
                InputValue[1] = path.ToString().Trim();
                InputValue[3] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
                InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
                #endregion


                SQLProcedures.SelectProcedureArr("[Import_VAR_MCXSX]", InputName, InputType, InputValue);
                // The success alert is queued as soon as the procedure call returns without
                // throwing; nothing in its result is checked.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('VaR File Imported Successfully!');</script>");
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
            }
        }
        catch (Exception ex)
        {
            // The exception message is JavaScript-string encoded so that quotes or line breaks in
            // it stay inside the alert's string literal.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\\nError importing. Please try again');</script>");
        }
        finally
        {
            // This runs after success, failure and the validation alerts alike. When nothing was
            // saved, DestFilePath is empty and path is unset, File.Exists returns false for both,
            // and nothing is deleted.
            if (System.IO.File.Exists(DestFilePath))
            {
                System.IO.File.Delete(DestFilePath);
            }
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
    }
    /// <summary>
    /// Array.Clear takes a count, so Length - 1 resets the first 19 of the 20 slots (0 to 18),
    /// which covers every slot these handlers fill.
    /// </summary>
    public void ClearArray()
    {
        System.Array.Clear(InputName, 0, InputName.Length - 1);
        System.Array.Clear(InputType, 0, InputType.Length - 1);
        System.Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    protected void btnYes_Click(object sender, EventArgs e)
    {
        // Path.GetFileName keeps only the last segment of the hidden-field value, so the lookup
        // happens directly under SaveCSV. If no file of that name exists there, the handler does
        // nothing.
        FileName = System.IO.Path.GetFileName(hdfname.Value);
        if (System.IO.File.Exists(Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName)))
        {
            // The existing file is deleted, and the file posted with this request is saved in its
            // place under the same name before the import.
            System.IO.File.Delete(Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName));

            path = string.Empty;
            path1 = string.Empty;
            FileName = string.Empty;
            s = String.Empty;
            time = String.Empty;
            cannotParse = String.Empty;
            TransctionDescription td = new TransctionDescription();
            FileName = System.IO.Path.GetFileName(hdfname.Value);
            string DestFilePath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);

            MarketStatsSelectFile.PostedFile.SaveAs(DestFilePath);
            System.IO.FileInfo securitytxt = new System.IO.FileInfo(DestFilePath);
            path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            FIICXCSV = new System.IO.FileInfo(DestFilePath);
            System.IO.File.Copy(DestFilePath, path, true);

            ClearArray();
            DBEngine myDB = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
            #region DBParameters

            // Only slots 0 to 2 are filled: Module/V/InsertMarketStats, FilePath/V/copy path and
            // ModifyUser/I/user id.
            InputName[0] = "Module";
            InputName[2] = "ModifyUser";
            InputName[1] = "FilePath";
            


            InputType[0] = "V";
            InputType[2] = "I";
            InputType[1] = "V";
            

            InputValue[0] = "InsertMarketStats";
            InputValue[2] = Session["userid"].ToString();
            InputValue[1] = path.ToString().Trim();
            #endregion


            SQLProcedures.SelectProcedureArr("Import_MCXSXFOClosingRates", InputName, InputType, InputValue);

            
            trYesNo.Visible = false;
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
        }
    }
    /// <summary>
    /// Declining only hides the confirmation row; any file under SaveCSV is left as it is.
    /// </summary>
    protected void btnNo_Click(object sender, EventArgs e)
    {
        trYesNo.Visible = false;
    }
    #endregion
}
