/*
 * Shows the logged-in user's order book through the OrderBookUC control, filtered by exchange,
 * symbol, status, product type, order type and checkbox flags, and on mobile lets the user cancel
 * one order. Page_Load reads the session user, fills the filter drop-downs on first load, and then
 * calls BindOrderBook, which copies every filter into OrderBookUC before asking it to bind. A
 * mobile request carrying Type and GWOrdNo in the query string stores the gateway order number in
 * hidGatewayOrderNo and switches to the cancel confirmation panel. On the following postback,
 * btnConfirm_Click either cancels at once or first shows a PIN panel, whose btnAuthenticate_Click
 * cancels once the PIN is accepted. The handlers share state by toggling the visibility of
 * divOrderBook1, divCancel and divpopupSecondLevelAuth.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using FTWebControl;
using LORVETRO;
using LORVETRO.GenericBL;
using LORVETRO.TradingBL;

public partial class OrderBook : LORVETRO.BasePage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Holds the markup returned by Utility.IncludeCSS("Grid"); it is protected so the .aspx markup
    /// can read it.
    /// </summary>
    protected string strCSS = string.Empty;
    /// <summary>
    /// This field and the next three are copied from the session user on every request and stay
    /// empty when no user is found.
    /// </summary>
    public string strUserCode = "";
    public string strUserId = "";
    public string strOCToken = "";  
    public string strLoginMode = "";
    /// <summary>
    /// strOtpMsg is read from the message store under code "OTP1" each time a page instance is
    /// created, and Page_Load shows it in lblAuthMsg.
    /// </summary>
    protected string strLoginAllowedArr = string.Empty, strOtpMsg = MsgManager.GetMsgCodeValue("OTP1");
    /// <summary>
    /// Set in Page_Load and read by BindOrderBook and CancelOrder(). Postback event handlers run
    /// after Load in the page lifecycle, so it is already filled when they use it.
    /// </summary>
    LORVETRO.TradingBL.User objUser;
    /// <summary>
    /// Recomputed in every Page_Load, so the click handlers see the current request's device type.
    /// </summary>
    protected bool IsMobileRequest;
    protected bool IsTabletDevice;
    /// <summary>
    /// Typed accessor that casts the context's profile to DefaultProfile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }
    /// <summary>
    /// Runs on every request, before any button handler.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            IsMobileRequest = Utility.IsMobileDevice();
            IsTabletDevice = Utility.IsTabletDevice();
            strCSS = Utility.IncludeCSS("Grid");
            hpGenerateCipher.Text = ConfigManager.GENERATE_CIPHER_CAPTION;
            lblAuthMsg.Text = strOtpMsg;
            btnAuth.Text = ConfigManager.AUTHENTICATE_BUTTON_CAPTION;

            // The page menu, grid column attributes and the login error label apply only to mobile
            // requests.
            if (IsMobileRequest)
            {
                PMUC1.CreatePageMenu("Reports");
                OrderBookUC.SetColumnAttributes();

                if (Request["LOGINALLOWEDERROR"] != null)
                {
                    // The query value is HTML-encoded, so it shows as text rather than as markup.
                    lblErrorTxt.Text = HttpUtility.HtmlEncode(Request.QueryString["LOGINALLOWEDERROR"].ToString());
                }
                else
                {
                    lblErrorTxt.Text = string.Empty;
                }
            }

            // Default view on each request: the order book is visible and the cancel panel is
            // hidden. A click handler that runs later in the same request may reverse this.
            OrderBookUC.IsMobileDevice = IsMobileRequest;
            OrderBookUC.IsTabletDevice = IsTabletDevice;
            OrderBookUC.RegisterRowEvent();
            divOrderBook1.Visible = true;
            divCancel.Visible = false;
            objUser = SessionManager.GetLoggedinUser;
            strLoginAllowedArr = CommonMethods.ReturnLoginAllowedArray(objUser.LoginAllowed);
            if (objUser != null)
            {
                strUserCode = objUser.UserCode;
                strUserId = objUser.UserId;
                strOCToken = objUser.OCToken;
                strLoginMode = Convert.ToString(objUser.LoginMode);

                // Drop-downs are filled only on the first load; on postbacks they keep their items
                // and selections from view state.
                if (!Page.IsPostBack)
                {
                    //Exchanges
                    DataTable dtExchange = CommonMethods.GetExchangeswithNormalSegmentId(
                        objUser.ExchangesAllowed, true, IsMobileRequest);

                    // Inserts an "ALL" row at index 0 with the same value in its first two
                    // columns, so it becomes the default selection and shows through both the text
                    // and value fields.
                    DataRow drExchange = dtExchange.NewRow();
                    drExchange[0] = "ALL";
                    drExchange[1] = "ALL";
                    dtExchange.Rows.InsertAt(drExchange, 0);

                    cmbExchange.DataSource = dtExchange;
                    cmbExchange.DataTextField = "Exchange";
                    cmbExchange.DataValueField = "SegmentId";
                    cmbExchange.DataBind();

                    // The user's AMO licence value is converted to an int and set here, and again
                    // in BindOrderBook before every bind.
                    CommonMethods.AMOLicenseAllowedForUser = CommonMethods.AllowedAMOLicense(
                        Convert.ToInt32(objUser.AMOLicenseAllowedForUser));

                    //Order Status
                    cmbStatus.DataSource = CommonMethods.GetOrderStatus();
                    cmbStatus.DataTextField = "Text";
                    cmbStatus.DataValueField = "Value";
                    cmbStatus.DataBind();

                    //Product Type
                    cmbProductType.DataSource = CommonMethods.GetProductType(
                        objUser.ManagerVersion, true);
                    cmbProductType.DataTextField = "Text";
                    cmbProductType.DataValueField = "Value";
                    cmbProductType.DataBind();
                    //user in Report has REPORTPRODUCT which indicates which Product Type as 
                    //default should display on page load
                    cmbProductType.Text = objUser.UserReportProduct;

                    //Order Type
                    cmbOrderType.DataSource = CommonMethods.ReturnOrderTypeDT();
                    cmbOrderType.DataTextField = "Text";
                    cmbOrderType.DataValueField = "Value";
                    cmbOrderType.DataBind();

                    // Passing true lets SegId, Token, ScripDesc and the cancel parameters in the
                    // query string apply, but only on this first load.
                    BindOrderBook(true);

                    // IsInactiveUser is inherited from the base page. An inactive user can still
                    // view orders but cannot use bulk cancel.
                    if (IsInactiveUser)
                    {
                        btnCancelOrders.Enabled = false;
                    }
                }
                else
                {
                    // On postback the current filter values go to OrderBookUC before any handler
                    // runs. Mobile rebinds on every postback, while desktop rebinds only through a
                    // handler such as btnSubmit_Click.
                    OrderBookUC.Market = cmbExchange.SelectedItem.Text;
                    OrderBookUC.Symbol = txtSymbol.Text.ToUpper().Trim();
                    OrderBookUC.Status = cmbStatus.SelectedItem.Text;
                    OrderBookUC.ProductType = cmbProductType.SelectedItem.Text;
                    OrderBookUC.ExchangeOrdNo = txtExchOrdNo.Text.Trim();
                    if (IsMobileRequest)
                    {
                        BindOrderBook(false);
                    }
                }

                // The SOR block is always hidden on mobile. On desktop it shows only when the
                // config value is exactly "ON".
                if (IsMobileRequest)
                    dvSOR.Attributes.Add("style", "display:none");
                else
                    if (ConfigManager.CONST_SOR_ALLOWED == "ON")
                        dvSOR.Attributes.Add("style", "display");
                    else
                        dvSOR.Attributes.Add("style", "display:none");
            }
            cmbExchange.Focus();
        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown, so the page still renders with whatever
            // state was set before the failure.
            ErrorLog.WriteLog("OrderBook.aspx", "Page_Load",
                GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Copies the filter controls into OrderBookUC and binds it. When bCheckQueryString is true,
    /// query string parameters can also narrow the result or start a cancel.
    /// </summary>
    private void BindOrderBook(bool bCheckQueryString)
    {
        try
        {
            // Reset to 0 on each call, so a segment or token from an earlier bind carries over
            // only if the query string sets it again.
            OrderBookUC.MarketSegmentId = 0;
            OrderBookUC.Token = 0;
            OrderBookUC.Market = cmbExchange.SelectedItem.Text;
            OrderBookUC.Symbol = txtSymbol.Text.ToUpper().Trim();
            OrderBookUC.Status = cmbStatus.SelectedItem.Text;
            OrderBookUC.ProductType = cmbProductType.SelectedItem.Text;
            OrderBookUC.ProductTypeVal = cmbProductType.SelectedItem.Value;
            OrderBookUC.ExchangeOrdNo = txtExchOrdNo.Text.Trim();
            OrderBookUC.OrderType = Convert.ToInt32(cmbOrderType.SelectedValue);
            OrderBookUC.IsUserInactive = IsInactiveUser;

            // The three checkbox flags are passed as the strings "1" or "0".
            if (chkPos.Checked)
                OrderBookUC.IsPOSChecked = "1";
            else
                OrderBookUC.IsPOSChecked = "0";

            if (chkSOR.Checked)
                OrderBookUC.IsSORChecked = "1";
            else
                OrderBookUC.IsSORChecked = "0";
            if (chkSPOS.Checked)
                OrderBookUC.IsSPOSChecked = "1";
            else
                OrderBookUC.IsSPOSChecked = "0";

            if (bCheckQueryString)
            {
                if (Request.QueryString["SegId"] != null)
                {
                    // The raw SegId selects the drop-down item, while OrderBookUC receives the
                    // mapped id from GetMappedMarketSegmentId.
                    int marketSegmentId = Convert.ToInt32(Request.QueryString["SegId"]);
                    OrderBookUC.MarketSegmentId = CommonMethods.GetMappedMarketSegmentId(
                        marketSegmentId);

                    cmbExchange.SelectedValue = marketSegmentId.ToString();

                    // Market was read before SegId changed the selection, so it is read again from
                    // the newly selected item.
                    OrderBookUC.Market = cmbExchange.SelectedItem.Text;
                }

                if (Request.QueryString["Token"] != null)
                {
                    OrderBookUC.Token = Convert.ToInt32(Request.QueryString["Token"]);
                }

                if (Request.QueryString["ScripDesc"] != null)
                {
                    string scripDesc = Request.QueryString["ScripDesc"];
                    // Turns the "AMP;" token back into "&"; for example "XAMP;Y" is shown as
                    // "X&Y".
                    if (scripDesc.IndexOf("AMP;") != -1)
                        scripDesc = scripDesc.Replace("AMP;", "&");

                    lblDescription.Text = HttpUtility.HtmlEncode(scripDesc);
                }
                else
                {
                    lblDescription.Text = "";
                }

                // Mobile only, and only when both Type and GWOrdNo are present. The gateway number
                // goes into a hidden field so it survives to the confirm postback. Type "C" or
                // "COMS" opens the confirmation, and any other Type only stores the number.
                if (IsMobileRequest && Request.QueryString["Type"] != null && Request.QueryString["GWOrdNo"] != null)
                {
                    hidGatewayOrderNo.Value = Request.QueryString["GWOrdNo"];
                    if (Request.QueryString["Type"] == "C")
                    {
                        CancelOrder(Request.QueryString["GWOrdNo"]);
                    }
                    else if (Request.QueryString["Type"] == "COMS")
                    {
                        CancelOrder(Request.QueryString["GWOrdNo"]);
                    }
                }
            }
            else
            {
                lblDescription.Text = "";
            }
            CommonMethods.AMOLicenseAllowedForUser = CommonMethods.AllowedAMOLicense(
                Convert.ToInt32(objUser.AMOLicenseAllowedForUser));
            // Called last, so OrderBookUC binds with every property set above.
            OrderBookUC.BindOrderBook();
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("OrderBook.aspx", "BindOrderBook",
                GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// The empty override stops the base check that throws when a server control is rendered
    /// outside a server form.
    /// </summary>
    public override void VerifyRenderingInServerForm(Control control)
    {
    }

    /// <summary>
    /// Rebinds from the current filters only, ignoring the query string.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        BindOrderBook(false);
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
        Response.Redirect("~/LBS/NetNetM.aspx?MenuId=506&Page=General");
    }

    /// <summary>
    /// Only switches to the confirmation panel; the order to cancel is read later from
    /// hidGatewayOrderNo.
    /// </summary>
    protected void CancelOrder(string strGatewayOrderNo)
    {
        try
        {
            DisplayCancelConfirmDiv();
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("OrderBook.aspx", "CancelOrder",
                GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
    /// <summary>
    /// Acts only when both flags are true. It shows the PIN panel, hides the other two panels, and
    /// clears and masks the PIN input. When the session user's VendorId is "4", the PIN panel is
    /// hidden again, so all three panels end up hidden.
    /// </summary>
    private void ShowHideAuthDetails(bool isVisible, bool isMobileRequest)
    {
        if (isVisible)
        {
            if (isMobileRequest)
            {
                divpopupSecondLevelAuth.Style.Add("display", "block");
                divCancel.Visible = false;
                divOrderBook1.Visible = false;
                txtOtp.Value = "";
                txtOtp.Focus();
                txtOtp.Attributes.Add("type", "password");
                if (SessionManager.GetLoggedinUser.VendorId=="4")
                {
                    divpopupSecondLevelAuth.Style.Add("display", "none");
                }
            }
        }
    }
    /// <summary>
    /// Shows the confirmation panel before an order is cancelled,
    /// to prevent accidental cancellations.
    /// </summary>
    protected void DisplayCancelConfirmDiv()
    {
        try
        {

            // Replaces the order book with the confirmation panel until the user answers Yes or
            // No.
            divCancel.Visible = true;
            divOrderBook1.Visible = false;
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("OrderBook.aspx", "CancelOrder",
                GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    protected void btnConfirm_Click(object sender, EventArgs e)
    {
        try
        {
            // Stays false on desktop or when second-level authentication is off, which sends the
            // request straight to the cancel path.
            bool secondLevelAuthStatus = false;
            if (IsMobileRequest)
            {
                if (ConfigManager.CONST_SECONDLEVEL_AUTH_STATUS == "ON")
                {
                    // The authentication status is set before CheckSecondLevelAuthStatus decides
                    // whether a PIN is needed.
                    Utility.SetAuthenticationStatus(true);
                    secondLevelAuthStatus = Utility.CheckSecondLevelAuthStatus(SessionManager.GetLoggedinUser.UserId, SessionManager.GetLoggedinUser.GroupId, false);
                }
            }
            // When a PIN is needed, the PIN panel is shown instead, and the cancel waits for
            // btnAuthenticate_Click.
            if (secondLevelAuthStatus)
            {
                ShowHideAuthDetails(true, IsMobileRequest);
            }
            else if (Page.IsValid)
            {
                CancelOrder();
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("OrderBook", "btnConfirm_Click",
            GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Loads the order named in hidGatewayOrderNo and submits a cancel only if it was loaded.
    /// </summary>
    private void CancelOrder()
    {
        OrderDetails ordDtl = new OrderDetails(hidGatewayOrderNo.Value, objUser, IsMobileRequest);

        if (ordDtl.SuccessfullyRetrieved)
        {
            ordDtl.SubmitOrderForCancellation(objUser.UserInfo.OCMsmqpath, objUser.BSEPartType);
        }
        // Blocks the request thread for the configured number of milliseconds, whether or not a
        // cancel was submitted, and then shows the order book again.
        System.Threading.Thread.Sleep(ConfigManager.MOBILE_CANCELORDER_SLEEP_INTERVAL);
        divCancel.Visible = false;
        divOrderBook1.Visible = true;
    }

    protected void btnAuthenticate_Click(object sender, EventArgs e)
    {
        try
        {
            lblCipherError.Text = string.Empty;
            // An empty or whitespace-only PIN never reaches AuthenticateUser.
            if (txtOtp.Value.Trim() != string.Empty)
            {
                // AuthenticateUser writes its own error text to lblCipherError, so a failed PIN
                // leaves the panels unchanged.
                if (AuthenticateUser())
                {
                    divpopupSecondLevelAuth.Style.Add("display", "none");
                    CancelOrder();
                }
            }
            else
            {
                // With no PIN entered, both main panels are hidden and only the error message
                // explains why.
                divCancel.Visible = false;
                divOrderBook1.Visible = false;
                lblCipherError.Text = "Please enter security pin.";
            }

        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("OrderEnry.aspx", "btnAuthenticate_Click",
                GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Returns a boolean value where true means you can proceed further
    /// </summary>
    private bool AuthenticateUser()
    {
        bool blnSuccess = false;
        string strErrorMsg = string.Empty;
        string responseCode = string.Empty;
        string strResponse = string.Empty;
        try
        {
            User objUser = SessionManager.GetLoggedinUser;

            responseCode = txtOtp.Value.Trim();

            // The response has the form "code|message". For example, "0|..." succeeds, while
            // "1|Wrong pin" fails and shows "Wrong pin".
            strResponse = Utility.Authenticate(objUser.UserId, objUser.GroupId, responseCode, false, objUser.SSOEnabled, objUser.SSOAPPId, objUser.SSOInstanceId);

            // An empty response returns false with no error text.
            if (strResponse.Length > 0)
            {
                string[] arrTxt = strResponse.Split('|');

                if (arrTxt[0] == "0")
                {
                    blnSuccess = true;
                }
                else
                {
                    strErrorMsg = arrTxt[1];
                }
            }
            // The label is always set, so on success it is cleared.
            lblCipherError.Text = strErrorMsg;
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("OrderEnry.aspx", "AuthenticateUser",
                GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
        // Also returns false when an exception was logged.
        return blnSuccess;

    }

    /// <summary>
    /// Drops the pending cancel and returns to the order book; hidGatewayOrderNo is left as it was.
    /// </summary>
    protected void btnNo_Click(object sender, EventArgs e)
    {
        try
        {
            divCancel.Visible = false;
            divOrderBook1.Visible = true;
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("OrderBook", "btnConfirm_Click",
                GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
    /// <summary>
    /// Requests a new cipher code and hides both main panels while the result is shown.
    /// </summary>
    protected void hpGenerateCipher_Click(object sender, EventArgs e)
    {
        try
        {
            divCancel.Visible = false;
            divOrderBook1.Visible = false;
            User objUser = SessionManager.GetLoggedinUser;
            string strResponse = Utility.ReGenerateCipherCode(objUser.UserId, objUser.GroupId, "2");
            string[] arrTxt = strResponse.Split('|');
            // The response is read as "status|date|time". For example, "0|D|T" shows "Generated on
            // D at T", while any other status or an empty part leaves the message unchanged.
            if (arrTxt[0] == "0" && arrTxt[1] != "" && arrTxt[2] != "")
            {
                // Msg on regeneration of cipher code
                lblCipherMsg.Text = "Generated on " + arrTxt[1] + " at " + arrTxt[2];
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("OrderBook.aspx.cs", "hpGenerateCipher_Click",
                GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }
}
