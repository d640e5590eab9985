// Margin pledge, INUX closing rate, FCStone margin and cash/bank entry imports, run through the pages.
using System.IO.Compression;
using System.Text;
using Xunit;

namespace BackOffice.Tests;

public class MarginCashBankImportTests
{
    static string Id() => Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();

    /// <summary>
    /// Signs in with the user name as the password. It checks that the start page links to the
    /// page, so the user's group may open it, and then loads it. The caller owns the returned
    /// browser and disposes it.
    /// </summary>
    static Browser Open(string page, string user = "admin")
    {
        var b = new Browser();
        b.SignIn(user, user);
        Assert.NotNull(b.Page.Document.QuerySelector($"a[href^='src/{page}']"));
        b.Get("/src/" + page);
        return b;
    }

    /// <summary>
    /// Posts with BtnSave and sends the text as UTF-8 bytes under the id of the first file input on
    /// the current page. So the form must be the page last loaded: after a download response, fetch
    /// the page again before uploading.
    /// </summary>
    static Page Upload(Browser b, string file, string text, Dictionary<string, string> fields = null) => b.Post(fields, "BtnSave",
        files: new() { [b.Page.Document.QuerySelector("input[type=file]").Id] = (file, Encoding.UTF8.GetBytes(text)) });

    // The text of a downloaded workbook's cells that hold strings.
    static string Sheet(Page p)
    {
        // An .xlsx file is a zip, and its string cells sit in xl/sharedStrings.xml. Reading the
        // raw XML lets tests check for text as a substring; numeric cells are not in it.
        using var zip = new ZipArchive(new MemoryStream(p.Bytes));
        return new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()).ReadToEnd();
    }

    [Fact]
    public void MarginPledgeImportLoadsKnownIsinsAndListsTheRest()
    {
        // The instruction number is unique per run. The second line reuses it with an "X" suffix
        // and carries an ISIN that is expected to be unknown, so it must end up in the
        // missing-products grid rather than in the table.
        string no = "MP" + Id();
        using var b = Open("management_Import_NSDLMarginPledge.aspx");
        var p = Upload(b, no + ".csv", $"InstructionNo,PledgeDate,ClientID,ISIN,Quantity\n{no},2026-12-01,CL00000001,INE002A01018,100\n{no}X,2026-12-01,CL00000002,INE000X00000,5\n");
        Assert.Contains("alert('1 pledge instruction(s) imported')", p.Body);
        Assert.Contains("HideShowGrid('1')", p.Body);
        Assert.Contains(no + "X", p.Find("GvMissingProducts").TextContent);
        Assert.Equal(100m, Db.Scalar("select Pledge_Quantity from Trans_NSDLMarginPledge where Pledge_InstructionNo = $1", no));
        // count(*) comes back as a 64-bit integer, so it is compared with 0L, not 0.
        Assert.Equal(0L, Db.Scalar("select count(*) from Trans_NSDLMarginPledge where Pledge_InstructionNo = $1", no + "X"));
    }

    [Fact]
    public void ClosingRateImportReplacesTheRateOfTheDayAndListsUnknownSymbols()
    {
        using var b = Open("frm_INUXClosingRates.aspx");
        // The same date and symbol are uploaded twice. Each upload still reports one import, so
        // the count is per file. The final read of 2501.25 shows that the second upload replaced
        // the first rate for that day.
        foreach (var rate in new[] { "2400", "2501.25" })
        {
            var p = Upload(b, "inux.csv", $"Date,Symbol,ClosingRate\n2031-03-05,RELIANCE,{rate}\n2031-03-05,NOSUCH11,10\n");
            Assert.Contains("alert('1 closing rate(s) imported')", p.Body);
            Assert.Contains("NOSUCH11", p.Find("GvMissingProducts").TextContent);
        }
        Assert.Equal(2501.25m, Db.Scalar("select ClosingRate_Rate from Trans_INUXClosingRates join Master_Products on Products_ID = ClosingRate_ProductID where Products_ShortName = 'RELIANCE' and ClosingRate_Date = '2031-03-05'"));
    }

    [Fact]
    public void MarginPledgeFileThatCannotBeReadShowsTheError()
    {
        using var b = Open("management_Import_NSDLMarginPledge.aspx");
        // The header line "h" is skipped. "notadate" in the date column makes reading fail, and
        // the alert must show the failure text, which holds the bad value, before the fixed "Error
        // importing" words.
        var p = Upload(b, "bad.csv", "h\nX1,notadate,CL00000001,INE002A01018,1\n");
        Assert.Matches("alert\\('.*notadate.*Error importing. Please try again'\\)", p.Body);
    }

    // Four users upload files of one name at once; each file's lines are imported, once.
    [Theory]
    [InlineData("management_Import_NSDLMarginPledge.aspx", "{0},2026-12-01,CL00000001,INE002A01018,1", "Trans_NSDLMarginPledge where Pledge_InstructionNo")]
    [InlineData("Import_Custom_CashBank.aspx", "{0},2026-12-01,BANK01,CL00000001,n,1,", "Trans_CashBankEntries where Entry_VoucherNo")]
    public void SameNamedUploadsAtOnceImportTheirOwnFile(string page, string line, string rows)
    {
        string id = "S" + Id();
        // Every browser signs in and loads the page before any upload starts, so only the uploads
        // themselves run at once.
        var users = Enumerable.Range(0, 4).Select(_ => Open(page)).ToList();
        // User i uploads i+1 lines numbered id+i+k. For example, with id "SAB12CD34", user 2 sends
        // SAB12CD3420, SAB12CD3421 and SAB12CD3422. If same-named uploads overwrote or read one
        // another, the counts below would differ from i+1.
        Parallel.For(0, 4, i => Upload(users[i], "same.csv", "h\n" + string.Join("\n", Enumerable.Range(0, i + 1).Select(k => string.Format(line, id + i + k)))));
        // Parallel.For returns only after all four uploads have finished, so the counts below see
        // every import.
        users.ForEach(u => u.Dispose());
        for (int i = 0; i < 4; i++)
            Assert.Equal(i + 1L, Db.Scalar($"select count(*) from {rows} like $1", id + i + "_"));
    }

    [Theory]
    [InlineData("management_Import_NSDLMarginPledge.aspx", "Import_NSDLMarginPledgeInstructions")]
    [InlineData("frm_INUXClosingRates.aspx", "Import_INUXClosingRates")]
    public void DebugStateWritesTheExecText(string page, string procedure)
    {
        // a user of its own segment, debug state on
        Db.Execute("insert into tbl_master_user (user_loginId, user_password, user_group, user_company, user_segmentid, user_lastsegment, user_finyear, user_currencyid) values ('debug11', 'debug11', 1, 'COR0000001', 111, 1, '2026-2027', 1) on conflict do nothing;"
            + "insert into Config_GlobalSettings select 111, 'GS_DEBUGSTATE', 1 where not exists (select 1 from Config_GlobalSettings where GS_SegmentID = 111)");
        // A unique file name lets the debug log written by this upload be told apart from other
        // logs in the folder.
        string file = "debug" + Id() + ".csv";
        using var b = Open(page, "debug11");
        Upload(b, file, "header\n");
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "Web.config"))) root = root.Parent;
        var logs = Directory.GetFiles(Path.Combine(root.FullName, "ExportFiles", "ServerDebugging")).Select(File.ReadAllText);
        // At least one log file must hold the EXEC text of the procedure, with its @Module
        // parameter first and this upload's file name in it.
        Assert.Contains(logs, l => l.StartsWith("EXEC " + procedure + " @Module=") && l.Contains(file));
    }

    [Fact]
    public void FCStoneMarginPageRunsPageLoadOnFirstLoad() =>
        Assert.Contains("<script>PageLoad();</script>", Open("Import_FCStoneMargin.aspx").Page.Body);

    [Fact]
    public void FCStoneMarginImportThenCompareSendsWorkbooks()
    {
        // "FA" and "FC" give the two accounts different prefixes, so one can be found in a
        // workbook without matching the other.
        string a = "FA" + Id(), c = "FC" + Id(), head = "Date,Account,CashBalance,...\n";
        using var b = Open("Import_FCStoneMargin.aspx");
        // The line holds account a's full row and the start of c's row. Each upload appends c's
        // remaining values, so a is identical in the import and the compare while c's first value
        // differs (500 against 600).
        string line = $"2026-12-01,{a},1000.5,200,150,-25.5,975\n2026-12-01,{c},";
        // "M" in ddlImport_Compare imports the file into the table.
        var p = Upload(b, "m.csv", head + line + "500,100,80,0,500\n", new() { ["ddlImport_Compare"] = "M" });
        Assert.Contains("alert('Import Successfully')", p.Body);
        Assert.Equal(-25.5m, Db.Scalar("select Margin_OpenTradeEquity from Trans_FCStoneMargin where Margin_Account = $1", a));
        foreach (var (radio, withA) in new[] { ("rdball", true), ("rdbdiff", false) })
        {
            // The last response was a workbook, not the form, so the page is loaded again before
            // the next upload.
            b.Get("/src/Import_FCStoneMargin.aspx");
            // "C" compares the file with the imported rows. With rdball the workbook lists both
            // accounts; with rdbdiff it lists only c, the account whose values changed.
            p = Upload(b, "c.csv", head + line + "600,100,80,0,500\n", new() { ["ddlImport_Compare"] = "C", ["CompareRows"] = radio });
            Assert.Matches("filename=ImportFCStoneMargin_.*\\.xlsx", p.Headers["Content-Disposition"]);
            Assert.Contains(c, Sheet(p));
            Assert.Equal(withA, Sheet(p).Contains(a));
        }
    }

    [Theory]
    [InlineData("M", "junk\nnot,a,margin,line\n", "File Not Imported. May Be Some Problem With File Format")]
    [InlineData("C", "Date,Account\n2026-12-01,FNONE,0,0,0,0,0\n", "No Record Found")]
    public void FCStoneMarginAlertsWhenNothingComesOut(string action, string text, string alert)
    {
        using var b = Open("Import_FCStoneMargin.aspx");
        // CompareRows is sent in both cases; the "M" case gets the format alert because no margin
        // line can be read from the junk.
        var p = Upload(b, "f.csv", text, new() { ["ddlImport_Compare"] = action, ["CompareRows"] = "rdbdiff" });
        Assert.Contains("alert('" + alert, p.Body);
    }

    [Fact]
    public void CashBankImportGeneratesFromTheSampleLayoutThenDeletes()
    {
        string v = "V" + Id();
        using var b = Open("Import_Custom_CashBank.aspx");
        // btnhide answers with the sample CSV, which the test reuses as its own input.
        var sample = b.Post(button: "btnhide");
        Assert.Contains("filename=SampleBankEntries_DDMMYYYY_nn.csv", sample.Headers["Content-Disposition"]);
        // The sample's voucher numbers contain "CB000". Replacing that with the unique v makes the
        // vouchers new, so CB0001 becomes v+"1", the entry expected to carry a receipt of 25000.
        string entries = sample.Body.Replace("CB000", v);
        // The sample response replaced the form, so the page is fetched again to get its file
        // input.
        b.Get("/src/Import_Custom_CashBank.aspx");
        var p = Upload(b, "bank_" + v + ".csv", entries);
        Assert.Equal("3 of 3 entries generated", p.Find("importstatus").TextContent);
        Assert.Contains("FnShowlnk();", p.Body);
        Assert.Equal(25000m, Db.Scalar("select Entry_Receipt from Trans_CashBankEntries where Entry_VoucherNo = $1", v + "1"));
        var xl = b.Post(button: "btnhideXL");
        // The result workbook takes its name from the uploaded file ("bank_" + v) followed by
        // _Result_Generated_.
        Assert.Matches($"filename=bank_{v}_Result_Generated_.*\\.xlsx", xl.Headers["Content-Disposition"]);
        Assert.Contains("Generated Imported Custom CashBank", Sheet(xl));
        b.Get("/src/Import_Custom_CashBank.aspx");
        // The same entries, sent with "D" in ComboReImpOrDel, delete the three generated vouchers.
        // The LIKE v+"%" check then finds none left.
        p = Upload(b, "del.csv", entries, new() { ["ComboReImpOrDel"] = "D" });
        Assert.Equal("3 of 3 entries deleted", p.Find("importstatus").TextContent);
        Assert.Equal(0L, Db.Scalar("select count(*) from Trans_CashBankEntries where Entry_VoucherNo like $1", v + "%"));
    }

    [Theory]
    [InlineData("G", "{0},{1}\n{0}b,{2}\n{0}c,{3}\n{0}c,{3}\n", "1 of 4 entries generated", "Bank account not found|Account not found|Voucher number in use")]
    [InlineData("D", "{0},{3}\n", "0 of 1 entries deleted", "Not found")]
    public void CashBankLinesThatCannotBeDoneAreReported(string type, string lines, string message, string statuses)
    {
        // {0} is a unique voucher stem. {1} names the unknown bank BANK99, {2} the unknown client
        // XX00000000, and {3} is a valid line. In the "G" case, {3} appears twice under voucher
        // {0}c, so the second copy finds its number in use and only 1 of 4 lines is generated. In
        // the "D" case, {3} was never generated, so nothing is found to delete.
        string d = "2026-12-01,", text = string.Format(lines, "R" + Id(), d + "BANK99,CL00000001,n,1,", d + "BANK01,XX00000000,n,1,", d + "BANK01,CL00000001,n,1,");
        using var b = Open("Import_Custom_CashBank.aspx");
        var p = Upload(b, "r.csv", "h\n" + text, new() { ["ComboReImpOrDel"] = type });
        Assert.Equal(message, p.Find("importstatus").TextContent);
        // The result workbook holds one status per line of the last upload, and each expected
        // status must appear in it.
        var sheet = Sheet(b.Post(button: "btnhideXL"));
        Assert.All(statuses.Split('|'), s => Assert.Contains(s, sheet));
    }

    [Fact]
    public void CashBankFileThatCannotBeReadShowsTheError()
    {
        using var b = Open("Import_Custom_CashBank.aspx");
        // The bad date makes reading fail, and the status text must end with the fixed error
        // words.
        var p = Upload(b, "bad.csv", "h\nX1,notadate,BANK01,CL00000001,n,1,0\n");
        Assert.EndsWith("Error importing. Please try again", p.Find("importstatus").TextContent);
    }
}
