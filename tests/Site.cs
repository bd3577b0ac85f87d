/*
 * Provides the test fixture and client for the site. Site runs site.sh from the project root,
 * waits until the sign-in page answers and kills the process afterwards. Browser keeps cookies, so
 * each instance is one session, and it posts forms back to the order book.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;

// Starts the site once for the tests and stops it after them.
public class Site : IDisposable
{
    /// <summary>
    /// This is four folder levels up from the test binaries.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
    readonly Process process = Process.Start(new ProcessStartInfo("bash", "site.sh") { WorkingDirectory = Root, UseShellExecute = false });

    public Site()
    {
        // The constructor makes up to 300 tries a second apart, and .Result wraps a failed request
        // in AggregateException. After the last try it returns without error.
        for (int i = 0; i < 300; i++)
        {
            try { new Browser(null).Get("stubs/Login.aspx"); return; }
            catch (AggregateException) { Thread.Sleep(1000); }
        }
    }

    public void Dispose()
    {
        Process.Start("kill", process.Id.ToString()).WaitForExit();
    }
}

public class Browser
{
    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
        { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    public string Html;

    public Browser(string userCode, bool phone = false)
    {
        if (phone)
            client.DefaultRequestHeaders.Add("User-Agent", "iPhone Mobile");
        if (userCode != null)
            Get("stubs/Login.aspx?UserCode=" + userCode);
    }

    public string Get(string path)
    {
        return Html = client.GetStringAsync(path).Result;
    }

    public string Post(params string[] fields)
    {
        // The form starts from each hidden input whose markup has name, id and value in that
        // order, such as __VIEWSTATE. It then sets the given name/value pairs, so fields must come
        // in pairs.
        var form = Regex.Matches(Html, "hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)").Cast<Match>()
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        for (int i = 0; i < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        return Html = client.PostAsync("src/OrderBook.aspx", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    public string Orders()
    {
        // Returns the first cells of rows whose second cell starts with NSE or BSE, in page order,
        // e.g. "1003,1004".
        return string.Join(",", Regex.Matches(Html, "<td>(\\d+)</td><td>[NB]SE").Cast<Match>().Select(m => m.Groups[1].Value));
    }
}
