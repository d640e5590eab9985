/*
 * Shows the slip usage records for one account, chosen by the dpid and benid query-string values,
 * in a DevExpress grid. Page_Load queries and binds the grid on every request, callbacks included;
 * the grid callback can then show the filter row or clear the filter.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using System.Data.SqlClient;

public partial class management_frmIssuedSlip_NsdlCdsl : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);

    protected void Page_Load(object sender, EventArgs e)
    {

        // Numeric slip type and status codes become labels, and unlisted codes show as their
        // number in text. Dates use style 106, and remarks and reason are joined with nulls as
        // empty. Single quotes are doubled before the ids go into the filter. A missing dpid or
        // benid throws on ToString.
        gridSlipIssued.DataSource = oDBEngine.GetDataTable("trans_dpslipsusage", "DpSlipsUsage_ID,CASE dpslipsusage_sLIptype when 1 then 'Combined Instruction Slips' when 2 then 'Combined Instruction Slips (CM)' when 3 then 'Inter-Settlement' when 4 then 'Delivery out [CM-Payin]' when 5 then 'Delivery Out [CM Payout]' when 6 then 'Pool-To-Pool Transfers' when 7 then 'On Market' when 8 then 'Off Market' when 9 then 'Inter-Depository' when 10 then 'Pledge Hypothecation' when 11 then 'SLB Instructions' when 12 then 'Demat Request Forms' when 13 then 'Remat Request Forms' else cast(dpslipsusage_sLIptype as varchar(10)) end as dpslipsusage_sLIptype,dpslipsusage_slipnumber,case dpslipsusage_status when 0 then 'INUSE' WHEN 1 THEN  'USED' WHEN 3 THEN 'CANCEL' ELSE CAST(dpslipsusage_status AS VARCHAR(10)) END AS dpslipsusage_status,convert(varchar,dpslipsusage_issuedate,106) as dpslipsusage_issuedate,convert(varchar,dpslipsusage_useddate,106) as dpslipsusage_useddate,ISNULL(dpslipsusage_remarks,'') + ISNULL(DPSLIPSUSAGE_REASON,'') as remarks_reason", "dpslipsusage_dpid='" + Request.QueryString["dpid"].ToString().Replace("'", "''") + "' AND DPSLIPSUSAGE_BENID='" + Request.QueryString["benid"].ToString().Replace("'", "''") + "'", "dpslipsusage_issuedate,dpslipsusage_SLIPNUMBER DESC");
        gridSlipIssued.DataBind();
    }
    protected void gridSlipIssued_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Values are matched exactly, so any parameter other than "s" or "All" changes nothing.
        if (e.Parameters == "s")
        {
            gridSlipIssued.Settings.ShowFilterRow = true;
        }

        if (e.Parameters == "All")
        {
            gridSlipIssued.FilterExpression= string.Empty;
        }
    }
}
