/*
 * Drives the running site over HTTP, checking the order book page. Each test uses its own Browser
 * and so its own session. The tests cover sign-in, filter defaults, filtered lists, the scrip
 * link, inactive users, error logging, phone and desktop cancels, security pins and menus.
 * Orders() reads the gateway numbers on the page, so several checks compare a comma-joined list of
 * them.
 */
using System.IO;
using Xunit;

public class OrderBookTests : IClassFixture<Site>
{
    const string Book = "src/OrderBook.aspx";

    [Fact]
    public void SignIn()
    {
        var browser = new Browser(null);
        Assert.Contains("UserCode", browser.Get(Book));
        // An unknown code gets an error, while a known code lands on the order book with its
        // filters.
        Assert.Contains("Unknown user code X.", browser.Get("stubs/Login.aspx?UserCode=X"));
        Assert.Contains("cmbExchange", browser.Get("stubs/Login.aspx?UserCode=U1"));
    }

    [Fact]
    public void FirstLoadFillsTheFiltersAndListsTheUsersOrders()
    {
        var browser = new Browser("U1");
        // The exchange choices must appear as ALL, NSE, BSE and then close the select.
        Assert.Matches(">ALL<.*\\s.*>NSE<.*\\s.*>BSE<.*\\s*</select>", browser.Html);
        Assert.Matches(">Executed<[^$]*>Delivery<[^$]*>AMO<", browser.Html);
        Assert.Contains("dvSOR\" style=\"display\"", browser.Html);
        Assert.Equal("1001,1002,1003,1004,1005", browser.Orders());
    }

    [Fact]
    public void SubmitListsOnlyTheMatchingOrders()
    {
        var browser = new Browser("U1");
        // These are triples of field, value and expected gateway numbers. Each loop reloads the
        // page, so a post carries only that page's hidden fields plus one field. "reliance " is
        // expected to still match 1001, and NONE to match nothing.
        string[] cases = { "txtSymbol", "reliance ", "1001", "cmbExchange", "3", "1003,1004", "cmbOrderType", "2", "1003",
            "chkSOR", "on", "1003", "txtSymbol", "NONE", "" };
        for (int i = 0; i < cases.Length; i += 3)
        {
            browser.Get(Book);
            browser.Post("btnSubmit", "Submit", cases[i], cases[i + 1]);
            Assert.Equal(cases[i + 2], browser.Orders());
        }
        Assert.Contains("No orders found.", browser.Html);
    }

    [Fact]
    public void ScripLinkOpensTheBookForOneScrip()
    {
        var browser = new Browser("U1");
        // SegId 3 (BSE's normal segment id) preselects that entry, and Token 500112 leaves only
        // order 1004.
        Assert.Contains("selected\" value=\"3\"", browser.Get(Book + "?SegId=3&Token=500112&ScripDesc=SBI%20AMP;%20Co"));
        Assert.Contains(">SBI &amp; Co<", browser.Html);
        Assert.Equal("1004", browser.Orders());
    }

    [Fact]
    public void InactiveUserCannotCancel()
    {
        var browser = new Browser("U2");
        // U2 is inactive, so rows get no selectOrder handler and the cancel button is disabled.
        Assert.DoesNotContain("selectOrder(this", browser.Html);
        Assert.Contains("disabled\" id=\"btnCancelOrders", browser.Html);
        Assert.Contains("selected\" value=\"CNC\"", browser.Html);
        Assert.Equal("2001", browser.Orders());
    }

    [Fact]
    public void PageExceptionIsLogged()
    {
        new Browser("U1").Get(Book + "?SegId=x");
        // A SegId of x makes the page throw a FormatException ("Input string..."), which ErrorLog
        // writes as "<source> BindOrderBook: message".
        Assert.Contains("BindOrderBook: Input string", File.ReadAllText(Site.Root + "/App_Data/ErrorLog.txt"));
    }

    [Fact]
    public void PhoneCancelsOnlyAPendingOrderOnYes()
    {
        // The "iPhone Mobile" agent passes IsMobileDevice but not IsTabletDevice.
        var browser = new Browser("U1", true);
        Assert.Contains("btnConfirm", browser.Get(Book + "?Type=C&GWOrdNo=1005"));
        // While the cancel is being confirmed, no order rows are listed.
        Assert.Equal("", browser.Orders());
        browser.Post("btnNo", "No");
        Assert.Matches("1005<.*Pending", browser.Html);
        browser.Get(Book + "?Type=C&GWOrdNo=1005");
        browser.Post("btnConfirm", "Yes");
        Assert.Contains("display:block", browser.Html);
        browser.Post("btnAuth", "Authenticate", "txtOtp", "1234");
        Assert.Matches("1005<.*Cancelled", browser.Html);
        browser.Get(Book + "?Type=C&GWOrdNo=1002");
        browser.Post("btnConfirm", "Yes");
        browser.Post("btnAuth", "Authenticate", "txtOtp", "1234");
        // 1002 is already Executed, and TradingServer.Send changes only Pending orders, so
        // confirming leaves it unchanged.
        Assert.Matches("1002<.*Executed", browser.Html);
    }

    [Fact]
    public void PhoneShowsTheLoginAllowedError()
    {
        var browser = new Browser("U1", true);
        Assert.Contains(">Not allowed on BSE &amp; NSE<", browser.Get(Book + "?LOGINALLOWEDERROR=Not%20allowed%20on%20BSE%20%26%20NSE"));
        Assert.Contains("loginAllowedArr = ['NSE']", browser.Html);
        // The handler's quotes appear as &#39; because attribute values are HTML-encoded.
        Assert.Contains("openOrder(1003, &#39;BSE&#39;)", browser.Html);
    }

    [Fact]
    public void DesktopCancelsTheSelectedOrder()
    {
        var browser = new Browser("U1");
        // Post reuses the hidden fields of the page reached at sign-in and sets hidGatewayOrderNo
        // to the order to cancel.
        browser.Post("btnCancelOrders", "Cancel Orders", "hidGatewayOrderNo", "1001");
        Assert.Matches("1001<.*Cancelled", browser.Html);
    }

    [Fact]
    public void SecurityPinAuthenticatesAndRegenerates()
    {
        var browser = new Browser("U2");
        Assert.Contains("Please enter security pin.", browser.Post("btnAuth", "Authenticate"));
        Assert.Contains("Invalid security pin.", browser.Post("btnAuth", "Authenticate", "txtOtp", "0"));
        Assert.Matches("Generated on \\S+ at \\d\\d:", browser.Post("__EVENTTARGET", "hpGenerateCipher"));
        // NewPin draws six digits (100000 to 999999), so a four-digit pin like 5678 cannot match
        // after regenerating.
        Assert.Contains("Invalid security pin.", browser.Post("btnAuth", "Authenticate", "txtOtp", "5678"));
    }

    [Fact]
    public void PhoneShowsTheReportsMenu()
    {
        Assert.Contains(">Order Book</a>", new Browser("U1", true).Html);
        Assert.DoesNotContain(">Order Book</a>", new Browser("U1").Html);
    }

    [Fact]
    public void BackReachesTheGeneralMenu()
    {
        var browser = new Browser("U1");
        Assert.Contains(">Reports</a>", browser.Post("btnBack", "Back"));
        Assert.Contains(">Order Book</a>", browser.Get("LBS/NetNetM.aspx?MenuId=506&Page=Reports"));
    }
}
