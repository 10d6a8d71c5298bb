/*
 * Drives registration, login and logout through the web pages and checks the Users table with
 * site.Sql: nicks are stored in lower case, compared without case and shown as typed at login;
 * duplicates, an unreadable birth date and a wrong password are refused.
 */
using Xunit;

[Collection("site")]
public class AccountTests(Site site)
{
    [Fact]
    public void Register_log_in_in_other_case_and_out()
    {
        var b = new Browser();
        Assert.Contains("Registrácia prebehla úspešne", b.Register("Zuzana", "1985-03-02"));
        // collate binary makes the match exact, so this proves the stored nick was lowered.
        Assert.Equal("zuzana", site.Sql("select Nick from Users where Nick = 'zuzana' collate binary"));
        // Logging in with upper case still works, and the header repeats the nick as typed.
        var page = b.Login("ZUZANA", "heslo");
        Assert.Contains("Prihlásený: ZUZANA", page);
        Assert.Contains("0 notifikácií", page);
        Assert.Contains("0 neprečítaných správ", page);
        Assert.Contains("0 nových výziev", page);
        b.Get("Default.aspx?page=2");
        Assert.Contains(">zuzana</a>", b.Page);
        Assert.Contains("Nikto nie je prihlásený", b.Click("Odhlásiť"));
        // Passwords whose hash holds these characters must still match when read back at login.
        foreach (string password in new[] { "heslo12", "heslo26" }) // MD5 with a zero byte inside, with a tab at its end
        {
            var other = new Browser();
            Assert.Contains("Registrácia prebehla úspešne", other.Register("Zuzana" + password, "1985-03-02", "Password", password));
            Assert.Contains("Prihlásený: Zuzana" + password, other.Login("Zuzana" + password, password));
        }
    }

    [Fact]
    public void Taken_nick_unreadable_birth_date_and_wrong_password_are_refused()
    {
        var taken = site.User();
        Assert.Contains("Registrácia sa nepodarila", new Browser().Register(taken.Nick.ToUpperInvariant(), "1990-01-01"));
        Assert.Contains("Registrácia sa nepodarila", new Browser().Register("novy" + taken.Nick, "tridsiateho"));
        // The refused registration leaves no row behind.
        Assert.Equal("0", site.Sql("select count(*) from Users where Nick = 'novy" + taken.Nick + "'"));
        var page = new Browser().Login(taken.Nick, "zle");
        Assert.Contains("Nesprávna prezývka alebo heslo", page);
        Assert.Contains("Nikto nie je prihlásený", page);
    }
}
