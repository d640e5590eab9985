public partial class management_frm_INUXClosingRates
{
    protected global::System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected global::System.Web.UI.WebControls.GridView GvMissingProducts;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
