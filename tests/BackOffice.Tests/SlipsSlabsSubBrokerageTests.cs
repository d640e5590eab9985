// Issued DP slips, P/L sharing slabs and sub-brokerage setups, run through the pages.
using System.Text;
using Xunit;

namespace BackOffice.Tests;

public class SlipsSlabsSubBrokerageTests
{
    // The grid's data rows as "cell|cell|..." (the filter row left out).
    static string[] Grid(Page page, string id) => page.Find(id).QuerySelectorAll("tr").Skip(1)
        .Where(tr => tr.QuerySelector("input") == null)
        .Select(tr => string.Join("|", tr.QuerySelectorAll("td").Select(td => td.TextContent.Trim()))).ToArray();

    /// <summary>
    /// Every slip goes under DP IN308801. The issue and use dates are given as text and cast to
    /// timestamps, and used, remark and reason may be null.
    /// </summary>
    static void Slip(string ben, int type, int number, int status, string issued, string used = null, string remark = null, string reason = null) =>
        Db.Execute("insert into trans_dpslipsusage values (default, 'IN308801', $1, $2, $3, $4, $5::timestamp, $6::timestamp, $7, $8)",
            ben, type, number, status, issued, used, remark, reason);

    static Browser SlipsOf(string ben)
    {
        // The beneficiary's slips are deleted first, so each run starts with only the slips the
        // test inserts.
        Db.Execute("delete from trans_dpslipsusage where dpslipsusage_dpid = 'IN308801' and dpslipsusage_benid = $1", ben);
        var b = new Browser();
        Assert.Contains("src/_32_904_SearchProductBy_RBI.aspx?dpid=", b.SignIn().Body);
        return b;
    }

    [Fact]
    public void IssuedSlipsListsTheBeneficiarysSlipsNamedAndOrdered()
    {
        using var b = SlipsOf("B801");
        Slip("B801", 8, 501, 1, "2026-04-02", "2026-04-09", "Gift", " to son");
        Slip("B801", 7, 502, 3, "2026-04-02", reason: "Torn");
        Slip("B801", 4, 400, 0, "2026-03-15");
        Slip("B801", 14, 300, 2, "2026-01-05");
        // The slip of beneficiary B802 must not appear in B801's list.
        Slip("B802", 8, 999, 0, "2026-04-02");
        var page = b.Get("/src/_32_904_SearchProductBy_RBI.aspx?dpid=IN308801&benid=B801");
        // ordered by the issue date as formatted text, then slip number descending; unnamed types and statuses as numbers
        Assert.Equal(new[] { "On Market|502|CANCEL|02 Apr 2026||Torn", "Off Market|501|USED|02 Apr 2026|09 Apr 2026|Gift to son",
            "14|300|2|05 Jan 2026||", "Delivery out [CM-Payin]|400|INUSE|15 Mar 2026||" }, Grid(page, "gridSlipIssued"));
    }

    [Fact]
    public void SlipsFilterRowNarrowsAndAllClearsIt()
    {
        using var b = SlipsOf("B804");
        Slip("B804", 8, 11, 0, "2026-02-01");
        Slip("B804", 7, 12, 1, "2026-02-01");
        b.Get("/src/_32_904_SearchProductBy_RBI.aspx?dpid=IN308801&benid=B804");
        // The filter row is hidden at first. The "CB|s" callback shows it.
        Assert.Null(b.Page.Find("gridSlipIssued").QuerySelector("input"));
        b.Post(target: "gridSlipIssued", argument: "CB|s");
        Assert.Equal(new[] { "Off Market|11|INUSE|01 Feb 2026||" },
            Grid(b.Post(new() { ["gridSlipIssued$f0"] = "off" }, target: "gridSlipIssued", argument: "FILTER"), "gridSlipIssued"));
        // "CB|All" clears the filter, so both slips come back.
        Assert.Equal(2, Grid(b.Post(target: "gridSlipIssued", argument: "CB|All"), "gridSlipIssued").Length);
    }

    static Browser Slabs()
    {
        Db.Execute("delete from Master_PLSlab where PLSlab_Code like 'T8%'");
        // Three T8A slabs, two of them profit bands and one a loss band, and one T8B profit slab.
        Db.Execute("insert into Master_PLSlab values (default, 'T8A', 'P', 0, 1000, 1), (default, 'T8A', 'P', 1000, 2000, 2), "
            + "(default, 'T8A', 'L', 0, 1000, 3), (default, 'T8B', 'P', 0, 1000, 4)");
        var b = new Browser();
        b.SignIn();
        b.Get("/src/frmPL_SharingSlab.aspx");
        return b;
    }

    /// <summary>
    /// Only the T8 rows are kept, since the grid may also list slabs from other data.
    /// </summary>
    static string[] SlabRows(Page page) => Grid(page, "GridPlSlab").Where(r => r.Contains("|T8")).ToArray();

    [Fact]
    public void DeletingASlabDeletesEverySlabOfItsCodeAndType()
    {
        using var b = Slabs();
        Assert.Equal(4, SlabRows(b.Page).Length);
        var id = Db.Scalar("select PLSlab_ID from Master_PLSlab where PLSlab_Code = 'T8A' and PLSlab_AmountFrom = 1000");
        // Deleting the T8A profit band from 1000 also removes the other T8A profit band. The T8A
        // loss slab and the T8B slab remain, as the two rows and the count of 2 show.
        var page = b.Post(target: "GridPlSlab", argument: "DEL|" + id);
        Assert.Equal(new[] { "Loss|T8A|0.00|1000.00|3.0000|Delete", "Profit|T8B|0.00|1000.00|4.0000|Delete" }, SlabRows(page));
        Assert.Equal(2L, Db.Scalar("select count(*) from Master_PLSlab where PLSlab_Code like 'T8%'"));
    }

    [Theory]
    [InlineData("1", "application/pdf", "%PDF-")]
    [InlineData("2", "application/vnd.ms-excel", "\xD0\xCF\x11\xE0")]
    [InlineData("3", "application/rtf", "{\\rtf1")]
    public void ExportSendsTheGridAsTheChosenFormat(string choice, string type, string start)
    {
        using var b = Slabs();
        var file = b.Post(new() { ["cmbExport"] = choice }, target: "cmbExport");
        Assert.Equal(type, file.Headers["Content-Type"]);
        // Latin1 maps each byte to one character, so binary starts such as the OLE signature of an
        // .xls file can be compared as text.
        Assert.StartsWith(start, Encoding.Latin1.GetString(file.Bytes));
        Assert.Contains("T8B", Encoding.Latin1.GetString(file.Bytes));
    }

    [Fact]
    public void FilteredSlabsExportAsCsv()
    {
        using var b = Slabs();
        b.Post(target: "GridPlSlab", argument: "CB|s");
        // Filter box f1 is the Code column, so the CSV export below holds only the T8B row.
        b.Post(new() { ["GridPlSlab$f1"] = "T8B" }, target: "GridPlSlab", argument: "FILTER");
        var csv = b.Post(new() { ["cmbExport"] = "4" }, target: "cmbExport");
        // The CSV begins with a UTF-8 byte order mark and ends each line with CRLF.
        Assert.Equal("\uFEFFType,Code,Amount from,Amount to,Rate\r\nProfit,T8B,0.00,1000.00,4.0000\r\n", csv.Body);
    }

    static Browser Setups()
    {
        Db.Execute("insert into tbl_master_contact values ('SB00000801', 'Tarun', null, 'Sub', 'T8SUB', 1), ('PD00000801', 'Tara', null, 'Dealer', 'T8PD', 1) on conflict do nothing");
        Db.Execute("delete from config_subbrokeragemain where subbrokeragemain_contactid like '%0801'");
        // Sub-broker SB00000801 has a closed setup in segment 1 and an open one in segment 2 under
        // COR0000001, and a segment 1 setup under COR0000009. Partner dealer PD00000801 has one
        // segment 4 setup.
        Db.Execute("insert into config_subbrokeragemain values (default, 'SB00000801', 'COR0000001', 1, 1, '2026-04-01', '2027-03-31'), "
            + "(default, 'SB00000801', 'COR0000001', 2, 2, '2026-05-01', null), (default, 'SB00000801', 'COR0000009', 1, 1, '2026-06-01', null), "
            + "(default, 'PD00000801', 'COR0000001', 4, 4, '2026-07-01', null)");
        var b = new Browser();
        b.SignIn();
        b.Get("/src/subbrkgsetup1.aspx");
        return b;
    }

    [Fact]
    public void SubBrokerSetupsAreListedAndDeleted()
    {
        using var b = Setups();
        Assert.Equal("COR0000001", b.Page.Find("cmbCompany").QuerySelector("option[selected]").GetAttribute("value"));
        Assert.Equal("NSE-CM", b.Page.Find("ddlsegment").QuerySelector("option[selected]").TextContent.Trim());
        // A look-up answer line is "name [code]", a tab, then the contact id.
        Assert.Equal("Tarun Sub [T8SUB]\tSB00000801\n", b.Get("/Lookup.ashx?list=SubBrokerageName&arg=SUBBROKER&q=Tar").Body);
        b.Get("/src/subbrkgsetup1.aspx");
        // "CB|" with no segment lists the chosen contact's setups for the selected segment and
        // company. So only the closed COR0000001 segment 1 setup is shown, not the COR0000009 one.
        var page = b.Post(new() { ["txtsubbroker_hidden"] = "SB00000801" }, target: "BrokerageMainGrid", argument: "CB|");
        Assert.Equal(new[] { "NSE-CM|01 Apr 2026|31 Mar 2027|Delete" }, Grid(page, "BrokerageMainGrid"));
        var id = Db.Scalar("select subbrokeragemain_ID from config_subbrokeragemain where subbrokeragemain_contactid = 'SB00000801' and subbrokeragemain_DateTo is not null");
        page = b.Post(target: "BrokerageMainGrid", argument: "DEL|" + id);
        // After the delete the grid shows its empty-data text as its only row.
        Assert.Equal(new[] { "No data to display" }, Grid(page, "BrokerageMainGrid"));
        Assert.Equal(0L, Db.Scalar("select count(*) from config_subbrokeragemain where subbrokeragemain_ID = $1", id));
    }

    [Theory]
    [InlineData("txtsubbroker_hidden", "SB00000801", "2", "NSE-FO|01 May 2026||Delete")]
    [InlineData("txtpartnerdealer_hidden", "PD00000801", "4", "BSE-CM|01 Jul 2026||Delete")]
    [InlineData("txtpartnerdealer_hidden", "PD00000801", "", "No data to display")]
    public void TheCallbackListsTheContactsSetupsOfTheGivenOrChosenSegment(string box, string contact, string segment, string shown)
    {
        using var b = Setups();
        // Segment "2" shows the sub-broker's NSE-FO setup and "4" the dealer's BSE-CM setup. An
        // empty segment falls back to the selected one, where the dealer has no setup, so no data
        // is shown.
        Assert.Equal(new[] { shown }, Grid(b.Post(new() { [box] = contact }, target: "BrokerageMainGrid", argument: "CB|" + segment), "BrokerageMainGrid"));
    }

    [Theory]
    [InlineData("COR0000001", "Segment~Y")]
    [InlineData("COR0000009", "Segment~N")]
    public void CallServerTellsWhetherTheCompanyHasSegments(string company, string answer)
    {
        using var b = Setups();
        var reply = b.Post(new() { ["__CALLBACKID"] = "__Page", ["__CALLBACKPARAM"] = "Segment~" + company });
        // Only the end of the reply is checked, because the callback body carries text before the
        // answer.
        Assert.EndsWith(answer, reply.Body);
    }
}
