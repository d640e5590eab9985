/*
 * Maintains one service-tax configuration row per request, either filling a blank form to add a
 * row or loading an existing row by its numeric id to edit it. ShowForm runs on the first load and
 * records the mode in Session["KeyVal"]: 0 for add, or the row id for edit. Button1_Click later
 * reads that value to choose between an update and an insert. In edit mode, the current row is
 * first copied to a log table and then overwritten. In add mode, a duplicate start date is checked
 * first and then a stored procedure is called. Client callbacks, tagged by a prefix before '~',
 * ask whether an account uses custom sub-ledgers or whether a company has segments, and the answer
 * is returned through the shared data field.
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
using EntityLayer.CommonELS;
using System.Data.SqlClient;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxGridView;


public partial class management_tax : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Reused by RaiseCallbackEvent to hold each lookup result; Button1_Click declares its own
    /// local table with the same name.
    /// </summary>
    System.Data.DataTable DT = new System.Data.DataTable();
    /// <summary>
    /// Built with the default connection string from app settings, and used for every query on this
    /// page except the stored-procedure insert.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Stays 0 unless ShowForm parses a numeric id from the query string.
    /// </summary>
    int ID;
    /// <summary>
    /// Reply text for the client callback, set by RaiseCallbackEvent and returned by
    /// GetCallbackResult on the same page instance. It stays null when the tag is unknown or a
    /// lookup finds no row.
    /// </summary>
    string data;

    string ar2;
    string ar1;
    string lastSegment;
    /// <summary>
    /// Holds the charge-group display text that ShowForm looks up for an existing row.
    /// </summary>
    string[,] r1;
    string createdate;
    string createuser;
    string lastmodifyuser;
    string modifydate;
    string group;

    string segment;
    string reacc;
    string unreacc;

    string ledgertype;
    string acc;
    string unacc;
    /// <summary>
    /// Rates read from the text boxes in update mode; a blank box becomes 0.
    /// </summary>
    decimal edurate, highedurate, taxrate, swachhbharat, kisanbharat;
    protected void Page_Load(object sender, EventArgs e)
    {
        // The select command is set on every request, before the unrealised-account dropdown is
        // bound, so the list is rebuilt on postbacks too.
        AccessDataSourceaccount.SelectCommand = "SELECT MainAccount_Name,MainAccount_AccountCode FROM [Master_MainAccount]";

        ddlunracc.DataBind();

        // Session["userlastsegment"] must be present; ToString throws if it is missing.
        lastSegment = Session["userlastsegment"].ToString();
        if (!IsPostBack)
        {
            // Only the first load fills the form, so values posted back by the user are not
            // overwritten by database values.
            ShowForm();
            txtGroup.Attributes.Add("onkeyup", "CallAjax(this,'GroupHrchyCH',event)");
            // When the user's segment is "3", the charge-group box and its label are disabled; any
            // other value enables them.
            if (Session["userlastsegment"].ToString() == "3")
            {
                txtGroup.Enabled=false;
                lbl6.Enabled=false;
            }
            else
            {
                txtGroup.Enabled = true;
                lbl6.Enabled = true;

            }
         
        }


        string script = "";
        // Passes the user's segment id to the client function Valueseg once the page has loaded.
        script = "<script language='javascript'>Valueseg" +
               "('" + lastSegment + "');</script>";

        ClientScript.RegisterStartupScript(this.GetType(), "JScript", script);
        // Builds the browser call that posts arg to RaiseCallbackEvent and hands the string from
        // GetCallbackResult to the client function ReceiveServerData.
        String cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript = "function CallServer(arg, context)" + "{ " + cbReference + ";}";

        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);

        // Exposes the segment id to client script through a hidden field.
        hdType.Value = (Session["userlastsegment"]).ToString();


        // The onclick returns the result of textValidation(), so a false result stops the postback
        // before Button1_Click runs.
        Button1.Attributes.Add("Onclick", "Javascript:return textValidation();");


    }



    /// <summary>
    /// DevExpress combo-box callback for the realised sub-account list; e.Parameter carries the
    /// chosen main account code.
    /// </summary>
    protected void ddlrsubacc_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {
        FillSubAccount(e.Parameter);
    }

    protected void FillSubAccount(string account)
    {
        // With no account code, the list is left unbound and keeps whatever items it already had.
        if (string.IsNullOrEmpty(account))
            return;
 
        // The first select parameter of the shared sub-account data source takes the main account
        // code before binding. The unrealised list uses the same source, so whichever fill runs
        // last sets the value.
        AccessDataSourceSubAcc.SelectParameters[0].DefaultValue = account;
        ddlrsubacc.DataBind();
       
    }


    /// <summary>
    /// Callback for the unrealised sub-account list; it works the same way as the realised one but
    /// binds ddlunrsubacc.
    /// </summary>
    protected void ddlunrsubacc_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {

        FillUnSubAccount(e.Parameter);
    
    }
    
    protected void FillUnSubAccount(string account)
    {
        if (string.IsNullOrEmpty(account))
            return;

        AccessDataSourceSubAcc.SelectParameters[0].DefaultValue = account;
        ddlunrsubacc.DataBind();

    }

    /// <summary>
    /// Doubles each single quote so the text can sit inside a quoted SQL literal. For example,
    /// O'Neil becomes O''Neil. A null value becomes an empty string.
    /// </summary>
    private static string EscapeSql(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    // procedure to fill data 

    private void ShowForm()
    {
      
        // The id query value decides the mode: any value containing "ADD" opens a blank form, and
        // anything else must parse as an integer row id.
        string Id = Request.QueryString["id"].ToString();

        if (Request.QueryString["id"].Contains("ADD"))
        {
            ddlcmpname.Value = (Session["LastCompany"]).ToString();
            string[,] a1;
            // Looks up the name of the user's current segment. A first cell of "n" is treated as
            // no match, and the segment box is then left unchanged.
            a1 = oDBEngine.GetFieldValue("tbl_master_segment", "seg_name", " seg_id='" + EscapeSql(System.Web.HttpContext.Current.Session["userlastsegment"]) + "'", 1);
            if (a1[0, 0] != "n")
            { ddlsegment.Text = a1[0, 0]; }

            // Company and segment are shown but cannot be changed on the client in either mode.
            ddlcmpname.ClientEnabled = false;
            ddlsegment.ClientEnabled = false;
            // Puts a placeholder item at index 0 of both main-account lists.
            ddlunracc.Items.Insert(0, new ListEditItem("--Select --"));
            ddlunracc.Value = "--Select Account--";

            ddlrmainacc.Items.Insert(0, new ListEditItem("--Select --"));
            ddlrmainacc.Value = "--Select Account--";

             
                ddlcmpname.SelectedIndex.Equals(0);

                txttaxrate.Text = "";
                txtedurate.Text = "";
                txthigheredurate.Text = "";
                
                Dateedit.Value = null;
            
            // A KeyVal of 0 tells Button1_Click to insert a new row instead of updating one.
            HttpContext.Current.Session["KeyVal"]=0;
        }
        else
        {
            string[,] Ds;

            // The start date cannot be edited on an existing row.
            Dateedit.Enabled = false;
            if (Request.QueryString["id"] != null)
            {
                ID = int.Parse(Request.QueryString["id"]);
                // Storing the id in the session keeps it available for Button1_Click on the
                // postback, where the page fields start fresh.
                HttpContext.Current.Session["KeyVal"] = ID;
            }

            if (ID != 0)
            {
               // Reads the 14 listed columns of the row. The indexes used below follow this column
               // order: 0 company, 1 segment, 2 start date, 3 rate, 4 edu cess, 5 higher edu cess,
               // 6 charge-to, 7 to 10 realised and unrealised account codes, 11 charge group, 12
               // SBC, 13 KKC.
               Ds= oDBEngine.GetFieldValue
                    (
                        " Config_ServTax ",
                        " ServTax_CompanyID, ServTax_ExchangeSegmentID,ServTax_DateFrom,ServTax_Rate,ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo, ServTax_GnAcCodeRealised, ServTax_SbAcCodeRealised, ServTax_GnAcCodeUnRealised, ServTax_SbAcCodeUnRealised,ServTax_ChargeGroupID,ServTax_SBC,ServTax_KKC ",
                        " ServTax_ID=" + ID,
                        14
                    );
            }
            else
            {
                Ds = oDBEngine.GetFieldValue
                  (
                      " Config_ServTax ",
                      " ServTax_CompanyID, ServTax_ExchangeSegmentID,ServTax_DateFrom,ServTax_Rate,ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo, ServTax_GnAcCodeRealised, ServTax_SbAcCodeRealised, ServTax_GnAcCodeUnRealised, ServTax_SbAcCodeUnRealised,ServTax_ChargeGroupID,ServTax_SBC,ServTax_KKC ",
                      " ServTax_ID=" + ID,
                      14
                  );
            }

            ddlsegment.ClientEnabled = false;
            ddlcmpname.Value = (Ds[0, 0]);
            ddlsegment.Value = Ds[0, 1].Trim();
            ddlcmpname.ClientEnabled = false;
            ddlrmainacc.Value = (Ds[0, 7]);

            // Sets the saved sub-account code before the list is filled, so binding can match the
            // selected value.
            ddlrsubacc.Value = (Ds[0, 8]).Trim();

            // A sub-account code of "0" means none. In that case the list is not filled, and
            // displaysubclientnot runs on the client instead of displaysubclient.
            if ((ddlrsubacc.Value != null) && (ddlrsubacc.Value.ToString() != "0"))
            {
                FillSubAccount(ddlrmainacc.Value.ToString());
                // The script key "test" allows only one of the two realised-side scripts to be
                // registered; "test1" does the same for the unrealised side.
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "test", "<script>displaysubclient();</script>");
            }

            else
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "test", "<script>displaysubclientnot();</script>");
 
            }
            ddlunracc.Value = (Ds[0, 9]);

            ddlunrsubacc.Value = (Ds[0, 10]).Trim();


            if ((ddlunrsubacc.Value != null) && (ddlunrsubacc.Value.ToString() != "0"))
            {
                FillUnSubAccount(ddlunracc.Value.ToString());
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "test1", "<script>displaytax();</script>");
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "test1", "<script>displaytaxnot();</script>");
            }


            txtedurate.Text = Ds[0, 4];
            txttaxrate.Text = Ds[0, 3];

            txthigheredurate.Text = Ds[0, 5];
            // An empty start date leaves the date editor blank instead of failing in
            // Convert.ToDateTime.
            if (Ds[0, 2] != "")
            {
                Dateedit.Value = Convert.ToDateTime(Ds[0, 2]);
            }
            else
            {
                Dateedit.Value = null;
            }

            cmbcharge.SelectedValue = Ds[0, 6];
            if (Ds[0, 11].ToString().Trim() == "")
            {
                txtGroup.Text = "";
            }
            else
            {

                // Builds the display text as Name[Code], for example Brokerage[BRK], taking the
                // name from charge groups of type '2' that match the stored code.
                r1 = oDBEngine.GetFieldValue("Master_ChargeGroup", "(isnull(ChargeGroup_Name,''))+'[' + ChargeGroup_Code+']'as d", "ChargeGroup_Type='2'and ChargeGroup_Code='" + EscapeSql(Ds[0, 11]) + "'", 1);

                txtGroup.Text = r1[0, 0];
                // The visible box shows Name[Code] while the hidden box keeps the bare code.
                // Saving reads the code from the hidden box.
                txtGroup_hidden.Text = Ds[0, 11];

            }
            txtswachhbharat.Text=Ds[0,12];
            TxtKBC.Text = Ds[0, 13];


        }


    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        // Session["userid"] must be a number; it becomes the create user and, in update mode, the
        // modify user.
        int a = Convert.ToInt32(HttpContext.Current.Session["userid"].ToString());
        createuser = HttpContext.Current.Session["userid"].ToString();


        // KeyVal is read three times below. A non-zero value marks update mode and fills the
        // modify user and date; 0 leaves both empty for an insert.
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            lastmodifyuser = HttpContext.Current.Session["userid"].ToString();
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

        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)//////**********************UPDATE MODE*********************/////////
        {
            ddlsegment.Enabled=false;
            ddlunrsubacc.Enabled = false;
            ddlrsubacc.Enabled = false;
            segment = ddlsegment.SelectedItem.Value.ToString();
            // Main-account text that is empty or "0" is stored as an empty code; otherwise the
            // selected item's value is used. The same rule applies to the three account lists
            // below.
            if (ddlrmainacc.Text == "")
            {
                acc = "";
            }
            else if (ddlrmainacc.Text == "0")
            {
                acc = "";
            }
            else
            {
                acc = (ddlrmainacc.SelectedItem.Value.ToString());
            }
             

            if (ddlunracc.Text == "")
            {
                unacc = "";
            }
            
            else if (ddlunracc.Text == "0")
            {
                unacc = "";
            }
            else
            {
                unacc = (ddlunracc.SelectedItem.Value.ToString());
            }
            if (ddlrsubacc.Text == "")
            {
                reacc = "";
            }
          
            else if (ddlrsubacc.Text == "0")
            {
                reacc = "";
            }
            else
            {
                reacc = (ddlrsubacc.SelectedItem.Value.ToString());
            }

            if (ddlunrsubacc.Text == "")
            {
                unreacc = "";
            }
           
            else if (ddlunrsubacc.Text == "0")
            {
                unreacc = "";
            }
            else
            {
                unreacc = (ddlunrsubacc.SelectedItem.Value.ToString());
            }


            if (txtedurate.Text == "")
            {
                edurate = 0;
            }
            else
            {
                edurate = Convert.ToDecimal(txtedurate.Text.ToString());
            }

            if (txthigheredurate.Text == "")
            {
                highedurate = 0;
            }
            else
            {
                highedurate = Convert.ToDecimal(txthigheredurate.Text.ToString());
            }

            if (txttaxrate.Text == "")
            {
                taxrate = 0;
            }
            else
            {
                taxrate = Convert.ToDecimal(txttaxrate.Text.ToString());
            }

            // A non-empty display box means a group was picked, so the code is taken from the
            // hidden box and not from the Name[Code] text.
            if (txtGroup.Text == "")
            {
                group = "";
            }
            else
            {
                group = txtGroup_hidden.Text.ToString();
            }

            if (txtswachhbharat.Text == "")
            {
                swachhbharat = 0;
            }
            else
            {
                swachhbharat = Convert.ToDecimal(txtswachhbharat.Text.ToString());
            }
            if (TxtKBC.Text == "")
            {
                kisanbharat = 0;
            }
            else
            {
                kisanbharat = Convert.ToDecimal(TxtKBC.Text.ToString());
            }


            // Builds the SET clause for the update. Text values are quoted and passed through
            // EscapeSql, rates are written unquoted as numbers, and the start date uses
            // yyyy-MM-dd. For example, a rate of 14.5 produces ServTax_Rate=14.5.
            string Str = "ServTax_CompanyID='" + EscapeSql(ddlcmpname.SelectedItem.Value) + "', " +
                "ServTax_ExchangeSegmentID='" + EscapeSql(segment) + "'," +
                "  ServTax_DateFrom='" + Dateedit.Date.ToString("yyyy-MM-dd") + "', " +
                "ServTax_Rate=" + taxrate + ", " +
                "ServTax_EduCess=" + edurate + ", " +
                "ServTax_HgrEduCess=" + highedurate + ", " +
                "ServTax_ChargeTo='" + EscapeSql(cmbcharge.SelectedItem.Value) + "', " +
                "ServTax_GnAcCodeRealised='" + EscapeSql(acc) + "', " +
                "ServTax_SbAcCodeRealised='" + EscapeSql(reacc) + "', " +
                "ServTax_GnAcCodeUnRealised='" + EscapeSql(unacc) + "', " +
                "ServTax_SbAcCodeUnRealised='" + EscapeSql(unreacc) + "'," +
                "ServTax_ModifyUser='" + EscapeSql(lastmodifyuser) + "'," +
                "ServTax_ModifyDateTime='" + EscapeSql(modifydate) + "'," +
                "ServTax_ChargeGroupID='" + EscapeSql(group) + "'," +
                "ServTax_SBC=" + swachhbharat + "," +
                "ServTax_KKC=" + kisanbharat + "";
           

            // Copies the row as it is now into Config_ServTax_Log, with the literal status 'U',
            // before the update runs. Because this happens first, the log keeps the old values;
            // doing it after SetFieldValue would log the new ones.
            oDBEngine.InsertDataFromAnotherTable("Config_ServTax_Log(ServTax_ID, ServTax_CompanyID, ServTax_ExchangeSegmentID, ServTax_ChargeGroupID, ServTax_DateFrom, ServTax_DateTo, ServTax_Rate, ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo,ServTax_GnAcCodeRealised,ServTax_SbAcCodeRealised,ServTax_GnAcCodeUnRealised,ServTax_SbAcCodeUnRealised,ServTax_CreateUser,ServTax_CreateDateTime,ServTax_ModifyUser,ServTax_ModifyDateTime,ServTax_status,ServTax_SBC,ServTax_KKC)", "Config_ServTax",
                                                 "ServTax_ID, ServTax_CompanyID, ServTax_ExchangeSegmentID, ServTax_ChargeGroupID, ServTax_DateFrom, ServTax_DateTo, ServTax_Rate, ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo,ServTax_GnAcCodeRealised,"
                                                 +
                                                 "ServTax_SbAcCodeRealised,ServTax_GnAcCodeUnRealised,ServTax_SbAcCodeUnRealised,ServTax_CreateUser,ServTax_CreateDateTime,ServTax_ModifyUser,ServTax_ModifyDateTime,'U',ServTax_SBC,ServTax_KKC", " ServTax_ID='" +
                                                 HttpContext.Current.Session["KeyVal"].ToString() + "'");
            // Overwrites the row whose id is held in KeyVal, using the SET clause built above.
            oDBEngine.SetFieldValue("Config_ServTax",
            Str,
            " ServTax_ID='" + HttpContext.Current.Session["KeyVal"].ToString() + "'"
            );

            // Runs the client function winclose once the update has been issued.
            ClientScript.RegisterStartupScript(GetType(), "JScript2", "<script>winclose();</script>");
        }

        else if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) == 0)//////*************************ADD MODE*******************////
        {
            try
            {

                string data = "";

                // Gets the start dates already stored for the session's segment, the last company
                // and the chosen charge group, so a repeated start date can be caught before
                // inserting.
                data = "select ServTax_DateFrom from Config_ServTax where ServTax_ExchangeSegmentID='" + EscapeSql(Session["Usersegid"].ToString()) + "' and ServTax_CompanyID='" + EscapeSql(Session["LastCompany"].ToString()) + "' and ServTax_ChargeGroupID='" + EscapeSql(txtGroup_hidden.Text.ToString()) + "' ";
              
                DataTable DT = new DataTable();
                DT = oDBEngine.GetDataTable(data);

                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    // Compares the stored date and the editor value as strings; the first match
                    // sets the flag and stops the loop.
                    if (DT.Rows[i]["ServTax_DateFrom"].ToString() == (System.Convert.ToString(Dateedit.Value)).ToString())
                    {
                        // The local data string is reused as a flag: "checked" means a duplicate
                        // was found and the insert is skipped.
                        data = "checked";

                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>ALERT('');</script>");
                        break;
                    }

                }


                if (data != "checked")
                {
                    ddlsegment.Enabled = true;
                    ddlrsubacc.Enabled = true;
                    ddlunrsubacc.Enabled = true;

                    // The creation time is formatted with the invariant culture, for example
                    // 03/07/2024 02:05:09 PM, and the same text is also saved in Session["cdate"].
                    createdate = oDBEngine.GetDate().ToString("MM/dd/yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);



                    Session["cdate"] = createdate;

                    string strConn = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];

                    using (SqlConnection connection = new SqlConnection(strConn))
                    {
                    connection.Open();



                    // The TaxInsert stored procedure receives every value as a named parameter;
                    // the using blocks close the command and connection when they finish.
                    using (SqlCommand TaxInsert = new SqlCommand("TaxInsert", connection))
                    {
                    TaxInsert.CommandType = CommandType.StoredProcedure;

                    // Values that are missing are sent as empty strings, and blank rate boxes are
                    // sent as 0, so every parameter is always supplied.
                    if (ddlcmpname.SelectedItem != null)
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_CompanyID", ddlcmpname.SelectedItem.Value);
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_CompanyID", "");
                    }

                    // The segment check tests whether the list has items, not whether an item is
                    // selected.
                    if (ddlsegment.Items.Count != 0)
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_ExchangeSegmentID", ddlsegment.SelectedItem.Value);
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_ExchangeSegmentID", "");
                    }

                    if (txtGroup_hidden.Text != "")
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_ChargeGroupID", txtGroup_hidden.Text.ToString());
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_ChargeGroupID", "");
                    }

                    if (txttaxrate.Text != "")
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_Rate", Convert.ToDecimal(txttaxrate.Text.ToString()));
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_Rate", Convert.ToDecimal("0"));
                    }


                    if (txtedurate.Text != "")
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_EduCess", Convert.ToDecimal(txtedurate.Text.ToString()));
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_EduCess", Convert.ToDecimal("0"));
                    }

                    if (txthigheredurate.Text != "")
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_HgrEduCess", Convert.ToDecimal(txthigheredurate.Text.ToString()));
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_HgrEduCess", Convert.ToDecimal("0"));
                    }


                    TaxInsert.Parameters.AddWithValue("@ServTax_ChargeTo", cmbcharge.SelectedItem.Value);
                    if (ddlrmainacc.SelectedItem != null)
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_GnAcCodeRealised", ddlrmainacc.SelectedItem.Value);
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_GnAcCodeRealised", "");
                    }


                    if (Dateedit.Value != null)
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_DateFrom", Dateedit.Value);
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_DateFrom", "");
                    }



                    if (ddlunracc.SelectedItem != null)
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_GnAcCodeUnRealised", ddlunracc.SelectedItem.Value);
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_GnAcCodeUnRealised", "");
                    }


                    if (ddlunrsubacc.SelectedItem != null)
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_SbAcCodeUnRealised", ddlunrsubacc.SelectedItem.Value);
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_SbAcCodeUnRealised", "");
                    }

                    if (ddlrsubacc.SelectedItem != null)
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_SbAcCodeRealised", ddlrsubacc.SelectedItem.Value);
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@ServTax_SbAcCodeRealised", "");
                    }





                    TaxInsert.Parameters.AddWithValue("@ServTax_CreateUser", createuser);

                    TaxInsert.Parameters.AddWithValue("@ServTax_CreateDateTime", createdate);

                    // In add mode lastmodifyuser is "", so it is set to "0" and sent as the
                    // integer 0.
                    if (lastmodifyuser == "")
                    {
                        lastmodifyuser = "0";
                    }
                    TaxInsert.Parameters.AddWithValue("@ServTax_ModifyUser", Convert.ToInt32(lastmodifyuser));

                    if (txtswachhbharat.Text != "")
                    {
                        TaxInsert.Parameters.AddWithValue("@SwaccBharat_Rate", Convert.ToDecimal(txtswachhbharat.Text.ToString()));
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@SwaccBharat_Rate", Convert.ToDecimal("0"));
                    }
                    if (TxtKBC.Text != "")
                    {
                        TaxInsert.Parameters.AddWithValue("@KisanBharat_Rate", Convert.ToDecimal(TxtKBC.Text.ToString()));
                    }
                    else
                    {
                        TaxInsert.Parameters.AddWithValue("@KisanBharat_Rate", Convert.ToDecimal("0"));
                    }



                    TaxInsert.ExecuteNonQuery();
                    // Runs the client function winclose only after the insert succeeds; a
                    // duplicate date skips this step.
                    ClientScript.RegisterStartupScript(GetType(), "JScript2", "<script>winclose();</script>");
                    }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception in the add path is shown in a browser alert.
                // JavaScriptStringEncode escapes quotes and line breaks in the message so the
                // script stays valid.
                ClientScript.RegisterStartupScript(GetType(), "JScript3", "<script>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
            }
        }

    }


    /// <summary>
    /// The argument has the form Tag~value, such as AccRel~1001. A missing '~' makes index 1 throw.
    /// An unknown tag leaves data unset.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(String eventArgument)
    {

        string s = eventArgument.ToString();
        String[] strSplitArr;
        char[] splitter = { '~' };
        strSplitArr = eventArgument.Split(splitter);

        if (strSplitArr[0] == "AccRel")
        {
            // Each branch keeps the value it was sent in Session["Key"].
            Session["Key"] = strSplitArr[1].ToString();
            DT = oDBEngine.GetDataTable(" Master_MainAccount ", "MainAccount_SubLedgerType", "MainAccount_AccountCode='" + EscapeSql(strSplitArr[1]) + "'");
            if (DT.Rows.Count > 0)
            {
                // The reply is AccRel~Y when the account's sub-ledger type is exactly "Custom",
                // otherwise AccRel~N. No reply is set when the account is not found.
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
        // The same lookup as AccRel, with the reply tagged AccUnRel for the unrealised account.
        if (strSplitArr[0] == "AccUnRel")
        {
            Session["Key"] = strSplitArr[1].ToString();
            DT = oDBEngine.GetDataTable(" Master_MainAccount ", "MainAccount_SubLedgerType", " MainAccount_AccountCode='" + EscapeSql(strSplitArr[1]) + "'");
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

        if (strSplitArr[0] == "Segment")
        {
            Session["Key"] = strSplitArr[1].ToString();
            // For user segments "9" and "10" the company's DP rows are checked; for any other
            // segment its exchange-segment rows are checked.
            if (Session["userlastsegment"].ToString() == "9" || Session["userlastsegment"].ToString() == "10")
            {
                DT = oDBEngine.GetDataTable("tbl_master_companyDp", "dp_dpid", "dp_companyId='" + EscapeSql(strSplitArr[1]) + "'");
            }
            else
            {
                DT = oDBEngine.GetDataTable("tbl_master_companyExchange", "exch_segmentId", " exch_compId='" + EscapeSql(strSplitArr[1]) + "'");
            }
            // Any matching row gives Segment~Y, and none gives Segment~N.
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

    /// <summary>
    /// Returns the reply set by RaiseCallbackEvent earlier in the same callback request.
    /// </summary>
    string ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }
}
