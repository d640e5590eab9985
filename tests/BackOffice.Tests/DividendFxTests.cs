// Dividend rates (DividendRates) and FX premium rates (FXCPRatePopup): add, edit, checks.
using Xunit;

namespace BackOffice.Tests;

public class DividendFxTests
{
    // Signs in and opens the page from the start page's link.
    static Browser Open(string link)
    {
        var b = new Browser();
        b.SignIn();
        Reopen(b, link);
        return b;
    }

    /// <summary>
    /// Fails the test unless the start page links to exactly src/{link}, then opens that link.
    /// </summary>
    static Page Reopen(Browser b, string link)
    {
        Assert.NotNull(b.Get("/Default.aspx").Document.QuerySelector($"a[href='src/{link}']"));
        return b.Get("/src/" + link);
    }

    // What the look-up list offers for the typed text: (shown text, value).
    static (string Text, string Value) Pick(Browser b, string arg, string typed)
    {
        // The first line of the lookup reply is tab-separated: the shown text, then the value the
        // hidden field takes.
        var line = b.Get($"/Lookup.ashx?list=GenericAjaxList&arg={arg}&q={typed}").Body.Split('\n')[0].Split('\t');
        return (line[0], line[1]);
    }

    /// <summary>
    /// Fills the asset text, its hidden id, the ex-date and the rate, then presses btnYes.
    /// </summary>
    static Page SaveDividend(Browser b, string asset, string id, string date, string rate) => b.Post(new()
        { ["txtasset"] = asset, ["txtasset_hidden"] = id, ["dtDate"] = date, ["txtRate"] = rate }, button: "btnYes");

    // The add form: from US Dollar unless told otherwise, loss rate 0.75.
    static Dictionary<string, string> Fx(string to, string toId, string date, string profit = "0.5", string from = "US Dollar [USD]", string fromId = "2") => new()
        { ["txtFromCurrency"] = from, ["txtFromCurrency_hidden"] = fromId, ["txtToCurrency"] = to, ["txtToCurrency_hidden"] = toId,
          ["DtAddRateDate"] = date, ["txtFXPPRate"] = profit, ["txtFXPLRate"] = "0.75" };

    /// <summary>
    /// Returns null when no rate exists at that ex-date.
    /// </summary>
    static object DividendId(string date) => Db.Scalar("select DividendRates_ID from Trans_DividendRates where DividendRates_ExDate = $1::timestamp", date);

    [Fact]
    public void DividendRateIsAddedThenEditedFromTheStartPage()
    {
        using var b = Open("DividendRates.aspx?id=Add");
        // The date field defaults to the database's current local date as MM/DD/YYYY.
        Assert.Equal(Db.Scalar("select to_char(localtimestamp, 'MM/DD/YYYY')"), b.Page.Find("dtDate").GetAttribute("value"));
        var infy = Pick(b, "UnderLyingAssets~A~1", "Inf");
        // The page is loaded again after the lookup request, before the save is posted.
        b.Get("/src/DividendRates.aspx?id=Add");
        // The dates are MM/dd/yyyy, so 03/10/2031 is 10 Mar 2031, the date queried next.
        Assert.Contains("alert('Successfully Saved')", SaveDividend(b, infy.Text, infy.Value, "03/10/2031", "4.25").Body);
        var id = DividendId("2031-03-10");
        // The picked "Inf" entry has to be asset 2, and the creator is user 1, the signed-in user.
        Assert.Equal(4.25m, Db.Scalar("select DividendRates_Rate from Trans_DividendRates where DividendRates_ID = $1 and DividendRates_AssetID = 2 and DividendRates_CreateUser = 1", id));

        var page = Reopen(b, $"DividendRates.aspx?id={id}");
        // The edit form is filled from the row, with the rate shown to six decimals.
        Assert.Equal(new[] { "Infosys [INFY]", "2", "03/10/2031", "4.250000" },
            new[] { "txtasset", "txtasset_hidden", "dtDate", "txtRate" }.Select(f => page.Find(f).GetAttribute("value")));
        // Only the date and rate are posted; the row must keep its id while its ex-date moves to
        // 11 Mar.
        Assert.Contains("alert('Successfully Saved')", b.Post(new() { ["dtDate"] = "03/11/2031", ["txtRate"] = "5.5" }, button: "btnYes").Body);
        Assert.Equal(5.5m, Db.Scalar("select DividendRates_Rate from Trans_DividendRates where DividendRates_ID = $1 and DividendRates_ExDate = '2031-03-11'", id));
    }

    [Fact]
    public void EditOntoAnotherRateOfTheSameAssetAndDateIsRefused()
    {
        using var b = Open("DividendRates.aspx?id=Add");
        SaveDividend(b, "Infosys [INFY]", "2", "04/10/2031", "1");
        b.Get("/src/DividendRates.aspx?id=Add");
        // Two assets get a rate on the same day, so moving one onto the other creates a clash.
        SaveDividend(b, "Reliance Industries [RELIANCE]", "1", "04/10/2031", "2");
        var id = Db.Scalar("select DividendRates_ID from Trans_DividendRates where DividendRates_ExDate = '2031-04-10' and DividendRates_AssetID = 1");
        b.Get($"/src/DividendRates.aspx?id={id}");
        // Editing the RELIANCE row to INFY on that date is refused, and the row keeps asset 1 with
        // rate 2.
        Assert.Contains("alert('Record Already Exist. !')", SaveDividend(b, "Infosys [INFY]", "2", "04/10/2031", "3").Body);
        Assert.Equal(2m, Db.Scalar("select DividendRates_Rate from Trans_DividendRates where DividendRates_ID = $1 and DividendRates_AssetID = 1", id));
    }

    [Fact]
    public void SameAssetAndExDateAgainIsRefusedOnAdd()
    {
        using var b = Open("DividendRates.aspx?id=Add");
        SaveDividend(b, "Infosys [INFY]", "2", "07/10/2031", "1");
        b.Get("/src/DividendRates.aspx?id=Add");
        // A duplicate on add gets a different message from a duplicate on edit.
        Assert.Contains("alert('Records Already Exists.!!!')", SaveDividend(b, "Infosys [INFY]", "2", "07/10/2031", "2").Body);
        Assert.Equal(1L, Db.Scalar("select count(*) from Trans_DividendRates where DividendRates_ExDate = '2031-07-10'"));
    }

    [Theory]
    [InlineData("Infosys", "")]
    [InlineData("Nothing", "No Record Found")]
    public void DividendRateWithoutAPickedAssetIsRefused(string typed, string hidden)
    {
        using var b = Open("DividendRates.aspx?id=Add");
        Assert.Contains("alert('Please Enter Valid Data. Any Input value is wrong please reenter it and save.')", SaveDividend(b, typed, hidden, "05/10/2031", "1").Body);
        Assert.Null(DividendId("2031-05-10"));
    }

    [Fact]
    public void FxPremiumRateIsAddedThenEditedFromTheStartPage()
    {
        using var b = Open("FXCPRatePopup.aspx?id=Add");
        // "Eu" picks the euro, whose id 3 is checked in the saved row.
        var eur = Pick(b, "Currency", "Eu");
        b.Get("/src/FXCPRatePopup.aspx?id=Add");
        Assert.Contains("alert('Successfully Saved')", b.Post(Fx(eur.Text, eur.Value, "03/10/2031"), button: "btnSave").Body);
        var id = Db.Scalar("select FxPremium_ID from Trans_FxPremium where FxPremium_DateFrom = '2031-03-10' and FxPremium_CurFrom = 2 and FxPremium_CurTo = 3 and FxPremium_ProfitRate = 0.5 and FxPremium_LossRate = 0.75 and FxPremium_CreateUser = 1");
        Assert.NotNull(id);

        var page = Reopen(b, $"FXCPRatePopup.aspx?id={id}");
        Assert.Equal("Euro [EUR]", page.Find("txtToCurrency").GetAttribute("value"));
        // When editing, the rate date is disabled, so only the two rates can change.
        Assert.True(page.Find("DtAddRateDate").HasAttribute("disabled"));
        Assert.Contains("alert('Successfully Saved')", b.Post(new() { ["txtFXPPRate"] = "0.6", ["txtFXPLRate"] = "0.9" }, button: "btnSave").Body);
        // Both rates are updated, the modifier is user 1 and the start date stays 10 Mar.
        Assert.Equal(1L, Db.Scalar("select count(*) from Trans_FxPremium where FxPremium_ID = $1 and FxPremium_ProfitRate = 0.6 and FxPremium_LossRate = 0.9 and FxPremium_ModifyUser = 1 and FxPremium_DateFrom = '2031-03-10'", id));
    }

    [Fact]
    public void SamePairAndDateAgainEitherWayRoundIsRefused()
    {
        using var b = Open("FXCPRatePopup.aspx?id=Add");
        b.Post(Fx("Euro [EUR]", "3", "04/10/2031"), button: "btnSave");
        b.Get("/src/FXCPRatePopup.aspx?id=Add");
        // The same pair and date with another profit rate is refused.
        Assert.Contains("alert('This Combination Already Exist. !')", b.Post(Fx("Euro [EUR]", "3", "04/10/2031", "1"), button: "btnSave").Body);
        b.Get("/src/FXCPRatePopup.aspx?id=Add");
        // The pair reversed (EUR to USD) on the same date is refused too, so exactly one row
        // remains.
        Assert.Contains("alert('This Combination Already Exist. !')", b.Post(Fx("US Dollar [USD]", "2", "04/10/2031", "1", "Euro [EUR]", "3"), button: "btnSave").Body);
        Assert.Equal(1L, Db.Scalar("select count(*) from Trans_FxPremium where FxPremium_DateFrom = '2031-04-10'"));
    }

    [Fact]
    public void EditToAPairWithoutARateAtThatDateIsRefused()
    {
        using var b = Open("FXCPRatePopup.aspx?id=Add");
        b.Post(Fx("Euro [EUR]", "3", "05/10/2031"), button: "btnSave");
        var id = Db.Scalar("select FxPremium_ID from Trans_FxPremium where FxPremium_DateFrom = '2031-05-10'");
        b.Get($"/src/FXCPRatePopup.aspx?id={id}");
        // Changing the target to INR is refused because USD to INR has no rate on that date; the
        // row keeps EUR and 0.5.
        var page = b.Post(new() { ["txtToCurrency"] = "Indian Rupee [INR]", ["txtToCurrency_hidden"] = "1", ["txtFXPPRate"] = "9" }, button: "btnSave");
        Assert.Contains("alert('This Combination does not Exist. !')", page.Body);
        Assert.Equal(0.5m, Db.Scalar("select FxPremium_ProfitRate from Trans_FxPremium where FxPremium_ID = $1 and FxPremium_CurTo = 3", id));
    }

    [Theory]
    [InlineData("txtFromCurrency", "", "Please Select From Currency.")]
    [InlineData("txtToCurrency", "", "Please Select To Currency.")]
    [InlineData("txtFromCurrency_hidden", "", "Please Select From Currency.")]
    [InlineData("txtToCurrency_hidden", "Euro", "Please Select To Currency.")]
    [InlineData("DtAddRateDate", "", "Please Select Rate Date.")]
    [InlineData("txtFXPPRate", "", "Please Insert FX Premium Profit Rate.")]
    [InlineData("txtFXPLRate", "", "Please Insert FX Premium Loss Rate.")]
    [InlineData("txtToCurrency_hidden", "2", "From Currency and To Currency can not be same.")]
    public void FxPremiumRateChecksAnswerEachWithItsMessage(string field, string value, string message)
    {
        using var b = Open("FXCPRatePopup.aspx?id=Add");
        var fields = Fx("Euro [EUR]", "3", "06/10/2031");
        fields[field] = value;
        Assert.Contains($"alert('{message}')", b.Post(fields, button: "btnSave").Body);
        // After any refused check, nothing is stored for 10 Jun.
        Assert.Equal(0L, Db.Scalar("select count(*) from Trans_FxPremium where FxPremium_DateFrom = '2031-06-10'"));
    }
}
