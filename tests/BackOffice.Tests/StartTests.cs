// The start: sign-in, the session values, page access, and the look-up lists the pages' boxes call.
using Xunit;

namespace BackOffice.Tests;

public class StartTests
{
    [Fact]
    public void SignedInUserSeesSessionValuesAndOpensAPage()
    {
        using var b = new Browser();
        var start = b.SignIn();
        // The start page writes the session's company, segment, year, currency and settlement as
        // one line.
        Assert.Contains("company COR0000001, segment NSE-CM, year 2026-2027, currency 1~INR, settlement 2026001N", start.Body);
        Assert.NotNull(start.Document.QuerySelector("a[href='src/DividendRates.aspx?id=Add']"));
        var page = b.Get("/src/DividendRates.aspx?id=Add");
        Assert.EndsWith("/src/DividendRates.aspx?id=Add", page.Url.ToString());
        Assert.NotNull(page.Find("txtasset"));
    }

    [Fact]
    public void WrongPasswordIsTurnedAway()
    {
        using var b = new Browser();
        var page = b.SignIn("admin", "wrong");
        Assert.Contains("Wrong user or password.", page.Find("lblMessage").TextContent);
        Assert.NotNull(page.Find("btnSignIn"));
    }

    [Theory]
    [InlineData("frmPL_SharingSlab.aspx", "")]
    [InlineData("FXCPRatePopup.aspx", "?id=Add")]
    public void PageNotGrantedToTheUsersGroupIsTurnedAway(string page, string query)
    {
        using var b = new Browser();
        b.SignIn("clerk", "clerk");
        // A page the clerk's group may not open sends the browser back to the start page, with the
        // page name in "denied" and a message.
        Assert.EndsWith("/Default.aspx?denied=" + page, b.Get("/src/" + page + query).Url.ToString());
        Assert.Contains("You have no access to " + page + ".", b.Page.Body);
        // A denial does not end the session: a granted page still opens afterwards.
        Assert.EndsWith("/src/DividendRates.aspx?id=Add", b.Get("/src/DividendRates.aspx?id=Add").Url.ToString());
    }

    [Fact]
    public void SessionWithoutUserGoesBackToTheStart()
    {
        using var b = new Browser();
        // Without a signed-in user, pages go back to the start page and look-up lists answer with
        // an empty body.
        Assert.EndsWith("/Default.aspx", b.Get("/src/frmPL_SharingSlab.aspx").Url.ToString());
        Assert.Equal("", b.Get("/Lookup.ashx?list=GenericAjaxList&arg=Currency&q=U").Body);
    }

    [Theory]
    [InlineData("GenericAjaxList", "UnderLyingAssets~A~1", "Inf", "Infosys [INFY]\t2")]
    [InlineData("GenericAjaxList", "Currency", "US", "US Dollar [USD]\t2")]
    [InlineData("SubBrokerageName", "SUBBROKER", "Sun", "Sunil Mehta [SUNIL]\tSB00000001")]
    [InlineData("SubBrokerageName", "PARTNERDEALER", "Pri", "Priya Nair [PRIYA]\tPD00000001")]
    [InlineData("GroupHrchyCH", "", "Ret", "Retail[CG01]\tCG01")]
    [InlineData("bankdetails", "", "Stat", "State Bank Fort 400002001\tState Bank~Fort~400002001~0")]
    [InlineData("bankdetails", "", "40003", "400037002 City Bank Andheri\t400037002~City Bank~Andheri~1")]
    [InlineData("bankdetails", "", "For", "Fort State Bank 400002001\tFort~State Bank~400002001~2")]
    public void LookUpListsAnswerMatchesOfTheTypedText(string list, string arg, string typed, string line)
    {
        using var b = new Browser();
        b.SignIn();
        // The arg and the typed text are escaped, so they reach the handler as given.
        var answer = b.Get($"/Lookup.ashx?list={list}&arg={Uri.EscapeDataString(arg)}&q={Uri.EscapeDataString(typed)}").Body;
        // Exactly one line is expected: the shown text, a tab, then the value, followed by a
        // newline.
        Assert.Equal(line + "\n", answer);
    }
}
