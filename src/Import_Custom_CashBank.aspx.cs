/*
 * Imports an uploaded cash and bank entry file by saving it to the folder named by the SaveCSVsql
 * setting, passing that path and several session values to the Import_CustomCB stored procedure,
 * then deleting the saved copy. The procedure's first table supplies the status message. Its
 * second table is kept in view state, so a later postback from the Excel button can write it to a
 * workbook under ~/Documents/. ImportFileName is kept the same way, which lets the export name its
 * file after the imported one. A separate button streams a fixed sample CSV.
 */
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
using Converter;
using ExportCSV.Classes;
using MyCompnay.CommonTasks;
using System.Drawing;

public partial class management_Import_Custom_CashBank : System.Web.UI.Page, IRequiresSessionState
{
    /// <summary>
    /// Used here only to fetch the report timestamp for the Excel header and file name.
    /// </summary>
    private DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    private GenericStoreProcedure oGenericStoreProcedure;
    private string FileName = string.Empty;
    private Converter.Converter oconverter = new Converter.Converter();
    private GenericMethod oGenericMethod;
    private GenericCsvExport oGenCsvExport;
    private GenericExcelExport oGenericExcelExport;

    /// <summary>
    /// Kept in ViewState so the result table from the import click is still available on the later
    /// Excel-export postback.
    /// </summary>
    public DataTable dtExport
    {
        get
        {
            return (DataTable)ViewState["dtExport"];
        }
        set
        {
            ViewState["dtExport"] = value;
        }
    }

    /// <summary>
    /// Base name of the uploaded file, without extension, reused both for the saved copy and as the
    /// prefix of the exported workbook name.
    /// </summary>
    public string ImportFileName
    {
        get
        {
            return (string)ViewState["ImportFileName"];
        }
        set
        {
            ViewState["ImportFileName"] = value;
        }
    }
  
    /// <summary>
    /// Builds the title from the combo choice, where G gives "Generated" and D gives "Deleted". Any
    /// other value leaves the word empty. The timestamp appears as-is in the header and without
    /// colons or spaces in the file name. For example, ImportFileName "X", choice G and stamp "a
    /// b:c" give the file "X_Result_Generated_abc".
    /// </summary>
    private void ExportToExcel_Generic(DataTable Dt)
    {
        oGenericExcelExport = new GenericExcelExport();
        string resultKind = string.Empty;
        string[] HeaderCaption = new string[2];
        string DemoWebPhysicalPath = string.Empty;
        if (ComboReImpOrDel.Value.ToString().Trim() == "G")
            resultKind = "Generated";
        if (ComboReImpOrDel.Value.ToString().Trim() == "D")
            resultKind = "Deleted";
        string title = resultKind + " Imported Custom CashBank";
        string reportDateTime = oDBEngine.GetDate(113).ToString();
        string fileDateTime = reportDateTime.Replace(":", "").Replace(" ", "");
        // No workbook is written for an empty table.
        if (Dt.Rows.Count <= 0)
            return;
        HeaderCaption[0] = "Report Date Time:" + reportDateTime;
        HeaderCaption[1] = title;
        string fileName = ImportFileName + "_Result_" + resultKind + "_" + fileDateTime;
        DemoWebPhysicalPath = "~/Documents/";
        // These three arrays run in parallel, one entry per column of Dt. They must stay aligned
        // with the seven columns the procedure returns.
        string[] strHeaderDataType = new string[7]
        {
          "V",
          "V",
          "V",
          "V",
          "N",
          "N",
          "V"
        };
        string[] strHeaderDataLength = new string[7]
        {
          "30",
          "30",
          "100",
          "250",
          "24,2",
          "24,2",
          "250"
        };
        string[] strHeaderSize = new string[7]
        {
          "25",
          "25",
          "28",
          "34",
          "15",
          "15",
          "32"
        };
        oGenericExcelExport.ExportToExcel(strHeaderDataType, strHeaderDataLength, strHeaderSize, Dt, Server.MapPath(DemoWebPhysicalPath), "2007", fileName, HeaderCaption, null);
    }

    /// <summary>
    /// Runs on every request, postbacks included, so the client height and PageLoad functions run
    /// again after each postback.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Page.ClientScript.RegisterStartupScript(this.GetType(), "height", "<script>height();</script>");
        if (Session["userid"] == null)
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad1", "<script>PageLoad();</script>");
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string savedPath = string.Empty;
        try
        {
            // An empty upload returns silently and leaves the status label unchanged.
            if (FileControle.PostedFile.ContentLength <= 0)
                return;
            Path.GetFullPath(FileControle.PostedFile.FileName);

            ImportFileName =
            Path.GetFileNameWithoutExtension(FileControle.PostedFile.FileName);

            // The file is saved without its extension. savedPath is set here so that the finally block
            // can delete exactly this file.
            string path = savedPath = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], Guid.NewGuid().ToString("N") + "_" + ImportFileName);
            FileControle.SaveAs(path);

            // Each entry packs name, type, length, value and direction separated by '|'. Currency
            // takes the part of ActiveCurrency before the first '~'. A missing session key throws,
            // which lands in the catch below.
            string[] ParaValue = new string[6]
            {
                "FilePath|" + GenericStoreProcedure.ParamDBType.Varchar + "|255|" + path + "|" + GenericStoreProcedure.ParamType.In,
                "SegmentId|" + GenericStoreProcedure.ParamDBType.Int + "|0|" + HttpContext.Current.Session["UserSegID"].ToString() + "|" + GenericStoreProcedure.ParamType.In,
                "COMPANY_ID|" + GenericStoreProcedure.ParamDBType.Varchar + "|255|" + HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType.In,
                "CreateUser|" + GenericStoreProcedure.ParamDBType.Int + "|0|" + HttpContext.Current.Session["UserID"].ToString() + "|" + GenericStoreProcedure.ParamType.In,
                "Currency|" + GenericStoreProcedure.ParamDBType.Int + "|0|" + HttpContext.Current.Session["ActiveCurrency"].ToString().Split('~')[0] + "|" + GenericStoreProcedure.ParamType.In,
                "GenType|" + GenericStoreProcedure.ParamDBType.Varchar + "|1|" + ComboReImpOrDel.Value.ToString() + "|" + GenericStoreProcedure.ParamType.In
            };
            oGenericStoreProcedure = new GenericStoreProcedure();
            oGenericMethod = new GenericMethod();
            DataSet dataSet = oGenericStoreProcedure.Procedure_DataSet(ParaValue, "Import_CustomCB");
            if (dataSet.Tables.Count > 0)
            {
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    // The first cell of the first table is shown as the status message.
                    importstatus.Text = dataSet.Tables[0].Rows[0][0].ToString();
                    importstatus.ForeColor = Color.Blue;
                }
                else
                {
                    importstatus.Text = "No Record Found";
                    importstatus.ForeColor = Color.Red;
                }
                dtExport = dataSet.Tables[1];
                // Calls the client function FnShowlnk after the partial postback completes.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "FnShowlnk", "FnShowlnk();", true);
            }
            else
            {
                importstatus.Text = "Error importing. Please try again";
                importstatus.ForeColor = Color.Red;
            }
        }
        catch (Exception ex)
        {
            importstatus.ForeColor = Color.Red;
            // The message is HTML-encoded because the label renders its text as markup, where
            // "<br>" is used as the line break.
            importstatus.Text = HttpUtility.HtmlEncode(ex.Message.ToString()) + "<br>";
            importstatus.Text += "Error importing. Please try again";
        }
        finally
        {
            // Deletes the saved upload whether the import succeeded or threw. When the failure
            // came before the path was built, savedPath is still empty and nothing is deleted.
            if (!string.IsNullOrEmpty(savedPath))
                File.Delete(savedPath);
        }
    }
    protected void btnhide_Click(object sender, EventArgs e)
    {
        oGenCsvExport = new GenericCsvExport();
        // The sample file is resolved relative to the page's folder and sent under its own name.
        string FileName = "SampleBankEntries_DDMMYYYY_nn.csv";
        string FilePath = Server.MapPath("../Documents/") + FileName;
        oGenCsvExport.DownloadFile(FilePath, FileName);
    }
    protected void btnhideXL_Click(object sender, EventArgs e)
    {
        // Reads the table that the import click stored in view state.
        if (dtExport.Rows.Count > 0)
        {
            ExportToExcel_Generic(dtExport);
        }
        else
        {
            importstatus.Text = "No Record Found";
            importstatus.ForeColor = Color.Red;
        }
    }
}
