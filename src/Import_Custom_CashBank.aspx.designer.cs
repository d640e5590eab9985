public partial class management_Import_Custom_CashBank
{
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ComboReImpOrDel;
    protected global::System.Web.UI.WebControls.FileUpload FileControle;
    protected global::System.Web.UI.WebControls.Label importstatus;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
