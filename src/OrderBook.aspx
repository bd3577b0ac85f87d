<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OrderBook.aspx.cs" Inherits="OrderBook" %>
<!DOCTYPE html>
<html>
<head>
<title>Order Book</title>
<%= strCSS %>
</head>
<body>
<form id="form1" runat="server">
<ft:PageMenu ID="PMUC1" runat="server" />
<asp:Label ID="lblErrorTxt" runat="server" />
<asp:HiddenField ID="hidGatewayOrderNo" runat="server" />
<div id="divOrderBook1" runat="server">
    Exchange <asp:DropDownList ID="cmbExchange" runat="server" />
    Symbol <asp:TextBox ID="txtSymbol" runat="server" />
    Status <asp:DropDownList ID="cmbStatus" runat="server" />
    Product Type <asp:DropDownList ID="cmbProductType" runat="server" />
    Order Type <asp:DropDownList ID="cmbOrderType" runat="server" />
    Exchange Order No <asp:TextBox ID="txtExchOrdNo" runat="server" />
    <asp:CheckBox ID="chkPos" runat="server" Text="POS" />
    <span id="dvSOR" runat="server"><asp:CheckBox ID="chkSOR" runat="server" Text="SOR" /></span>
    <asp:CheckBox ID="chkSPOS" runat="server" Text="SPOS" />
    <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
    <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
    <p><asp:Label ID="lblDescription" runat="server" /></p>
    <ft:OrderBookGrid ID="OrderBookUC" runat="server" EmptyDataText="No orders found." />
    <asp:Button ID="btnCancelOrders" runat="server" Text="Cancel Orders" OnClick="btnConfirm_Click"
        OnClientClick="return confirm('Cancel the selected order?');" />
</div>
<div id="divCancel" runat="server">
    Cancel this order?
    <asp:Button ID="btnConfirm" runat="server" Text="Yes" OnClick="btnConfirm_Click" />
    <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" />
</div>
<div id="divpopupSecondLevelAuth" runat="server">
    <asp:Label ID="lblAuthMsg" runat="server" /> <input type="text" id="txtOtp" runat="server" />
    <asp:Button ID="btnAuth" runat="server" OnClick="btnAuthenticate_Click" />
    <asp:LinkButton ID="hpGenerateCipher" runat="server" OnClick="hpGenerateCipher_Click" />
</div>
<asp:Label ID="lblCipherError" runat="server" /> <asp:Label ID="lblCipherMsg" runat="server" />
</form>
<script>
    var loginAllowedArr = <%= strLoginAllowedArr %>;

    var selectedRow;

    function selectOrder(row, gatewayOrderNo) {
        if (selectedRow) selectedRow.className = '';
        (selectedRow = row).className = 'selected';
        document.getElementById('hidGatewayOrderNo').value = gatewayOrderNo;
    }

    function openOrder(gatewayOrderNo, exchange) {
        location = loginAllowedArr.indexOf(exchange) < 0
            ? '?LOGINALLOWEDERROR=' + encodeURIComponent('Login is not allowed on ' + exchange + '.')
            : '?Type=C&GWOrdNo=' + gatewayOrderNo;
    }
</script>
</body>
</html>
