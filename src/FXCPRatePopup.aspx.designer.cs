public partial class management_FXCPRatePopup
{
    protected global::System.Web.UI.WebControls.TextBox txtFromCurrency;
    protected global::System.Web.UI.WebControls.TextBox txtFromCurrency_hidden;
    protected global::System.Web.UI.WebControls.TextBox txtToCurrency;
    protected global::System.Web.UI.WebControls.TextBox txtToCurrency_hidden;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit DtAddRateDate;
    protected global::System.Web.UI.WebControls.TextBox txtFXPPRate;
    protected global::System.Web.UI.WebControls.TextBox txtFXPLRate;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
