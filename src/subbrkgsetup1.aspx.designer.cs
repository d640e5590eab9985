public partial class management_subbrkgsetup1
{
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox cmbCompany;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlsegment;
    protected global::System.Web.UI.WebControls.TextBox txtsubbroker;
    protected global::System.Web.UI.WebControls.TextBox txtsubbroker_hidden;
    protected global::System.Web.UI.WebControls.TextBox txtpartnerdealer;
    protected global::System.Web.UI.WebControls.TextBox txtpartnerdealer_hidden;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView BrokerageMainGrid;
    protected global::System.Web.UI.WebControls.SqlDataSource BrokerageDataSource;
    protected global::System.Web.UI.WebControls.SqlDataSource CompanyDataSource;
    protected global::System.Web.UI.WebControls.SqlDataSource SegmentDataSource;
    protected global::System.Web.UI.WebControls.HiddenField hd1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
