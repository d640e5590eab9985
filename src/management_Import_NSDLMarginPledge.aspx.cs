/*
 * Imports an NSDL margin pledge file. The upload is saved under a GUID name and copied with a GUID
 * prefix into the SaveCSVsql folder. That path, with the module, user and segment, is passed to
 * Import_NSDLMarginPledgeInstructions as pipe-delimited parameter strings built for
 * GenericStoreProcedure. The first returned table's first cell is shown as an alert, and the rows
 * of the second table fill GvMissingProducts. When the segment's GS_DEBUGSTATE setting is 1, the
 * procedure call text is written to a timestamped log file. The finally block deletes both
 * temporary files.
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
using EntityLayer.CommonELS;

public partial class management_Import_NSDLMarginPledge : System.Web.UI.Page
{
    string FilePath = "";
    DBEngine oDBEngine = new DBEngine(string.Empty);
    GenericStoreProcedure oGenericStoreProcedure;
    GenericMethod oGenericMethod;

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
        // Without a session user id, the client is told to sign off, while the server request
        // continues.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "PageLoad", "<script>PageLoad();</script>");
    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        // Both are declared outside try so finally can delete whichever file was created; as empty
        // strings they make File.Exists false.
        string saveLocation = string.Empty;
        string path = string.Empty;
        oGenericMethod = new GenericMethod();
        oGenericStoreProcedure = new GenericStoreProcedure();

        try
        {
            string extension = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            var fullPath = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            string FileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
           
            // The server copy is named by a bare GUID, without the original name or extension.
            saveLocation = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N"));
            OFDSelectFile.PostedFile.SaveAs(saveLocation);

            System.IO.FileInfo objFile = new System.IO.FileInfo(saveLocation);

            // This GUID-prefixed path is the one passed to the procedure as FilePath.
            path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], Guid.NewGuid().ToString("N") + "_" + FileName);

            System.IO.FileInfo FIICXCSV = new System.IO.FileInfo(saveLocation);
            // Holds one descriptor string per procedure parameter: Module, FilePath, ModifyUser
            // and SegmentID.
            string[] strValues = new string[4];

            System.IO.File.Copy(saveLocation, path, true);

            // The procedure runs only when HasFile is true and a user id is in session.
            if (OFDSelectFile.HasFile)
            {
                oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
                oGenericStoreProcedure = new GenericStoreProcedure();
                oGenericMethod = new GenericMethod();

                if (Session["userid"] != null)
                {
                    // Each descriptor reads name|db type|size|value|direction, for example
                    // "Module|Varchar|100|MarginPledge|Input", since enum values print as their
                    // member names.
                    strValues[0] = "Module|" + GenericStoreProcedure.ParamDBType.Varchar + "|100|" + "MarginPledge" + "|" + GenericStoreProcedure.ParamType.Input;
                    strValues[1] = "FilePath|" + GenericStoreProcedure.ParamDBType.Varchar + "|250|" + path.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Input;
                    strValues[2] = "ModifyUser|" + GenericStoreProcedure.ParamDBType.Varchar + "|50|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;
                    // A missing UserSegID in session throws here, and the catch reports it as an
                    // import error.
                    strValues[3] = "SegmentID|" + GenericStoreProcedure.ParamDBType.Varchar + "|50|" + Session["UserSegID"].ToString() + "|" + GenericStoreProcedure.ParamType.Input;

                    DataSet ds = oGenericStoreProcedure.Procedure_DataSet(strValues, "Import_NSDLMarginPledgeInstructions");

                    // ViewState keeps the result DataSet across postbacks of this page.
                    ViewState["dataset"] = ds;

                    // The key is the segment id joined to "~GS_DEBUGSTATE"; for segment 4 it is
                    // "4~GS_DEBUGSTATE", and only a result of 1 turns on logging.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                    {
                        // The database server's time, formatted as 14 digits (yyyyMMddHHmmss),
                        // gives each log a distinct, time-sortable name.
                        string DateExt = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string LogFilepath = "../ExportFiles/ServerDebugging/Import_EDF_Trades" + DateExt + ".txt";

                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(strValues, "Import_NSDLMarginPledgeInstructions"), LogFilepath, false);
                    }

                    // The first result table carries the message shown to the user, and the second
                    // lists the rows to display in the grid.
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                            Page.ClientScript.RegisterStartupScript(GetType(), "JScript14", "<script language='javascript'>alert('" + ds.Tables[0].Rows[0][0].ToString() + "');</script>");
                        // Binding the second table and calling HideShowGrid('1') on the client
                        // makes the missing-products grid visible.
                        if (ds.Tables[1].Rows.Count > 0)
                        {
                            GvMissingProducts.DataSource = ds.Tables[1];
                            GvMissingProducts.DataBind();
                            Page.ClientScript.RegisterStartupScript(GetType(), "JScript17", "<script language='javascript'>HideShowGrid('1');</script>");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The message is escaped for a single-quoted script string, and "\\n" becomes a line
            // break in the alert.
            Page.ClientScript.RegisterStartupScript(GetType(), "JScript18", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\\nError importing. Please try again');</script>");
        }
        finally
        {
            // This runs after success or failure, so neither the upload nor its copy stays on
            // disk.
            if (System.IO.File.Exists(saveLocation))
            {
                System.IO.File.Delete(saveLocation);
            }
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
    }
}
