public partial class management_frm_MissingImportDate_Cdsl
{
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtexec;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtexecTo;
    protected global::System.Web.UI.HtmlControls.HtmlTable tabdata;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView gridMissingDateTransaction;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView gridMissingDateHolding;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView gridMissingDateDpPrice;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
