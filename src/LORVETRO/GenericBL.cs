/*
 * Reads web.config appSettings, appends exceptions to App_Data/ErrorLog.txt and answers
 * per-request questions: user-agent device checks, CSS link tags, and the session flag and pin
 * calls of second-level authentication. GenericConfigManager and MsgManager reuse the lookup in
 * ConfigManager.Get.
 */
using System;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

namespace LORVETRO.GenericBL;

// Each setting is the web.config appSetting of its own name.
public static class ConfigManager
{
    public static string LOGIN_PAGE { get { return Get(); } }
    public static string GENERATE_CIPHER_CAPTION { get { return Get(); } }
    public static string AUTHENTICATE_BUTTON_CAPTION { get { return Get(); } }
    public static string CONST_SOR_ALLOWED { get { return Get(); } }
    public static string CONST_SECONDLEVEL_AUTH_STATUS { get { return Get(); } }
    /// <summary>
    /// A missing key gives 0, since Convert.ToInt32 maps a null string to 0. A non-numeric value
    /// throws FormatException.
    /// </summary>
    public static int MOBILE_CANCELORDER_SLEEP_INTERVAL { get { return Convert.ToInt32(Get()); } }

    /// <summary>
    /// With no argument, CallerMemberName supplies the calling property's name, so
    /// EXCEPTION_STACKTRACE_STATUS below reads its own key. A missing key gives null.
    /// </summary>
    internal static string Get([CallerMemberName] string key = null)
    {
        return ConfigurationManager.AppSettings[key];
    }
}

public static class GenericConfigManager
{
    public static string EXCEPTION_STACKTRACE_STATUS { get { return ConfigManager.Get(); } }
}

public static class MsgManager
{
    public static string GetMsgCodeValue(string msgCode)
    {
        return ConfigManager.Get(msgCode);
    }
}

public static class ErrorLog
{
    public static void WriteLog(string source, string method, string stackTraceStatus, Exception ex)
    {
        string path = HostingEnvironment.MapPath("~/App_Data/ErrorLog.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Each error is one line such as "<time> <source> BindOrderBook: message". The stack trace
        // follows only when the status is exactly "ON".
        File.AppendAllText(path, DateTime.Now + " " + source + " " + method + ": " + ex.Message
            + (stackTraceStatus == "ON" ? Environment.NewLine + ex.StackTrace : "") + Environment.NewLine);
    }
}

public static class Utility
{
    public static bool IsMobileDevice()
    {
        // This is a case-sensitive substring test that reads a null agent as empty. An iPad counts
        // as both mobile and tablet.
        return Regex.IsMatch(HttpContext.Current.Request.UserAgent ?? "", "Mobi|Android|iPhone|iPad");
    }

    public static bool IsTabletDevice()
    {
        return Regex.IsMatch(HttpContext.Current.Request.UserAgent ?? "", "iPad|Tablet");
    }

    public static string IncludeCSS(string name)
    {
        return "<link rel=\"stylesheet\" href=\"" + VirtualPathUtility.ToAbsolute("~/css/" + name + ".css") + "\" />";
    }

    public static void SetAuthenticationStatus(bool status)
    {
        HttpContext.Current.Session["AuthenticationStatus"] = status;
    }

    public static bool CheckSecondLevelAuthStatus(string userId, string groupId, bool isAuthenticated)
    {
        // The session value is unboxed, so SetAuthenticationStatus must have run in this session
        // first. The result is true only while that flag is true and isAuthenticated is false.
        return (bool)HttpContext.Current.Session["AuthenticationStatus"] && !isAuthenticated;
    }

    public static string Authenticate(string userId, string groupId, string responseCode, bool isCipher,
        string ssoEnabled, string ssoAppId, string ssoInstanceId)
    {
        return TradingServer.CheckPin(userId, responseCode);
    }

    public static string ReGenerateCipherCode(string userId, string groupId, string mode)
    {
        return TradingServer.NewPin(userId);
    }
}
