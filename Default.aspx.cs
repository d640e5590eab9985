/*
 * Signs a user in against tbl_master_user, copies the user's row into session keys that the other
 * pages read, and then shows a menu. Page_Load shows the menu again on later visits while the
 * session lasts. The sign-in click fills the session before ShowMenu runs. The menu binds the
 * contact list, keeps the chosen contact in Session["KeyVal_InternalID"], and builds links to each
 * page in Pages plus edit links for existing rows. Signing out abandons the session and returns
 * here.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// The start: sign in, the session values the pages read, the contact that BankDetails edits, and a link to every page.
/// </summary>
public partial class StartPage : Page
{
    protected Label lblMessage;
    protected Panel pnlSignIn, pnlMenu;
    protected TextBox txtUser, txtPassword;
    protected Button btnSignIn;
    protected Literal litSession, litLinks;
    protected LinkButton lnkSignOut;
    protected DropDownList ddlContact;

    /// <summary>
    /// Each entry is a path under src/ with any query string it needs; the text before '?' is both
    /// the link label and the key into EditLists.
    /// </summary>
    static readonly string[] Pages = {
        "DividendRates.aspx?id=Add", "FXCPRatePopup.aspx?id=Add", "management_vat.aspx?id=ADD", "tax.aspx?id=ADD",
        "BankDetails.aspx", "_32_904_SearchProductBy_RBI.aspx?dpid=IN301234&benid=12345678", "frmPL_SharingSlab.aspx",
        "subbrkgsetup1.aspx", "management_frm_MissingImportDate_Cdsl.aspx", "PositionFileGreek.aspx", "PoolToPoolTransfer.aspx",
        "frmImportContractsNCDEX.aspx", "frm_uploadIINXContracts.aspx", "frm_ACEContracts.aspx", "frame_MCXSX.aspx",
        "frm_MCXClosingRates.aspx", "frmScriptIsinZALVITRO.aspx", "management_Import_NSDLMarginPledge.aspx",
        "frm_INUXClosingRates.aspx", "Import_FCStoneMargin.aspx", "Import_Custom_CashBank.aspx" };

    // The rows that the add-or-edit pages open with ?id=N.
    static readonly string[,] EditLists = {
        { "DividendRates.aspx", "select DividendRates_ID from Trans_DividendRates order by 1" },
        { "FXCPRatePopup.aspx", "select FxPremium_ID from Trans_FxPremium order by 1" },
        { "management_vat.aspx", "select ServTax_ID from Config_ServTax order by 1" },
        { "tax.aspx", "select ServTax_ID from Config_ServTax order by 1" } };

    DBEngine oDBEngine = new DBEngine(string.Empty);

    protected void Page_Load(object sender, EventArgs e)
    {
        // The denied value comes from the access check's redirect and is HTML-encoded before it is
        // shown.
        if (Request.QueryString["denied"] != null)
            lblMessage.Text = "You have no access to " + HttpUtility.HtmlEncode(Request.QueryString["denied"]) + ".";
        // The menu is built only on the first request; postbacks keep the controls from view
        // state.
        if (Session["userid"] != null && !IsPostBack)
            ShowMenu();
    }

    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        DataTable user;
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlDataAdapter da = new SqlDataAdapter("select user_id, user_company, user_segmentid, user_lastsegment, seg_name, user_exchangesegmentid, user_finyear, "
            + "cast(Currency_ID as varchar) + '~' + Currency_AlphaCode, user_settno, user_branchhierarchy from tbl_master_user "
            + "left join tbl_master_segment on seg_id = user_lastsegment left join Master_Currency on Currency_ID = user_currencyid "
            + "where user_loginId = @login and user_password = @password", con))
        {
            // Login and password are sent as parameters, and a match needs both values in the same
            // row.
            da.SelectCommand.Parameters.AddWithValue("@login", txtUser.Text);
            da.SelectCommand.Parameters.AddWithValue("@password", txtPassword.Text);
            user = new DataTable();
            da.Fill(user);
        }
        if (user.Rows.Count == 0)
        {
            lblMessage.Text = "Wrong user or password.";
            return;
        }
        // Key i takes column i of the select, so user_id fills userid and the "Currency_ID~Code"
        // column fills ActiveCurrency; the two lists must stay in the same order.
        string[] keys = { "userid", "LastCompany", "usersegid", "userlastsegment", "Segmentname", "ExchangeSegmentID", "LastFinYear", "ActiveCurrency", "LastSettNo", "userbranchHierarchy" };
        for (int i = 0; i < keys.Length; i++)
            Session[keys[i]] = user.Rows[0][i].ToString();
        lblMessage.Text = "";
        ShowMenu();
    }

    void ShowMenu()
    {
        pnlSignIn.Visible = false;
        pnlMenu.Visible = true;
        // The whole line is HTML-encoded because it goes into a Literal.
        litSession.Text = HttpUtility.HtmlEncode("User " + Session["userid"] + ", company " + Session["LastCompany"] + ", segment " + Session["Segmentname"]
            + ", year " + Session["LastFinYear"] + ", currency " + Session["ActiveCurrency"] + ", settlement " + Session["LastSettNo"] + ".");
        // A null where leaves the select without a where clause, so every contact is listed,
        // ordered by internal id.
        ddlContact.DataSource = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalId, rtrim(cnt_firstName) + ' ' + rtrim(cnt_lastName) + ' [' + cnt_shortName + ']' as name", null, "cnt_internalId");
        ddlContact.DataTextField = "name";
        ddlContact.DataValueField = "cnt_internalId";
        ddlContact.DataBind();
        // On the first menu in a session the first contact becomes the default one for
        // BankDetails.
        if (Session["KeyVal_InternalID"] == null)
            Session["KeyVal_InternalID"] = ddlContact.SelectedValue;
        // Setting SelectedValue requires a value present in the bound list, or it throws.
        ddlContact.SelectedValue = Session["KeyVal_InternalID"].ToString();
        string links = "<ul>";
        foreach (string page in Pages)
            links += "<li><a href=\"src/" + page + "\">" + page.Split('?')[0] + "</a>" + EditLinks(page.Split('?')[0]) + "</li>";
        litLinks.Text = links + "</ul>";
    }

    string EditLinks(string page)
    {
        string links = "";
        // Every matching entry runs its query, so one database call happens for each listed page
        // with edit rows, on each menu build.
        for (int i = 0; i < EditLists.GetLength(0); i++)
            if (EditLists[i, 0] == page)
                foreach (DataRow row in oDBEngine.GetDataTable(EditLists[i, 1]).Rows)
                    links += " <a href=\"src/" + page + "?id=" + row[0] + "\">edit " + row[0] + "</a>";
        return links;
    }

    protected void ddlContact_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The change only reaches the session when the list posts back.
        Session["KeyVal_InternalID"] = ddlContact.SelectedValue;
    }

    protected void lnkSignOut_Click(object sender, EventArgs e)
    {
        // Abandon clears the session at the end of this request, and the redirect then shows the
        // sign-in panel, since userid is gone.
        Session.Abandon();
        Response.Redirect("~/Default.aspx");
    }
}
