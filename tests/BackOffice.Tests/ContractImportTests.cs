// The contract and rate imports: NCDEX, IINX and ACE contracts, the MCX-SX VaR file, closing rates and scrips.
using System.Text;
using Xunit;

namespace BackOffice.Tests;

public class ContractImportTests
{
    /// <summary>
    /// Five directories above the test output folder; the ImportFiles folder under it is one of the
    /// two places checked for leftover uploads.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
    /// <summary>
    /// Head is the header shared by the contract imports. Seg can be appended to the Lots columns
    /// to also show each contract's segment.
    /// </summary>
    const string Head = "Symbol,Instrument,ExpiryDate,LotSize,TickSize\n", Seg = ", Contract_ExchangeSegmentID";

    /// <summary>
    /// "T" plus eight upper-case hex characters, a fresh symbol prefix per test, so the like-prefix
    /// queries only match this test's rows.
    /// </summary>
    static string Id() => "T" + Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();

    // Signs in, opens the page and presses Import with the file (none when content is null).
    static Page Import(Browser b, string page, string field, string name, string content, Dictionary<string, string> fields = null)
    {
        b.SignIn();
        b.Get("/src/" + page + ".aspx");
        return Post(b, field, name, content, fields);
    }

    /// <summary>
    /// A null content sends no file part at all, which the blank-file test relies on; a null fields
    /// dictionary posts only the button.
    /// </summary>
    static Page Post(Browser b, string field, string name, string content, Dictionary<string, string> fields = null) =>
        b.Post(fields, button: "BtnSave", files: content == null ? null : new() { [field] = (name, Encoding.UTF8.GetBytes(content)) });

    // No copy of the upload (saved under its own name or a prefixed one) is left in either folder.
    static void CopiesGone(string name) => Assert.Empty(Directory.GetFiles("/var/tmp/backoffice-imports", "*" + name)
        .Concat(Directory.GetFiles(Path.Combine(Root, "ImportFiles"), "*" + name)));

    /// <summary>
    /// Returns one string for the rows whose symbol starts with the prefix: "symbol lot [more]"
    /// ordered by expiry and joined by ", ". The ::float8 cast prints 10.00 as 10. With no row,
    /// string_agg gives NULL, so the result is null.
    /// </summary>
    static string Lots(string table, string symbol, string more = "") => (string)Db.Scalar("select string_agg(concat_ws(' ', Contract_Symbol, "
        + "Contract_LotSize::float8" + more + "), ', ' order by Contract_ExpiryDate) from " + table + " where Contract_Symbol like $1", symbol + "%");

    [Fact]
    public void NcdexContractsLandInTheSessionSegmentAndAReimportUpdatesThem()
    {
        using var b = new Browser();
        string s = Id(), name = s + ".csv";
        // Two contracts with lots 10 and 100; the tick sizes are not checked.
        var page = Import(b, "frmImportContractsNCDEX", "NCDEXSelectFile", name, Head + $"{s},FUTCOM,2027-01-20,10,1\n{s}B,FUTCOM,2027-02-20,100,0.5\n");
        Assert.Contains("alert('Import Successfully')", page.Body);
        // Seg shows segment 1 on both rows, the segment of the signed-in session.
        Assert.Equal($"{s} 10 1, {s}B 100 1", Lots("Master_NCDEXContracts", s, Seg));
        CopiesGone(name);
        // The same file name is posted again, changing only the first contract's lot to 20; the B
        // contract must keep 100.
        Post(b, "NCDEXSelectFile", name, Head + $"{s},FUTCOM,2027-01-20,20,1\n");
        Assert.Equal($"{s} 20 1, {s}B 100 1", Lots("Master_NCDEXContracts", s, Seg));
    }

    [Fact]
    public void IinxContractsAreImported()
    {
        using var b = new Browser();
        string s = Id();
        var page = Import(b, "frm_uploadIINXContracts", "IINXSelectFile", s + ".csv", Head + $"{s},FUTCOM,2027-01-20,5,0.25\n");
        Assert.Contains("alert('Import Successfully!')", page.Body);
        Assert.Equal($"{s} 5", Lots("Master_IINXContracts", s));
    }

    [Fact]
    public void AceContractsOfANewFileAreAdded()
    {
        using var b = new Browser();
        string s = Id(), name = s + ".csv";
        var page = Import(b, "frm_ACEContracts", "ACESelectFile", name, Head + $"{s},FUTCOM,2027-01-20,10,1\n{s}B,FUTCOM,2027-02-20,30,1\n");
        Assert.Contains("alert('Import Successfully!')", page.Body);
        Assert.Equal($"{s} 10, {s}B 30", Lots("Master_ACEContracts", s));
        CopiesGone(name);
    }

    [Fact]
    public void AceFileImportedBeforeReplacesItsContractsInsteadOfDoublingThem()
    {
        using var b = new Browser();
        string s = Id();
        Import(b, "frm_ACEContracts", "ACESelectFile", s + ".csv", Head + $"{s},FUTCOM,2027-01-20,10,1\n");
        // The second post of the same name changes s from lot 10 to 40 and adds C. The expected
        // string has a single s entry, so the old row is replaced rather than kept beside the new
        // one.
        Post(b, "ACESelectFile", s + ".csv", Head + $"{s},FUTCOM,2027-01-20,40,1\n{s}C,FUTCOM,2027-03-20,7,1\n");
        Assert.Equal($"{s} 40, {s}C 7", Lots("Master_ACEContracts", s));
    }

    [Fact]
    public void VarFileLandsForTheSessionSegmentAndCompany()
    {
        using var b = new Browser();
        string s = Id(), name = s + ".csv";
        var page = Import(b, "frame_MCXSX", "MarketStatsSelectFile", name, $"Date,Symbol,VaRMargin,ExtremeLossMargin\n2026-12-17,{s},3.5,1\n");
        Assert.Contains("alert('VaR File Imported Successfully!')", page.Body);
        // No btnYes means the import finished without asking for confirmation.
        Assert.Null(page.Find("btnYes"));
        // The row carries segment 1 and company COR0000001 from the session, together with the two
        // margins.
        Assert.Equal("1 COR0000001 3.5 1", Db.Scalar("select concat_ws(' ', Var_ExchangeSegmentID, Var_CompanyID, Var_Margin::float8, "
            + "Var_ExtremeLossMargin::float8) from Trans_MCXSXVarMargin where Var_Symbol = $1 and Var_Date = '2026-12-17'", s));
        CopiesGone(name);
    }

    /// <summary>
    /// The kinds select layouts: 1 is symbol, expiry, rate; 2 adds strike and option type; 3 is
    /// symbol and rate; 4 is an index rate stored under BSEINDEX.
    /// </summary>
    [Theory]
    [InlineData("1", "{0},2026-12-29,83.1225", "BSECDX 2026-12-29 83.1225")]
    [InlineData("2", "{0},2026-12-29,83.5,CE,0.12", "BSECDX 2026-12-29 83.5 CE 0.12")]
    [InlineData("3", "{0},83.05", "BSECDX 83.05")]
    [InlineData("4", "{0},81234.56", "BSEINDEX 81234.56")]
    public void EachKindOfClosingRatesLandsAsItsLayoutSays(string kind, string line, string row)
    {
        using var b = new Browser();
        string s = Id(), name = s + ".csv";
        // Each file is a header line and then one data line, starting with the date 2026-12-17 and
        // followed by the kind's fields with {0} as the symbol.
        var page = Import(b, "frm_MCXClosingRates", "MarketStatsSelectFile", name, "Header\n2026-12-17," + string.Format(line, s) + "\n",
            new() { ["cmbTrade"] = kind });
        Assert.Contains("alert('Import Successfully!')", page.Body);
        // concat_ws skips NULL columns, so each kind shows only what its layout filled in; kind 3,
        // for example, gives "BSECDX 83.05".
        Assert.Equal(row, Db.Scalar("select concat_ws(' ', ClosingRate_Exchange, ClosingRate_ExpiryDate, ClosingRate_Strike::float8, "
            + "ClosingRate_OptionType, ClosingRate_Rate::float8) from Trans_ClosingRates where ClosingRate_Symbol = $1 and ClosingRate_Date = '2026-12-17'", s));
        CopiesGone(name);
    }

    [Fact]
    public void ContractFileThatIsNotCsvIsRefused()
    {
        using var b = new Browser();
        string s = Id();
        var page = Import(b, "frmImportContractsNCDEX", "NCDEXSelectFile", s + ".txt", Head + $"{s},FUTCOM,2027-01-20,10,1\n");
        Assert.Contains("alert('Only .csv Files Allowed!')", page.Body);
        // A null Lots result means no contract row with this prefix was written.
        Assert.Null(Lots("Master_NCDEXContracts", s));
    }

    /// <summary>
    /// Each file breaks one field: the expiry is given as dd/MM/yyyy, or the margin carries a '%'.
    /// </summary>
    [Theory]
    [InlineData("frmImportContractsNCDEX", "NCDEXSelectFile", Head + "{0},FUTCOM,20/01/2027,10,1\n")]
    [InlineData("frame_MCXSX", "MarketStatsSelectFile", "Date,Symbol,VaRMargin,ExtremeLossMargin\n2026-12-17,{0},3.5%,1\n")]
    public void FileThatFailsToImportIsReportedAndItsCopiesRemoved(string page, string field, string content)
    {
        using var b = new Browser();
        string s = Id(), name = s + ".csv";
        var answer = Import(b, page, field, name, string.Format(content, s));
        // The alert text ends in an escaped newline followed by the error line.
        Assert.Contains("\\nError importing. Please try again')", answer.Body);
        Assert.DoesNotContain("Successfully", answer.Body);
        CopiesGone(name);
    }

    [Theory]
    [InlineData("frmImportContractsNCDEX", null)] [InlineData("frm_uploadIINXContracts", null)] [InlineData("frm_ACEContracts", null)]
    [InlineData("frame_MCXSX", null)] [InlineData("frm_MCXClosingRates", "1")]
    public void ImportWithoutAFileAsksForOne(string page, string kind)
    {
        using var b = new Browser();
        // Null content means the post carries no upload part.
        var answer = Import(b, page, null, null, null, kind == null ? null : new() { ["cmbTrade"] = kind });
        Assert.Contains("alert('Selected File Cannot Be Blank!')", answer.Body);
    }

    // Two days in a row after the segment's latest scrip file.
    static string[] NextDays() => ((string)Db.Scalar("select to_char(d + 1, 'YYYY-MM-DD') || ' ' || to_char(d + 2, 'YYYY-MM-DD') from "
        + "(select coalesce(max(Scrip_FileDate), date '2026-01-01') d from Master_BSEScrips where Scrip_ExchangeSegmentID = 1) m")).Split(' ');

    /// <summary>
    /// Symbol, ISIN and file date of the scrip with this code, or null when there is no such row.
    /// </summary>
    static object Scrip(string code) => Db.Scalar("select concat_ws(' ', Scrip_Symbol, Scrip_ISIN, Scrip_FileDate) from Master_BSEScrips where Scrip_Code = $1", code);

    [Fact]
    public void ScripFileIsImported()
    {
        using var b = new Browser();
        // The day after the segment's latest file date, so this file is the newest one.
        string s = Id(), name = s + ".txt", day = NextDays()[0];
        // The first line is the file date, then code, symbol, name and ISIN.
        var page = Import(b, "frmScriptIsinZALVITRO", "OFDSelectFile", name, $"{day}\n{s},SYM{s},Name {s},INE000A01010\n");
        // The status text has two spaces on each side of the file name.
        Assert.Equal($"File:  {name}  Successfully Uploaded !", page.Find("importstatus").TextContent);
        Assert.Equal($"SYM{s} INE000A01010 {day}", Scrip(s));
        CopiesGone(name);
    }

    [Fact]
    public void ScripFileThatIsNotTxtIsRefused()
    {
        using var b = new Browser();
        string s = Id();
        var page = Import(b, "frmScriptIsinZALVITRO", "OFDSelectFile", s + ".csv", $"{NextDays()[0]}\n{s},SYM,Name,INE000A01010\n");
        Assert.Equal("Only .txt Files Allowed!", page.Find("importstatus").TextContent);
        Assert.Null(Scrip(s));
    }

    [Fact]
    public void ScripFileOlderThanTheLatestIsRefusedNamingWhoImportedTheNewerOne()
    {
        using var b = new Browser();
        string s = Id(), t = Id();
        var days = NextDays();
        // The later day is imported first, so the following file with the earlier day is older
        // than the latest one.
        Import(b, "frmScriptIsinZALVITRO", "OFDSelectFile", s + ".txt", $"{days[1]}\n{s},SYM,Name,INE000A01010\n");
        var page = Post(b, "OFDSelectFile", t + ".txt", $"{days[0]}\n{t},SYM,Name,INE000A01010\n");
        // The refusal names who imported the newer file and when, as dd Mon yyyy HH:mm.
        Assert.Matches(@"^Can Not Import Old File\.\nLatest File Data already in Database\.\nImport By : Administrator\nOn Date :\d\d \w{3} \d{4} \d\d:\d\d$",
            page.Find("importstatus").TextContent);
        Assert.Null(Scrip(t));
    }
}
