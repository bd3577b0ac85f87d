using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class OrderBook
{
    protected FTWebControl.PageMenu PMUC1;
    protected FTWebControl.OrderBookGrid OrderBookUC;
    protected HtmlGenericControl divOrderBook1, divCancel, dvSOR, divpopupSecondLevelAuth;
    protected HtmlInputText txtOtp;
    protected HiddenField hidGatewayOrderNo;
    protected DropDownList cmbExchange, cmbStatus, cmbProductType, cmbOrderType;
    protected TextBox txtSymbol, txtExchOrdNo;
    protected CheckBox chkPos, chkSOR, chkSPOS;
    protected Label lblErrorTxt, lblDescription, lblAuthMsg, lblCipherError, lblCipherMsg;
    protected Button btnCancelOrders, btnAuth;
    protected LinkButton hpGenerateCipher;
}
