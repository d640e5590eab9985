public partial class management_tax
{
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlcmpname;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlsegment;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit Dateedit;
    protected global::System.Web.UI.WebControls.TextBox txtGroup;
    protected global::System.Web.UI.WebControls.TextBox txtGroup_hidden;
    protected global::System.Web.UI.WebControls.Label lbl6;
    protected global::System.Web.UI.WebControls.TextBox txttaxrate;
    protected global::System.Web.UI.WebControls.TextBox txtedurate;
    protected global::System.Web.UI.WebControls.TextBox txthigheredurate;
    protected global::System.Web.UI.WebControls.TextBox txtswachhbharat;
    protected global::System.Web.UI.WebControls.TextBox TxtKBC;
    protected global::System.Web.UI.WebControls.DropDownList cmbcharge;
    protected global::System.Web.UI.WebControls.SqlDataSource AccessDataSourceaccount;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlrmainacc;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlunracc;
    protected global::System.Web.UI.WebControls.SqlDataSource AccessDataSourceSubAcc;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlrsubacc;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlunrsubacc;
    protected global::System.Web.UI.WebControls.HiddenField hdType;
    protected global::System.Web.UI.WebControls.Button Button1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
