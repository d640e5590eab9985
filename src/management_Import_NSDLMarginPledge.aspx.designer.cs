public partial class management_Import_NSDLMarginPledge
{
    protected global::System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected global::System.Web.UI.WebControls.GridView GvMissingProducts;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
