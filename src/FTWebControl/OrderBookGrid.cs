/*
 * Shows the signed-in user's orders in a grid and drops every row that fails a filter property.
 * Filters live in ViewState under their property names, so they survive postbacks. BindOrderBook
 * only sets a flag. OnPreRender does the fetch, filtering, column cut and DataBind, and
 * OnRowDataBound then gives data rows a click handler.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web.UI.WebControls;
using LORVETRO.TradingBL;

namespace FTWebControl;

// The signed-in user's orders that match the filter, bound when the page renders.
public class OrderBookGrid : GridView
{
    // A phone shows the first five.
    static readonly string[] OrderColumns = { "GatewayOrderNo", "Exchange", "Symbol", "Qty", "Status", "Price", "ProductType",
        "ExchangeOrderNo" };
    /// <summary>
    /// These are plain fields that reset on each request, so RegisterRowEvent and
    /// SetColumnAttributes must be called again before PreRender, where binding happens.
    /// </summary>
    bool isRowEventRegistered, isPhoneLayout;

    public bool IsMobileDevice { get; set; }
    public bool IsTabletDevice { get; set; }
    public string Market { get { return Get<string>(); } set { Set(value); } }
    public string Symbol { get { return Get<string>(); } set { Set(value); } }
    public string Status { get { return Get<string>(); } set { Set(value); } }
    public string ProductType { get { return Get<string>(); } set { Set(value); } }
    public string ProductTypeVal { get; set; }
    public string ExchangeOrdNo { get { return Get<string>(); } set { Set(value); } }
    public int MarketSegmentId { get { return Get<int>(); } set { Set(value); } }
    public int Token { get { return Get<int>(); } set { Set(value); } }
    public int OrderType { get { return Get<int>(); } set { Set(value); } }
    public bool IsUserInactive { get { return Get<bool>(); } set { Set(value); } }
    public string IsPOSChecked { get { return Get<string>(); } set { Set(value); } }
    public string IsSORChecked { get { return Get<string>(); } set { Set(value); } }
    public string IsSPOSChecked { get { return Get<string>(); } set { Set(value); } }

    T Get<T>([CallerMemberName] string name = null)
    {
        // The key is the property name. An unset key gives default(T), so an int filter reads 0,
        // which Match treats as no filter.
        return (T)(ViewState[name] ?? default(T));
    }

    void Set(object value, [CallerMemberName] string name = null)
    {
        ViewState[name] = value;
    }

    public void BindOrderBook()
    {
        ViewState["Bound"] = true;
    }

    public void RegisterRowEvent()
    {
        isRowEventRegistered = true;
    }

    public void SetColumnAttributes()
    {
        isPhoneLayout = true;
    }

    protected override void OnPreRender(EventArgs e)
    {
        if (ViewState["Bound"] != null)
        {
            DataTable orders = TradingServer.GetOrders(SessionManager.GetLoggedinUser.UserCode);
            // Select() gives an array, so rows can be deleted while looping, and deleted rows drop
            // out of the DataView below.
            foreach (DataRow order in orders.Select())
            {
                if (!IsMatch(order))
                    order.Delete();
            }
            // After SetColumnAttributes on a device that is not a tablet, only the first 5 columns
            // are kept (GatewayOrderNo to Status); otherwise all 8 are kept.
            DataSource = new DataView(orders).ToTable(false, OrderColumns.Take(isPhoneLayout && !IsTabletDevice ? 5 : 8).ToArray());
            DataBind();
        }
        base.OnPreRender(e);
    }

    bool IsMatch(DataRow order)
    {
        // Every filter must pass. An order whose type is AMO_ORDER_TYPE ("3") is shown only when
        // the user's AMO license is "Y".
        return Match(Market, order["Exchange"]) && Match(Symbol, order["Symbol"])
            && Match(Status, order["Status"]) && Match(ProductType, order["ProductType"])
            && Match(ExchangeOrdNo, order["ExchangeOrderNo"])
            && Match(MarketSegmentId.ToString(), order["MarketSegmentId"])
            && Match(Token.ToString(), order["Token"]) && Match(OrderType.ToString(), order["OrderType"])
            && Match(IsPOSChecked, order["IsPOS"]) && Match(IsSORChecked, order["IsSOR"])
            && Match(IsSPOSChecked, order["IsSPOS"])
            && (CommonMethods.AMOLicenseAllowedForUser == "Y"
                || (string)order["OrderType"] != CommonMethods.AMO_ORDER_TYPE);
    }

    // ALL, empty and 0 mean no filter.
    static bool Match(string filter, object value)
    {
        // The comparison is exact and case-sensitive against the value's string form: a Token
        // filter of 500112 matches only where order["Token"] reads "500112".
        return string.IsNullOrEmpty(filter) || filter == "ALL" || filter == "0" || filter == Convert.ToString(value);
    }

    protected override void OnRowDataBound(GridViewRowEventArgs e)
    {
        if (isRowEventRegistered && !IsUserInactive && e.Row.RowType == DataControlRowType.DataRow)
        {
            DataRowView order = (DataRowView)e.Row.DataItem;
            // A mobile row calls openOrder with number and exchange, e.g. openOrder(1003, 'BSE');
            // otherwise the row calls selectOrder(this, 1003).
            e.Row.Attributes["onclick"] = IsMobileDevice
                ? "openOrder(" + order["GatewayOrderNo"] + ", '" + order["Exchange"] + "')"
                : "selectOrder(this, " + order["GatewayOrderNo"] + ")";
        }
        base.OnRowDataBound(e);
    }
}
