public partial class Reports_PositionFileGreek
{
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtDate;
    protected global::System.Web.UI.WebControls.RadioButton rdbClientALL;
    protected global::System.Web.UI.WebControls.DropDownList ddlGroup;
    protected global::System.Web.UI.WebControls.RadioButton rdddlgrouptypeAll;
    protected global::System.Web.UI.WebControls.DropDownList ddlgrouptype;
    protected global::System.Web.UI.WebControls.RadioButton rdbranchAll;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_Group;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_Branch;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField_Client;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
