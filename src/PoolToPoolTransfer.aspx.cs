/*
 * Screens and posts pool-to-pool stock transfers between the settlement pool accounts of the
 * current company. On first load it fills the transfer date, the source settlement and both
 * exchange lists from session values, then loads the pool accounts for each selected exchange.
 * BtnChk_Click repeats that rebinding when either exchange changes. The screen button runs the
 * delivery-processing report through Procedure and shows its rows in GrdPoolToPool, whose rows
 * carry client-side handlers for row colouring and quantity checks. Either processing button then
 * turns the checked grid rows into an XML table of transfer legs and posts it to
 * Process_PoolToPool.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Data.SqlTypes;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;

public partial class management_PoolToPoolTransfer : System.Web.UI.Page
{
    /// <summary>
    /// Assigned by Procedure and InsertProcedure; GridBind works on its own local variable filled
    /// from Procedure's return value.
    /// </summary>
    DataSet ds = new DataSet();
    Converter.Converter oconverter = new Converter.Converter();
    /// <summary>
    /// DB helper built from the DBConnectionDefault app setting and used for the inline table
    /// queries on this page.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    #region  Page Load Event "

    protected void Page_Load(object sender, System.EventArgs e)
    {

        // A null user id means the session has ended, so the client SignOff script is queued and
        // nothing else on the page is bound.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }
        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");
            DtTransferDate.EditFormatString = oconverter.GetDateFormat("Date");
            // Passing the server date through ToShortDateString and back drops the time part, so
            // the picker starts at midnight of the database server's current day.
            DtTransferDate.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
            // The order matters: each exchange list must be bound and selected before
            // SourceAccountFetch or TargetAccountFetch reads its SelectedItem.
            SettlementBind();
            // "FirstTime" selects the user's own segment. If Session["usersegid"] is not among the
            // listed ids, FindByValue returns null and setting Selected throws.
            BindSourceExchange("FirstTime");
            BindTargetExchange();
            SourceAccountFetch();
            TargetAccountFetch();
        }
    }

    #endregion

    /// <summary>
    /// Escapes a value for use inside a quoted SQL literal
    /// </summary>
    private static string SqlQuote(string value)
    {
        // Doubling single quotes keeps a value inside a '...' SQL literal, for example O'Neil
        // becomes O''Neil. A null value is returned as null.
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// SettlementBind
    /// </summary>
    public void SettlementBind()
    {
        DataTable dt = new DataTable();
        // Session LastSettNo is read as a 7-character number followed by a 1-character suffix, so
        // "1234567N" matches number "1234567" and suffix "N". A shorter value throws in Substring.
        // Column 0 adds the start date as DD-Mon-YY for display, and column 1 is the bare number
        // plus suffix.
        dt = oDBEngine.GetDataTable("Master_Settlements ", "RTRIM(settlements_Number)+RTRIM(settlements_TypeSuffix)" + "+'  ' + REPLACE(CONVERT(VARCHAR(9), settlements_StartDateTime, 6), ' ', '-') AS [DD-Mon-YY],RTRIM(settlements_Number)+RTRIM(settlements_TypeSuffix)",
            "settlements_exchangesegmentid='" + SqlQuote(HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim()) + "' and  Settlements_FinYear='" + SqlQuote(HttpContext.Current.Session["LastFinYear"].ToString().Trim()) + "' and RTRIM(settlements_Number)='" + SqlQuote(Session["LastSettNo"].ToString().Substring(0, 7).ToString().Trim()) + "' and RTRIM(settlements_TypeSuffix)='" + SqlQuote(Session["LastSettNo"].ToString().Substring(7, 1).ToString().Trim()) + "'");
        // When no settlement matches, both boxes keep whatever text they already had.
        if (dt.Rows.Count > 0)
        {
            this.txtSourceSettNo.Text = dt.Rows[0][0].ToString().Trim();
            this.txtSourceSettNo_hidden.Text = dt.Rows[0][1].ToString().Trim();
        }
    }

    /// <summary>
    /// BindSourceExchange
    /// </summary>
    /// <param name="Time"></param>
    public void BindSourceExchange(string Time)
    {
        // The current value is captured before clearing, so a rebind after a target change can
        // restore it.
        string selected = DdlSourceExchange.SelectedValue;
        DdlSourceExchange.Items.Clear();
        DataTable dt = new DataTable();
        // Both branches issue the same query, so the state of the target list has no effect on the
        // result.
        if (DdlTargetExchange.SelectedItem == null)
        {
            // Only CM-segment rows of the session company are returned. Exchange ids other than
            // the three listed get a null display name.
            dt = oDBEngine.GetDataTable("TBL_MASTER_COMPANYEXCHANGE", "distinct Case When exch_exchid='EXN0000002' Then 'NSE' When exch_exchid='EXB0000001' Then 'ZALVITRO' When exch_exchid='EXC0000001' Then 'CSE' Else null End as ExchangeSegmentName,exch_internalid as Internalid", " EXCH_SEGMENTID='CM' and Exch_Compid='" + SqlQuote(Session["LastCompany"].ToString()) + "'");
        }
        else
        {
            dt = oDBEngine.GetDataTable("TBL_MASTER_COMPANYEXCHANGE", "distinct Case When exch_exchid='EXN0000002' Then 'NSE' When exch_exchid='EXB0000001' Then 'ZALVITRO' When exch_exchid='EXC0000001' Then 'CSE' Else null End as ExchangeSegmentName,exch_internalid as Internalid", " EXCH_SEGMENTID='CM' and Exch_Compid='" + SqlQuote(Session["LastCompany"].ToString()) + "'");
        }
        // With no rows the list stays empty, and the later SelectedItem reads in
        // SourceAccountFetch would be null.
        if (dt.Rows.Count > 0)
        {
            DdlSourceExchange.DataSource = dt;
            DdlSourceExchange.DataTextField = "ExchangeSegmentName";
            DdlSourceExchange.DataValueField = "Internalid";
            DdlSourceExchange.DataBind();
            dt.Dispose();
        }
        // Any other value of Time restores the previous selection, but only if that value is still
        // in the rebuilt list.
        if (Time.ToString().Trim() == "FirstTime")
        {
            DdlSourceExchange.Items.FindByValue(Session["usersegid"].ToString().Trim()).Selected = true;
        }
        else if (DdlSourceExchange.Items.FindByValue(selected) != null)
        {
            DdlSourceExchange.SelectedValue = selected;
        }
    }

    /// <summary>
    /// BindTargetExchange
    /// </summary>
    public void BindTargetExchange()
    {
        string selected = DdlTargetExchange.SelectedValue;
        DdlTargetExchange.Items.Clear();
        DataTable dt = new DataTable();
        dt = oDBEngine.GetDataTable("TBL_MASTER_COMPANYEXCHANGE", "distinct Case When exch_exchid='EXN0000002' Then 'NSE' When exch_exchid='EXB0000001' Then 'ZALVITRO' When exch_exchid='EXC0000001' Then 'CSE' Else null End as ExchangeSegmentName,exch_internalid as Internalid", " EXCH_SEGMENTID='CM' and Exch_Compid='" + SqlQuote(Session["LastCompany"].ToString()) + "'");
        if (dt.Rows.Count > 0)
        {
            DdlTargetExchange.DataSource = dt;
            DdlTargetExchange.DataTextField = "ExchangeSegmentName";
            DdlTargetExchange.DataValueField = "Internalid";
            DdlTargetExchange.DataBind();
            dt.Dispose();
        }
        // If the previous value is gone, the list falls back to its default first item.
        if (DdlTargetExchange.Items.FindByValue(selected) != null)
        {
            DdlTargetExchange.SelectedValue = selected;
        }
    }

    /// <summary>
    /// This procedure is used to get source account from masteraccount
    /// </summary>
    private void SourceAccountFetch()
    {
        // A single "Criteria" argument carries a complete WHERE clause to Fetch_AccountName.
        // Binding needs ShortName and ID columns in the result.
        String[] spname = new String[1];
        String[] param = new String[1];
        String[] paramValue = new String[1];
        spname[0] = "Criteria";
        param[0] = "V";

        DdlSourcePoolAc.Items.Clear();
        // The source side accepts POOL, PLPAYIN and PLPAYOUT accounts. It excludes closed accounts
        // (a null IsClosed counts as open) and segment 0, and it is limited to the selected source
        // exchange.
        paramValue[0] = " Where rtrim(DPACCounts_AccountType) in ('[POOL]','[PLPAYIN]','[PLPAYOUT]') and DPACCounts_CompanyID='"
                        + SqlQuote(Session["LastCompany"].ToString()) + "' and dpaccounts_exchangesegmentid<>0 " +
                         " and dpaccounts_exchangesegmentid='"
                        + SqlQuote(DdlSourceExchange.SelectedItem.Value.ToString().Trim()) + "' and isnull(DpAccounts_IsClosed,'O')<>'C'";

        // InsertProcedure later splits the returned ID values on '~' and reads parts 0, 1, 2, 4
        // and 5.
        DataTable dt = SQLProcedures.SelectProcedureArr("[Fetch_AccountName]", spname, param, paramValue);
        DdlSourcePoolAc.DataTextField = "ShortName";
        DdlSourcePoolAc.DataValueField = "ID";
        DdlSourcePoolAc.DataSource = dt;
        DdlSourcePoolAc.DataBind();
        dt.Dispose();

    }

    /// <summary>
    /// TargetAccountFetch
    /// </summary>
    private void TargetAccountFetch()
    {
        String[] spname = new String[1];
        String[] param = new String[1];
        String[] paramValue = new String[1];
        spname[0] = "Criteria";
        param[0] = "V";

        DdlTargetPoolAc.Items.Clear();
        // The filter is the same as on the source side except that PLPAYOUT accounts are not
        // offered as targets.
        paramValue[0] = " Where rtrim(DPACCounts_AccountType) in ('[POOL]','[PLPAYIN]') and DPACCounts_CompanyID='"
                        + SqlQuote(Session["LastCompany"].ToString()) + "' and dpaccounts_exchangesegmentid<>0 " +
                        " and dpaccounts_exchangesegmentid='"
                        + SqlQuote(DdlTargetExchange.SelectedItem.Value.ToString().Trim()) + "' and isnull(DpAccounts_IsClosed,'O')<>'C'";

        DataTable dt = SQLProcedures.SelectProcedureArr("[Fetch_AccountName]", spname, param, paramValue);
        DdlTargetPoolAc.DataTextField = "ShortName";
        DdlTargetPoolAc.DataValueField = "ID";
        DdlTargetPoolAc.DataSource = dt;
        DdlTargetPoolAc.DataBind();
        dt.Dispose();

    }

    /// <summary>
    /// Rebinds exchanges and pool accounts after an exchange change
    /// </summary>
    protected void BtnChk_Click(Object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
            return;
        // HiddenField_Chk names the list the user changed. The other list is rebound with its
        // prior selection kept, and both account lists reload because either exchange may differ
        // now.
        if (HiddenField_Chk.Value.ToString().Trim() == "SourceExchange")
        {
            BindTargetExchange();
            SourceAccountFetch();
            TargetAccountFetch();
        }
        if (HiddenField_Chk.Value.ToString().Trim() == "TargetExchange")
        {
            // "OtherTime" keeps the current source selection instead of resetting it to the user's
            // segment.
            BindSourceExchange("OtherTime");
            SourceAccountFetch();
            TargetAccountFetch();
        }
    }

    /// <summary>
    /// Procedure
    /// </summary>
    private DataSet Procedure()
    {
        // Eleven parallel arrays of names, type codes and values. Each position must line up
        // across all three.
        String[] spname = new String[11];
        String[] param = new String[11];
        String[] paramValue = new String[11];
        spname[0] = "Finyear";

        spname[1] = "CompanyID";
        spname[2] = "SegmentID";
        spname[3] = "PayoutDate";
        spname[4] = "Client";
        spname[5] = "Scrip";
        spname[6] = "GrpId";
        spname[7] = "GrpType";
        spname[8] = "branchhiearchy";
        spname[9] = "Type";
        spname[10] = "ReleaseAcDetails";

        param[0] = "V";
        param[1] = "V";
        param[2] = "V";
        param[3] = "V";
        param[4] = "V";
        param[5] = "V";
        param[6] = "V";
        param[7] = "V";
        param[8] = "V";
        param[9] = "V";
        param[10] = "V";

        paramValue[0] = Session["LastFinYear"].ToString().Trim();
        paramValue[1] = Session["LastCompany"].ToString().Trim();
        paramValue[2] = "NA";
        paramValue[3] = "NA";
        // The Client slot carries the source settlement number, Scrip carries the source pool
        // account value and GrpId carries the target settlement number. Type is "PP" and "NA"
        // fills the remaining slots.
        paramValue[4] = txtSourceSettNo_hidden.Text.ToString().Trim();
        paramValue[5] = DdlSourcePoolAc.SelectedItem.Value.ToString().Trim();
        paramValue[6] = txtTargetSettNo_hidden.Text.ToString().Trim();
        paramValue[7] = "NA";
        paramValue[8] = "NA";
        paramValue[9] = "PP";
        paramValue[10] = "NA";

        // The result is also kept in the ds field, not only returned.
        ds = SQLProcedures.SelectProcedureArrDS("[Report_DeliveryProcessing]", spname, param, paramValue);

        return ds;

    }

    /// <summary>
    /// BindDataTable as GridData
    /// </summary>
    private void GridBind()
    {
        DataSet ds = Procedure();

        // Only the first result table is used; an empty Tables collection would throw here.
        if (ds.Tables[0].Rows.Count > 0)
        {
            GrdPoolToPool.DataSource = ds.Tables[0];
            GrdPoolToPool.DataBind();

            string Data = string.Empty;
            // Convert.ToChar(34) is a double quote, so this builds the opening tag of a one-row
            // summary table with width="50%" and border="1".
            Data = "<table width=" + System.Convert.ToChar(34) + "50%" + System.Convert.ToChar(34) + " border=" + System.Convert.ToChar(34) + 1 +
                System.Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + System.Convert.ToChar(34) + "gridcellleft" + System.Convert.ToChar(34) + ">";

            Data += "<tr style=\"background-color:lavender ;text-align:left\">";
            Data += "<td align=\"left\" nowrap=\"nowrap;\">";
            // User-visible values are HtmlEncoded before they are written into InnerHtml.
            Data = Data + "   <b> Transfer Date : </b> " + oconverter.ArrangeDate2(DtTransferDate.Value.ToString())
                          + " ; <b> Source Settlement No : </b> " + HttpUtility.HtmlEncode(txtSourceSettNo_hidden.Text.ToString().Trim())
                          + " ; <b> Source Pool A/c : </b> " + HttpUtility.HtmlEncode(DdlSourcePoolAc.SelectedItem.Text.ToString().Trim())
                          + " ; <b> Target Settlement No : </b> " + HttpUtility.HtmlEncode(txtTargetSettNo_hidden.Text.ToString().Trim())
                          + " ; <b> Target Pool A/c : </b> " + HttpUtility.HtmlEncode(DdlTargetPoolAc.SelectedItem.Text.ToString().Trim()) + "</td></tr></table>";

            divdisplay.InnerHtml = Data;
            // FnAlert receives '2' when rows were found and '1' when the result is empty.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "FnAlert", "FnAlert('2');", true);
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "FnAlert", "FnAlert('1');", true);
        }
    }
    /// <summary>
    /// Both processing buttons post the transfer in the same way, and only while the session is
    /// active.
    /// </summary>
    protected void btnProcessing1_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] != null)
            InsertProcedure();
    }
    protected void btnProcessing2_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] != null)
            InsertProcedure();
    }

    /// <summary>
    /// Gridview Data binding
    /// </summary>
    protected void BtnScreen_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] != null)
            GridBind();
    }

    protected void GrdPoolToPool_RowCreated(object sender, GridViewRowEventArgs e)
    {
        string rowID = string.Empty;
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // The fourth data row, for example, gets id "row3". Rows.Count is evaluated as each
            // row is created and passed to ChangeRowColor.
            rowID = "row" + e.Row.RowIndex;
            e.Row.Attributes.Add("id", "row" + e.Row.RowIndex);
            e.Row.Attributes.Add("onclick", "ChangeRowColor('" + rowID + "','" + GrdPoolToPool.Rows.Count + "')");

        }
    }

    protected void GrdPoolToPool_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // The label texts are embedded as quoted literals, so FnTransfer receives the out
            // quantity, the typed value, the transfer quantity and the stock quantity when the box
            // loses focus.
            Label oLabel = (Label)e.Row.FindControl("lblOutQty");
            Label oLabel1 = (Label)e.Row.FindControl("lblTrasferQty");
            Label oLabel2 = (Label)e.Row.FindControl("lblStockQty");

            ((TextBox)e.Row.FindControl("txtTrasferQty")).Attributes.Add("onfocusout", "javascript:FnTransfer(this,'" + oLabel.Text.ToString().Trim() + "',this.value,'" + oLabel1.Text.ToString().Trim() + "','" + oLabel2.Text.ToString().Trim() + "')");

        }
    }

    private void InsertProcedure()
    {
        // Six parameters; the last one carries the XML of the transfer legs built below.
        String[] spname = new String[6];
        String[] param = new String[6];
        String[] paramValue = new String[6];
        spname[0] = "Finyear";
        spname[1] = "CompanyID";
        spname[2] = "Createuser";
        spname[3] = "TransferDate";
        spname[4] = "Remarks";
        spname[5] = "Xml";

        param[0] = "V";
        param[1] = "V";
        param[2] = "V";
        param[3] = "D";
        param[4] = "V";
        param[5] = "X";

        paramValue[0] = Session["LastFinYear"].ToString().Trim();
        paramValue[1] = Session["LastCompany"].ToString().Trim();
        paramValue[2] = Session["userid"].ToString().Trim();

        paramValue[3] = DtTransferDate.Value.ToString().Trim();

        // Blank remarks are sent as "NA".
        if (txtRemarks.Text.ToString().Trim() == "")
        {
            paramValue[4] = "NA";
        }
        else
        {
            paramValue[4] = txtRemarks.Text.ToString().Trim();
        }

        // Looks up the company's system account (segment 0, type [SYSTM]). Its first row is used
        // as the intermediate holder in legs 2 and 3, so at least one must exist whenever a row is
        // posted.
        DataTable dt1 = oDBEngine.GetDataTable("master_dpaccounts", "DPAccounts_ID", " DPACCounts_CompanyID='" + SqlQuote(Session["LastCompany"].ToString()) + "' and dpaccounts_exchangesegmentid=0 and  rtrim(DPACCounts_AccountType)='[SYSTM]'");

        // The rows below are filled by index 0 to 19, which must match this column order.
        DataTable dt = new DataTable();
        dt.Columns.Add(new DataColumn("Type", typeof(string)));
        dt.Columns.Add(new DataColumn("TransferType", typeof(string)));
        dt.Columns.Add(new DataColumn("Clientid", typeof(string)));
        dt.Columns.Add(new DataColumn("Productid", typeof(string)));
        dt.Columns.Add(new DataColumn("Isin", typeof(string)));
        dt.Columns.Add(new DataColumn("SettNoS", typeof(string)));
        dt.Columns.Add(new DataColumn("SettTypeS", typeof(string)));
        dt.Columns.Add(new DataColumn("SourceSegmentid", typeof(string)));
        dt.Columns.Add(new DataColumn("OwnAcS", typeof(string)));
        dt.Columns.Add(new DataColumn("SourceDpId", typeof(string)));
        dt.Columns.Add(new DataColumn("SourceClientId", typeof(string)));
        dt.Columns.Add(new DataColumn("SourceCMBPId", typeof(string)));
        dt.Columns.Add(new DataColumn("SettNoT", typeof(string)));
        dt.Columns.Add(new DataColumn("SettTypeT", typeof(string)));
        dt.Columns.Add(new DataColumn("Segmentid", typeof(string)));
        dt.Columns.Add(new DataColumn("OwnAcT", typeof(string)));
        dt.Columns.Add(new DataColumn("TargetDpId", typeof(string)));
        dt.Columns.Add(new DataColumn("TargetClientId", typeof(string)));
        dt.Columns.Add(new DataColumn("TargetCMBPId", typeof(string)));
        dt.Columns.Add(new DataColumn("Quantity", typeof(decimal)));

        string sourceac = DdlSourcePoolAc.SelectedItem.Value.ToString().Trim();
        // The pool account value is split on '~'. Parts 0, 1, 2 and 4 fill own account, DP id,
        // client id and CMBP id, and part 5 fills the segment, so the value needs at least six
        // parts.
        string[] sourcecheck = sourceac.Split('~');

        string targetac = DdlTargetPoolAc.SelectedItem.Value.ToString().Trim();
        string[] targetcheck = targetac.Split('~');

        foreach (GridViewRow gvrow in GrdPoolToPool.Rows)
        {
            Label oLabel = (Label)gvrow.FindControl("lblClientid");
            Label oLabel1 = (Label)gvrow.FindControl("lblSourceProductid");
            Label oLabel2 = (Label)gvrow.FindControl("lblIsin");
            Label oLabel3 = (Label)gvrow.FindControl("lblTargetProductid");

            TextBox oText = (TextBox)gvrow.FindControl("txtTrasferQty");

            CheckBox chkselectall = (CheckBox)gvrow.FindControl("chkSelected");

            // Only checked rows whose quantity is neither blank nor exactly "0" produce legs;
            // "0.00" passes this test.
            if (chkselectall.Checked == true)
            {
                if (oText.Text.ToString().Trim() != "0" && oText.Text.ToString().Trim() != "")
                {
                    // Leg 1 (IA/PP) moves the quantity from the source settlement and pool to the
                    // target settlement and pool under the target product id.
                    DataRow dr1 = dt.NewRow();
                    dr1[0] = "IA";
                    dr1[1] = "PP";
                    dr1[2] = oLabel.Text.ToString().Trim();
                    dr1[3] = oLabel3.Text.ToString().Trim();
                    dr1[4] = oLabel2.Text.ToString().Trim();
                    // The hidden settlement text is split into a 7-character number and a
                    // 1-character type, for example "1234567N" becomes "1234567" and "N".
                    dr1[5] = txtSourceSettNo_hidden.Text.ToString().Trim().Substring(0, 7);
                    dr1[6] = txtSourceSettNo_hidden.Text.ToString().Trim().Substring(7, 1);

                    dr1[7] = sourcecheck[5].ToString().Trim();

                    dr1[8] = sourcecheck[0].ToString().Trim();
                    dr1[9] = sourcecheck[1].ToString().Trim();
                    dr1[10] = sourcecheck[2].ToString().Trim();
                    dr1[11] = sourcecheck[4].ToString().Trim();

                    dr1[12] = txtTargetSettNo_hidden.Text.ToString().Trim().Substring(0, 7);
                    dr1[13] = txtTargetSettNo_hidden.Text.ToString().Trim().Substring(7, 1);

                    dr1[14] = targetcheck[5].ToString().Trim();

                    dr1[15] = targetcheck[0].ToString().Trim();
                    dr1[16] = targetcheck[1].ToString().Trim();
                    dr1[17] = targetcheck[2].ToString().Trim();
                    dr1[18] = targetcheck[4].ToString().Trim();

                    // The string is converted when stored in the decimal Quantity column.
                    // Non-numeric text throws, and the whole post is abandoned.
                    dr1[19] = oText.Text.ToString().Trim();

                    dt.Rows.Add(dr1);


                    // Leg 2 (XE/NR) moves the same quantity out of the source settlement and pool
                    // into the system account under settlement SYSTM, type C, using the source
                    // product id.
                    DataRow dr2 = dt.NewRow();
                    dr2[0] = "XE";
                    dr2[1] = "NR";
                    dr2[2] = oLabel.Text.ToString().Trim();
                    dr2[3] = oLabel1.Text.ToString().Trim();

                    dr2[4] = oLabel2.Text.ToString().Trim();

                    dr2[5] = txtSourceSettNo_hidden.Text.ToString().Trim().Substring(0, 7);
                    dr2[6] = txtSourceSettNo_hidden.Text.ToString().Trim().Substring(7, 1);

                    dr2[7] = System.DBNull.Value;
                    dr2[8] = sourcecheck[0].ToString().Trim();
                    dr2[9] = sourcecheck[1].ToString().Trim();
                    dr2[10] = sourcecheck[2].ToString().Trim();
                    dr2[11] = sourcecheck[4].ToString().Trim();


                    dr2[12] = "SYSTM";
                    dr2[13] = "C";
                    dr2[14] = sourcecheck[5].ToString().Trim();

                    dr2[15] = dt1.Rows[0][0].ToString().Trim();
                    dr2[16] = System.DBNull.Value;
                    dr2[17] = System.DBNull.Value;
                    dr2[18] = System.DBNull.Value;
                    dr2[19] = oText.Text.ToString().Trim();

                    dt.Rows.Add(dr2);


                    // Leg 3 (XE/NR) moves it back from the system account under SYSTM/C into the
                    // source settlement and pool under the target product id. One selected row of
                    // 50 therefore yields three rows of 50.
                    DataRow dr3 = dt.NewRow();
                    dr3[0] = "XE";
                    dr3[1] = "NR";
                    dr3[2] = oLabel.Text.ToString().Trim();
                    dr3[3] = oLabel3.Text.ToString().Trim();

                    dr3[4] = oLabel2.Text.ToString().Trim();

                    dr3[5] = "SYSTM";
                    dr3[6] = "C";
                    dr3[7] = System.DBNull.Value;
                    dr3[8] = dt1.Rows[0][0].ToString().Trim();
                    dr3[9] = System.DBNull.Value;
                    dr3[10] = System.DBNull.Value;
                    dr3[11] = System.DBNull.Value;
                    dr3[12] = txtSourceSettNo_hidden.Text.ToString().Trim().Substring(0, 7);
                    dr3[13] = txtSourceSettNo_hidden.Text.ToString().Trim().Substring(7, 1);

                    dr3[14] = sourcecheck[5].ToString().Trim();
                    dr3[15] = sourcecheck[0].ToString().Trim();
                    dr3[16] = sourcecheck[1].ToString().Trim();
                    dr3[17] = sourcecheck[2].ToString().Trim();
                    dr3[18] = sourcecheck[4].ToString().Trim();

                    dr3[19] = oText.Text.ToString().Trim();

                    dt.Rows.Add(dr3);
                }
            }
        }

        // The table is converted to XML even when no row qualified and it is empty.
        paramValue[5] = oconverter.ConvertDataTableToXML(dt);

        ds = SQLProcedures.SelectProcedureArrDS("[Process_PoolToPool]", spname, param, paramValue);

        // The success alert '4' is queued once the procedure call returns; the returned data set
        // is not inspected.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "FnAlert", "FnAlert('4');", true);

    }

}
