/*
 * Plays games through two browsers on the game page, starting from a board that site.Game writes
 * for two new users. Boards are eight space-separated rows from row 0 (black's back rank) to row
 * 7, lower case for black, upper case for white, "." for empty. Square(row, column) clicks a cell,
 * and Yellow lists the offered cells as "rowcolumn" pairs, which the tests compare with the
 * squares getRange would give.
 */
using Xunit;

[Collection("site")]
public class GameTests(Site site)
{
    /// <summary>
    /// Same letters as the engine: K knight, G king.
    /// </summary>
    const string Start = "rkbqgbkr pppppppp ........ ........ ........ ........ PPPPPPPP RKBQGBKR";

    (Browser, Browser, string) Play(string rows)
    {
        // Each call gets two fresh users, so games from other tests do not interfere.
        var (white, black) = (site.User(), site.User());
        string gid = site.Game(white, black, rows);
        white.Get("Default.aspx?page=10&gid=" + gid);
        black.Get("Default.aspx?page=10&gid=" + gid);
        return (white, black, gid);
    }

    static void Move(Browser player, int sx, int sy, int cx, int cy)
    {
        player.Square(sx, sy);
        player.Square(cx, cy);
    }

    [Fact]
    public void Accepted_challenge_creates_a_game_listed_for_both()
    {
        var (challenger, challenged) = (site.User(), site.User());
        challenger.Get("Default.aspx?page=7&plr=" + site.Uid(challenged));
        challenger.Press("Vyzvať na partiu");
        challenger.Press("Odoslať výzvu");
        challenged.Get("Default.aspx?page=4");
        Assert.Contains("Nová partia bola vytvorená", challenged.Click("Prijať"));
        bool challengedWhite = challenged.Text.Contains("ako biela");
        var (white, black) = challengedWhite ? (challenged, challenger) : (challenger, challenged);
        string gid = site.Sql($"select Gid from Games where WhiteID = {site.Uid(white)} and BlackID = {site.Uid(black)}");
        Assert.Equal(Start, site.Board(gid));
        challenger.Get("Default.aspx?page=3");
        challenger.Click("Prijatie výzvy");
        Assert.Contains(challengedWhite ? "zvolená čierna" : "zvolená biela", challenger.Text);
        var upper = new Browser();
        upper.Login(white.Nick.ToUpperInvariant(), "heslo");
        upper.Get("Default.aspx?page=8");
        Assert.Contains($"{white.Nick.ToUpperInvariant()} (Biely) {black.Nick} (Čierny) 1. ťah (môj ťah)", upper.Text);
        black.Get("Default.aspx?page=8");
        Assert.Contains($"{black.Nick} (Čierny) {white.Nick} (Biely) 1. ťah (súperov ťah)", black.Text);
    }

    [Fact]
    public void A_move_is_shown_made_logged_and_notified_and_passes_the_turn()
    {
        var (white, black, gid) = Play(Start);
        Assert.Contains("Ťah číslo 1, na ťahu je " + white.Nick, white.Text);
        Assert.Matches("name=\"p1p4b\" disabled", black.Page);
        white.Square(7, 6);
        // The knight on (7,6) jumps to (5,5) and (5,7); (6,4) holds its own pawn and the other
        // jumps leave the board.
        Assert.Equal("55 57", white.Yellow);
        white.Square(5, 5);
        Assert.Equal("rkbqgbkr pppppppp ........ ........ ........ .....K.. PPPPPPPP RKBQGB.R", site.Board(gid));
        // site.Sql joins columns with "|": move 1, a knight, nothing taken, from (7,6) to (5,5).
        Assert.Equal("1|K| |7|6|5|5", site.Sql("select Number, Chessman, Taken, Sx, Sy, Cx, Cy from Turns where Gid = " + gid));
        Assert.Contains("Ťah číslo 2, na ťahu je " + black.Nick, white.Text);
        Assert.Matches("name=\"p7p0b\" disabled", white.Page);
        Assert.Contains("1 notifikácií", black.Get("Default.aspx"));
        Assert.Contains($"Hráč {white.Nick} vykonal vo vašej vzájomnej partií ťah a momentálne sa očakáva na váš.", black.Text);
        black.Click("Presunúť sa");
        black.Square(1, 4);
        Assert.Equal("24 34", black.Yellow);
        white.Get("Default.aspx?page=8");
        Assert.Contains("2. ťah (súperov ťah)", white.Text);
    }

    [Fact]
    public void Each_piece_offers_its_squares()
    {
        var (white, black, gid) = Play("rkbqgbkr ppp.pppp ........ ...p.... ........ p...k... .PP.PPPP RKBQGBKR");
        // E.g. the pawn on (6,1) gets (5,1), the double step (4,1) and the capture of the black
        // pawn on (5,0); the pawn on (6,4) gets nothing, as the black knight blocks it and both
        // diagonals are empty.
        foreach (var (x, y, squares) in new[] { (6, 1, "41 50 51"), (7, 0, "50 60"), (7, 1, "50 52 63"), (7, 2, "54 63"),
            (7, 3, "33 43 53 63"), (7, 4, "63"), (6, 4, ""), (6, 5, "45 54 55"), (7, 6, "55 57") })
        {
            white.Square(x, y);
            Assert.True(squares == white.Yellow, $"{x}{y}: {white.Yellow}");
        }
        Move(white, 7, 6, 5, 7);
        // Reloads black's page so it shows white's move and black's turn.
        black.Get(black.Url);
        foreach (var (x, y, squares) in new[] { (1, 4, "24 34"), (3, 3, "43"), (5, 0, "60 61") })
        {
            black.Square(x, y);
            Assert.True(squares == black.Yellow, $"{x}{y}: {black.Yellow}");
        }
    }

    [Fact]
    public void Illegal_target_and_move_into_check_are_refused()
    {
        // The black bishop on (4,1) pins the white bishop on (6,3) against the king on (7,4).
        const string pinned = "....g... ........ ........ ........ .b...... ........ ...B.... ....G...";
        var (white, _, gid) = Play(pinned);
        white.Square(7, 4);
        // Two rows away, so outside the king's reach.
        Move(white, 7, 4, 5, 4);
        // Within the bishop's reach, but it would open the diagonal onto the king.
        Move(white, 6, 3, 5, 4);
        white.Get($"Default.aspx?page=10&gid={gid}&ccell=26&scell=33"); // black's bishop, on white's move
        // None of the three attempts changes the board, the turn or the Turns table.
        Assert.Equal(pinned, site.Board(gid));
        Assert.Contains("Ťah číslo 1, na ťahu je " + white.Nick, white.Text);
        Assert.Equal("0", site.Sql("select count(*) from Turns where Gid = " + gid));
    }

    [Fact]
    public void Castling_on_both_sides_moves_the_rook_while_the_king_has_not_moved()
    {
        var (white, black, gid) = Play("r...g..r ........ ........ ........ ........ ........ ........ RK..G..R");
        white.Square(7, 4);
        // 76 is the short castle; no 72, because the knight on (7,1) blocks the long side.
        Assert.Equal("63 64 65 73 75 76", white.Yellow);
        white.Square(7, 6);
        black.Get(black.Url);
        Move(black, 0, 4, 0, 2);
        // White's king on (7,6) with the rook on (7,5); black's king on (0,2) with the rook on
        // (0,3).
        Assert.Equal("..gr...r ........ ........ ........ ........ ........ ........ RK...RG.", site.Board(gid));
        Assert.Equal("1|1", site.Sql("select WhiteKingMoved, BlackKingMoved from Games where Gid = " + gid));

        (white, _, gid) = Play("....g... ........ ........ ........ ........ ........ ........ R...G..R");
        site.Sql("update Games set WhiteKingMoved = 1 where Gid = " + gid);
        white.Square(7, 4);
        // With the flag set, neither castle is offered, though both rooks and paths are there.
        Assert.Equal("63 64 65 73 75", white.Yellow);

        // in check from the rook on e3; across f1, which the bishop on c4 covers
        foreach (string refused in new[] { "r...g... ........ ........ ........ ........ ....r... ........ ....G..R", "r...g... ........ ........ ........ ..b..... ........ ........ ....G..R" })
        {
            (white, _, gid) = Play(refused);
            white.Square(7, 4);
            // The ordinary king steps are still listed, and clicking (7,6) leaves the board as it
            // was.
            Assert.Equal("63 64 65 73 75", white.Yellow);
            white.Square(7, 6);
            Assert.Equal(refused, site.Board(gid));
        }
    }

    [Fact]
    public void Check_is_shown_and_checkmate_ends_the_game()
    {
        const string backRank = "......g. .....ppp ....b... ........ ........ ........ ........ R...G...";
        var (white, black, gid) = Play(backRank);
        // The rook reaches (0,0) along column 0 and gives check along row 0.
        Move(white, 7, 0, 0, 0);
        // Only check, because the bishop on (2,4) can block on (0,2).
        Assert.Contains("na ťahu je " + black.Nick + ", má šach.", black.Get(black.Url));
        black.Get("Default.aspx");
        Assert.Contains("a dal vám šach", black.Text);

        (white, black, gid) = Play(backRank.Replace('b', '.'));
        Move(white, 7, 0, 0, 0);
        Assert.Contains("Hra bola ukončená víťazstvom bieleho hráča.", white.Text);
        black.Get("Default.aspx");
        Assert.Contains("a dal vám mat", black.Text);

        (white, black, gid) = Play(Start);
        // White's pawns on (6,5) and (6,6) open the diagonal that black's queen uses from (4,7) to
        // the king on (7,4).
        foreach (var (player, sx, sy, cx, cy) in new[] { (white, 6, 5, 5, 5), (black, 1, 4, 3, 4), (white, 6, 6, 4, 6), (black, 0, 3, 4, 7) })
        {
            player.Get("Default.aspx?page=10&gid=" + gid);
            Move(player, sx, sy, cx, cy);
        }
        Assert.Contains("Hra bola ukončená víťazstvom čierneho hráča.", black.Text);
        white.Get("Default.aspx?page=8");
        Assert.Contains($"{white.Nick} (Biely) {black.Nick} (Čierny) Moja prehra", white.Text);
        black.Get("Default.aspx?page=8");
        Assert.Contains($"{black.Nick} (Čierny) {white.Nick} (Biely) Moje víťazstvo", black.Text);
    }

    [Fact]
    public void Stalemate_ends_the_game_in_a_draw()
    {
        var (white, black, gid) = Play("g....... ........ ........ .Q...... ........ ........ ........ .......G");
        // From (2,1) the queen covers (0,1), (1,0) and (1,1) without attacking (0,0), so black
        // cannot move and is not in check.
        Move(white, 3, 1, 2, 1);
        Assert.Contains("Hra bola ukončená remízou.", white.Text);
        black.Get("Default.aspx");
        Assert.Contains("a dal vám pat", black.Text);
        // Result 2 is a draw.
        Assert.Equal("2", site.Sql("select Result from Games where Gid = " + gid));
    }

    [Fact]
    public void Draw_offer_is_refused_then_accepted()
    {
        var (white, black, gid) = Play(Start);
        // Answering before any offer must leave the game running.
        black.Get($"Default.aspx?page=13&gid={gid}&ans=yes"); // no offer yet
        Assert.Equal("0", site.Sql("select Result from Games where Gid = " + gid));
        Assert.Contains("Ponúkli ste remízu, očakáva sa odpoveď protihráča.", white.Get("Default.aspx?page=11&gid=" + gid));
        Assert.Contains("Protihráč vám ponúkol remízu.", black.Get("Default.aspx?page=10&gid=" + gid));
        black.Click("Odmietnuť");
        Assert.Contains("Ťah číslo 1, na ťahu je " + white.Nick, black.Text);
        white.Get("Default.aspx");
        Assert.Contains("neakceptoval ponuku na remízu", white.Text);
        white.Get("Default.aspx?page=11&gid=" + gid);
        black.Get("Default.aspx?page=10&gid=" + gid);
        black.Click("Prijať");
        Assert.Contains("Hra bola ukončená remízou.", black.Text);
        white.Get("Default.aspx");
        Assert.Contains("prijal vašu ponuku na remízu", white.Text);
        white.Get("Default.aspx?page=8");
        Assert.Contains("Ukončené remízou", white.Text);
    }

    [Fact]
    public void Giving_up_ends_the_game_for_the_opponent()
    {
        var (white, black, gid) = Play(Start);
        // White gives up on its own move, and black is recorded as the winner.
        Assert.Contains("Hra bola ukončená víťazstvom čierneho hráča.", white.Get("Default.aspx?page=12&gid=" + gid));
        black.Get("Default.aspx");
        Assert.Contains($"Hráč {white.Nick} sa vo vzájomnej partii vzal", black.Text);
        black.Get("Default.aspx?page=8");
        Assert.Contains("Moje víťazstvo", black.Text);
    }
}
