public partial class management_frmImportContractsNCDEX
{
    protected global::System.Web.UI.WebControls.FileUpload NCDEXSelectFile;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
