public partial class Import_FCStoneMargin
{
    protected global::System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected global::System.Web.UI.WebControls.DropDownList ddlImport_Compare;
    protected global::System.Web.UI.WebControls.RadioButton rdball;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
