public partial class management_frmIssuedSlip_NsdlCdsl
{
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView gridSlipIssued;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
