/*
 * Edits one FX premium rate record (a profit rate and a loss rate for a currency pair from a given
 * date) in a popup window. Page_Load reads the id query value: "Add" opens an empty form, and any
 * other value is treated as an FxPremium_ID whose row filldata loads into the controls on the
 * first request. btnSave_Click validates the form and checks the date and currency pair against
 * Trans_FxPremium. It then calls the InsertFetchUpDel_FXCoversionPremiumRate procedure with either
 * insert or edit values. The id field is set again on every request in Page_Load, so filldata and
 * btnSave_Click both depend on Page_Load having run first.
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

public partial class management_FXCPRatePopup : System.Web.UI.Page
{
    /// <summary>
    /// Database helper built from the DBConnectionDefault application setting. Every query on this
    /// page goes through it except the final save procedure call.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    GenericMethod Gm = new GenericMethod();
    /// <summary>
    /// Value of the id query string: the literal "Add" for a new record, otherwise the FxPremium_ID
    /// being edited. Page_Load sets it on each request.
    /// </summary>
    string id;

    /// <summary>
    /// Loads the record named by id into the form. It reads the Trans_FxPremium row, then looks up
    /// the from and to currency ids in Master_Currency in turn. Each lookup fills the visible box
    /// with "Name [Code]" and the hidden box with the bare id. Only the first row of each result is
    /// read, so id must match a stored record.
    /// </summary>
    private void filldata()
    {
        // Single quotes in id are doubled before the id is placed inside the quoted literal.
        DataTable dtbl = oDBEngine.GetDataTable("select * from Trans_FxPremium where FxPremium_ID='" + id.Replace("'", "''") + "'");
        // Two fields are asked for, so [0,0] is the display text and [0,1] is Currency_id. isnull
        // turns a missing name or code into an empty string, so a currency with no alpha code
        // shows as "Name []".
        string[,] strCurrency = oDBEngine.GetFieldValue("Master_Currency", "isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']',Currency_id", "Currency_id='" + dtbl.Rows[0]["FxPremium_CurFrom"].ToString() + "'", 2);
        txtFromCurrency.Text = strCurrency[0, 0].ToString().Trim();
        // The hidden box carries the numeric id that btnSave_Click parses; the visible box only
        // shows the label.
        txtFromCurrency_hidden.Text = strCurrency[0, 1].ToString().Trim();
        strCurrency = oDBEngine.GetFieldValue("Master_Currency", "isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']',Currency_id", "Currency_id='" + dtbl.Rows[0]["FxPremium_CurTo"].ToString() + "'", 2);
        txtToCurrency.Text = strCurrency[0, 0].ToString().Trim();
        txtToCurrency_hidden.Text = strCurrency[0, 1].ToString().Trim();
        DtAddRateDate.Value = Convert.ToDateTime(dtbl.Rows[0]["FxPremium_DateFrom"]);
        // When an existing record is edited, the rate date is shown but locked on the client.
        DtAddRateDate.ClientEnabled = false;
        txtFXPPRate.Text = dtbl.Rows[0]["FxPremium_ProfitRate"].ToString();
        txtFXPLRate.Text = dtbl.Rows[0]["FxPremium_LossRate"].ToString();
    }

    /// <summary>
    /// Runs before Page_Load. The argument is a one-element array holding the text "null", not a
    /// null reference.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        String[] reqString;
        String[] sReq = { "null" };
        reqString = sReq;
        Gm.PageInitializer(GenericMethod.WhichCall.Create_Other_Masters, reqString);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing session only registers the client SignOff call; the rest of Page_Load still
        // runs on the server.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        id = Request.QueryString["id"].ToString();
        // Fills the form only on the first request for an existing record, so values changed
        // before a postback are not overwritten by the stored ones.
        if (!IsPostBack && id != "Add")
        {
            filldata();
        }
        // Both currency boxes get the same onkeyup handler on every request, which calls the
        // client CallAjax function with the list name GenericAjaxList.
        txtFromCurrency.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetCurrencyDetail() + "')");
        txtToCurrency.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetCurrencyDetail() + "')");
    }
    /// <summary>
    /// Validates the form and saves it. The checks run in a fixed order, and the first failure
    /// shows one alert, focuses the control at fault and returns without touching the database.
    /// After validation, id chooses between adding, where the pair and date must not exist yet in
    /// either direction, and editing, where the exact pair and date must exist.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        String fromCurrency = "";
        String ToCurrency = "";
        int fromCurrencyId;
        int toCurrencyId;

        // The hidden value may hold more than the id, separated by "~". Only the part before the
        // first "~" is kept, so "5~x" yields "5" and a plain "5" is used as it is.
        if (txtFromCurrency_hidden.Text.Contains("~"))
        {
            fromCurrency = txtFromCurrency_hidden.Text.Split('~')[0]; ;
        }
        else
        {
            fromCurrency = txtFromCurrency_hidden.Text;
        }
        if (txtToCurrency_hidden.Text.Contains("~"))
        {
            ToCurrency = txtToCurrency_hidden.Text.Split('~')[0]; ;
        }
        else
        {
            ToCurrency = txtToCurrency_hidden.Text;
        }

        // An empty label means no currency was chosen. A label whose hidden box has no numeric id
        // is caught by the TryParse checks below, which show the same message.
        if (txtFromCurrency.Text.Length == 0)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select From Currency.');", true);
            txtFromCurrency.Focus();
            return;
        }
        else if (txtToCurrency.Text.Length == 0)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select To Currency.');", true);
            txtToCurrency.Focus();
            return;
        }
        else if (!int.TryParse(fromCurrency.Trim(), out fromCurrencyId))
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select From Currency.');", true);
            txtFromCurrency.Focus();
            return;
        }
        else if (!int.TryParse(ToCurrency.Trim(), out toCurrencyId))
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select To Currency.');", true);
            txtToCurrency.Focus();
            return;
        }
        else if (DtAddRateDate.Text.Length == 0 || DtAddRateDate.Value == "" || DtAddRateDate.Text == "1/1/1900 12:00:00 AM")
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select Rate Date.');", true);
            DtAddRateDate.Focus();
            return;
        }
        else if (txtFXPPRate.Text.Length == 0)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Insert FX Premium Profit Rate.');", true);
            txtFXPPRate.Focus();
            return;
        }
        else if (txtFXPLRate.Text.Length == 0)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Insert FX Premium Loss Rate.');", true);
            txtFXPLRate.Focus();
            return;
        }
        else if (fromCurrency.ToString() == ToCurrency.ToString())
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('From Currency and To Currency can not be same.');", true);
            txtFromCurrency.Focus();
            return;
        }
        else
        {
            // In add mode, the script that refreshes the opener grid and closes the window is
            // registered before the existence check. It is therefore part of the response whether
            // the save goes ahead or the duplicate alert is shown.
            if (id == "Add")
            {
                string method = id;
                string strJavascript = "";
                strJavascript = "<script language='javascript'>window.opener.PopulateGrid('" + method + "');window.close();</script>";
                ClientScript.RegisterStartupScript(this.GetType(), "JScript", strJavascript);
                string strMasterValidation = "";
                int cntNo = 0;
                // Counts rows on the same date whose from and to currencies are each one of the
                // two chosen ids, which catches the pair in either direction. Example: with a
                // stored row from 1 to 2, adding 2 to 1 on that date gives from in (2,1) and to in
                // (1,2). The count is 1, so the add is refused.
                cntNo = oDBEngine.getCount("Trans_FxPremium", "FxPremium_DateFrom='" + Convert.ToDateTime(DtAddRateDate.Value).ToString() + "' and (FxPremium_CurFrom=" + fromCurrencyId.ToString() + " OR FxPremium_CurFrom=" + toCurrencyId.ToString() + ") and (FxPremium_CurTo=" + toCurrencyId.ToString() + " OR FxPremium_CurTo=" + fromCurrencyId.ToString() + ")");
                if (cntNo > 0)
                {
                    strMasterValidation = "<script language='javascript'>alert('This Combination Already Exist. !'); parent.editwin.close();</script>";
                    ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, strMasterValidation, false);
                    return;
                }
                else
                {
                    // The procedure takes 18 parallel name, type and value slots: slot 0 is the
                    // Action, slots 1 to 7 the insert values, 8 to 14 the update values and 15 to
                    // 17 the delete values. Groups not used by the Action are filled with
                    // 1900-01-01 for dates and 0 otherwise. The three arrays must stay aligned
                    // index by index.
                    String[] strProc = new String[18];
                    String[] strType = new String[18];
                    String[] strValue = new String[18];
                    strProc[0] = "Action";
                    strType[0] = "V";
                    strValue[0] = "Insert";
                    strProc[1] = "Insert_RateDate";
                    strProc[2] = "Insert_FromCurrency";
                    strProc[3] = "Insert_ToCurrency";
                    strProc[4] = "Insert_CreateUser";
                    strProc[5] = "Insert_CreateDateTime";
                    strProc[6] = "Insert_ProfitRate";
                    strProc[7] = "Insert_LossRate";
                    strType[1] = "D";
                    strType[2] = "I";
                    strType[3] = "I";
                    strType[4] = "I";
                    strType[5] = "D";
                    strType[6] = "DE";
                    strType[7] = "DE";
                    // Insert values are the chosen date, the currency ids from the hidden boxes,
                    // the session user, the time from oDBEngine.GetDate() and the two rate texts
                    // as typed.
                    strValue[1] = Convert.ToDateTime(DtAddRateDate.Value).ToString();
                    strValue[2] = fromCurrency;
                    strValue[3] = ToCurrency;
                    strValue[4] = HttpContext.Current.Session["userid"].ToString();
                    strValue[5] = oDBEngine.GetDate().ToString();
                    strValue[6] = txtFXPPRate.Text;
                    strValue[7] = txtFXPLRate.Text;
                    strProc[8] = "Update_RateDate";
                    strProc[9] = "Update_FromCurrency";
                    strProc[10] = "Update_ToCurrency";
                    strProc[11] = "Update_ModifyUser";
                    strProc[12] = "Update_ModifyDateTime";
                    strProc[13] = "Update_ProfitRate";
                    strProc[14] = "Update_LossRate";
                    strType[8] = "D";
                    strType[9] = "I";
                    strType[10] = "I";
                    strType[11] = "I";
                    strType[12] = "D";
                    strType[13] = "DE";
                    strType[14] = "DE";
                    strValue[8] = "1900-01-01";
                    strValue[9] = "0";
                    strValue[10] = "0";
                    strValue[11] = "0";
                    strValue[12] = "1900-01-01";
                    strValue[13] = "0";
                    strValue[14] = "0";
                    strProc[15] = "Delete_RateDate";
                    strProc[16] = "Delete_FromCurrency";
                    strProc[17] = "Delete_ToCurrency";
                    strType[15] = "D";
                    strType[16] = "I";
                    strType[17] = "I";
                    strValue[15] = "1900-01-01";
                    strValue[16] = "0";
                    strValue[17] = "0";
                    SQLProcedures.SelectProcedureArr("InsertFetchUpDel_FXCoversionPremiumRate", strProc, strType, strValue);

                    strMasterValidation = "<script language='javascript'>alert('Successfully Saved'); parent.editwin.close();</script>";
                    ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, strMasterValidation, false);
                    return;
                }
            }
            else
            {
                // In edit mode, the id is JavaScript-encoded before it goes into the PopulateGrid
                // call, since here it comes straight from the query string.
                string method = HttpUtility.JavaScriptStringEncode(id);
                string strJavascript = "";
                strJavascript = "<script language='javascript'>window.opener.PopulateGrid('" + method + "');window.close();</script>";
                ClientScript.RegisterStartupScript(this.GetType(), "JScript", strJavascript);
                string strMasterValidation = "";
                int cntNo = 0;
                // Unlike the add check, this one matches only the stored direction, with the date
                // and both ids equal. The edit goes ahead only when at least one such row exists.
                cntNo = oDBEngine.getCount("Trans_FxPremium", "FxPremium_DateFrom='" + Convert.ToDateTime(DtAddRateDate.Value).ToString() + "'" + " and FxPremium_CurFrom=" + fromCurrencyId.ToString() + " and FxPremium_CurTo=" + toCurrencyId.ToString());
                if (cntNo == 0)
                {
                    strMasterValidation = "<script language='javascript'>alert('This Combination does not Exist. !'); parent.editwin.close();</script>";
                    ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, strMasterValidation, false);
                    return;
                }
                else
                {
                    String[] strProc = new String[18];
                    String[] strType = new String[18];
                    String[] strValue = new String[18];
                    strProc[0] = "Action";
                    strType[0] = "V";
                    // Uses the same slot layout as the insert call, but the Action is Edit. The
                    // real values therefore go into update slots 8 to 14, and the insert slots
                    // hold placeholders.
                    strValue[0] = "Edit";
                    strProc[1] = "Insert_RateDate";
                    strProc[2] = "Insert_FromCurrency";
                    strProc[3] = "Insert_ToCurrency";
                    strProc[4] = "Insert_CreateUser";
                    strProc[5] = "Insert_CreateDateTime";
                    strProc[6] = "Insert_ProfitRate";
                    strProc[7] = "Insert_LossRate";
                    strType[1] = "D";
                    strType[2] = "I";
                    strType[3] = "I";
                    strType[4] = "I";
                    strType[5] = "D";
                    strType[6] = "DE";
                    strType[7] = "DE";
                    strValue[1] = "1900-01-01";
                    strValue[2] = "0";
                    strValue[3] = "0";
                    strValue[4] = "0";
                    strValue[5] = "1900-01-01";
                    strValue[6] = "0";
                    strValue[7] = "0";
                    strProc[8] = "Update_RateDate";
                    strProc[9] = "Update_FromCurrency";
                    strProc[10] = "Update_ToCurrency";
                    strProc[11] = "Update_ModifyUser";
                    strProc[12] = "Update_ModifyDateTime";
                    strProc[13] = "Update_ProfitRate";
                    strProc[14] = "Update_LossRate";
                    strType[8] = "D";
                    strType[9] = "I";
                    strType[10] = "I";
                    strType[11] = "I";
                    strType[12] = "D";
                    strType[13] = "DE";
                    strType[14] = "DE";
                    strValue[8] = Convert.ToDateTime(DtAddRateDate.Value).ToString();
                    strValue[9] = fromCurrency;
                    strValue[10] = ToCurrency;
                    strValue[11] = HttpContext.Current.Session["userid"].ToString();
                    strValue[12] = oDBEngine.GetDate().ToString();
                    strValue[13] = txtFXPPRate.Text;
                    strValue[14] = txtFXPLRate.Text;
                    strProc[15] = "Delete_RateDate";
                    strProc[16] = "Delete_FromCurrency";
                    strProc[17] = "Delete_ToCurrency";
                    strType[15] = "D";
                    strType[16] = "I";
                    strType[17] = "I";
                    strValue[15] = "1900-01-01";
                    strValue[16] = "0";
                    strValue[17] = "0";
                    SQLProcedures.SelectProcedureArr("InsertFetchUpDel_FXCoversionPremiumRate", strProc, strType, strValue);
                    strMasterValidation = "<script language='javascript'>alert('Successfully Saved'); parent.editwin.close();</script>";
                    ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, strMasterValidation, false);
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Closes the popup through the parent's editwin object without saving.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript4", "<script>parent.editwin.close();</script>");
    }
}
