/*
 * Shows and saves one contact's financial profile and backs a grid of that contact's bank
 * accounts, all keyed by the internal id held in session under KeyVal_InternalID. On the first
 * request the header is filled with the contact's name, and BindInvestment copies the stored
 * finance row into the form. The save button updates that row if one exists, or inserts it
 * otherwise. Grid inserts and updates turn a tilde-separated bank description into a bank id
 * looked up in tbl_master_bank, while row validation checks required fields and allows one Default
 * category per contact. Every query is built as SQL text, and values typed by the user pass
 * through SqlEscape.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxPivotGrid.Data;
using DevExpress.Web.ASPxEditors;
using DevExpress.Data.PivotGrid;
using DevExpress.Data;
using DevExpress.Web.ASPxGridView;
using DevExpress.Data.Filtering;
using System.Data.SqlClient;

public partial class management_HRrecruitmentagent_BankDetails : System.Web.UI.Page
{
    /// <summary>
    /// Shared by every handler on the page; its connection string comes from the
    /// DBConnectionDefault app setting.
    /// </summary>
    DBEngine objEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    protected void Page_Load(object sender, EventArgs e)
    {

        // Runs only on the first request. On postback the header and finance fields keep their
        // posted values; binding again here would overwrite what the user typed before the save
        // handler reads it.
        if (!Page.IsPostBack)
        {

            // Builds the header from first, middle and last name, with nulls turned into empty
            // strings, then the short name in brackets. For example, first 'A', middle null, last
            // 'B' and short 'X' give 'A  B [X]', with two spaces where the middle name would be.
            string[,] objName = objEngine.GetFieldValue(" tbl_master_contact "," case when cnt_firstName is null then '' else cnt_firstName end + ' '+case when cnt_middleName is null then '' else cnt_middleName end+ ' '+case when cnt_lastName is null then '' else cnt_lastName end+' ['+cnt_shortName+']' as name "," cnt_internalId='" + HttpContext.Current.Session["KeyVal_InternalID"] + "'", 1);


            // The code treats "n" in the first cell as meaning no matching row; in that case the
            // header is left unchanged.
            if (objName[0, 0] != "n")
                lblHeader.Text = objName[0, 0].ToUpper();

            //Call the Finance Information
            BindInvestment();

        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. it's becomes
    /// it''s; null is returned as null.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void btn_Finance_Save_Click(object sender, EventArgs e)
    {
        string ID = HttpContext.Current.Session["KeyVal_InternalID"].ToString();
        DateTime createtDt;
        DateTime CreateDate;

        CreateDate = objEngine.GetDate();
        // Round-trips through the short date string to drop the time of day, e.g. 3:40 PM on a day
        // becomes midnight of that day. Both conversions use the current culture.
        createtDt = Convert.ToDateTime(CreateDate.ToShortDateString());

        string txtavailableFund = "";
        string txtinvestmentPlan = "";
        string txtPortFoilioAmount = "";
        int hasfundinvestment = 0;
        int readyportfoilio = 0;
        int HouseChk = 0;
        int VehicleChk = 0;

        // Flags are stored as 1 or 0. When a box is unchecked, its dependent text fields are saved
        // as empty strings, so amounts typed before unchecking are not kept.
        if (chkHasFundInvestment.Checked == true)
        {
            hasfundinvestment = 1;
            txtavailableFund = txtAvailableFund.Text;
            txtinvestmentPlan = txtInvestmentHorizon.Text;
        }
        else
        {
            hasfundinvestment = 0;
            txtavailableFund = "";
            txtinvestmentPlan = "";
        }
        if (chkPortFoilio.Checked == true)
        {
            readyportfoilio = 1;
            txtPortFoilioAmount = TxtPortFoilioAmount.Text;
        }
        else
        {
            readyportfoilio = 0;
            txtPortFoilioAmount = "";
        }
        if (chkhouse.Checked == true)
        {
            HouseChk = 1;            
        }
        else
        {
            HouseChk = 0;            
        }
        if (chkVehicle.Checked == true)
        {
            VehicleChk = 1;            
        }
        else
        {
            VehicleChk = 0;          
        }



        // Reads back cfc_cntId for this contact; it equals ID only when a finance row is present,
        // otherwise "n" comes back and the insert branch runs. That insert writes 26 columns whose
        // values must stay in the same order as the column list, ending with the id, type
        // 'contact', date and user.
        string[,] objName = objEngine.GetFieldValue("tbl_master_contactFinance", "cfc_cntId", " cfc_cntId='" + ID + "'", 1);

        string financeContactId = objName[0, 0];

        //Update

        if (financeContactId == (ID))
        {
            string addPara;
            // Text fields are quoted and escaped, while the four flags go in unquoted as numbers;
            // the modify date is written through DateTime's culture-dependent string form.
            addPara = "cfc_grossAnnualSalary='" + SqlEscape(txtgrossannualsalary.Text) + "',cfc_annualTrunover='" + SqlEscape(txtannualTrunover.Text) + "'," +
                      "cfc_grossProfit='" + SqlEscape(txtGrossProfit.Text) + "',cfc_PMExpenses='" + SqlEscape(txtPMExpenses.Text) + "',cfc_PMSaving='" + SqlEscape(txtPMSaving.Text) + "'," +
                      "cfc_equity='" + SqlEscape(txtequity.Text) + "',cfc_mutalFund='" + SqlEscape(txtMutalFund.Text) + "',cfc_bankFD='" + SqlEscape(txtBankFD.Text) + "'," +
                      "cfc_debtsInstument='" + SqlEscape(txtDebtsInstruments.Text) + "',cfc_nss='" + SqlEscape(txtNSS.Text) + "',cfc_lifeInsurance='" + SqlEscape(txtLifeInsurance.Text) + "'," +
                      "cfc_healthInsurance='" + SqlEscape(txtHealthInsurance.Text) + "',cfc_realEstate='" + SqlEscape(txtRealEstate.Text) + "',cfc_preciousMetals='" + SqlEscape(txtPreciousMetals.Text) + "'," +
                      "cfc_others='" + SqlEscape(txtOthers.Text) + "',cfc_hasFundForInvestment=" + hasfundinvestment + ",cfc_availableFund='" + SqlEscape(txtavailableFund) + "'," +
                      "cfc_investmentHorizen='" + SqlEscape(txtinvestmentPlan) + "',cfc_readyToTransferPortFoilo=" + readyportfoilio + ",cfc_portFoilioAmount='" + SqlEscape(txtPortFoilioAmount) + "'," +
                      "cfc_House=" + HouseChk + ",cfc_Vehicle=" + VehicleChk + ",LastModifyDate='" + createtDt + "',LastModifyUser='" + HttpContext.Current.Session["userid"] + "'";

            // The update is limited to this contact's rows of contact type 'contact'.
            objEngine.SetFieldValue("tbl_master_contactFinance", addPara, " cfc_cntId='" + ID + "' and cfc_contactType='contact'");
        }

        else
        {
            //Insert

            objEngine.InsurtFieldValue("tbl_master_contactFinance", "cfc_grossAnnualSalary,cfc_annualTrunover,cfc_grossProfit,cfc_PMExpenses,cfc_PMSaving,cfc_equity,cfc_mutalFund,cfc_bankFD,cfc_debtsInstument,cfc_nss,cfc_lifeInsurance,cfc_healthInsurance,cfc_realEstate,cfc_preciousMetals,cfc_others,cfc_hasFundForInvestment,cfc_availableFund,cfc_investmentHorizen,cfc_readyToTransferPortFoilo,cfc_portFoilioAmount,cfc_House,cfc_Vehicle,cfc_cntId,cfc_contactType,CreateDate,CreateUser",
                                    "'" + SqlEscape(txtgrossannualsalary.Text) + "','" + SqlEscape(txtannualTrunover.Text) + "','" + SqlEscape(txtGrossProfit.Text) + "','" + SqlEscape(txtPMExpenses.Text) + "','" + SqlEscape(txtPMSaving.Text) + "'," +
                                    "'" + SqlEscape(txtequity.Text) + "','" + SqlEscape(txtMutalFund.Text) + "','" + SqlEscape(txtBankFD.Text) + "','" + SqlEscape(txtDebtsInstruments.Text) + "','" + SqlEscape(txtNSS.Text) + "'," +
                                    "'" + SqlEscape(txtLifeInsurance.Text) + "','" + SqlEscape(txtHealthInsurance.Text) + "','" + SqlEscape(txtRealEstate.Text) + "','" + SqlEscape(txtPreciousMetals.Text) + "','" + SqlEscape(txtOthers.Text) + "'," +
                                    "" + hasfundinvestment + ",'" + SqlEscape(txtavailableFund) + "','" + SqlEscape(txtinvestmentPlan) + "'," + readyportfoilio + ",'" + SqlEscape(txtPortFoilioAmount) + "'," +
                                    "" + HouseChk + "," + VehicleChk + ",'" + ID + "','contact'," +
                                    "'" + createtDt + "','" + HttpContext.Current.Session["userid"] + "'");
        }
    }

    /// <summary>
    /// Loads the contact's finance row into the form. The final argument 22 matches the 22 columns
    /// requested, and cell [0, i] holds the i-th column in the order listed, so adding or
    /// reordering a column means renumbering the assignments below.
    /// </summary>
    public void BindInvestment()
    {
        string[,] objName = objEngine.GetFieldValue("tbl_master_contactFinance", "cfc_grossAnnualSalary,cfc_annualTrunover,cfc_grossProfit,cfc_PMExpenses,cfc_PMSaving,cfc_equity,cfc_mutalFund,cfc_bankFD,cfc_debtsInstument,cfc_nss,cfc_lifeInsurance,cfc_healthInsurance,cfc_realEstate,cfc_preciousMetals,cfc_others,cfc_hasFundForInvestment,cfc_availableFund,cfc_investmentHorizen,cfc_readyToTransferPortFoilo,cfc_portFoilioAmount,cfc_House,cfc_Vehicle"
            , "cfc_cntId='" + HttpContext.Current.Session["KeyVal_InternalID"].ToString() + "' and cfc_contactType='contact'", 22);

        // When no row exists, the form keeps its default empty state.
        if (objName[0, 0] != "n")
        {
            txtgrossannualsalary.Text = objName[0, 0];
            txtannualTrunover.Text = objName[0, 1];
            txtGrossProfit.Text = objName[0, 2];
            txtPMExpenses.Text = objName[0, 3];
            txtPMSaving.Text = objName[0, 4];
            txtequity.Text = objName[0, 5];
            txtMutalFund.Text = objName[0, 6];
            txtBankFD.Text = objName[0, 7];
            txtDebtsInstruments.Text = objName[0, 8];
            txtNSS.Text = objName[0, 9];
            txtLifeInsurance.Text = objName[0, 10];
            txtHealthInsurance.Text = objName[0, 11];
            txtRealEstate.Text = objName[0, 12];
            txtPreciousMetals.Text = objName[0, 13];
            txtOthers.Text = objName[0, 14];

            // Convert.ToBoolean on a string accepts only "True" or "False" in any case and gives
            // false for null, so the flag cells must come back in that form.
            bool chkHasActive = Convert.ToBoolean(objName[0, 15]);
            chkHasFundInvestment.Checked = chkHasActive;

            txtAvailableFund.Text = objName[0, 16];
            txtInvestmentHorizon.Text = objName[0, 17];

            bool chkHasReadyTFP = Convert.ToBoolean(objName[0, 18]);
            chkPortFoilio.Checked = chkHasReadyTFP;

            TxtPortFoilioAmount.Text = objName[0, 19];

            bool chkHouse = Convert.ToBoolean(objName[0, 20]);
            chkhouse.Checked = chkHouse;

            bool chkHasVehicle = Convert.ToBoolean(objName[0, 21]);
            chkVehicle.Checked = chkHasVehicle;


        }
    }

    /// <summary>
    /// Runs when the grid builds its edit form. It attaches a client keyup handler to the bank name
    /// box in the form template, passing the box, the 'bankdetails' key and the event to the page
    /// script CallList.
    /// </summary>
    protected void BankDetailsGrid_HtmlEditFormCreated(object sender, ASPxGridViewEditFormEventArgs e)
    {

        TextBox txtid = (TextBox)BankDetailsGrid.FindEditFormTemplateControl("txtbankname");
        txtid.Attributes.Add("onkeyup", "CallList(this,'bankdetails',event)");

    }

    /// <summary>
    /// Before a new bank row is stored, replaces the BankName1 text with the matching bnk_id. The
    /// text must split on '~' into exactly four parts with a non-empty first part, and the fourth
    /// part is a mode that sets the order of the other three.
    /// </summary>
    protected void BankDetailsGrid_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        string str = e.NewValues["BankName1"].ToString();
        string[] bnk = str.Split('~');
        string filter = "";

        if (bnk.Length == 4 && bnk[0].ToString() != "")
        {
            // Mode 0 reads bank name, branch name, bnk_micrno; mode 1 puts bnk_micrno first and
            // mode 2 the branch name. Empty parts are skipped and the rest are joined with and.
            if (bnk[3].ToString() == "0")
            {
                if (bnk[0] != "")
                    filter = " bnk_bankname='" + SqlEscape(bnk[0].ToString()) + "' and ";
                if (bnk[1] != "")
                    filter = filter + " bnk_branchname='" + SqlEscape(bnk[1].ToString()) + "' and ";
                if (bnk[2] != "")
                    filter = filter + " bnk_micrno='" + SqlEscape(bnk[2].ToString()) + "'";
            }

            if (bnk[3].ToString() == "1")
            {
                if (bnk[0] != "")
                    filter = " bnk_micrno='" + SqlEscape(bnk[0].ToString()) + "' and ";
                if (bnk[1] != "")
                    filter = filter + " bnk_bankname='" + SqlEscape(bnk[1].ToString()) + "' and ";
                if (bnk[2] != "")
                    filter = filter + " bnk_branchname='" + SqlEscape(bnk[2].ToString()) + "'";
            }

            if (bnk[3].ToString() == "2")
            {
                if (bnk[0] != "")
                    filter = " bnk_branchname='" + SqlEscape(bnk[0].ToString()) + "' and ";
                if (bnk[1] != "")
                    filter = filter + " bnk_bankname='" + SqlEscape(bnk[1].ToString()) + "' and ";
                if (bnk[2] != "")
                    filter = filter + " bnk_micrno='" + SqlEscape(bnk[2].ToString()) + "'";

            }
            // Strips the trailing ' and ' (5 characters) left when the last part was empty. For
            // example, 'X Bank~Main~~0' builds " bnk_bankname='X Bank' and  bnk_branchname='Main'
            // and " and ends as " bnk_bankname='X Bank' and  bnk_branchname='Main'".
            if (filter.EndsWith(" and "))
                filter = filter.Substring(0, filter.Length - 5);
            // Because the first part must be non-empty, the filter can only be empty here when the
            // mode is not 0, 1 or 2.
            if (filter != "")
            {
                // Only the first matching bank id is read. On a match it replaces the text, so the
                // value saved for BankName1 is the id.
                string[,] bnkid = objEngine.GetFieldValue(" tbl_master_bank", " bnk_id", filter, 1);
                if (bnkid[0, 0] != "n")
                {
                    e.NewValues["BankName1"] = bnkid[0, 0].ToString();
                }
                else
                {
                    lblmessage.Text = "Bank Name is not available in the database!";
                    // Setting e.Cancel stops the insert. This branch does not call CancelEdit, so
                    // the edit form stays open, while the other two failure branches close it.
                    e.Cancel = true;
                }
            }
            else
            {
                lblmessage.Text = "Bank Name is not available in the database!";
                e.Cancel = true;
                BankDetailsGrid.CancelEdit();
            }
        }
        else
        {
            lblmessage.Text = "Please enter a valid Bank Name!";
            e.Cancel = true;
            BankDetailsGrid.CancelEdit();
        }
    }

    /// <summary>
    /// Checks Category, AccountType and BankName1 in that order and stops at the first missing one,
    /// so only one message shows at a time. It then allows at most one Default category per
    /// contact.
    /// </summary>
    protected void BankDetailsGrid_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
    {
        if (e.NewValues["Category"] == null)
        {
            e.RowError = "Please select Category.";
            return;
        }
        if (e.NewValues["AccountType"] == null)
        {
            e.RowError = "Please select Account Type.";
            return;
        }

        // Convert.ToString turns null into an empty string, so a missing and a blank bank name are
        // both rejected here.
        if (Convert.ToString(e.NewValues["BankName1"]) == "")
        {
            e.RowError = "Please select Bank Name.";
            return;
        }

        if (BankDetailsGrid.IsNewRowEditing)
        {
            string Category = e.NewValues["Category"].ToString();
            // Looks for a row of this contact already holding the same category. The check below
            // fails only if the found category is Default, so other categories may repeat.
            string[,] CategoryDefault = objEngine.GetFieldValue("tbl_trans_contactBankDetails", "cbd_accountCategory", " cbd_cntId='" + Session["KeyVal_InternalID"].ToString() + "' and cbd_accountCategory='" + SqlEscape(Category) + "'", 1);

            if (CategoryDefault[0, 0] != "n" && CategoryDefault[0, 0] == "Default")
            {
                e.RowError = "Default Category Already Exists!";
                return;
            }
        }
        else
        {
            // When editing, fetches the id of a row with the same category and rejects the change
            // only if it is a different row and the category is Default. For example, saving row 7
            // as Default while row 3 is Default returns "3", which differs from "7", so the error
            // is set; saving row 3 itself passes.
            string key = e.Keys["Id"].ToString();
            string Category = e.NewValues["Category"].ToString();
            string[,] CategoryDefault = objEngine.GetFieldValue("tbl_trans_contactBankDetails", "cbd_id", " cbd_cntId='" + Session["KeyVal_InternalID"].ToString() + "' and cbd_accountCategory='" + SqlEscape(Category) + "'", 1);

            if (CategoryDefault[0, 0] != "n" && key != CategoryDefault[0, 0] && Category == "Default")
            {
                e.RowError = "Default Category Already Exists!";
                return;
            }
        }

    }

    /// <summary>
    /// Performs the same bank text to bnk_id conversion as RowInserting when an existing row is
    /// saved; here every failure branch also closes the edit form.
    /// </summary>
    protected void BankDetailsGrid_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        string str = e.NewValues["BankName1"].ToString();
        string[] bnk = str.Split('~');
        string filter = "";

        if (bnk.Length == 4 && bnk[0].ToString() != "")
        {
            if (bnk[3].ToString() == "0")
            {
                if (bnk[0] != "")
                    filter = " bnk_bankname='" + SqlEscape(bnk[0].ToString()) + "' and ";
                if (bnk[1] != "")
                    filter = filter + " bnk_branchname='" + SqlEscape(bnk[1].ToString()) + "' and ";
                if (bnk[2] != "")
                    filter = filter + " bnk_micrno='" + SqlEscape(bnk[2].ToString()) + "'";
            }

            if (bnk[3].ToString() == "1")
            {
                if (bnk[0] != "")
                    filter = " bnk_micrno='" + SqlEscape(bnk[0].ToString()) + "' and ";
                if (bnk[1] != "")
                    filter = filter + " bnk_bankname='" + SqlEscape(bnk[1].ToString()) + "' and ";
                if (bnk[2] != "")
                    filter = filter + " bnk_branchname='" + SqlEscape(bnk[2].ToString()) + "'";
            }

            if (bnk[3].ToString() == "2")
            {
                if (bnk[0] != "")
                    filter = " bnk_branchname='" + SqlEscape(bnk[0].ToString()) + "' and ";
                if (bnk[1] != "")
                    filter = filter + " bnk_bankname='" + SqlEscape(bnk[1].ToString()) + "' and ";
                if (bnk[2] != "")
                    filter = filter + " bnk_micrno='" + SqlEscape(bnk[2].ToString()) + "'";

            }
            if (filter.EndsWith(" and "))
                filter = filter.Substring(0, filter.Length - 5);
            if (filter != "")
            {
                string[,] bnkid = objEngine.GetFieldValue(" tbl_master_bank", " bnk_id", filter, 1);
                if (bnkid[0, 0] != "n")
                {
                    e.NewValues["BankName1"] = bnkid[0, 0].ToString();
                }
                else
                {
                    lblmessage.Text = "Bank Name is not available in the database!";
                    e.Cancel = true;
                    BankDetailsGrid.CancelEdit();
                }
            }
            else
            {
                lblmessage.Text = "Bank Name is not available in the database!";
                e.Cancel = true;
                BankDetailsGrid.CancelEdit();
            }
        }
        else
        {
            lblmessage.Text = "Please enter a valid Bank Name!";
            e.Cancel = true;
            BankDetailsGrid.CancelEdit();
        }
    }

    /// <summary>
    /// Enables the portfolio amount box only while its check box is ticked, matching the save
    /// handler, which stores an empty amount when it is unticked.
    /// </summary>
    protected void chkPortFoilio_CheckedChanged(object sender, EventArgs e)
    {
        TxtPortFoilioAmount.Enabled = chkPortFoilio.Checked;
    }
}
