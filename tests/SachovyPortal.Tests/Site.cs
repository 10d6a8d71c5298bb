/*
 * Starts the web site for a shared xunit collection and drives it over HTTP as a WebForms browser
 * would. Site copies the site to a temporary folder, runs start.sh against it, and waits for the
 * home page to answer. It also reads and writes the site's SQLite database through the sqlite3
 * tool to register players, set up games and read boards back. Browser keeps cookies and the last
 * response in Page and Url, and every later Field, Post, Press, Click or Square call scrapes that
 * page, so calls must follow the site's page flow.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// Starts the site as start.sh does, on its own port, over a copy of the web root with a fresh database.
public class Site : IDisposable
{
    public const int Port = 18080;
    /// <summary>
    /// Five parent levels up from the test binaries' directory.
    /// </summary>
    public static readonly string Repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
    /// <summary>
    /// A new folder per instance, removed again in Dispose.
    /// </summary>
    public readonly string Root = Path.Combine(Path.GetTempPath(), "portal-test-" + Guid.NewGuid().ToString("N"));
    readonly Process server;
    /// <summary>
    /// Shared by all instances and raised with Interlocked, so nicks stay distinct when tests run
    /// in parallel.
    /// </summary>
    static int users;

    public Site()
    {
        string web = Path.Combine(Repo, "src/SachovyPortal");
        foreach (string f in Directory.GetFiles(web, "*", SearchOption.AllDirectories))
        {
            string rel = Path.GetRelativePath(web, f);
            // Build output and database files are left out of the copy.
            if (rel.StartsWith("bin") || rel.EndsWith(".mdf") || rel.Contains(".mdf-")) continue;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, rel)));
            File.Copy(f, Path.Combine(Root, rel));
        }
        var start = new ProcessStartInfo(Path.Combine(Repo, "start.sh")) { RedirectStandardOutput = true };
        start.Environment["PORT"] = Port.ToString();
        start.Environment["SITE"] = Root;
        server = Process.Start(start);
        // Redirected output must be drained, so an empty handler with asynchronous reading keeps
        // start.sh from stalling on a full pipe.
        server.OutputDataReceived += (s, e) => { };
        server.BeginOutputReadLine();
        // Polls once a second until the logged-out home page appears. Connection failures and
        // failed-status assertions whose text shows a 502 are swallowed only while i < 180; after
        // that, or for any other error, the exception ends the constructor.
        for (int i = 0; ; i++)
        {
            try { if (new Browser().Get("Default.aspx").Contains("Nikto nie je prihlásený")) return; }
            catch (Exception e) when (i < 180 && (e is HttpRequestException || e.Message.Contains("502 Bad Gateway"))) { }
            Thread.Sleep(1000);
        }
    }

    /// <summary>
    /// The database path and query go as separate arguments, and the result is sqlite3's trimmed
    /// standard output.
    /// </summary>
    public string Sql(string query) =>
        Process.Start(new ProcessStartInfo("sqlite3", new[] { Path.Combine(Root, "App_Data/SachovyPortal.mdf"), query })
            { RedirectStandardOutput = true }).StandardOutput.ReadToEnd().Trim();

    // registers a new user and returns a browser logged in as that user
    public Browser User(params string[] more)
    {
        // For example, "hrac3" followed by six hex digits of a new GUID.
        string nick = "hrac" + Interlocked.Increment(ref users) + Guid.NewGuid().ToString("N")[..6];
        var b = new Browser { Nick = nick };
        Assert.Contains("Registrácia prebehla úspešne", b.Register(nick, "1990-05-01", more));
        // "heslo" is the password that Register fills in.
        Assert.Contains("Prihlásený: " + nick, b.Login(nick, "heslo"));
        return b;
    }

    public string Uid(Browser b) => Sql("select Uid from Users where Nick = '" + b.Nick + "'");

    // writes a game in a position, white to move: eight rows from black's back rank, upper case white, lower case black, '.' empty
    public string Game(Browser white, Browser black, string rows)
    {
        // Each square becomes two characters: colour W or B, then the upper-case piece letter, or
        // two spaces when empty. For example, "k" becomes "BK", "Q" becomes "WQ", and eight rows
        // give 128 characters.
        string state = string.Concat(rows.Replace(" ", "").Select(c => c == '.' ? "  " : (char.IsUpper(c) ? "W" : "B") + char.ToUpper(c)));
        // Both statements run in one sqlite3 call, so last_insert_rowid returns the new Gid.
        string gid = Sql($"insert into Games (WhiteID, BlackID, Result, StateFlag, TurnsWODeath, WhiteKingMoved, BlackKingMoved, State) values ({Uid(white)}, {Uid(black)}, 0, 0, 0, 0, 0, '{state}'); select last_insert_rowid()");
        return gid;
    }

    // the board of a game in the notation of Game()
    public string Board(string gid)
    {
        string s = Sql("select replace(State, ' ', '.') from Games where Gid = " + gid);
        // Row x, column y sits at 16x+2y. Empty squares read "..", so their second character, '.',
        // is returned.
        return string.Join(" ", Enumerable.Range(0, 8).Select(x => string.Concat(Enumerable.Range(0, 8).Select(y =>
            s[16 * x + 2 * y] == 'B' ? char.ToLower(s[16 * x + 2 * y + 1]) : s[16 * x + 2 * y + 1]))));
    }

    public void Dispose()
    {
        // Kills the whole process tree, including whatever start.sh launched.
        server.Kill(true);
        Directory.Delete(Root, true);
    }
}

/// <summary>
/// Test classes marked [Collection("site")] share one Site.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<Site> { }

public class Browser
{
    /// <summary>
    /// The cookie container carries the login session across requests.
    /// </summary>
    readonly HttpClient http = new(new HttpClientHandler { CookieContainer = new CookieContainer() })
        { BaseAddress = new Uri($"http://127.0.0.1:{Site.Port}/") };
    public string Page = "", Url = "Default.aspx", Nick;

    public string Get(string url) => Send(url, null);

    string Send(string url, HttpContent content)
    {
        var response = (content == null ? http.GetAsync(url) : http.PostAsync(url, content)).GetAwaiter().GetResult();
        // The final URL after redirects, against which later relative form actions are resolved.
        Url = response.RequestMessage.RequestUri.PathAndQuery.TrimStart('/');
        Page = response.Content.ReadAsStringAsync().Result;
        // Page is stored before the check, so a failure message shows the page text.
        Assert.True(response.IsSuccessStatusCode, Text);
        return Page;
    }

    public string Text => WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Page, "<script.*?</script>|<[^>]+>", " ", RegexOptions.Singleline), @"\s+", " "));

    // the last field with that id (the page's own forms come after the login box), else the name as given
    public string Field(string id) => Regex.Matches(Page, "name=\"((?:[^\"]*\\$)?" + Regex.Escape(id) + ")\"").LastOrDefault()?.Groups[1].Value ?? id;

    // posts the form with its hidden and filled fields, as a browser does; fields are (id or name, value) pairs
    public string Post(string url, params string[] fields)
    {
        // Submit and image inputs are skipped, as are radios without checked. Fields without a
        // name are dropped, and a name repeated among them makes ToDictionary throw.
        var form = Regex.Matches(Page, "<input[^>]*>").Select(m => m.Value)
            .Where(i => !Regex.IsMatch(i, "type=\"(submit|image)\"") && (!i.Contains("type=\"radio\"") || i.Contains("checked")))
            .Select(i => (Attr(i, "name"), Attr(i, "value")))
            .Concat(Regex.Matches(Page, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline)
                .Select(m => (m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value))))
            .Where(f => f.Item1 != "").ToDictionary(f => f.Item1, f => f.Item2);
        for (int i = 0; i < fields.Length; i += 2)
            form[form.ContainsKey(fields[i]) ? fields[i] : Field(fields[i])] = fields[i + 1];
        url ??= WebUtility.HtmlDecode(Regex.Match(Page, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        // Resolving against the current Url makes a relative or empty action post back to the
        // current page.
        return Send(new Uri(new Uri(http.BaseAddress, Url), url).PathAndQuery, new FormUrlEncodedContent(form));
    }

    static string Attr(string tag, string name) => WebUtility.HtmlDecode(Regex.Match(tag, name + "=\"([^\"]*)\"").Groups[1].Value);

    // presses a submit button by its text
    public string Press(string label, params string[] fields) =>
        Post(null, fields.Concat(new[] { Regex.Match(Page, "type=\"submit\" name=\"([^\"]*)\" value=\"" + label + "\"").Groups[1].Value, label }).ToArray());

    // clicks a link (LinkButton, also with PostBackUrl) by its text as shown
    public string Click(string text) => PostBack(Attr(Regex.Matches(Page, "<a [^>]*>(.*?)</a>").First(a => WebUtility.HtmlDecode(a.Groups[1].Value) == text).Value, "href"));

    // clicks square (x, y) of the board
    public string Square(int x, int y)
    {
        // Each square is an image button named p{x}p{y}b.
        string name = $"p{x}p{y}b", input = Regex.Match(Page, "<input[^>]*name=\"" + name + "\"[^>]*>").Value;
        Assert.DoesNotContain("disabled", input);
        // Sends click coordinates, as a browser does for an image button, together with the
        // button's postback target.
        return PostBack(Attr(input, "onclick"), name + ".x", "9", name + ".y", "9");
    }

    // the script of __doPostBack(target, argument) or WebForm_DoPostback(target, argument, url, ...)
    string PostBack(string script, params string[] fields)
    {
        // Quoted arguments in order. A non-empty third one is the PostBackUrl target; otherwise
        // the form's own action is used.
        var args = Regex.Matches(script, "([\"'])(.*?)\\1").Select(m => m.Groups[2].Value).ToArray();
        return Post(args.Length > 2 && args[2] != "" ? args[2] : null, fields.Concat(new[] { "__EVENTTARGET", args[0] }).ToArray());
    }

    /// <summary>
    /// Squares whose image is a yellow variant, written as digit pairs such as "34 35".
    /// </summary>
    public string Yellow => string.Join(" ", Regex.Matches(Page, "name=\"p(\\d)p(\\d)b\"[^>]*src=\"images/[a-z]+-yellow").Select(m => m.Groups[1].Value + m.Groups[2].Value));

    public string Register(string nick, string birth, params string[] more)
    {
        Get("Default.aspx?page=1");
        // Extra pairs in more come last, so they override these defaults.
        return Press("Registrovať", new[] { "UserName", nick, "Password", "heslo", "FirstName", "Ján", "LastName", "Novák",
            "Email", nick + "@portal.sk", "Country", "Slovensko", "City", "Nitra", "Birth", birth }.Concat(more).ToArray());
    }

    public string Login(string nick, string password)
    {
        Get("Default.aspx");
        // Uses the login box's full field names directly.
        return Press("Prihlásiť", "Login1$UserName", nick, "Login1$Password", password);
    }
}
