/*
 * Backs a popup form that adds or edits one dividend rate row in Trans_DividendRates, made of an
 * asset, an ex-date and a rate. The id query parameter picks the mode: "Add" creates a row, and
 * any other value is the DividendRates_ID to load and change. Page_Load stores id in a field that
 * filldata, the duplicate check and the save handlers all read, and the page lifecycle runs it
 * before the button events. On save, btnYes_Click checks the asset, looks for another row with the
 * same asset and ex-date, then inserts or updates. It then sends scripts that refresh the opener's
 * grid, close the window and show an alert. SQL text is built by concatenation, with text values
 * passed through SqlText.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;
using System.Configuration;
using System.Data;

public partial class Management_DividendRates : System.Web.UI.Page
{
    /// <summary>
    /// Each page instance gets its own engine, built from the DBConnectionDefault appSettings
    /// entry.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    GenericMethod Gm = new GenericMethod();
    /// <summary>
    /// Raw query-string value, set on every request in Page_Load; it is either "Add" or a record
    /// ID.
    /// </summary>
    string id;

    /// <summary>
    /// Doubles each single quote so a value stays inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null stays null.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    
    /// <summary>
    /// Expects id to match a row, since an empty result makes Rows[0] throw.
    /// </summary>
    private void filldata()
    {
        DataTable dt = oDBEngine.GetDataTable(@"
        Select 
        DividendRates_ID,
        DividendRates_AssetID,
        DividendRates_ExDate,
        DividendRates_Rate
        from Trans_DividendRates
        Where DividendRates_id='" + SqlText(id) + "'");
        // Asks for two columns of the first matching product: the display text "Name [ShortName]"
        // and the ID. With isnull and rtrim, a product named Gold with no short name shows as
        // "Gold []".
        string[,] AssetValue = oDBEngine.GetFieldValue("Master_Products", "isnull(rtrim(Products_Name),'')+' ['+isnull(rtrim(Products_ShortName),'')+']',Products_ID", "Products_ID='" + SqlText(dt.Rows[0]["DividendRates_AssetID"].ToString()) + "'", 2);
        txtasset.Text = AssetValue[0, 0].ToString().Trim();
        txtasset_hidden.Text = AssetValue[0, 1].ToString().Trim();
        dtDate.Date = Convert.ToDateTime(dt.Rows[0]["DividendRates_ExDate"]);
        txtRate.Text = Convert.ToString(dt.Rows[0]["DividendRates_Rate"]);
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        string[] CallerName;
        string[] strArray = { "null" };
        CallerName = strArray;
        Gm.PageInitializer(GenericMethod.WhichCall.Management, CallerName);
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // The id parameter is required, because ToString on a missing value throws before any mode
        // is chosen.
        id = Request.QueryString["id"].ToString();
        if (!IsPostBack)
        {
            if (id != "Add")
            {
                filldata();
            }
            else
            {
                GenericMethod temp = new GenericMethod();
                DateTime Logindate = temp.GetDate();
                // In add mode the ex-date starts at the date returned by GenericMethod.GetDate,
                // and existing rows are loaded only on the first request.
                dtDate.Date = Logindate;
            }
        }
        // Runs on postbacks too, so the asset box keeps its lookup handler. A missing
        // ExchangeSegmentID session value converts to 0.
        txtasset.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetUnderLyingAssets("A", Convert.ToInt32(HttpContext.Current.Session["ExchangeSegmentID"])) + "')");
    }

    /// <summary>
    /// Ignores both parameters and reads the controls directly. It returns 2 when a row with the
    /// same ex-date and asset exists, else 1, and "n" from GetFieldValue counts as no match.
    /// </summary>
    private int isRecordExists(string Asset, string Date)
    {
        string DateString;
        string strSQL;
        strSQL = @"DividendRates_ExDate='"+
                dtDate.Date.ToString("yyyy-MM-dd") +
                @"' 
                and DividendRates_AssetID='" +
                SqlText(txtasset_hidden.Text.Split('~')[0]) +
                @"' 
			";
        // When editing, the row being edited is left out so that saving it unchanged is not
        // reported as a duplicate.
        if (id != "Add")
            strSQL += " and DividendRates_Id<>'" + SqlText(id) + "'";
        DateString = oDBEngine.GetFieldValue("Trans_DividendRates", "1", strSQL, 1)[0, 0].ToString();
        if (DateString!="n")
            return 2;
        return 1;
    }

    /// <summary>
    /// Checks by asset alone, whatever the date, leaving out updateID, and uses the same 2/1 return
    /// codes as the other overload.
    /// </summary>
    private int isRecordExists(string Asset, object expDate, int updateID)
    {

        string strSQL = String.Empty;
        string InstrumentString = string.Empty;
        strSQL = @"DividendRates_AssetID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + @"' 
                and DividendRates_ID !='" + updateID + @"'";

        InstrumentString = oDBEngine.GetFieldValue("Trans_DividendRates", "DividendRates_ID", strSQL, 1)[0, 0].ToString();

        if (InstrumentString != "n")
            return 2;
       
        return 1;
    }
    
    /// <summary>
    /// Ignores its parameters. It writes the ex-date as yyyy-MM-dd, the asset ID taken before '~',
    /// the rate text, and a creation time in invariant-culture 12-hour format from the database
    /// engine's clock, and returns the engine's insert result.
    /// </summary>
    private int InsertValue(string Asset, string Date)
    { 
        return oDBEngine.InsurtFieldValue("Trans_DividendRates" 
            ,@"DividendRates_ExDate,
                        DividendRates_AssetID,
                        DividendRates_Rate,
                        DividendRates_CreateTime,
                        DividendRates_CreateUser"
            , @"'" + dtDate.Date.ToString("yyyy-MM-dd") + @"','" +
                SqlText(txtasset_hidden.Text.Split('~')[0]) + @"','" +
                SqlText(txtRate.Text) + @"','" +
                oDBEngine.GetDate().ToString("MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture) + @"','" +
                SqlText(Convert.ToString(Session["UserId"])) + @"'");

        
    }
    
    /// <summary>
    /// Changes only the rate and keeps the asset and ex-date.
    /// </summary>
    private int UpdateValue(string id)
    {

        return oDBEngine.SetFieldValue("Trans_DividendRates", "DividendRates_Rate='" +
            SqlText(txtRate.Text) + "'", "DividendRates_ID='" + SqlText(id) + "'");
    }
    
    protected void btnYes_Click(object sender, EventArgs e)
    {
        int RetCount = 0;
        int updated = 0;
        int ReCount = 0;
        string strscript = "";
        string AlertString="";

        string Asset = "";
        string Date = "";

        string LocalAsset = "";
        string LocalDate = "";

        // The asset counts as chosen only if the hidden field is not empty and is not the lookup's
        // "No Record Found" text.
        if (txtasset_hidden.Text != "No Record Found" && txtasset_hidden.Text.Length > 0)
        {
            if (id == "Add")
            {
                ReCount = isRecordExists(LocalAsset, LocalDate);
                if (ReCount == 1)
                {
                    RetCount = InsertValue(LocalAsset, LocalDate);
                    string ID = HttpUtility.JavaScriptStringEncode(id);
                    // In add mode this sends the literal "Add" to the opener's PopulateGrid.
                    // JavaScriptStringEncode keeps id from breaking out of the quoted script
                    // string.
                    strscript = "<script language='javascript'>window.opener.PopulateGrid('" + ID + "');window.close();</script>";
                    ClientScript.RegisterStartupScript(GetType(), "JScript", strscript);
                    if (RetCount > 0) {
                        AlertString = "alert('Successfully Saved'); parent.editwin.close();";
                        // Every alert is registered under this.UniqueID, so a second registration
                        // with the same key in one request would not be added.
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, AlertString, true); }
                    else {
                        AlertString = "alert('Something went wrong.Pleas Try Again !');";
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, AlertString, true); }
                }
                else if (ReCount == 3)
                {
                    updated = UpdateValue(id);
                    if (updated > 0)
                    {
                        RetCount = InsertValue(Asset, Date);
                        string ID = HttpUtility.JavaScriptStringEncode(id);
                        strscript = "<script language='javascript'>window.opener.PopulateGrid('" + ID + "');window.close();</script>";
                        ClientScript.RegisterStartupScript(GetType(), "JScript", strscript);
                        if (RetCount > 0) {
                            AlertString = "alert('Successfully Saved'); parent.editwin.close();";
                            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, AlertString, true);}
                        else {
                            AlertString = "alert('Something went wrong.Pleas Try Again !');";
                            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, AlertString, true);}
                    }
                }
                else
                {
                    AlertString = "alert('Records Already Exists.!!!');";
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, AlertString, true);
                }
            }
            else
            {
                int CntUpdated = 0;
                // Here the duplicate check leaves out the current ID, so only a clash with another
                // row blocks the save.
                ReCount = isRecordExists(Asset, Date);
                if (ReCount == 1)
                {
                    // A full edit rewrites the ex-date, asset and rate of the row, unlike
                    // UpdateValue, which sets only the rate.
                    CntUpdated = oDBEngine.SetFieldValue("Trans_DividendRates",
                    "DividendRates_ExDate='" +
                     dtDate.Date.ToString("yyyy-MM-dd") +
                    "',DividendRates_AssetID='" +
                     SqlText(txtasset_hidden.Text.Split('~')[0]) +
                    "',DividendRates_Rate='" +
                    SqlText(txtRate.Text) + "'", "DividendRates_ID='" + SqlText(id) + "'");

                    string ID = HttpUtility.JavaScriptStringEncode(id);
                    strscript = "<script language='javascript'>window.opener.PopulateGrid('" + ID + "');window.close();</script>";
                    ClientScript.RegisterStartupScript(GetType(), "JScript", strscript);
                    if (CntUpdated > 0) {
                        AlertString = "alert('Successfully Saved'); parent.editwin.close();";
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, AlertString, true);}
                    else {
                        AlertString = "alert('Something went wrong.Pleas Try Again !');";
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, AlertString, true);}
                }
                else
                {
                    // Reached when isRecordExists returns 2, meaning another row already has this
                    // asset and ex-date.
                    AlertString = "alert('Record Already Exist. !');";
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, AlertString, true);
                }
            }
        }
        else
        {
            strscript = "alert('Please Enter Valid Data. Any Input value is wrong please reenter it and save.');";
            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, strscript, true);
        }             
    }
    protected void btnNo_Click(object sender, EventArgs e)
    {
        // Only closes the popup and saves nothing.
        this.Page.ClientScript.RegisterStartupScript(GetType(), "JScript4", "<script>parent.editwin.close();</script>");
    }
}
