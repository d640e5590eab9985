public partial class management_PLSharingSlab
{
    protected global::System.Web.UI.WebControls.DropDownList cmbExport;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView GridPlSlab;
    protected global::System.Web.UI.WebControls.SqlDataSource PlSlabDataSource;
    protected global::DevExpress.Web.ASPxGridView.Export.ASPxGridViewExporter exporter;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
