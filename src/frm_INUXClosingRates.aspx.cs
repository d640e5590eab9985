/*
 * Imports a closing-rates CSV through the Import_INUXClosingRates procedure and shows what it
 * returns. BtnSave_Click saves the upload under SaveCSV with a GUID-prefixed name, copies it to
 * the SaveCSVsql location and passes that copy's path together with the user id. It then alerts
 * the first value of the first result table and lists the rows of the second table in
 * GvMissingProducts. The finally block deletes both saved files whatever the outcome.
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


public partial class management_frm_INUXClosingRates : System.Web.UI.Page
{
    #region "private"
    private string FilePath = "";
    /// <summary>
    /// Built with an empty connection string for the access check; BtnSave_Click replaces it with
    /// an instance connected through DBConnectionDefault.
    /// </summary>
    private DBEngine oDBEngine = new DBEngine(string.Empty);
    GenericStoreProcedure oGenericStoreProcedure;
    GenericMethod oGenericMethod;
    #endregion


    #region Protected Data Member
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string str = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(str);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // PageLoad() is queued on every request, postbacks included.
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>PageLoad();</script>");
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string DestFilePath = string.Empty;
        string path = string.Empty;
        oGenericMethod = new GenericMethod();
        oGenericStoreProcedure = new GenericStoreProcedure();
        try
        {
            string extension = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            // Only a present file with another extension is rejected here; case is ignored, so
            // "RATES.CSV" passes. The return still runs the finally block, where both paths are
            // still empty, so nothing is deleted.
            if (OFDSelectFile.HasFile && extension.ToLower() != ".csv")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('Only .csv Files Allowed!');</script>");
                return;
            }
            string FilePath = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            // Client directories are dropped, and a 32-hex-digit GUID plus an underscore is
            // prefixed, so uploads with the same name do not overwrite each other.
            string FileName = Guid.NewGuid().ToString("N") + "_" + System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);

            DestFilePath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            OFDSelectFile.PostedFile.SaveAs(DestFilePath);
            System.IO.FileInfo securitytxt = new System.IO.FileInfo(DestFilePath);
            path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            System.IO.FileInfo importFile = new System.IO.FileInfo(DestFilePath);
            // Each parameter is one pipe-delimited string in the form
            // name|type|size|value|direction, for example
            // "Module|Varchar|100|INUXClosingRates|Input".
            string[] spParameters = new string[3];
            // The procedure is given this SaveCSVsql copy, not the SaveCSV original.
            System.IO.File.Copy(DestFilePath, path, true);
            if (OFDSelectFile.HasFile)
            {
               
                oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
                oGenericStoreProcedure = new GenericStoreProcedure();
                oGenericMethod = new GenericMethod();
                // With no user id in session, nothing is imported and no alert is shown, though
                // both saved files are still deleted.
                if (Session["userid"] != null)
                {
                    spParameters[0] = "Module|" + GenericStoreProcedure.ParamDBType.Varchar + "|100|INUXClosingRates|" + GenericStoreProcedure.ParamType.Input;
                    spParameters[1] = "FilePath|" + GenericStoreProcedure.ParamDBType.Varchar + "|250|" + path.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                    spParameters[2] = "ModifyUser|" + GenericStoreProcedure.ParamDBType.Varchar + "|50|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                    DataSet dsStoredProcedure = oGenericStoreProcedure.Procedure_DataSet(spParameters, "Import_INUXClosingRates");
                    // The result set is kept in view state, so it travels with the page to later
                    // postbacks.
                    ViewState["dataset"] = dsStoredProcedure;
                    // When the segment's GS_DEBUGSTATE setting returns 1, the text that
                    // PrepareExecuteSpContent builds from the same parameters is written to a log
                    // file. The file name ends in a 14-digit yyyyMMddHHmmss timestamp taken from
                    // DBEngine.GetDate.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~" + "GS_DEBUGSTATE") == 1)
                    {
                        string DateExt = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string LogFilepath = "../ExportFiles/ServerDebugging/Import_INUXClosingRates" + DateExt + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(spParameters, "Import_INUXClosingRates"), LogFilepath,false);
                    }
                    if (dsStoredProcedure.Tables.Count > 0)
                    {
                        if (dsStoredProcedure.Tables[0].Rows.Count > 0)
                        {
                            // The first column of the first row is the message shown to the user.
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('" + dsStoredProcedure.Tables[0].Rows[0][0].ToString() + "');</script>");
                        }
                        // Rows in the second table are bound to GvMissingProducts, and
                        // HideShowGrid('1') is called on the client to show them.
                        if (dsStoredProcedure.Tables[1].Rows.Count > 0)
                        {
                            GvMissingProducts.DataSource = dsStoredProcedure.Tables[1];
                            GvMissingProducts.DataBind();
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript17", "<script language='javascript'>HideShowGrid('1');</script>");
                        }
                        
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The exception message is encoded so that quotes or line breaks in it stay inside the
            // alert string.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\\nError importing. Please try again');</script>");
        }
        finally
        {
            // This runs on success, failure and the early return; removing both copies leaves no
            // upload on disk.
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
    #endregion
}
