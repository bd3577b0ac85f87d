/*
 * Keeps the signed-in User and the AMO license flag in the ASP.NET session, builds filter choices
 * and JavaScript snippets for the order book, and wraps one order for cancellation. OrderDetails
 * finds the order by gateway number through TradingServer.GetOrders. When the order is found, it
 * can send a pipe-joined CANCEL message to a queue path.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace LORVETRO.TradingBL;

// The signed-in user, as the trading server gives it at sign-in.
public class User
{
    public string UserCode, UserId, GroupId, OCToken, LoginMode, LoginAllowed, ExchangesAllowed,
        AMOLicenseAllowedForUser, ManagerVersion, UserReportProduct, VendorId, SSOEnabled, SSOAPPId,
        SSOInstanceId, BSEPartType;
    public bool IsInactive;
    public UserInfo UserInfo;
}

public class UserInfo
{
    public string OCMsmqpath;
}

public static class SessionManager
{
    public static User GetLoggedinUser
    {
        // This is null when no one has signed in, and BasePage turns that into a redirect to the
        // sign-in page.
        get { return (User)HttpContext.Current.Session["LoggedinUser"]; }
        set { HttpContext.Current.Session["LoggedinUser"] = value; }
    }
}

public static class CommonMethods
{
    public const string AMO_ORDER_TYPE = "3";

    // Exchange, normal segment id, market segment id
    static readonly string[][] Exchanges = { new[] { "NSE", "1", "1" }, new[] { "BSE", "3", "2" } };

    public static string AMOLicenseAllowedForUser
    {
        get { return (string)HttpContext.Current.Session["AMOLicense"]; }
        set { HttpContext.Current.Session["AMOLicense"] = value; }
    }

    public static DataTable GetExchangeswithNormalSegmentId(string exchangesAllowed, bool normalSegment, bool isMobile)
    {
        DataTable dtExchange = new DataTable();
        dtExchange.Columns.Add("Exchange");
        dtExchange.Columns.Add("SegmentId");
        // Names must match exactly, with no trimming. Rows keep this table's order, so "BSE,NSE"
        // yields NSE then BSE.
        foreach (string[] exchange in Exchanges.Where(exchange => exchangesAllowed.Split(',').Contains(exchange[0])))
            dtExchange.Rows.Add(exchange[0], exchange[1]);
        return dtExchange;
    }

    public static int GetMappedMarketSegmentId(int segmentId)
    {
        // Maps a normal segment id to its market segment id, so 3 gives 2. An unknown id finds no
        // row, and Convert.ToInt32(null) gives 0.
        return Convert.ToInt32(Exchanges.FirstOrDefault(exchange => exchange[1] == segmentId.ToString())?[2]);
    }

    // The exchanges the user may log in to, as a JavaScript array
    public static string ReturnLoginAllowedArray(string loginAllowed)
    {
        // For example, "NSE,BSE" becomes ['NSE','BSE'].
        return "['" + loginAllowed.Replace(",", "','") + "']";
    }

    public static ListItem[] GetOrderStatus()
    {
        // Each item's text is also its value, and "ALL" is a value that Match reads as no filter.
        return Array.ConvertAll(new[] { "ALL", "Pending", "Executed", "Cancelled", "Rejected" }, s => new ListItem(s));
    }

    public static ListItem[] GetProductType(string managerVersion, bool includeAll)
    {
        return new[] { new ListItem("ALL", "ALL"), new ListItem("Intraday", "MIS"),
            new ListItem("Delivery", "CNC"), new ListItem("Margin", "NRML") };
    }

    public static ListItem[] ReturnOrderTypeDT()
    {
        ListItem[] orderTypes = { new ListItem("ALL", "0"), new ListItem("Regular", "1"),
            new ListItem("Stop Loss", "2"), new ListItem("AMO", AMO_ORDER_TYPE) };
        // "ALL" carries "0", Match's no-filter value. The fourth item, AMO, is kept only when the
        // license is "Y".
        return orderTypes.Take(AMOLicenseAllowedForUser == "Y" ? 4 : 3).ToArray();
    }

    public static string AllowedAMOLicense(int amoLicense)
    {
        return amoLicense == 1 ? "Y" : "N";
    }
}

// One of the user's orders, as the trading server holds it.
public class OrderDetails
{
    DataRow order;

    public OrderDetails(string gatewayOrderNo, User user, bool isMobile)
    {
        // The row is null when the user has no order with that number. Check SuccessfullyRetrieved
        // before cancelling, because the cancel reads its fields from this row.
        order = TradingServer.GetOrders(user.UserCode).Select()
            .FirstOrDefault(row => (string)row["GatewayOrderNo"] == gatewayOrderNo);
    }

    public bool SuccessfullyRetrieved
    {
        get { return order != null; }
    }

    // Sends the order server's queue at queuePath a cancel message for this order.
    public void SubmitOrderForCancellation(string queuePath, string bsePartType)
    {
        // The message is CANCEL|<user code>|<gateway no>|<exchange>|<token>|<exchange order
        // no>|<part type>, with the fields in exactly this order.
        TradingServer.Send(queuePath, string.Join("|", "CANCEL", order["UserCode"], order["GatewayOrderNo"],
            order["Exchange"], order["Token"], order["ExchangeOrderNo"], bsePartType));
    }
}
