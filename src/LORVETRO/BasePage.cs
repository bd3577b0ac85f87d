using System;
using System.Web.UI;
using LORVETRO.GenericBL;
using LORVETRO.TradingBL;

namespace LORVETRO;

// A request with no signed-in user goes to the sign-in page.
public class BasePage : Page
{
    protected override void OnPreInit(EventArgs e)
    {
        // Redirect ends the response, so without a signed-in user the page goes no further.
        if (SessionManager.GetLoggedinUser == null)
            Response.Redirect(ConfigManager.LOGIN_PAGE);
        base.OnPreInit(e);
    }

    public bool IsInactiveUser
    {
        get { return SessionManager.GetLoggedinUser.IsInactive; }
    }
}
