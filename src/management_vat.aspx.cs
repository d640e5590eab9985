/*
 * Lets a user add or edit one row of Config_ServTax, which holds tax rates, ledger accounts and a
 * charge group for a company and segment. On first load, ShowForm either clears the form, when the
 * "id" query string contains "ADD", or fills the controls from the row whose ServTax_ID is that
 * id. It stores that id, or 0, in Session["KeyVal"], and Button1_Click reads it to choose the
 * path. A nonzero id copies the current row into Config_ServTax_Log and then updates it. Zero
 * refuses a duplicate start date and otherwise calls the TaxInsert stored procedure. Client
 * scripts reach RaiseCallbackEvent through CallServer and get "~"-separated Y/N answers through
 * the data field.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DevExpress.Web.ASPxEditors;



public partial class management_vat : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Stays 0 unless ShowForm parses a numeric "id" from the query string.
    /// </summary>
    int ID;
    /// <summary>
    /// data carries the reply that RaiseCallbackEvent builds to GetCallbackResult in the same
    /// callback request, and stays null when no branch sets it.
    /// </summary>
    string data, ar2, ar1, lastSegment;
    string[,] r1;
    /// <summary>
    /// Filled by Button1_Click for the update SET list or the insert parameters; nothing here keeps
    /// them across postbacks.
    /// </summary>
    string createdate,createuser,lastmodifyuser,modifydate,group,segment,reacc,unreacc,ledgertype, acc, unacc;
    /// <summary>
    /// Parsed from the rate text boxes in the update path, with an empty box giving 0.
    /// </summary>
    Decimal edurate, highedurate, taxrate,swachhbharat, kisanbharat;
    DataTable DT = new DataTable();
    /// <summary>
    /// Built from the DBConnectionDefault setting, the same connection string the insert path opens
    /// directly.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);

    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. a'b becomes
    /// a''b; null is returned as null.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, so the unrealised main-account list is bound
        // before ShowForm inserts its placeholder item.
        AccessDataSourceaccount.SelectCommand = "SELECT MainAccount_Name,MainAccount_AccountCode FROM [Master_MainAccount]";
        ddlunracc.DataBind();
        // Session["userlastsegment"] must be set; ToString on a missing entry throws before
        // anything else runs.
        lastSegment = Session["userlastsegment"].ToString();
        // The form is filled only on first load; on postback the controls keep the posted values
        // that Button1_Click reads.
        if (!IsPostBack)
        {
            this.ShowForm();
            txtGroup.Attributes.Add("onkeyup", "CallAjax(this,'GroupHrchyCH',event)");
            // The charge group box and its label are disabled when the session segment is "3".
            if (Session["userlastsegment"].ToString() == "3")
            {
                txtGroup.Enabled = false;
                lbl6.Enabled = false;
            }
            else
            {
                txtGroup.Enabled = true;
                lbl6.Enabled = true;
            }
        }
        string cstext1;
        // Hands the session segment to the client Valueseg function on every request, postbacks
        // included.
        cstext1 = "<script language='javascript'>Valueseg('" + lastSegment + "');</script>";
        ClientScript.RegisterStartupScript(this.GetType(), "JScript", cstext1);


        

        // The reference posts arg to RaiseCallbackEvent and passes the GetCallbackResult string to
        // the client ReceiveServerData; CallServer wraps it so page scripts have one entry point.
        string cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript;
        callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
        hdType.Value = Session["userlastsegment"].ToString();

        // When the client textValidation returns false, the postback is cancelled and
        // Button1_Click never runs.
        Button1.Attributes.Add("Onclick", "Javascript:return textValidation();");
        
    }
    protected void ddlrsubacc_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {
        // e.Parameter is the realised main-account code sent by the client callback.
        FillSubAccount(e.Parameter);
    }
    /// <summary>
    /// Both fill methods share AccessDataSourceSubAcc, so each sets its first select parameter just
    /// before binding its own combo box; a null or empty account leaves the list as it was.
    /// </summary>
    protected void FillSubAccount(string account)
    {
        if (String.IsNullOrEmpty(account))
            return;

        AccessDataSourceSubAcc.SelectParameters[0].DefaultValue = account;
        ddlrsubacc.DataBind();
    }
    protected void ddlunrsubacc_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {
        // e.Parameter is the unrealised main-account code sent by the client callback.
        FillUnSubAccount(e.Parameter);
    }
    protected void FillUnSubAccount(string account)
    {
        if (String.IsNullOrEmpty(account))
            return;

        AccessDataSourceSubAcc.SelectParameters[0].DefaultValue = account;
        ddlunrsubacc.DataBind();
    }

    /// <summary>
    /// Decides add or edit mode from the query string and records that choice in Session["KeyVal"]
    /// for Button1_Click.
    /// </summary>
    private void ShowForm()
    {
        // A missing "id" throws here, so the page needs the parameter on first load.
        Request.QueryString["id"].ToString();
        string[,] r, r3;
        // "ADD" anywhere in the id selects add mode; any other id must parse as an integer below.
        if (Request.QueryString["id"].Contains("ADD"))
        {
            ddlcmpname.Value = Session["LastCompany"].ToString();
            // The code treats "n" at [0,0] as the result when no segment row matches.
            r3 = oDBEngine.GetFieldValue("tbl_master_segment", "seg_name", " seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'", 1);
            if (r3[0, 0] != "n")
            {
                ddlsegment.Text = r3[0, 0];
            }
            // Company and segment come from the session in add mode, so the user cannot change
            // them on the client.
            ddlcmpname.ClientEnabled = false;
            ddlsegment.ClientEnabled = false;
            ddlunracc.Items.Insert(0, new ListEditItem("--Select --"));
            ddlunracc.Value = "--Select Account--";
            ddlrmainacc.Items.Insert(0, new ListEditItem("--Select --"));
            ddlrmainacc.Value = "--Select Account--";
            ddlcmpname.SelectedIndex.Equals(0);
            txttaxrate.Text = "";
            txtedurate.Text = "";
            txthigheredurate.Text = "";
            Dateedit.Value = null;
            // 0 tells Button1_Click to insert rather than update.
            HttpContext.Current.Session["KeyVal"] = 0;
        }
        else
        {
            Dateedit.Enabled = false;
            if (Request.QueryString["id"] != null)
            {
                // For example, id=42 sets ID to 42 and KeyVal to 42, so the save updates
                // ServTax_ID 42.
                ID = int.Parse(Request.QueryString["id"]);
                HttpContext.Current.Session["KeyVal"] = ID;
            }

            if (ID != 0)
            {
                // The 14 columns fill r[0,0] to r[0,13] in this order: company, segment, DateFrom,
                // rate, EduCess, HgrEduCess, ChargeTo, realised main and sub, unrealised main and
                // sub, charge group, SBC, KKC.
                r = oDBEngine.GetFieldValue(" Config_ServTax ", " ServTax_CompanyID, ServTax_ExchangeSegmentID,ServTax_DateFrom,ServTax_Rate,ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo, ServTax_GnAcCodeRealised, ServTax_SbAcCodeRealised, ServTax_GnAcCodeUnRealised, ServTax_SbAcCodeUnRealised,ServTax_ChargeGroupID,ServTax_SBC,ServTax_KKC ", " ServTax_ID=" + ID, 14);
            }
            else
            {
                r = oDBEngine.GetFieldValue(" Config_ServTax ", " ServTax_CompanyID, ServTax_ExchangeSegmentID,ServTax_DateFrom,ServTax_Rate,ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo, ServTax_GnAcCodeRealised, ServTax_SbAcCodeRealised, ServTax_GnAcCodeUnRealised, ServTax_SbAcCodeUnRealised,ServTax_ChargeGroupID,ServTax_SBC,ServTax_KKC ", " ServTax_ID=" + ID, 14);
            }
            ddlsegment.ClientEnabled = false;
            ddlcmpname.Value = r[0, 0];
            ddlsegment.Value = r[0, 1].ToString().Trim();
            ddlcmpname.ClientEnabled = false;
            
            ddlrmainacc.Value = r[0, 7];//main account
            ddlrsubacc.Value = r[0, 8].Trim();

           // A sub-account other than "0" means one was saved. The list is bound for the main
           // account so that value can be shown, and displaysubclient shows the sub-account area.
           // Both scripts use the key "test", so only one is emitted.
           if (ddlrsubacc.Value != null && ddlrsubacc.Value.ToString() != "0")
            {
                FillSubAccount(ddlrmainacc.Value.ToString());
                Page.ClientScript.RegisterStartupScript(typeof(Page), "test", "<script>displaysubclient();</script>");
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(typeof(Page), "test", "<script>displaysubclientnot();</script>");
            }

            ddlunracc.Value = r[0, 9];//main account
            ddlunrsubacc.Value = r[0, 10].Trim();//Sunaccount
           
            // Same rule for the unrealised accounts, with displaytax or displaytaxnot registered
            // under the key "test1".
            if (ddlunrsubacc.Value != null && ddlunrsubacc.Value.ToString() != "0")
            {
                FillUnSubAccount(ddlunracc.Value.ToString());
                Page.ClientScript.RegisterStartupScript(typeof(Page), "test1", "<script>displaytax();</script>");
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(typeof(Page), "test1", "<script>displaytaxnot();</script>");
            }

            txtedurate.Text = r[0, 4];
            txttaxrate.Text = r[0, 3];
            txthigheredurate.Text = r[0, 5];


            // An empty stored date leaves the editor blank; otherwise Convert.ToDateTime parses
            // the text with the current culture.
            if (r[0, 2] != "")
            {
                Dateedit.Value = System.Convert.ToDateTime(r[0, 2]);
            }
            else
            {
                Dateedit.Value = null;
            }
            cmbcharge.SelectedValue = r[0, 6];

            // The group code is shown as the Master_ChargeGroup name with the code in brackets,
            // e.g. name Alpha and code G1 give "Alpha[G1]". The plain code goes into
            // txtGroup_hidden, and the save reads it from there.
            if (r[0, 11].ToString().Trim() == "")
            { txtGroup.Text = ""; }
            else
            {
                r1 = oDBEngine.GetFieldValue("Master_ChargeGroup", "(isnull(ChargeGroup_Name,''))+'[' + ChargeGroup_Code+']'as d", "ChargeGroup_Type='2'and ChargeGroup_Code='" + SqlEscape(r[0, 11]) + "'", 1);
                txtGroup.Text = r1[0, 0];
                txtGroup_hidden.Text = r[0, 11];
            }

            txtswachhbharat.Text = r[0, 12];
            TxtKBC.Text = r[0, 13];
        }
    }
    /// <summary>
    /// Saves the form: Session["KeyVal"] from ShowForm picks the update path when nonzero and the
    /// insert path when zero.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        int guserid;
        // Session["userid"] must hold integer text, or Convert.ToInt32 throws.
        guserid = Convert.ToInt32(HttpContext.Current.Session["userid"].ToString());
        createuser = HttpContext.Current.Session["userid"].ToString();
        // The modifying user and modify date are filled only in update mode; inserts leave them as
        // empty strings.
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            lastmodifyuser = Convert.ToString(HttpContext.Current.Session["userid"]);
        }
        else
        {
            lastmodifyuser = "";
        }
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            modifydate = oDBEngine.GetDate().ToString();

        }
        else
        {
            modifydate = "";
        }

        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            ddlsegment.Enabled = false;
            ddlunrsubacc.Enabled = false;
            ddlrsubacc.Enabled = false;
            // Throws when the segment box has no selected item, since SelectedItem is read without
            // a check.
            segment = ddlsegment.SelectedItem.Value.ToString();
           
            // Empty text or "0" in each account box is saved as an empty string rather than the
            // combo box value.
            if (ddlrmainacc.Text == "")
            { acc = ""; }
            else
            {
                if (ddlrmainacc.Text == "0")
                {
                    acc = "";
                }
                else
                {
                    acc = ddlrmainacc.SelectedItem.Value.ToString();
                }
            }


            if (ddlunracc.Text == "")
            { unacc = ""; }
            else
            {

                if (ddlunracc.Text == "0")
                {
                    unacc = "";
                }
                else
                {
                    unacc = ddlunracc.SelectedItem.Value.ToString();
                }
            }
            if (ddlrsubacc.Text == "")
            { reacc = ""; }
            else
            {
                if (ddlrsubacc.Text == "0")
                {
                    reacc = "";
                }
                else
                {
                    reacc = ddlrsubacc.SelectedItem.Value.ToString();
                }
            }
            if (ddlunrsubacc.Text == "")
            { unreacc = ""; }
            else
            {
                if (ddlunrsubacc.Text == "0")
                {
                    unreacc = "";
                }
                else
                {
                    unreacc = ddlunrsubacc.SelectedItem.Value.ToString();
                }
            }

            // An empty rate box becomes 0. Other text goes through Convert.ToDecimal with the
            // current culture and throws on non-numeric input, and the update path has no try, so
            // the exception leaves the handler.
            if (txtedurate.Text == "")
            { edurate = Convert.ToDecimal(0); }
            else { edurate = Convert.ToDecimal(txtedurate.Text.ToString()); }
            if (txthigheredurate.Text == "")
            { highedurate = Convert.ToDecimal(0); }
            else
            { highedurate = Convert.ToDecimal(txthigheredurate.Text.ToString()); }
            if (txttaxrate.Text == "")
            { taxrate = Convert.ToDecimal(0); }
            else { taxrate = Convert.ToDecimal(txttaxrate.Text.ToString()); }


            // The saved group comes from the hidden code, but only while the visible box has text,
            // so clearing the visible text clears the group.
            if (txtGroup.Text== "")
            {
                group = "";
            }
            else
            {
                group = txtGroup_hidden.Text.ToString();
            }

            if (txtswachhbharat.Text == "")
            { swachhbharat = Convert.ToDecimal(0); }
            else { swachhbharat = Convert.ToDecimal(txtswachhbharat.Text.ToString()); }
            if (TxtKBC.Text == "")
            { kisanbharat = Convert.ToDecimal(0); }
            else { kisanbharat = Convert.ToDecimal(TxtKBC.Text.ToString()); }
            //-------------------update statement for data----------------------//
            string strQuery = "ServTax_CompanyID='" + SqlEscape(Convert.ToString(ddlcmpname.SelectedItem.Value)) + "', ServTax_ExchangeSegmentID='" + SqlEscape(segment) + "',  ServTax_DateFrom='" + Dateedit.Date.ToString("yyyy-MM-dd") + "', ServTax_Rate=" + taxrate + ", " +
            "ServTax_EduCess=" + edurate + ", ServTax_HgrEduCess=" + highedurate + ", ServTax_ChargeTo='" + SqlEscape(cmbcharge.SelectedItem.Value) + "'," +
            " ServTax_GnAcCodeRealised='" + SqlEscape(acc) + "', ServTax_SbAcCodeRealised='" + SqlEscape(reacc) + "', ServTax_GnAcCodeUnRealised='" + SqlEscape(unacc) + "', ServTax_SbAcCodeUnRealised='" + SqlEscape(unreacc) + "'," +
            "  ServTax_ModifyUser='" + lastmodifyuser + "',ServTax_ModifyDateTime='" + modifydate + "',ServTax_ChargeGroupID='" + SqlEscape(group) + "',ServTax_SBC=" + swachhbharat + ",ServTax_KKC=" + kisanbharat;
                       

            // The log copy runs before the update, so Config_ServTax_Log gets the row's old values
            // with status 'U'; swapping the two calls would log the new values instead. The
            // strQuery SET list above writes the decimals with their default ToString and the date
            // as yyyy-MM-dd.
            oDBEngine.InsertDataFromAnotherTable("Config_ServTax_Log(ServTax_ID, ServTax_CompanyID, ServTax_ExchangeSegmentID, ServTax_ChargeGroupID, ServTax_DateFrom, ServTax_DateTo, ServTax_Rate, ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo,ServTax_GnAcCodeRealised,ServTax_SbAcCodeRealised,ServTax_GnAcCodeUnRealised,ServTax_SbAcCodeUnRealised,ServTax_CreateUser,ServTax_CreateDateTime,ServTax_ModifyUser,ServTax_ModifyDateTime,ServTax_status,ServTax_SBC,ServTax_KKC)",
                "Config_ServTax",
                "ServTax_ID, ServTax_CompanyID, ServTax_ExchangeSegmentID, ServTax_ChargeGroupID, ServTax_DateFrom, ServTax_DateTo, ServTax_Rate, ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo,ServTax_GnAcCodeRealised,ServTax_SbAcCodeRealised,ServTax_GnAcCodeUnRealised,ServTax_SbAcCodeUnRealised,ServTax_CreateUser,ServTax_CreateDateTime,ServTax_ModifyUser,ServTax_ModifyDateTime,'U',ServTax_SBC,ServTax_KKC",
                " ServTax_ID='" + Session["KeyVal"].ToString() + "'");
            
            // Applies the SET list to the row whose id is in Session["KeyVal"].
            oDBEngine.SetFieldValue("Config_ServTax", strQuery, " ServTax_ID='" + Session["KeyVal"].ToString() + "'");
            // winclose runs on the client once the update has finished.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>winclose();</script>");
        }
        else
       {
            // Any exception in the insert path ends up in the catch below and is shown in a client
            // alert.
            try
            {
            DataTable reslt;
            string found = "";
            // The duplicate check filters on the session segment and company, not on the combo box
            // values, plus the hidden charge group code.
            reslt = oDBEngine.GetDataTable("select ServTax_DateFrom from Config_ServTax where ServTax_ExchangeSegmentID='" + Session["Usersegid"].ToString() + "' and ServTax_CompanyID='" + Session["LastCompany"].ToString() + "' and ServTax_ChargeGroupID='" + SqlEscape(txtGroup_hidden.Text.ToString()) + "' ");
            for (int cm = 0; cm < reslt.Rows.Count; cm++)
            {
                // Dates are compared as text, so a row counts as a duplicate only when its stored
                // DateFrom and the picked date convert to the same string.
                if (reslt.Rows[cm]["ServTax_DateFrom"].ToString() == Convert.ToString(Dateedit.Value).ToString())
                {
                    found = "checked";
                    // On a duplicate the client ALERT function runs and no insert happens.
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>ALERT('');</script>");
                    break;
                }
            }
            if (found != "checked")
            {
                ddlsegment.Enabled = true;
                ddlunrsubacc.Enabled = true;
                ddlrsubacc.Enabled = true;
                
                // Uses the invariant culture, e.g. 3:05 PM becomes "03:05:00 PM" after the
                // MM/dd/yyyy date; the same text goes to the session and to TaxInsert.
                createdate = oDBEngine.GetDate().ToString("MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
                Session["cdate"] = createdate;
                string connectionString = ConfigurationSettings.AppSettings["DBConnectionDefault"];
                // The finally block closes the connection even when ExecuteNonQuery throws, and
                // the exception still reaches the outer catch.
                SqlConnection con = new SqlConnection(connectionString);
                try
                {
                    con.Open();
                    SqlCommand cmd = new SqlCommand("TaxInsert", con);
                    cmd.CommandType = CommandType.StoredProcedure;


                    // Each missing selection or empty box is sent as an empty string or a 0
                    // decimal, so TaxInsert always receives every parameter.
                    if (ddlcmpname.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@ServTax_CompanyID", ddlcmpname.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_CompanyID", "");
                    }

                    // This checks the item count, not the selection, so a list with items but no
                    // selected item throws here.
                    if (ddlsegment.Items.Count != 0)
                    {
                        cmd.Parameters.AddWithValue("@ServTax_ExchangeSegmentID", ddlsegment.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_ExchangeSegmentID", "");
                    }
                    if (txtGroup_hidden.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@ServTax_ChargeGroupID", txtGroup_hidden.Text.ToString());
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_ChargeGroupID", "");
                    }

                    if (txttaxrate.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@ServTax_Rate", Convert.ToDecimal(txttaxrate.Text.ToString()));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_Rate", Convert.ToDecimal("0"));
                    }

                    if (txtedurate.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@ServTax_EduCess", Convert.ToDecimal(txtedurate.Text.ToString()));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_EduCess", Convert.ToDecimal("0"));
                    }

                    if (txthigheredurate.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@ServTax_HgrEduCess", Convert.ToDecimal(txthigheredurate.Text.ToString()));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_HgrEduCess", Convert.ToDecimal("0"));  
                    }


                    // ChargeTo has no null check, unlike the fields around it.
                    cmd.Parameters.AddWithValue("@ServTax_ChargeTo", cmbcharge.SelectedItem.Value);
                    if (ddlrmainacc.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@ServTax_GnAcCodeRealised", ddlrmainacc.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_GnAcCodeRealised", "");
                    }
                    if (Dateedit.Value != null)
                    {
                        cmd.Parameters.AddWithValue("@ServTax_DateFrom", Dateedit.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_DateFrom", "");
                    }
                    if (ddlunracc.SelectedItem != null)
                    {
                        
                            cmd.Parameters.AddWithValue("@ServTax_GnAcCodeUnRealised", ddlunracc.SelectedItem.Value);
                        
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_GnAcCodeUnRealised", "");
                    }
                    if (ddlunrsubacc.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@ServTax_SbAcCodeUnRealised", ddlunrsubacc.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_SbAcCodeUnRealised", "");
                    }
                    if (ddlrsubacc.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@ServTax_SbAcCodeRealised", ddlrsubacc.SelectedItem.Value);
                    }

                    else
                    {
                        cmd.Parameters.AddWithValue("@ServTax_SbAcCodeRealised", "");
                    }
                    cmd.Parameters.AddWithValue("@ServTax_CreateUser", createuser);
                    cmd.Parameters.AddWithValue("@ServTax_CreateDateTime", createdate);
                    // In the insert path lastmodifyuser is "", so it becomes "0" and TaxInsert
                    // gets 0 as the modifying user.
                    if (lastmodifyuser == "")
                    {
                        lastmodifyuser = "0";
                    }
                    cmd.Parameters.AddWithValue("@ServTax_ModifyUser", Convert.ToInt32(lastmodifyuser));


                   
                    if (txtswachhbharat.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@SwaccBharat_Rate", Convert.ToDecimal(txtswachhbharat.Text.ToString()));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SwaccBharat_Rate", Convert.ToDecimal("0"));
                    }

                    if (TxtKBC.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@KisanBharat_Rate", Convert.ToDecimal(TxtKBC.Text.ToString()));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@KisanBharat_Rate", Convert.ToDecimal("0"));
                    }




                    
                    // Parameters are matched by name, so the order they were added in does not
                    // matter to TaxInsert.
                    cmd.ExecuteNonQuery();
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>winclose();</script>");
                }
                finally
                {
                    con.Close();
                }
            }
            }
            catch (Exception ex)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript3", "<script>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
            }
        }
    }
    #region Callback Events
    /// <summary>
    /// Expects "Command~value", e.g. "AccRel~1001" looks up account 1001 and answers "AccRel~Y"
    /// when its SubLedgerType is "Custom". An argument without "~" throws when s[1] is read, and
    /// every branch stores s[1] in Session["Key"].
    /// </summary>
    void System.Web.UI.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        String[] s;
        String strPageDtls = eventArgument.ToString();
        char[] spearator = { '~' };
        s = strPageDtls.Split(spearator);
        if (s[0] == "AccRel")
        {
            Session["Key"] = s[1].ToString();
            DT = oDBEngine.GetDataTable(" Master_MainAccount ", "MainAccount_SubLedgerType", "MainAccount_AccountCode='" + SqlEscape(s[1]) + "'");
            if (DT.Rows.Count > 0)
            {
                // Any other ledger type answers N; when the account is not found, data stays
                // unset.
                if (DT.Rows[0]["MainAccount_SubLedgerType"].ToString() == "Custom")
                {
                    data = "AccRel" + '~' + "Y";
                }
                else
                {
                    data = "AccRel" + '~' + "N";
                }
            }
        } 
        // Same lookup for the unrealised account, answering with the "AccUnRel" prefix.
        if (s[0] == "AccUnRel")
        {
            Session["Key"] = s[1].ToString();
            DT = oDBEngine.GetDataTable(" Master_MainAccount ", "MainAccount_SubLedgerType", " MainAccount_AccountCode='" + SqlEscape(s[1]) + "'");
            if (DT.Rows.Count > 0)
            {
                if (DT.Rows[0]["MainAccount_SubLedgerType"].ToString() == "Custom")
                {
                    data = "AccUnRel" + '~' + "Y";
                }
                else
                {
                    data = "AccUnRel" + '~' + "N";
                }
            }
        }
        // s[1] is a company id. Session segments "9" and "10" check tbl_master_companyDp and all
        // others check tbl_master_companyExchange, and any matching row answers Y.
        if (s[0] == "Segment")
        {
            Session["Key"] = s[1].ToString();

            if (Session["userlastsegment"].ToString() == "9" || Session["userlastsegment"].ToString() == "10")
            {
                DT = oDBEngine.GetDataTable("tbl_master_companyDp", "dp_dpid", "dp_companyId='" + SqlEscape(s[1]) + "'");
            }
            else
            {
                DT = oDBEngine.GetDataTable("tbl_master_companyExchange", "exch_segmentId", " exch_compId='" + SqlEscape(s[1]) + "'");
            }

            if (DT.Rows.Count > 0)
            {
                data = "Segment" + '~' + "Y";
            }
            else
            {
                data = "Segment" + '~' + "N";
            }

        }

    }

    #endregion
    /// <summary>
    /// Returns null to the client when the command matched no branch or the account lookup found no
    /// row.
    /// </summary>
    string System.Web.UI.ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }
}
