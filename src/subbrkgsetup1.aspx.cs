/*
 * Lets a user choose a sub-broker or partner dealer, a company and a segment, then lists,
 * refreshes and deletes that contact's sub-brokerage header rows in a DevExpress grid. Page_Load
 * seeds the company and segment controls from session and registers a CallServer client function.
 * RaiseCallbackEvent and GetCallbackResult answer that function's Segment~company requests through
 * the shared data field. Grid callbacks and deletes both call SetBrokerageParameters and then
 * assign a SelectCommand whose @ContactID, @CompanyID and @Segment placeholders those parameters
 * fill. The sub-broker's hidden ID takes precedence over the partner dealer's.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web.ASPxGridView;

public partial class management_subbrkgsetup1 : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
   
    /// <summary>
    /// Set by RaiseCallbackEvent and returned by GetCallbackResult. ASP.NET calls the two in that
    /// order within one callback request, so this field carries the answer between them.
    /// </summary>
    string data;
    DataTable DT = new DataTable();
    DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Runs only on the first request: the request URL goes to Call_CheckPageaccessebility, and
    /// postbacks are not checked again.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string path;
            path = HttpContext.Current.Request.Url.ToString();
            this.oDBEngine.Call_CheckPageaccessebility(path);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        if (!IsPostBack)
        {
            // The LastCompany and userlastsegment session entries must exist on the first load,
            // because ToString on a missing entry throws.
            cmbCompany.Value = Session["LastCompany"].ToString();
            string[,] segmentname;
            segmentname = oDBEngine.GetFieldValue("tbl_master_segment", "seg_name", " seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'", 1);
            // The segment box is filled only when the first cell of the lookup result is not the
            // string "n".
            if (segmentname[0, 0] != "n")
            {
                ddlsegment.Text = segmentname[0, 0];
            }
            // Each keystroke in the two lookup boxes calls CallAjax with the same
            // 'SubBrokerageName' source. The trailing SUBBROKER or PARTNERDEALER flag tells the
            // two boxes apart.
            txtsubbroker.Attributes.Add("onkeyup", "CallAjax(this,'SubBrokerageName',event,'SUBBROKER')");
            txtpartnerdealer.Attributes.Add("onkeyup", "CallAjax(this,'SubBrokerageName',event,'PARTNERDEALER')");
        }
        // Registered on every request, not only the first, so CallServer still exists after
        // postbacks. Its replies are delivered to the client function ReceiveServerData.
        String cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript = "function CallServer(arg, context)" + "{ " + cbReference + ";}";        
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
    }

    /// <summary>
    /// Expects "Segment~companyId" and stores the company ID in Session["Key"]. Any other prefix
    /// leaves data unchanged, and a "Segment" argument without a tilde throws on split[1].
    /// </summary>
    public void RaiseCallbackEvent(String eventArgument)
    {
        String ProName = eventArgument.ToString();
        String[] split = eventArgument.Split('~');
        if (split[0] == "Segment")
        {
            Session["Key"] = split[1].ToString();
            // Single quotes in the ID are doubled before it goes into the filter. The reply is
            // Segment~Y when the company has at least one exchange segment row, and Segment~N when
            // it has none.
            DT = oDBEngine.GetDataTable("tbl_master_companyExchange", "exch_segmentId", " exch_compId='" + split[1].Replace("'", "''") + "'");
            if (DT.Rows.Count > 0)
                data = "Segment" + '~' + "Y";
            else
                data = "Segment" + '~' + "N";
        }
        
    }

    public string GetCallbackResult()
    {
        return data;
    }

    /// <summary>
    /// Replaces all three select parameters on every call, so values from a previous bind never
    /// carry over into the placeholders of the next SelectCommand.
    /// </summary>
    private void SetBrokerageParameters(string contactID, string companyID, string segment)
    {
        BrokerageDataSource.SelectParameters.Clear();
        BrokerageDataSource.SelectParameters.Add("ContactID", contactID);
        BrokerageDataSource.SelectParameters.Add("CompanyID", companyID);
        BrokerageDataSource.SelectParameters.Add("Segment", segment);
    }

    /// <summary>
    /// Rebinds the grid for the chosen contact, company and segment, then sets hd1 to 1 and
    /// registers CallGroup() for the client.
    /// </summary>
    protected void BrokerageMainGrid_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        string seg;
        // An empty parameter means a refresh using the segment in ddlsegment, matched on
        // subbrokeragemain_Segment. Any other value is itself the segment, matched on
        // subbrokeragemain_SegmentID, and sorting is also cleared.
        if (e.Parameters.ToString() == "")
        {
            seg = ddlsegment.Value.ToString();
            string CompanyID = HttpContext.Current.Session["LastCompany"].ToString();
            // The sub-broker's hidden ID is checked first, so a partner dealer is used only when
            // no sub-broker is set.
            if (txtsubbroker_hidden.Text != "" && cmbCompany.SelectedItem.Value.ToString() != null && ddlsegment.Value.ToString() != null)
            {                
                SetBrokerageParameters(txtsubbroker_hidden.Text, cmbCompany.Value.ToString(), seg);
                // @Segment filters both tables: config_subbrokeragemain by segment and
                // tbl_master_companyExchange by exch_internalId. The Segment column is the
                // exchange short name and segment ID joined by a hyphen, and CONVERT style 106
                // renders the dates as dd mon yyyy.
                BrokerageDataSource.SelectCommand = "Select (select exh_shortName from [tbl_master_exchange] where exh_cntId=exch_exchId)+'-'+exch_segmentId as Segment,subbrokeragemain_ID,Convert(varchar(12),subbrokeragemain_DateFrom,106) as subbrokeragemain_DateFrom,Convert(varchar(12),subbrokeragemain_DateTo,106) as subbrokeragemain_DateTo from config_subbrokeragemain,tbl_master_companyExchange WHERE subbrokeragemain_contactid=@ContactID and subbrokeragemain_CompanyID=@CompanyID and subbrokeragemain_Segment=@Segment and exch_internalId=@Segment";
            }
            else if (txtpartnerdealer_hidden.Text != "" && cmbCompany.SelectedItem.Value.ToString() != null && ddlsegment.Value.ToString() != null)
            {
                SetBrokerageParameters(txtpartnerdealer_hidden.Text, cmbCompany.Value.ToString(), seg);
                BrokerageDataSource.SelectCommand = "Select (select exh_shortName from [tbl_master_exchange] where exh_cntId=exch_exchId)+'-'+exch_segmentId as Segment,subbrokeragemain_ID,Convert(varchar(12),subbrokeragemain_DateFrom,106) as subbrokeragemain_DateFrom,Convert(varchar(12),subbrokeragemain_DateTo,106) as subbrokeragemain_DateTo from config_subbrokeragemain,tbl_master_companyExchange WHERE subbrokeragemain_contactid=@ContactID and subbrokeragemain_CompanyID=@CompanyID and subbrokeragemain_Segment=@Segment and exch_internalId=@Segment";
            }
            // If neither hidden ID is filled, no SelectCommand is set in this request, and the
            // grid binds with the data source as it stands.
            BrokerageMainGrid.DataBind();
        }
        else
        {
            if (txtsubbroker_hidden.Text != "" && cmbCompany.SelectedItem.Value.ToString() != null && e.Parameters.ToString() != null)
            {                
                SetBrokerageParameters(txtsubbroker_hidden.Text, cmbCompany.Value.ToString(), e.Parameters.ToString());
                BrokerageDataSource.SelectCommand = "Select (select exh_shortName from [tbl_master_exchange] where exh_cntId=exch_exchId)+'-'+exch_segmentId as Segment,subbrokeragemain_ID,Convert(varchar(12),subbrokeragemain_DateFrom,106) as subbrokeragemain_DateFrom,Convert(varchar(12),subbrokeragemain_DateTo,106) as subbrokeragemain_DateTo from config_subbrokeragemain,tbl_master_companyExchange WHERE subbrokeragemain_contactid=@ContactID and subbrokeragemain_CompanyID=@CompanyID and subbrokeragemain_SegmentID=@Segment and exch_internalId=@Segment";
            }
            else if (txtpartnerdealer_hidden.Text != "" && cmbCompany.SelectedItem.Value.ToString() != null && e.Parameters.ToString() != null)
            {
                SetBrokerageParameters(txtpartnerdealer_hidden.Text, cmbCompany.Value.ToString(), e.Parameters.ToString());
                BrokerageDataSource.SelectCommand = "Select (select exh_shortName from [tbl_master_exchange] where exh_cntId=exch_exchId)+'-'+exch_segmentId as Segment,subbrokeragemain_ID,Convert(varchar(12),subbrokeragemain_DateFrom,106) as subbrokeragemain_DateFrom,Convert(varchar(12),subbrokeragemain_DateTo,106) as subbrokeragemain_DateTo from config_subbrokeragemain,tbl_master_companyExchange WHERE subbrokeragemain_contactid=@ContactID and subbrokeragemain_CompanyID=@CompanyID and subbrokeragemain_SegmentID=@Segment and exch_internalId=@Segment";
            }
            BrokerageMainGrid.ClearSort();
            BrokerageMainGrid.DataBind();
        }
        // Runs after either branch, so every grid callback sets the flag and schedules
        // CallGroup().
        hd1.Value = "1";
        Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "CallGroup();", true);

    }
    /// <summary>
    /// Deletes the header row through a stored procedure, rebinds the grid for the current
    /// selection, and cancels the grid's own delete.
    /// </summary>
    protected void BrokerageMainGrid_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        string subbokerageMain_ID;
        // The first grid key is taken as the subbrokeragemain_ID of the row being deleted.
        subbokerageMain_ID = e.Keys[0].ToString();
        string oDBConnection = ConfigurationSettings.AppSettings["DBConnectionDefault"];
        using (SqlConnection SqlCon = new SqlConnection(oDBConnection))
        using (SqlCommand SqlComm = new SqlCommand("[Sp_SubBrokerage_Delete]", SqlCon))
        {
        SqlCon.Open();
        SqlComm.CommandType = CommandType.StoredProcedure;
        SqlComm.Parameters.AddWithValue("@SubBrokerageMain_ID", subbokerageMain_ID);
        // @Mode is fixed at main for deletes made from this grid.
        SqlComm.Parameters.AddWithValue("@Mode", "main");
        SqlComm.ExecuteNonQuery();
        }
        // Rebinds the same way as the empty-parameter refresh: the segment comes from ddlsegment,
        // is matched on subbrokeragemain_Segment, and the sub-broker's ID is preferred over the
        // partner dealer's.
        string seg= ddlsegment.Value.ToString();
        string CompanyID = HttpContext.Current.Session["LastCompany"].ToString();
        string contactID;
        if (txtsubbroker_hidden.Text != "")
        {
            contactID = txtsubbroker_hidden.Text;
        }
        else
        {
            contactID = txtpartnerdealer_hidden.Text;
        }
        SetBrokerageParameters(contactID, cmbCompany.Value.ToString(), seg);
        BrokerageDataSource.SelectCommand ="Select (select exh_shortName from [tbl_master_exchange] where exh_cntId=exch_exchId)+'-'+exch_segmentId as Segment,subbrokeragemain_ID,Convert(varchar(12),subbrokeragemain_DateFrom,106) as subbrokeragemain_DateFrom,Convert(varchar(12),subbrokeragemain_DateTo,106) as subbrokeragemain_DateTo from config_subbrokeragemain,tbl_master_companyExchange WHERE subbrokeragemain_contactid=@ContactID and subbrokeragemain_CompanyID=@CompanyID and subbrokeragemain_Segment=@Segment and exch_internalId=@Segment"; 
        BrokerageMainGrid.ClearSort(); BrokerageMainGrid.DataBind();
        // Cancelling keeps the grid from passing the delete on to BrokerageDataSource, because the
        // stored procedure above has already removed the row.
        e.Cancel = true;
    }
}
