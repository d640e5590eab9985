public partial class management_PoolToPoolTransfer
{
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit DtTransferDate;
    protected global::System.Web.UI.WebControls.TextBox txtSourceSettNo;
    protected global::System.Web.UI.WebControls.TextBox txtSourceSettNo_hidden;
    protected global::System.Web.UI.WebControls.TextBox txtTargetSettNo_hidden;
    protected global::System.Web.UI.WebControls.DropDownList DdlSourceExchange;
    protected global::System.Web.UI.WebControls.DropDownList DdlTargetExchange;
    protected global::System.Web.UI.WebControls.DropDownList DdlSourcePoolAc;
    protected global::System.Web.UI.WebControls.DropDownList DdlTargetPoolAc;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_Chk;
    protected global::System.Web.UI.WebControls.TextBox txtRemarks;
    protected global::System.Web.UI.WebControls.GridView GrdPoolToPool;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divdisplay;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
