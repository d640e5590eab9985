public partial class management_frmScriptIsinZALVITRO
{
    protected global::System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected global::System.Web.UI.WebControls.Label importstatus;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
