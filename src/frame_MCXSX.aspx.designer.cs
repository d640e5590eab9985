public partial class management_dailyvariframe_MCXSX
{
    protected global::System.Web.UI.WebControls.FileUpload MarketStatsSelectFile;
    protected global::System.Web.UI.WebControls.HiddenField hdfname;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trYesNo;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
