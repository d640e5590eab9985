public partial class management_HRrecruitmentagent_BankDetails
{
    protected global::System.Web.UI.WebControls.Label lblHeader;
    protected global::System.Web.UI.WebControls.TextBox txtgrossannualsalary;
    protected global::System.Web.UI.WebControls.TextBox txtannualTrunover;
    protected global::System.Web.UI.WebControls.TextBox txtGrossProfit;
    protected global::System.Web.UI.WebControls.TextBox txtPMExpenses;
    protected global::System.Web.UI.WebControls.TextBox txtPMSaving;
    protected global::System.Web.UI.WebControls.TextBox txtequity;
    protected global::System.Web.UI.WebControls.TextBox txtMutalFund;
    protected global::System.Web.UI.WebControls.TextBox txtBankFD;
    protected global::System.Web.UI.WebControls.TextBox txtDebtsInstruments;
    protected global::System.Web.UI.WebControls.TextBox txtNSS;
    protected global::System.Web.UI.WebControls.TextBox txtLifeInsurance;
    protected global::System.Web.UI.WebControls.TextBox txtHealthInsurance;
    protected global::System.Web.UI.WebControls.TextBox txtRealEstate;
    protected global::System.Web.UI.WebControls.TextBox txtPreciousMetals;
    protected global::System.Web.UI.WebControls.TextBox txtOthers;
    protected global::System.Web.UI.WebControls.CheckBox chkHasFundInvestment;
    protected global::System.Web.UI.WebControls.TextBox txtAvailableFund;
    protected global::System.Web.UI.WebControls.TextBox txtInvestmentHorizon;
    protected global::System.Web.UI.WebControls.CheckBox chkPortFoilio;
    protected global::System.Web.UI.WebControls.TextBox TxtPortFoilioAmount;
    protected global::System.Web.UI.WebControls.CheckBox chkhouse;
    protected global::System.Web.UI.WebControls.CheckBox chkVehicle;
    protected global::System.Web.UI.WebControls.Label lblmessage;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView BankDetailsGrid;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
