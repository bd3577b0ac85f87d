<%@ Page Language="C#" %>
<%-- Stand-in for the trading back end's sign-in. --%>
<script runat="server">
    string strError = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(Request["UserCode"]))
            return;
        LORVETRO.TradingBL.SessionManager.GetLoggedinUser = TradingServer.SignIn(Request["UserCode"]);
        if (LORVETRO.TradingBL.SessionManager.GetLoggedinUser == null)
            strError = "Unknown user code " + Server.HtmlEncode(Request["UserCode"]) + ".";
        else
            Response.Redirect("~/src/OrderBook.aspx");
    }
</script>
<form method="post">User code <input name="UserCode" /> <input type="submit" value="Sign in" /> <%= strError %></form>
