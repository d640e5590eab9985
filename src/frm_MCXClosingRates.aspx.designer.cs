public partial class management_frm_MCXClosingRates
{
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox cmbTrade;
    protected global::System.Web.UI.WebControls.FileUpload MarketStatsSelectFile;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
