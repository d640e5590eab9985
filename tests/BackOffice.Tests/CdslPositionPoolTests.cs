// Missing CDSL import dates, the FO position file and pool-to-pool transfers.
using Xunit;

namespace BackOffice.Tests;

public class CdslPositionPoolTests
{
    /// <summary>
    /// Each call returns a new signed-in browser already on the given page under /src, so no
    /// postback state carries over between tests; callers dispose it with using.
    /// </summary>
    static Browser Open(string page)
    {
        var b = new Browser();
        b.SignIn();
        b.Get("/src/" + page);
        return b;
    }

    /// <summary>
    /// Returns the trimmed text of every element with the given tag inside the element with the
    /// given id, in document order, so a grid's cells or a row's spans can be compared as one
    /// array.
    /// </summary>
    static string[] Texts(Page page, string id, string tag) => page.Find(id).QuerySelectorAll(tag).Select(e => e.TextContent.Trim()).ToArray();

    [Fact]
    public void MissingImportDatesOfARange()
    {
        // Seeds one transaction date (2 Mar), one DP price date (1 Mar) and holdings on 1 and 3
        // Mar, so for the range 1–3 Mar each grid should list exactly the days its table lacks.
        Db.Execute("insert into Trans_CdslTransaction values ('2031-03-02'); insert into Trans_DpPrice values ('2031-03-01'); insert into Trans_CdslHolding values ('2031-03-01'), ('2031-03-03')");
        using var b = Open("management_frm_MissingImportDate_Cdsl.aspx");
        // On first load the range runs from the 1st of the current month to today; the "01" in the
        // format is copied literally, so in March 2031 this reads "01-03-2031" plus today's date.
        Assert.Equal(DateTime.Today.ToString("01-MM-yyyy dd-MM-yyyy"), b.Page.Find("dtexec").GetAttribute("value") + " " + b.Page.Find("dtexecTo").GetAttribute("value"));
        var page = b.Post(new() { ["dtexec"] = "01-03-2031", ["dtexecTo"] = "03-03-2031" }, button: "Button1");
        // One group per grid in the order Transaction, Holding, DpPrice, joined by "|":
        // Transaction lacks 1 and 3 Mar, Holding lacks 2 Mar, DpPrice lacks 2 and 3 Mar.
        Assert.Equal("01-Mar-2031 03-Mar-2031|02-Mar-2031|02-Mar-2031 03-Mar-2031",
            string.Join("|", new[] { "Transaction", "Holding", "DpPrice" }.Select(g => string.Join(" ", Texts(page, "gridMissingDate" + g, "td")))));
    }

    // Positions of the clients of branches 1 and 2, one closed (net 0).
    static void Positions(string date) => Db.Execute("insert into Trans_FoPosition select $1::date, 'COR0000001', 1, c, i, s, '2031-04-24', k, o, q, 2.5 from (values "
        + "('CL00000001', 'FUTSTK', 'INFY', 0, 'XX', 100), ('CL00000002', 'OPTIDX', 'NIFTY', 25000, 'PE', -75), ('CL00000002', 'FUTIDX', 'NIFTY', 0, 'XX', 0)) v (c, i, s, k, o, q)", date);

    /// <summary>
    /// The two CSV lines a position file should hold: client, instrument, symbol, expiry as
    /// dd-MMM-yyyy, strike with two decimals, option type, quantity and the last seeded value with
    /// four decimals. The net-0 NIFTY future has no line here, so it must be left out of every
    /// file.
    /// </summary>
    const string Asha = "CL00000001,FUTSTK,INFY,24-Apr-2031,0.00,XX,100,2.5000", Vikram = "CL00000002,OPTIDX,NIFTY,24-Apr-2031,25000.00,PE,-75,2.5000";

    /// <summary>
    /// Splits the file body on '\n' and drops empty entries, so a trailing newline adds no extra
    /// line.
    /// </summary>
    static string[] Lines(Page file) => file.Body.Split('\n', StringSplitOptions.RemoveEmptyEntries);

    // The chosen clients go through CallServer, which answers their ids for the hidden field.
    [Fact]
    public void PositionFileOfChosenClientsIsDownloadedAndRecorded()
    {
        Positions("2031-04-01");
        using var b = Open("PositionFileGreek.aspx");
        // The callback parameter is "Clients~" followed by comma-separated id;name pairs. The
        // reply ends with the ids quoted and comma-joined, and the first id is cut at its '-':
        // "CL00000001-ASHA" comes back as 'CL00000001'.
        var ids = b.Post(new() { ["__CALLBACKID"] = "__Page", ["__CALLBACKPARAM"] = "Clients~CL00000001-ASHA;Asha,CL00000002;Vikram" }).Body;
        Assert.EndsWith("Clients~'CL00000001','CL00000002'", ids);
        b.Get("/src/PositionFileGreek.aspx");
        // ids.Split('~')[1] is the quoted list "'CL00000001','CL00000002'", which becomes the
        // hidden client field, as the page's own script would set it.
        var file = b.Post(new() { ["dtDate"] = "01-04-2031", ["ClientKind"] = "rdbClientSelected", ["HiddenField_Client"] = ids.Split('~')[1] }, button: "btnGenerate");
        // The name is GREEK_, the date as yyyyMMdd (20310401), then batch number 1.
        Assert.EndsWith("filename=GREEK_20310401_1.csv", file.Headers["Content-Disposition"]);
        Assert.Equal(new[] { Asha, Vikram }, Lines(file));
        // The export is recorded as type "FO Position csv" with batch 1, and its path has no .csv
        // extension.
        Assert.Equal("FO Position csv 1 ExportFiles/POSITION/GREEK_20310401_1", Db.Scalar("select concat_ws(' ', ExportFiles_Type, ExportFiles_BatchNumber, ExportFiles_Path) "
            + "from Trans_ExportFiles where ExportFiles_Name = 'GREEK_20310401_1'"));
    }

    // Clients of all the user's branches, chosen branches, chosen groups ({g}) or all groups of a type ({t}).
    [Theory]
    [InlineData("02", "ddlGroup=0", "CL00000001 CL00000002")]
    [InlineData("03", "ddlGroup=0 BranchKind=rdbranchSelected HiddenField_Branch=2", "CL00000002")]
    [InlineData("04", "GroupKind=rdddlgrouptypeSelected HiddenField_Group={g}", "CL00000001")]
    [InlineData("05", "ddlgrouptype={t}", "CL00000002")]
    public void PositionFileOfBranchesOrGroups(string day, string choice, string clients)
    {
        // Each case uses its own day, so the positions seeded by the other cases are not picked
        // up.
        Positions("2031-04-" + day);
        // A random 8-character group type and a new group master row of that type; the group id is
        // kept as text so it can be substituted into the choice string.
        string type = Guid.NewGuid().ToString("N")[..8], group = Db.Scalar("insert into tbl_master_groupmaster (gpm_Type) values ($1) returning gpm_id", type).ToString();
        // The first client in the expected list (clients[..10]) becomes the new group's only
        // member. For case "05", CL00000002 is the one client in the group of type {t}.
        Db.Execute("insert into tbl_trans_group (grp_contactId, grp_groupMaster) values ($1, $2)", clients[..10], int.Parse(group));
        using var b = Open("PositionFileGreek.aspx");
        b.Post(new() { ["ddlGroup"] = "1" }, button: "btnhide");
        // The choice is space-separated key=value pairs with {g} and {t} replaced first; for
        // example "ddlgrouptype={t}" becomes a single field ddlgrouptype set to the random type.
        var fields = choice.Replace("{g}", group).Replace("{t}", type).Split(' ').ToDictionary(f => f.Split('=')[0], f => f.Split('=')[1]);
        fields["dtDate"] = day + "-04-2031";
        // The expected lines are those whose first ten characters (the client id) occur in the
        // clients string.
        Assert.Equal(new[] { Asha, Vikram }.Where(l => clients.Contains(l[..10])), Lines(b.Post(fields, button: "btnGenerate")));
    }

    [Fact]
    public void NoPositionsGiveNoFile()
    {
        using var b = Open("PositionFileGreek.aspx");
        // With no positions on 1 Jan 2032 the page answers with the script call NORECORD(1);
        // instead of a file.
        Assert.Contains("NORECORD(1);", b.Post(new() { ["dtDate"] = "01-01-2032" }, button: "btnGenerate").Body);
    }

    // A DP account: its ID as the page lists it.
    static string Account(string type, int segment = 1) =>
        Db.Scalar("insert into Master_DpAccounts values (default, 'T', $1, 'COR0000001', $2, 'IN3', '9', 'C9', 'O') returning DPAccounts_ID", type, segment) + $"~IN3~9~{type}~C9~{segment}";

    /// <summary>
    /// The account's numeric id is the first '~' field of the composite value that the page lists.
    /// </summary>
    static int Id(string account) => int.Parse(account.Split('~')[0]);

    // A pay-in of product 1 (RELIANCE) or 2 (INFY) at the session's settlement.
    static void PayIn(string account, string client, int product, int quantity) => Db.Execute("insert into Trans_DematTransactions (DT_ClientID, DT_ProductID, DT_ISIN, DT_SettNoT, DT_SettTypeT, DT_OwnAcT, DT_Quantity) "
        + "select $1, $2, Products_ISIN, '2026001', 'N', $3, $4 from Master_Products where Products_ID = $2",
        client, product, Id(account), quantity);

    /// <summary>
    /// First posts BtnChk with the target's segment (the sixth '~' field, index 5), so the target
    /// exchange list holds that segment. Only then does it screen the settlement with both pool
    /// accounts.
    /// </summary>
    static Page Screen(Browser b, string source, string target, string settlement)
    {
        b.Post(new() { ["HiddenField_Chk"] = "TargetExchange", ["DdlTargetExchange"] = target.Split('~')[5] }, button: "BtnChk");
        return b.Post(new() { ["txtTargetSettNo_hidden"] = settlement, ["DdlSourcePoolAc"] = source, ["DdlTargetPoolAc"] = target }, button: "BtnScreen");
    }

    [Fact]
    public void PoolToPoolTransferMovesTheHolding()
    {
        // The source pool is in segment 1 and the target pool in segment 4, so the product has to
        // be mapped across segments.
        string source = Account("[POOL]"), target = Account("[POOL]", 4);
        int s = Id(source), t = Id(target);
        PayIn(source, "CL00000001", 1, 100);
        using var b = Open("PoolToPoolTransfer.aspx");
        // bse is the lowest product id carrying the same ISIN in segment 4; the screen should
        // offer that product as the target of the segment-1 product 1.
        var bse = Db.Scalar("select min(Products_ID) from Master_Products where Products_ISIN = 'INE002A01018' and Products_ExchangeSegmentID = 4");
        // Row spans: client, source product 1, target product bse, ISIN, then 0, 100, 100. After a
        // 30-unit transfer the last three become 30, 70, 70.
        Assert.Equal(new[] { "CL00000001", "1", $"{bse}", "INE002A01018", "0", "100", "100" }, Texts(Screen(b, source, target, "2026001D"), "row0", "span"));
        // ctl02 is the naming container of the first grid row: its box is checked and 30 is
        // entered, and the page answers FnAlert('4').
        Assert.Contains("FnAlert('4');", b.Post(new() { ["ctl02$chkSelected"] = "on", ["ctl02$txtTrasferQty"] = "30" }, button: "btnProcessing1").Body);
        // Three rows in DT_ID order: an IAPP pool-to-pool move of bse, then XENR from s to 4 for
        // product 1 and back from 4 to s for bse. The filter takes rows sourced from s or typed
        // rows targeting s, so the untyped pay-in is excluded.
        Assert.Equal($"IAPP {s}>{t} {bse} 30,XENR {s}>4 1 30,XENR 4>{s} {bse} 30", Db.Scalar("select string_agg(concat(DT_Type, DT_TransferType, ' ', DT_OwnAcS, '>', "
            + "DT_OwnAcT, ' ', DT_ProductID, ' ', DT_Quantity), ',' order by DT_ID) from Trans_DematTransactions where $1 = DT_OwnAcS or DT_Type is not null and $1 = DT_OwnAcT", s));
        // Screening again with no new fields uses the page's current selections; the counts after
        // the ISIN now read 30, 70, 70.
        Assert.Equal(new[] { "30", "70", "70" }, Texts(b.Post(button: "BtnScreen"), "row0", "span")[4..]);
    }

    // A target settlement of the same segment keeps the product; no holdings: FnAlert 1.
    [Fact]
    public void OnlyCheckedRowsWithAQuantityAreTransferred()
    {
        // Both accounts default to segment 1, so the target keeps the same product id.
        string source = Account("[POOL]"), target = Account("[PLPAYIN]");
        PayIn(source, "CL00000002", 2, 40);
        PayIn(source, "CL00000002", 1, 5);
        using var b = Open("PoolToPoolTransfer.aspx");
        Assert.Equal(new[] { "CL00000002", "2", "2" }, Texts(Screen(b, source, target, "2026002N"), "row0", "span")[..3]);
        // The row is checked but the quantity is 0; the page still answers FnAlert('4').
        Assert.Contains("FnAlert('4');", b.Post(new() { ["ctl02$chkSelected"] = "on", ["ctl02$txtTrasferQty"] = "0" }, button: "btnProcessing2").Body);
        // The pay-ins have the source only as DT_OwnAcT, so any row with it as DT_OwnAcS could
        // only come from a transfer; none is expected.
        Assert.Equal(0L, Db.Scalar("select count(*) from Trans_DematTransactions where DT_OwnAcS = $1", Id(source)));
        // A new pool account has no holdings, so screening it answers FnAlert('1').
        Assert.Contains("FnAlert('1');", Screen(b, Account("[POOL]"), target, "2026002N").Body);
    }

    // Each exchange list keeps its choice when the other one changes; a lapsed session is signed off.
    [Fact]
    public void ExchangeChoicesAreKeptAndALapsedSessionSignsOff()
    {
        using var b = Open("PoolToPoolTransfer.aspx");
        // Returns the value of the option marked selected, or null when none is.
        string Chosen(string id) => b.Page.Find(id).QuerySelector("option[selected]")?.GetAttribute("value");
        b.Post(new() { ["HiddenField_Chk"] = "TargetExchange", ["DdlTargetExchange"] = "4" }, button: "BtnChk");
        b.Post(new() { ["HiddenField_Chk"] = "SourceExchange", ["DdlSourceExchange"] = "4" }, button: "BtnChk");
        Assert.Equal("4 4", Chosen("DdlSourceExchange") + " " + Chosen("DdlTargetExchange"));
        b.Post(new() { ["HiddenField_Chk"] = "TargetExchange", ["DdlTargetExchange"] = "1" }, button: "BtnChk");
        // After the target changes to 1, the source stays 4, and the first source pool option's
        // value ends in "~4", its segment field.
        Assert.Equal("4 1 ~4", Chosen("DdlSourceExchange") + " " + Chosen("DdlTargetExchange") + " " + b.Page.Find("DdlSourcePoolAc").QuerySelector("option").GetAttribute("value")[^2..]);
        // This browser never signs in, so it stands for a lapsed session.
        using var lapsed = new Browser();
        Assert.Contains("SignOff();", lapsed.Get("/src/PoolToPoolTransfer.aspx").Body);
        // A postback without a session is answered with SignOff(); just as the plain GET is.
        Assert.Contains("SignOff();", lapsed.Post(button: "BtnScreen").Body);
    }
}
