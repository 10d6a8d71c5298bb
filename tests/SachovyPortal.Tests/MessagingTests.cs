/*
 * Covers the players list and profiles, messages, challenges and notifications through the web
 * pages, checking tables with site.Sql. Input pulls one input tag out of the page so a test can
 * see what value a form was prefilled with. The markup test checks that "&" in nicks, subjects and
 * texts is shown escaped on every page that prints them.
 */
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class MessagingTests(Site site)
{
    /// <summary>
    /// Returns an empty string when no input of that name is on the page.
    /// </summary>
    static string Input(Browser b, string id) => Regex.Match(b.Page, "<input[^>]*name=\"" + id + "\"[^>]*>").Value;

    [Fact]
    public void Players_list_and_details_lead_to_message_and_challenge_forms()
    {
        var me = site.User();
        // Gender "False" must be shown as a woman; the default user is shown as a man.
        var she = site.User("Gender", "False");
        me.Get("Default.aspx?page=2");
        me.Click(she.Nick);
        Assert.Equal("Default.aspx?page=7&plr=" + site.Uid(she), me.Url);
        foreach (var shown in new[] { she.Nick, "Meno: Ján", "Priezvisko: Novák", "E-mail: " + she.Nick + "@portal.sk",
            "Krajina: Slovensko", "Mesto: Nitra", "Dátum narodenia: 05/01/1990", "Pohlavie: Žena" })
            Assert.Contains(shown, me.Text);
        me.Click("Poslať správu");
        Assert.Contains("value=\"" + she.Nick + "\"", Input(me, "UidTo"));
        me.Get("Default.aspx?page=7&plr=" + site.Uid(me));
        Assert.Contains("Pohlavie: Muž", me.Text);
        // On one's own profile there is no link to message oneself.
        Assert.DoesNotContain(">Poslať správu</a>", me.Page);
        me.Get("Default.aspx?page=7&plr=" + site.Uid(she));
        me.Press("Vyzvať na partiu");
        Assert.Contains("value=\"" + she.Nick + "\"", Input(me, "Challengedplayer"));
    }

    [Fact]
    public void Message_is_sent_listed_in_bold_read_replied_and_deleted()
    {
        var from = site.User();
        var to = site.User();
        from.Get("Default.aspx?page=5");
        Assert.Contains("Správa bola odoslaná", from.Press("Odoslať", "UidTo", to.Nick, "subject", "Partia", "message", "Zahráme si?"));
        Assert.Contains("1 neprečítaných správ", to.Get("Default.aspx"));
        to.Click("1 neprečítaných správ");
        // Unread messages are listed in bold.
        Assert.Matches("<tr style=\"font-weight:bold;\">\\s*<td>" + from.Nick + "</td>", to.Page);
        string msg = Regex.Match(to.Page, "page=6&amp;msg=(\\d+)").Groups[1].Value;
        to.Click("Partia");
        Assert.Matches("Odosielateľ: " + from.Nick + " Predmet: Partia Čas prijatia: \\d\\d/\\d\\d/\\d{4} [\\d:]+ Zahráme si\\?", to.Text);
        // Reading the message clears the bold.
        Assert.DoesNotMatch("<tr style=\"font-weight:bold;\">\\s*<td>" + from.Nick, to.Get("Default.aspx?page=3"));

        // The sender opening the recipient's message gets only the headings, not the text.
        from.Get("Default.aspx?page=6&msg=" + msg);
        Assert.DoesNotContain("Zahráme si?", from.Text);
        Assert.Contains("Odosielateľ Predmet Čas prijatia", from.Text);

        to.Get("Default.aspx?page=6&msg=" + msg);
        to.Click("Odpovedať");
        Assert.Contains("value=\"" + from.Nick + "\"", Input(to, "UidTo"));
        to.Get("Default.aspx?page=6&msg=" + msg);
        to.Click("Zmazať");
        Assert.Equal("0", site.Sql("select count(*) from Messages where MsgId = " + msg));
        Assert.DoesNotContain(">Partia</a>", to.Page);
    }

    [Fact]
    public void Nick_subject_and_message_with_markup_show_as_text()
    {
        // Nick holds the stored, lower-case form the site uses in lists and links.
        var amp = new Browser { Nick = "jano&mara" };
        amp.Register("Jano&Mara", "1985-03-02");
        Assert.Contains("Prihlásený: Jano&amp;Mara", amp.Login("Jano&Mara", "heslo"));
        var other = site.User();
        Assert.Contains(">jano&amp;mara</a>", other.Get("Default.aspx?page=2"));
        string gid = site.Game(amp, other, "....g... ........ ........ ........ ........ ........ ........ ....G...");
        Assert.Contains("Jano&amp;Mara (Biely)", amp.Get("Default.aspx?page=8"));
        Assert.Contains("jano&amp;mara (Biely)", other.Get("Default.aspx?page=8"));
        Assert.Contains("Biely: jano&amp;mara", amp.Get("Default.aspx?page=12&gid=" + gid));
        Assert.Contains("jano&amp;mara sa vo", other.Get("Default.aspx"));
        Assert.Contains("jano&amp;mara (Biely)", other.Get("Default.aspx?page=8"));
        amp.Get("Default.aspx?page=5");
        amp.Press("Odoslať", "UidTo", other.Nick, "subject", "Partia & spol", "message", "Ty & ja");
        Assert.Contains("<td>jano&amp;mara</td>", other.Get("Default.aspx?page=3"));
        Assert.Contains(">Partia &amp; spol</a>", other.Page);
        other.Click("Partia & spol");
        foreach (var shown in new[] { "Odosielateľ: jano&amp;mara", "Predmet: Partia &amp; spol", "Ty &amp; ja" })
            Assert.Contains(shown, other.Page);
    }

    [Fact]
    public void Challenges_are_counted_listed_once_as_new_and_declined_with_a_message()
    {
        var challenger = site.User();
        var challenged = site.User();
        challenger.Get("Default.aspx?page=7&plr=" + site.Uid(challenged));
        challenger.Press("Vyzvať na partiu");
        Assert.Contains("Výzva bola odoslaná", challenger.Press("Odoslať výzvu", "ChallengeMessage", "Prvá"));
        challenger.Get("Default.aspx?page=4");
        challenger.Press("Vyzvať hráča");
        // The form reached from the challenges page has no player filled in.
        Assert.DoesNotContain("value=", Input(challenger, "Challengedplayer"));
        Assert.Contains("Výzva bola odoslaná", challenger.Press("Odoslať výzvu", "Challengedplayer", challenged.Nick, "ChallengeMessage", "Druhá"));

        Assert.Contains("2 nových výziev", challenged.Get("Default.aspx"));
        challenged.Click("Výzvy");
        // Both challenges are listed, in the order sent.
        Assert.Matches(challenger.Nick + " [\\d/: ]+ Prvá Prijať Odmietnuť " + challenger.Nick + " [\\d/: ]+ Druhá", challenged.Text);
        // Opening the list once marks them as seen.
        Assert.Contains("0 nových výziev", challenged.Get("Default.aspx"));
        challenged.Get("Default.aspx?page=4");
        challenged.Click("Odmietnuť");
        // Declining removes one of the two challenges.
        Assert.Equal("1", site.Sql("select count(*) from Challenges where Challenged = " + site.Uid(challenged)));
        challenger.Get("Default.aspx?page=3");
        Assert.Contains(challenged.Nick + " Odmietnutie výzvy", challenger.Text);
    }

    [Fact]
    public void Message_or_challenge_to_an_unknown_nick_is_refused()
    {
        var me = site.User();
        me.Get("Default.aspx?page=5");
        Assert.Contains("Správu sa nepodarilo odoslať: hráč nikto neexistuje", me.Press("Odoslať", "UidTo", "nikto", "subject", "x", "message", "y"));
        me.Get("Default.aspx?page=4");
        me.Press("Vyzvať hráča");
        Assert.Contains("Výzvu sa nepodarilo odoslať: hráč nikto neexistuje", me.Press("Odoslať výzvu", "Challengedplayer", "nikto"));
        Assert.Equal("0", site.Sql("select count(*) from Messages m, Challenges c where m.FromUid = " + site.Uid(me) + " or c.Challenger = " + site.Uid(me)));
    }

    [Fact]
    public void Notifications_list_newest_first_and_are_deleted()
    {
        var me = site.User();
        Assert.Contains("Momentálne nemáte žiadne notifikácie", me.Get("Default.aspx"));
        // one date as a parameter stores it, one as the code's own SQL text does; a year apart
        site.Sql("insert into Notifications (ToPlayer, Sent, Text, Link) values (" + site.Uid(me) + ", '2026-12-30 10:00:00.5', 'Staršia', 'Default.aspx?page=8'), ("
            + site.Uid(me) + ", '01/02/2027 09:00:00', 'Novšia', 'Default.aspx?page=8')");
        me.Get("Default.aspx");
        me.Click("Novinky");
        // Compared as text, the day-first form sorts before the year-first one, so only a date
        // comparison lists Novšia first.
        Assert.Matches("2 notifikácií .* Novšia Presunúť sa Zmazať .* Staršia Presunúť sa Zmazať", me.Text);
        // The first Zmazať belongs to the newest notification.
        me.Click("Zmazať");
        Assert.DoesNotContain("Novšia", me.Text);
        Assert.Contains("Staršia", me.Text);
    }
}
