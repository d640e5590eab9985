public partial class management_frm_IINXContracts
{
    protected global::System.Web.UI.WebControls.FileUpload IINXSelectFile;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
