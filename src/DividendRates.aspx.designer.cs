public partial class Management_DividendRates
{
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtDate;
    protected global::System.Web.UI.WebControls.TextBox txtasset;
    protected global::System.Web.UI.WebControls.TextBox txtasset_hidden;
    protected global::DevExpress.Web.ASPxEditors.ASPxSpinEdit txtRate;
    protected global::System.Web.UI.WebControls.Button btnYes;
    protected global::System.Web.UI.HtmlControls.HtmlTableCell td_yes;
    protected global::System.Web.UI.WebControls.Button btnNo;
    protected global::System.Web.UI.HtmlControls.HtmlTableCell td_no;
    protected global::System.Web.UI.WebControls.ValidationSummary validate;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
