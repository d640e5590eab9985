// Service-tax setups: the twin pages management_vat and tax, each run on its own with rows of its own dates.
using Xunit;

namespace BackOffice.Tests;

public class ServiceTaxTests
{
    // The answer of a page callback (ICallbackEventHandler), posted as WebForm_DoCallback posts it.
    static string Callback(Browser b, string page, string arg)
    {
        // The add form is loaded first, so the callback is posted from that page. The answer is
        // everything after the first '|' in the reply, e.g. "x|AccRel~Y" gives "AccRel~Y". With no
        // '|', IndexOf returns -1 and the whole body is returned.
        b.Get($"/src/{page}.aspx?id=ADD");
        var body = b.Post(new() { ["__CALLBACKID"] = "__Page", ["__CALLBACKPARAM"] = arg }).Body;
        return body[(body.IndexOf('|') + 1)..];
    }

    /// <summary>
    /// Writes a setup straight to the table with rate 12, KKC 0.25 and create user 7, and returns
    /// its new ServTax_ID. The edit test looks for these old values in the log. $1 is the start
    /// date, $2 the charge group and $3 the realised sub-account.
    /// </summary>
    static object Insert(DateTime date, string group, string subAccount) => Db.Scalar(
        "insert into Config_ServTax (ServTax_CompanyID, ServTax_ExchangeSegmentID, ServTax_ChargeGroupID, ServTax_DateFrom, ServTax_Rate, "
        + "ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo, ServTax_GnAcCodeRealised, ServTax_SbAcCodeRealised, ServTax_GnAcCodeUnRealised, "
        + "ServTax_SbAcCodeUnRealised, ServTax_CreateUser, ServTax_SBC, ServTax_KKC) values ('COR0000001', '1', $2, $1, 12, 2, 1, '2', "
        + "'SYSTM00002', $3, 'SYSTM00001', '0', 7, 0.5, 0.25) returning ServTax_ID", date, group, subAccount);

    /// <summary>
    /// Dates go in month-first, so "03/01/2031" is read back as 1 March 2031. The group goes into
    /// both the text box and its hidden value.
    /// </summary>
    static Dictionary<string, string> Form(string date, string group) => new()
    {
        ["Dateedit"] = date, ["txttaxrate"] = "14", ["txtedurate"] = "2", ["txthigheredurate"] = "1", ["txtswachhbharat"] = "0.5",
        ["TxtKBC"] = "0.5", ["cmbcharge"] = "1", ["txtGroup"] = group, ["txtGroup_hidden"] = group,
    };

    /// <summary>
    /// Each page uses its own day, so the two cases never write rows of the same start date.
    /// Otherwise the duplicate check or the single-row reads would mix up the two pages' rows.
    /// </summary>
    [Theory]
    [InlineData("management_vat", 1)]
    [InlineData("tax", 2)]
    public void AddSavesTheSetupWithTheSubAccountFilledByTheCallbacks(string page, int day)
    {
        using var b = new Browser();
        b.SignIn();
        Assert.Equal("AccRel~Y", Callback(b, page, "AccRel~SYSTM00002"));
        // The add link is taken from the start page's menu rather than typed in, so the menu must
        // offer it.
        var form = b.Get(b.Get("/Default.aspx").Document.QuerySelector($"a[href='src/{page}.aspx?id=ADD']").GetAttribute("href"));
        Assert.True(form.Find("ddlcmpname").HasAttribute("disabled"));
        Assert.Equal("NSE-CM", form.Find("ddlsegment").QuerySelector("option[selected]").TextContent.Trim());
        // A postback aimed at ddlrsubacc with the main account fills the sub-account list. It
        // holds a blank first option, then STR02 and STR01 in that order.
        var filled = b.Post(new() { ["ddlrmainacc"] = "SYSTM00002" }, target: "ddlrsubacc", argument: "SYSTM00002");
        Assert.Equal(new[] { "", "STR02", "STR01" }, filled.Find("ddlrsubacc").QuerySelectorAll("option").Select(o => o.GetAttribute("value")));
        var fields = Form($"03/{day:00}/2031", "CG01");
        fields["ddlrsubacc"] = "STR01";
        fields["ddlunracc"] = "SYSTM00001";
        Assert.Contains("<script>winclose();</script>", b.Post(fields, button: "Button1").Body);
        var row = Assert.Single(Db.Rows("select * from Config_ServTax where ServTax_DateFrom = $1", new DateTime(2031, 3, day)));
        // The company and segment come from the session, since the company list is disabled. Rate
        // 14 and KKC 0.5 come from txttaxrate and TxtKBC, and charge-to "1" from cmbcharge.
        Assert.Equal(("COR0000001", "1", "CG01", 14m, 0.5m, "1"), ((string)row["servtax_companyid"], (string)row["servtax_exchangesegmentid"],
            (string)row["servtax_chargegroupid"], (decimal)row["servtax_rate"], (decimal)row["servtax_kkc"], (string)row["servtax_chargeto"]));
        // No unrealised sub-account was chosen, so it is saved as an empty string.
        Assert.Equal(("SYSTM00002", "STR01", "SYSTM00001", ""), ((string)row["servtax_gnaccoderealised"], (string)row["servtax_sbaccoderealised"],
            (string)row["servtax_gnaccodeunrealised"], (string)row["servtax_sbaccodeunrealised"]));
    }

    [Theory]
    [InlineData("management_vat", 1)]
    [InlineData("tax", 2)]
    public void EditLogsTheOldRowAndUpdatesIt(string page, int day)
    {
        // The row is inserted with sub-account STR02 and then opened by its id. In edit mode the
        // date box is disabled and the group shows as name[code].
        var id = Insert(new DateTime(2031, 4, day), "CG01", "STR02");
        using var b = new Browser();
        b.SignIn();
        var form = b.Get($"/src/{page}.aspx?id={id}");
        Assert.True(form.Find("Dateedit").HasAttribute("disabled"));
        Assert.Equal($"04/{day:00}/2031", form.Find("Dateedit").GetAttribute("value"));
        Assert.Equal("Retail[CG01]", form.Find("txtGroup").GetAttribute("value"));
        Assert.Equal("STR02", form.Find("ddlrsubacc").QuerySelector("option[selected]").GetAttribute("value"));
        Assert.Contains("<script>displaysubclient();</script>", form.Body);
        Assert.Contains("<script>displaytaxnot();</script>", form.Body);
        // The post sends only the new rate of 18.
        Assert.Contains("winclose();", b.Post(new() { ["txttaxrate"] = "18" }, button: "Button1").Body);
        var log = Assert.Single(Db.Rows("select * from Config_ServTax_Log where ServTax_ID = $1", id));
        // The log row keeps the values from before the update (rate 12, KKC 0.25) with status "U".
        Assert.Equal((12m, 0.25m, "U"), ((decimal)log["servtax_rate"], (decimal)log["servtax_kkc"], (string)log["servtax_status"]));
        var row = Db.Rows("select * from Config_ServTax where ServTax_ID = $1", id)[0];
        // The update writes the new rate and a modify user of "1", keeps the sub-account STR02,
        // and leaves the create user at 7.
        Assert.Equal((18m, "STR02", "", "1", 7), ((decimal)row["servtax_rate"], (string)row["servtax_sbaccoderealised"],
            (string)row["servtax_sbaccodeunrealised"], (string)row["servtax_modifyuser"], (int)row["servtax_createuser"]));
    }

    // A sub-account list filled but none chosen saves none; a rate that is no number is answered with the error.
    [Theory]
    [InlineData("management_vat", 1)]
    [InlineData("tax", 2)]
    public void AddWithNoSubAccountChosenSavesAndAFailedAddIsShown(string page, int day)
    {
        using var b = new Browser();
        b.SignIn();
        b.Get($"/src/{page}.aspx?id=ADD");
        b.Post(new() { ["ddlrmainacc"] = "SYSTM00002" }, target: "ddlrsubacc", argument: "SYSTM00002");
        // This time Form carries no ddlrsubacc, so although the list was filled, an empty realised
        // sub-account is saved.
        Assert.Contains("winclose();</script>", b.Post(Form($"06/{day:00}/2031", "CG01"), button: "Button1").Body);
        Assert.Equal("", Db.Scalar("select ServTax_SbAcCodeRealised from Config_ServTax where ServTax_DateFrom = $1", new DateTime(2031, 6, day)));
        b.Get($"/src/{page}.aspx?id=ADD");
        var fields = Form($"07/{day:00}/2031", "CG01");
        // "12%" cannot be read as a number, so the save fails; the error text appears in an alert
        // and no July row exists.
        fields["txttaxrate"] = "12%";
        Assert.Contains("<script>alert('Input string was not in a correct format.');</script>", b.Post(fields, button: "Button1").Body);
        Assert.Equal(0L, Db.Scalar("select count(*) from Config_ServTax where ServTax_DateFrom = $1", new DateTime(2031, 7, day)));
    }

    [Theory]
    [InlineData("management_vat", 1)]
    [InlineData("tax", 2)]
    public void SetupOfTheSameDateSegmentCompanyAndGroupIsRefused(string page, int day)
    {
        var date = new DateTime(2031, 5, day);
        // A row of the same date and group already exists, so the add below must be refused with
        // an empty ALERT and the count must stay at one.
        Insert(date, "CG02", "");
        using var b = new Browser();
        b.SignIn();
        b.Get($"/src/{page}.aspx?id=ADD");
        var fields = Form($"05/{day:00}/2031", "CG02");
        Assert.Contains("<script>ALERT('');</script>", b.Post(fields, button: "Button1").Body);
        Assert.Equal(1L, Db.Scalar("select count(*) from Config_ServTax where ServTax_DateFrom = $1", date));
    }

    /// <summary>
    /// The answer keeps the prefix sent in and adds Y or N for whether the account has
    /// sub-accounts. An account that does not exist gives an empty answer.
    /// </summary>
    [Theory]
    [InlineData("management_vat", "AccRel~SYSTM00001", "AccRel~N")]
    [InlineData("management_vat", "AccUnRel~SYSTM00003", "AccUnRel~Y")]
    [InlineData("management_vat", "AccUnRel~SYSTM00001", "AccUnRel~N")]
    [InlineData("management_vat", "AccRel~NOSUCH", "")]
    [InlineData("tax", "AccRel~SYSTM00001", "AccRel~N")]
    [InlineData("tax", "AccUnRel~SYSTM00003", "AccUnRel~Y")]
    [InlineData("tax", "AccUnRel~SYSTM00001", "AccUnRel~N")]
    [InlineData("tax", "AccUnRel~NOSUCH", "")]
    public void AccountCallbacksAnswerWhetherTheAccountKeepsSubAccounts(string page, string arg, string answer)
    {
        using var b = new Browser();
        b.SignIn();
        Assert.Equal(answer, Callback(b, page, arg));
    }

    // Whether the company has exchange segments, or DP ids for segments 9 and 10; the charge group locked for segment 3.
    [Theory]
    [InlineData("management_vat", 3, "COR0000001", "Segment~Y")]
    [InlineData("tax", 3, "COR0000009", "Segment~N")]
    [InlineData("management_vat", 9, "COR0000001", "Segment~Y")]
    [InlineData("tax", 10, "COR0000009", "Segment~N")]
    public void SegmentAnswerAndGroupLockFollowTheUsersSegment(string page, int segment, string company, string answer)
    {
        // Each case gets its own login, e.g. "st3management_vat". "on conflict do nothing" lets
        // later runs reuse it. user_lastsegment carries the segment under test.
        string login = $"st{segment}{page}";
        Db.Execute("insert into tbl_master_user (user_loginId, user_password, user_name, user_group, user_company, user_segmentid, user_lastsegment) "
            + "values ($1, 'pw', 'Tax test', 1, 'COR0000001', 1, $2) on conflict do nothing", login, segment);
        using var b = new Browser();
        b.SignIn(login, "pw");
        // The answer depends on the company only: COR0000001 gives Y and COR0000009 gives N, for
        // segments 3, 9 and 10 alike.
        Assert.Equal(answer, Callback(b, page, "Segment~" + company));
        var form = b.Get($"/src/{page}.aspx?id=ADD");
        Assert.Equal(segment == 3, form.Find("txtGroup").HasAttribute("disabled"));
        // The user's segment id is written into the page's Valueseg call.
        Assert.Contains($"Valueseg('{segment}')", form.Body);
    }
}
