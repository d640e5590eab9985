// BankDetails: a contact's finance profile and the bank accounts grid, each test on a contact of its own.
using Xunit;

namespace BackOffice.Tests;

/// <summary>
/// Every test builds its state through Open, so the rows it reads from tbl_trans_contactBankDetails
/// belong only to the contact it created. The tests share one database, run one at a time.
/// </summary>
public class BankDetailsTests
{
    const string Grid = "BankDetailsGrid";
    /// <summary>
    /// A bank as a '~'-joined string posted straight into txtbankname.
    /// APickedBankByMicrOrBranchIsStoredAsItsId sends City Bank with its fields in two other orders
    /// and last fields 1 and 2, and a name with no '~' is refused as not picked.
    /// </summary>
    const string StateBank = "State Bank~Fort~400002001~0";

    // Signs in, picks a new contact of its own on the start page and opens BankDetails from its link.
    static Browser Open(out string contact)
    {
        // "BD" plus the first 8 lowercase hex digits of a new Guid is unique per test.
        // contact[2..] is those 8 digits, e.g. "BD1a2b3c4d" stores "1a2b3c4d" and the header shows
        // "[1A2B3C4D]".
        contact = "BD" + Guid.NewGuid().ToString("N")[..8];
        // The insert names no columns, so it relies on tbl_master_contact having exactly these six
        // columns in this order.
        Db.Execute("insert into tbl_master_contact values ($1, 'Test', null, 'Person', $2, 1)", contact, contact[2..]);
        var b = new Browser();
        b.SignIn();
        // The BankDetails link read next is taken from the page this postback returns, so choosing
        // the contact must come first. QuerySelector gives null, and the test fails here, if the
        // link is absent.
        b.Post(new() { ["ddlContact"] = contact }, target: "ddlContact");
        b.Get(b.Page.Document.QuerySelector("a[href='src/BankDetails.aspx']").GetAttribute("href"));
        return b;
    }

    /// <summary>
    /// NEW opens the grid's insert form and UPD posts the four fields on it. The page returned
    /// shows either the grid or the same form with an error. The number is empty unless given.
    /// </summary>
    static Page Add(Browser b, string category, string type, string bank, string number = "")
    {
        b.Post(target: Grid, argument: "NEW");
        return b.Post(new() { ["cmbCategory"] = category, ["cmbAccountType"] = type, ["txtAccountNumber"] = number, ["txtbankname"] = bank },
            target: Grid, argument: "UPD");
    }

    /// <summary>
    /// EDIT|id opens that row's edit form. Fields not given go back as the form filled them, so a
    /// test can change one field and keep the bank as the form shows it.
    /// </summary>
    static Page Edit(Browser b, object id, Dictionary<string, string> fields)
    {
        b.Post(target: Grid, argument: "EDIT|" + id);
        return b.Post(fields, target: Grid, argument: "UPD");
    }

    /// <summary>
    /// Rows are ordered by cbd_id, so index 0 is the first account added and tests can address
    /// accounts by position.
    /// </summary>
    static List<Dictionary<string, object>> Accounts(string contact) => Db.Rows(
        "select cbd_id, cbd_accountCategory as category, cbd_accountType as type, cbd_accountNumber as number, cbd_bankCode as bank from tbl_trans_contactBankDetails where cbd_cntId = $1 order by cbd_id", contact);

    /// <summary>
    /// The int cast throws when no bank has this name. The id is what cbd_bankCode is expected to
    /// hold.
    /// </summary>
    static int Bank(string name) => (int)Db.Scalar("select bnk_id from tbl_master_bank where bnk_bankName = $1", name);

    [Fact]
    public void FinanceProfileIsInsertedThenUpdatedAndReadBack()
    {
        using var b = Open(out var contact);
        // 'Test' and 'Person' appear upper-cased with two spaces between them, then the
        // 8-character code upper-cased in brackets.
        Assert.Equal("TEST  PERSON [" + contact[2..].ToUpper() + "]", b.Page.Find("lblHeader").TextContent);
        // Browser.Post leaves disabled controls out, so the chkPortFoilio postback that enables
        // the amount box must come before the save or TxtPortFoilioAmount would not be sent.
        Assert.True(b.Page.Find("TxtPortFoilioAmount").HasAttribute("disabled"));
        b.Post(new() { ["chkPortFoilio"] = "on" }, target: "chkPortFoilio");
        Assert.False(b.Page.Find("TxtPortFoilioAmount").HasAttribute("disabled"));
        // The quote in "O'Neil" checks that a single quote survives both the save and the
        // read-back unchanged.
        b.Post(new() { ["txtgrossannualsalary"] = "1200000", ["txtequity"] = "O'Neil", ["chkHasFundInvestment"] = "on", ["txtAvailableFund"] = "300000",
            ["TxtPortFoilioAmount"] = "250000", ["chkVehicle"] = "on" }, button: "btn_Finance_Save");

        var page = b.Get("/src/BankDetails.aspx");
        Assert.Equal("1200000", page.Find("txtgrossannualsalary").GetAttribute("value"));
        Assert.Equal("O'Neil", page.Find("txtequity").GetAttribute("value"));
        Assert.Equal("250000", page.Find("TxtPortFoilioAmount").GetAttribute("value"));
        Assert.True(page.Find("chkHasFundInvestment").HasAttribute("checked"));
        Assert.True(page.Find("chkPortFoilio").HasAttribute("checked"));
        Assert.True(page.Find("chkVehicle").HasAttribute("checked"));
        Assert.False(page.Find("chkhouse").HasAttribute("checked"));

        // Unticked, the fund for investment drops its amount; ticked, the house is kept.
        b.Post(new() { ["txtgrossannualsalary"] = "1500000", ["chkHasFundInvestment"] = null, ["chkVehicle"] = null, ["chkhouse"] = "on" }, button: "btn_Finance_Save");
        // Assert.Single shows the second save updated the contact's one finance row instead of
        // adding another.
        var row = Assert.Single(Db.Rows("select * from tbl_master_contactFinance where cfc_cntId = $1", contact));
        Assert.Equal(("1500000", "", false, true, false, "250000", "contact"), ((string)row["cfc_grossAnnualSalary"], (string)row["cfc_availableFund"],
            (bool)row["cfc_hasFundForInvestment"], (bool)row["cfc_House"], (bool)row["cfc_Vehicle"], (string)row["cfc_portFoilioAmount"], (string)row["cfc_contactType"]));
        page = b.Get("/src/BankDetails.aspx");
        Assert.False(page.Find("chkHasFundInvestment").HasAttribute("checked"));
        Assert.True(page.Find("chkhouse").HasAttribute("checked"));
    }

    [Fact]
    public void BankAccountIsAddedAndEditedThroughTheEditForm()
    {
        using var b = Open(out var contact);
        b.Post(target: Grid, argument: "NEW");
        // In the new form the bank box calls CallList on each key. The tests skip that and post
        // the '~' strings directly.
        Assert.Equal("CallList(this,'bankdetails',event)", b.Page.Find("txtbankname").GetAttribute("onkeyup"));
        var page = b.Post(new() { ["cmbCategory"] = "Default", ["cmbAccountType"] = "Saving", ["txtAccountNumber"] = "SB-101", ["txtbankname"] = StateBank },
            target: Grid, argument: "UPD");
        // After a good save the grid shows the bank's first three fields joined by spaces, and the
        // form is gone, so txtbankname is not found.
        Assert.Contains("State Bank Fort 400002001", page.Find(Grid).TextContent);
        Assert.Null(page.Find("txtbankname"));
        var id = Assert.Single(Accounts(contact))["cbd_id"];

        page = b.Post(target: Grid, argument: "EDIT|" + id);
        Assert.Equal(StateBank, page.Find("txtbankname").GetAttribute("value"));
        Assert.Equal("SB-101", page.Find("txtAccountNumber").GetAttribute("value"));
        // The edit form offers every category and type, and the row moves to the ones picked.
        string Offered(string combo, string text) => page.Find(combo).QuerySelectorAll("option").Single(o => o.TextContent.Trim() == text).GetAttribute("value");
        // Offered takes each option by its shown text and posts its value, so the test does not
        // depend on the edit form's option values matching the texts Add posts.
        b.Post(new() { ["cmbCategory"] = Offered("cmbCategory", "Secondary"), ["cmbAccountType"] = Offered("cmbAccountType", "Current"),
            ["txtAccountNumber"] = "SB-102", ["txtbankname"] = "Andheri~City Bank~400037002~2" }, target: Grid, argument: "UPD");
        var row = Assert.Single(Accounts(contact));
        // The branch-first string resolves to City Bank's id, the same bank the MICR-first string
        // gives in APickedBankByMicrOrBranchIsStoredAsItsId.
        Assert.Equal(("Secondary", "Current", "SB-102", Bank("City Bank")),
            ((string)row["category"], (string)row["type"], (string)row["number"], (int)row["bank"]));
    }

    [Theory]
    [InlineData("", "Saving", StateBank, "Please select Category.")]
    [InlineData("Default", "", StateBank, "Please select Account Type.")]
    [InlineData("Default", "Saving", "", "Please select Bank Name.")]
    public void AnIncompleteAccountStaysInTheFormWithItsError(string category, string type, string bank, string error)
    {
        using var b = Open(out var contact);
        // Each case leaves one required field empty. Its message shows inside the grid, the form
        // stays open and nothing is stored.
        var page = Add(b, category, type, bank);
        Assert.Contains(error, page.Find(Grid).TextContent);
        Assert.NotNull(page.Find("txtbankname"));
        Assert.Empty(Accounts(contact));
    }

    [Fact]
    public void OnlyOneDefaultAccountWhileOtherCategoriesMayRepeat()
    {
        using var b = Open(out var contact);
        Add(b, "Default", "Saving", StateBank);
        // A second Default is refused even with another account type. The form stays open, so
        // CANCEL closes it before the next NEW.
        Assert.Contains("Default Category Already Exists!", Add(b, "Default", "Current", StateBank).Find(Grid).TextContent);
        b.Post(target: Grid, argument: "CANCEL");
        Add(b, "Secondary", "Current", StateBank);
        var accounts = Accounts(contact);
        Assert.Equal(2, accounts.Count);
        // Moving the second account, a Secondary one, to Default is refused on edit as well.
        var page = Edit(b, accounts[1]["cbd_id"], new() { ["cmbCategory"] = "Default" });
        Assert.Contains("Default Category Already Exists!", page.Find(Grid).TextContent);
        Assert.Equal("Secondary", Accounts(contact)[1]["category"]);
        // Another category may repeat, and its accounts stay editable.
        Add(b, "Secondary", "Saving", StateBank);
        // Index 2 is the third account added, the second Secondary one.
        Edit(b, Accounts(contact)[2]["cbd_id"], new() { ["txtAccountNumber"] = "S-3" });
        Assert.Equal("S-3", Accounts(contact)[2]["number"]);
    }

    [Theory]
    [InlineData("400037002~City Bank~Andheri~1")]
    [InlineData("Andheri~City Bank~400037002~2")]
    public void APickedBankByMicrOrBranchIsStoredAsItsId(string bank)
    {
        using var b = Open(out var contact);
        Add(b, "Default", "Current", bank);
        // Both field orders must resolve to the one bnk_id.
        Assert.Equal(Bank("City Bank"), (int)Assert.Single(Accounts(contact))["bank"]);
    }

    [Theory]
    [InlineData("Nobank~Nowhere~1~0", "Bank Name is not available in the database!")]
    [InlineData("State Bank~Fort~400002001~7", "Bank Name is not available in the database!")]
    [InlineData("~Fort~400002001~0", "Please enter a valid Bank Name!")]
    public void AnUnknownBankAddsNothing(string bank, string message)
    {
        using var b = Open(out var contact);
        var page = Add(b, "Default", "Saving", bank);
        // This message goes to lblmessage, not into the grid like the missing-field errors. The
        // known bank with last field 7 counts as unknown too.
        Assert.Equal(message, page.Find("lblmessage").TextContent);
        Assert.Empty(Accounts(contact));
    }

    [Fact]
    public void AnUnknownBankLeavesTheEditedAccountAsItWas()
    {
        using var b = Open(out var contact);
        Add(b, "Default", "Saving", StateBank, "SB-1");
        var page = Edit(b, Accounts(contact)[0]["cbd_id"], new() { ["txtAccountNumber"] = "SB-2", ["txtbankname"] = "Nobank~Nowhere~1~0" });
        // After an unknown bank on edit the form closes, yet the row keeps SB-1 and State Bank, so
        // nothing of the edit is saved, not even the number.
        Assert.Null(page.Find("txtbankname"));
        Assert.Equal("Bank Name is not available in the database!", page.Find("lblmessage").TextContent);
        var row = Assert.Single(Accounts(contact));
        Assert.Equal(("SB-1", Bank("State Bank")), ((string)row["number"], (int)row["bank"]));
    }

    [Fact]
    public void ABankTypedWithoutPickingIsRefusedOnAddAndEditAndOneNotFoundKeepsTheNewForm()
    {
        using var b = Open(out var contact);
        // "State Bank" has no '~', so it counts as typed rather than picked.
        Assert.Equal("Please enter a valid Bank Name!", Add(b, "Default", "Saving", "State Bank").Find("lblmessage").TextContent);
        // An add whose bank is not found keeps the new form open, unlike the edit in
        // AnUnknownBankLeavesTheEditedAccountAsItWas.
        Assert.NotNull(Add(b, "Default", "Saving", "Nobank~Nowhere~1~0").Find("txtbankname"));
        Assert.Empty(Accounts(contact));
        // CANCEL closes the form left open, so the next Add can post NEW.
        b.Post(target: Grid, argument: "CANCEL");
        Add(b, "Default", "Saving", StateBank, "SB-1");
        var page = Edit(b, Accounts(contact)[0]["cbd_id"], new() { ["txtAccountNumber"] = "SB-2", ["txtbankname"] = "State Bank" });
        // On edit the typed name is refused too, and the number stays SB-1.
        Assert.Equal("Please enter a valid Bank Name!", page.Find("lblmessage").TextContent);
        Assert.Equal("SB-1", Assert.Single(Accounts(contact))["number"]);
    }

    [Fact]
    public void ABankWithoutMicrIsStoredOnAddAndEdit()
    {
        var name = "Plain " + Guid.NewGuid().ToString("N")[..6];
        // The random suffix keeps the name unique, so Bank(name) finds this bank and no other.
        Db.Execute("insert into tbl_master_bank (bnk_bankName, bnk_branchName, bnk_micrNo) values ($1, 'Main', '')", name);
        using var b = Open(out var contact);
        // The empty field between the two '~' is the bank's empty MICR.
        Add(b, "Default", "Saving", name + "~Main~~0", "PB-1");
        // The edit form brings the bank back as picked, with its empty MICR; only the number changes.
        Edit(b, Assert.Single(Accounts(contact))["cbd_id"], new() { ["txtAccountNumber"] = "PB-2" });
        var row = Assert.Single(Accounts(contact));
        Assert.Equal(("PB-2", Bank(name)), ((string)row["number"], (int)row["bank"]));
    }
}
