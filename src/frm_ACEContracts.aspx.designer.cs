public partial class frm_ACEContracts
{
    protected global::System.Web.UI.WebControls.FileUpload ACESelectFile;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
