/*
 * Renders and drives a two-player chess game on a web page and handles the site's notifications
 * and private messages, writing directly into controls on the passed-in page object. Every method
 * shares one SqlConnection, opening it around its own queries and closing it before it returns or
 * calls into Game, whose fillFromDatabase and updateToDatabase receive the same connection. A move
 * arrives as a clicked and a selected cell index; ShowGame validates and applies it, records it in
 * Turns, notifies the opponent and reloads the page, or otherwise re-renders itself with an
 * adjusted selection. Giving up, deleting a notification and deleting a message each finish by
 * re-rendering the affected view.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

/// <summary>
/// Holds no game state between calls; each method reloads what it needs from the database.
/// </summary>
public class Executer
{
    /// <summary>
    /// Shared by all methods and by the Game calls; it must be closed whenever a Game load or save
    /// is called, because those calls are made right after Close and right before Open.
    /// </summary>
    private SqlConnection myConnection;

    public Executer(SqlConnection mc)
    {
        myConnection = mc;
        
    }

    /// <summary>
    /// Ends the game in favour of the opponent of the player whose turn it is, but only when that
    /// player is the logged-in user. If the game is already finished, id stays -1, no user row is
    /// found and nothing changes.
    /// </summary>
    public void handleGiveup(int gameId, SachovyPortal._Default d)
    {
        Game g = new Game(-1,-1,-1);
        g.fillFromDatabase(gameId, myConnection);
        // Opened only after fillFromDatabase returns, so the Game load runs with the connection
        // closed.
        myConnection.Open();
        int id = -1;
        // Result 0 or 1 marks a running game with white or black to move, so id becomes the player
        // on move.
        if (g.Result == 0) id = g.WhiteID;
        if (g.Result == 1) id = g.BlackID;
        SqlDataReader r = null;
        string s = "select * from users where uid = '" + id + "'";
        SqlCommand n = new SqlCommand(s, myConnection);
        r = n.ExecuteReader();
        if (!r.Read())
        {
            r.Close();
            myConnection.Close();
            return;
        }
        string name = r["Nick"].ToString().Trim();
        r.Close();
        myConnection.Close();

        // The logged-in name is lowercased and compared with the trimmed stored nick, so the nick
        // must be stored in lowercase for a match.
        if (!d.User.Identity.Name.ToLowerInvariant().Equals(name))
        {
            return;
        }
        // White giving up yields 4 (black wins) and black giving up yields 3; after the first line
        // sets 4, the second test cannot also fire.
        if (g.Result == 0) { g.Result = 4; }
        if (g.Result == 1) { g.Result = 3; }
        // Saved with the connection closed, matching the Game load above.
        g.updateToDatabase(gameId, myConnection);

        myConnection.Open();

        string msgt = "insert into Notifications (ToPlayer,Sent,Text,Link) values(@ToPlayer,@Sent,@Text,@Link)";
        SqlCommand msg = new SqlCommand(msgt, myConnection);
        // The notification goes to the side that did not give up.
        msg.Parameters.AddWithValue("@ToPlayer", id == g.WhiteID ? g.BlackID : g.WhiteID);
        msg.Parameters.AddWithValue("@Sent", System.DateTime.Now);
        msg.Parameters.AddWithValue("@Text", "Hráč " + name + " sa vo vzájomnej partii vzal, čím sa stávate viťazom. Na stránku s detailami hry sa presuniete po kliknutí na linku.");
        msg.Parameters.AddWithValue("@Link", "Default.aspx?page=10&Gid=" + gameId);

        msg.ExecuteNonQuery();
        myConnection.Close();
        // Re-renders with no click and no selection, so the board shows the finished game.
        this.ShowGame(gameId, -1, -1, d);
    }


    /// <summary>
    /// Cells are numbered row*8+column, so cell 13 is row 1, column 5; -1 means no click or no
    /// selection. A move takes two requests: the first click selects a piece and returns
    /// highlighted targets, the second carries both cells. Any change of selection is handled by
    /// calling this method again with new arguments and returning.
    /// </summary>
    public void ShowGame(int gameId, int clickedCell, int selectedCell, SachovyPortal._Default d)
    {
        Game g = new Game(-1, -1, -1);
        g.fillFromDatabase(gameId, myConnection);
        string WUname ="";
        string BUname = "";
        myConnection.Open();
        string s = "select * from users where Uid = '"+g.WhiteID+"'";
        SqlCommand nam = new SqlCommand(s,myConnection);
        SqlDataReader reada = nam.ExecuteReader();
        // Assumes both players exist; a missing user row makes the indexer on the reader throw.
        reada.Read();
        WUname = reada["Nick"].ToString().Trim();
        reada.Close();
        string bs = "select * from users where Uid = '" + g.BlackID + "'";
        SqlCommand nams = new SqlCommand(bs, myConnection);
        reada = nams.ExecuteReader();
        reada.Read();
        BUname = reada["Nick"].ToString().Trim();
        reada.Close();

        // Anyone other than the two players is sent to the game list instead of seeing the board.
        if (! (d.User.Identity.Name.ToLowerInvariant().Equals(WUname) || d.User.Identity.Name.ToLowerInvariant().Equals(BUname) ))
        {
            myConnection.Close();
            d.partie();
            return;
        }

        d.GamePanel.Visible = true;
        d.GameHeader.Rows.Clear();
        TableRow WhiteRow = new TableRow();
        TableCell WhiteCell = new TableCell();
        WhiteCell.Text = "Biely: " + HttpUtility.HtmlEncode(WUname);
        WhiteRow.Cells.Add(WhiteCell);
        d.GameHeader.Rows.Add(WhiteRow);

        TableRow BlackRow = new TableRow();
        TableCell BlackCell = new TableCell();
        BlackCell.Text = "Čierny: " + HttpUtility.HtmlEncode(BUname);
        BlackRow.Cells.Add(BlackCell);
        d.GameHeader.Rows.Add(BlackRow);

        // Turn number is one more than the recorded turns: with 4 rows in Turns, n is 5, odd, so
        // white is on move. It stays 1 for finished games, where it is not shown.
        int n=1;

        if (g.Result < 2)
        {
            string turnsQuery = "select * from Turns where Gid = '" + gameId + "'";
            SqlCommand turnsCmd = new SqlCommand(turnsQuery, myConnection);
            SqlDataReader reader = turnsCmd.ExecuteReader();
            // Only the row count is used; the turn data itself is ignored here.
            while (reader.Read()){ n++; }
            reader.Close();
        }

        myConnection.Close();

        TableRow turn_indic_row = new TableRow();
        TableCell turn_indic = new TableCell();

        // selFlag is 1 only when the game is running and the logged-in user is the player on move;
        // it decides whether the board is clickable and which menu appears.
        int selFlag = 0;
        int myPlayerID = 0;
        int otherPlayerID = 0;
        if (g.Result < 2)
        {
            turn_indic.Text = "Ťah číslo " + n;
            selFlag = 0;
            if (n % 2 == 1) 
            {
                turn_indic.Text += ", na ťahu je " + HttpUtility.HtmlEncode(WUname);
             
                if (WUname.Equals(d.User.Identity.Name.ToLowerInvariant()))
                { selFlag = 1; myPlayerID = g.WhiteID; otherPlayerID = g.BlackID; }
            }
            else 
            {
                turn_indic.Text += ", na ťahu je " + HttpUtility.HtmlEncode(BUname);
                if (BUname.Equals(d.User.Identity.Name.ToLowerInvariant()))
                { selFlag = 1; myPlayerID = g.BlackID; otherPlayerID = g.WhiteID; }
            }

            // StateFlag 1 is set after a move that gives check without mate, so it describes the
            // player now on move.
            if (g.StateFlag == 1)
            {
                turn_indic.Text += ", má šach.";
            }
        }
        else
        {
            selFlag = 0;
            if (g.Result == 2) { turn_indic.Text = "Hra bola ukončená remízou."; }
            if (g.Result == 3) { turn_indic.Text = "Hra bola ukončená víťazstvom bieleho hráča."; }
            if (g.Result == 4) { turn_indic.Text = "Hra bola ukončená víťazstvom čierneho hráča."; }
        }

        turn_indic_row.Cells.Add(turn_indic);
        d.GameHeader.Rows.Add(turn_indic_row);

        int selX = -1;
        int selY = -1;

        // A grid of "0" means no square is reachable; getRange returns a grid whose non-"0"
        // entries mark legal targets for the selected piece.
        string[,] fld = new string[8, 8];

        for (int tmpi = 0; tmpi < 8; tmpi++) for (int tmpj = 0; tmpj < 8; tmpj++) fld[tmpi,tmpj] = "0";

        // The selection is honoured only when it holds a piece of the side to move, derived from
        // Result (0 gives 'W', 1 gives 'B').
        if (selFlag == 1 && selectedCell >= 0 && g.state[selectedCell / 8][selectedCell % 8][0] == (g.Result == 0 ? 'W' : 'B'))
        {
            selX = selectedCell / 8;
            selY = selectedCell % 8;
            fld = g.getRange(g.state[selX][selY][0], g.state[selX][selY][1], selX, selY);
        }

        if (selFlag == 1 && clickedCell > -1)
        {
            int clickedCellX = clickedCell / 8;
            int clickedCellY = clickedCell % 8;

            // Clicking one of your own pieces replaces the selection with that piece and redraws
            // instead of moving.
            if (g.Result == 0 && g.state[clickedCellX][clickedCellY][0] == 'W')
            {
                selectedCell = clickedCell;
                this.ShowGame(gameId, -1, selectedCell, d);
                return;
            }

            if (g.Result == 1 && g.state[clickedCellX][clickedCellY][0] == 'B')
            {
                selectedCell = clickedCell;
                this.ShowGame(gameId, -1, selectedCell, d);
                return;
            }

            // A click with no valid selection, or on the selected square itself, falls through to
            // a plain redraw.
            if (selectedCell != clickedCell && selectedCell >= 0)
            {
                // A click outside the highlighted range drops the selection rather than moving.
                if (fld[clickedCellX, clickedCellY].Equals("0"))
                {
                    this.ShowGame(gameId, -1, -1, d);
                    return;
                }

                // Switches the side to move: 0 becomes 1 and 1 becomes 0. From here Result names
                // the opponent of the mover.
                g.Result++;
                g.Result %= 2;

                char tChessman = g.state[selX][selY][1];
                char tTakenChessman = g.state[clickedCellX][clickedCellY][1];

                // Any capture resets the counter of turns without a capture.
                if (!g.state[clickedCellX][clickedCellY].Equals("  "))
                {
                    g.TurnsWODeath = 0;
                }
                // Because Result was already switched, Result 0 means black just moved its king,
                // and 1 means white did.
                if (g.state[selX][selY][1] == 'G')
                {
                    if (g.Result == 0) g.BlackKingMoved = 1;
                    if (g.Result == 1) g.WhiteKingMoved = 1;
                }
                // Board cells are two-character strings, colour then piece, and "  " is empty; the
                // moved piece is copied over the target, which also removes any captured piece.
                g.state[clickedCellX][clickedCellY] = g.state[selX][selY];
                g.state[selX][selY] = "  ";



                // Castling is recognised purely by the king moving two files from its home square
                // on row 0 (black) or row 7 (white); the matching rook jumps to the square beside
                // it, e.g. king 0,4 to 0,2 moves the rook 0,0 to 0,3.
                if (g.state[clickedCellX][clickedCellY].Equals("BG") &&
                    clickedCellX == 0 && clickedCellY == 2 &&
                    selX == 0 && selY == 4)
                {
                    g.state[0][3] = "BR";
                    g.state[0][0] = "  ";
                }

                if (g.state[clickedCellX][clickedCellY].Equals("BG") &&
                    clickedCellX == 0 && clickedCellY == 6 &&
                    selX == 0 && selY == 4)
                {
                    g.state[0][5] = "BR";
                    g.state[0][7] = "  ";
                }

                if (g.state[clickedCellX][clickedCellY].Equals("WG") &&
                    clickedCellX == 7 && clickedCellY == 2 &&
                    selX == 7 && selY == 4)
                {
                    g.state[7][3] = "WR";
                    g.state[7][0] = "  ";
                }

                if (g.state[clickedCellX][clickedCellY].Equals("WG") &&
                    clickedCellX == 7 && clickedCellY == 6 &&
                    selX == 7 && selY == 4)
                {
                    g.state[7][5] = "WR";
                    g.state[7][7] = "  ";
                }



                // If the mover's own king is in check after the move, the page is redrawn from the
                // database with the piece still selected; the changed Game is never saved, so the
                // move is discarded.
                if (g.checkCheck(g.state[clickedCellX][clickedCellY][0]))
                {
                    this.ShowGame(gameId, -1, selectedCell, d);
                    return;
                }

                // enPlayer is the colour of the side that must answer the move.
                char enPlayer = 'W';
                if (g.state[clickedCellX][clickedCellY][0] == 'W') enPlayer = 'B';
                bool pendingCheck = g.checkCheck(enPlayer);
                bool pendingCheckMate = false;
                bool pendingPat = false;
                g.StateFlag = 0;

                // Mate is tested only when the opponent is in check and stalemate only when not,
                // so at most one of the two flags can be true.
                if (pendingCheck)
                {
                    pendingCheckMate = g.checkCheckMate(enPlayer);
                    if (!pendingCheckMate) g.StateFlag = 1;
                }
                else
                {
                    pendingPat = g.checkPat(enPlayer);
                }

                // A mate overrides the switched Result with the mover's win, 3 for white or 4 for
                // black; stalemate sets 2 for a draw.
                if (pendingCheckMate)
                {
                    if (g.state[clickedCellX][clickedCellY][0] == 'W') { g.Result = 3; }
                    if (g.state[clickedCellX][clickedCellY][0] == 'B') { g.Result = 4; }
                }

                if (pendingPat)
                {
                    g.Result = 2;
                }

                // Saves board, turn and result before the connection is reopened for the turn
                // record.
                g.updateToDatabase(gameId, myConnection);

                myConnection.Open();
                
                // The turn is stored with number n, the moving and the captured piece letters and
                // both coordinates; the time uses the sortable "s" format.
                string msgt = "insert into Turns (Gid, Number, Chessman, Taken, Sx, Sy, Cx, Cy, TimeOfTurn) values ('"+gameId+"','"+n+"','";
                msgt+=tChessman+"','"+tTakenChessman+"','"+selX+"','"+selY+"','"+clickedCellX+"','"+clickedCellY+"','"+DateTime.Now.ToString("s")+"')";                
                SqlCommand msg = new SqlCommand(msgt, myConnection);
                msg.ExecuteNonQuery();

                
                string notificationText = "Hráč " + d.User.Identity.Name.ToLowerInvariant() + " vykonal vo vašej vzájomnej partií ťah a momentálne sa očakáva na váš. Na stránku s detailami hry sa dostanete kliknutím na linku.";
                // The default text is replaced for check, mate or stalemate; these cases are
                // exclusive, so at most one replacement applies.
                if (pendingCheck && !pendingCheckMate)
                    notificationText = "Hráč " + d.User.Identity.Name.ToLowerInvariant() + " vykonal vo vašej vzájomnej partií ťah a dal vám šach. Momentálne sa očakáva na váš. Na stránku s detailami hry sa dostanete kliknutím na linku.";
                if (pendingCheckMate)
                    notificationText = "Hráč " + d.User.Identity.Name.ToLowerInvariant() + " vykonal vo vašej vzájomnej partií ťah a dal vám mat. Partia sa končí súperovým víťazstvom. Na stránku s detailami hry sa dostanete kliknutím na linku.";
                if (pendingPat)
                    notificationText = "Hráč " + d.User.Identity.Name.ToLowerInvariant() + " vykonal vo vašej vzájomnej partií ťah a dal vám pat. Partia sa končí remízou. Na stránku s detailami hry sa dostanete kliknutím na linku.";

                string msgtt = "insert into Notifications (ToPlayer, Sent, Text, Link) values (@ToPlayer, @Sent, @Text, @Link)";
                SqlCommand msgg = new SqlCommand(msgtt, myConnection);
                // otherPlayerID was set only when the user is on move, which is the only way to
                // reach this branch.
                msgg.Parameters.AddWithValue("@ToPlayer", otherPlayerID);
                msgg.Parameters.AddWithValue("@Sent", DateTime.Now);
                msgg.Parameters.AddWithValue("@Text", notificationText);
                msgg.Parameters.AddWithValue("@Link", "Default.aspx?page=10&gid=" + gameId);
                msgg.ExecuteNonQuery();
                
                myConnection.Close();

                // Hands control back to the page's own load logic instead of drawing the board
                // here.
                d.Page_Load(null, null);
                return;
            }
        }

        // The board is drawn into 64 existing image buttons; a non-moving viewer gets disabled
        // buttons, the mover gets buttons whose postback carries the clicked and selected cell.
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                if (selFlag == 0)
                {
                    string dir = "";
                    // Image names join a lowercase colour letter, a piece word and a square
                    // colour, e.g. "WQ" on 0,0 gives "wqueen-white.gif" and an empty 0,1 gives
                    // "empty-green.gif".
                    if (g.state[i][j][0] == ' ')
                    {
                        dir += "empty";
                    }
                    else
                    {
                        dir += g.state[i][j][0].ToString().ToLower();
                        if (g.state[i][j][1] == 'Q') { dir += "queen"; }
                        if (g.state[i][j][1] == 'P') { dir += "peasant"; }
                        if (g.state[i][j][1] == 'R') { dir += "rook"; }
                        if (g.state[i][j][1] == 'B') { dir += "bishop"; }
                        if (g.state[i][j][1] == 'G') { dir += "king"; }
                        if (g.state[i][j][1] == 'K') { dir += "knight"; }
                    }

                    // Squares with an even row-plus-column sum use the white image, the rest the
                    // green one.
                    if ((i + j) % 2 == 0) { dir += "-white.gif"; }
                    else { dir += "-green.gif"; }

                    // Buttons are looked up by the ID pattern p{row}p{column}b; a missing control
                    // makes the cast result null and the next line throw.
                    ImageButton chessCell = (ImageButton)d.FindControl("p"+i+"p"+j+"b");
                    chessCell.PostBackUrl = "Default.aspx?page=10&gid="+gameId;
                    chessCell.ImageUrl = "images/" + dir;
                    chessCell.Enabled = false;
                }
                else
                {
                    string dir = "";
                    if (g.state[i][j][0] == ' ')
                    {
                        dir += "empty";
                    }
                    else
                    {
                        dir += g.state[i][j][0].ToString().ToLower();
                        if (g.state[i][j][1] == 'Q') { dir += "queen"; }
                        if (g.state[i][j][1] == 'P') { dir += "peasant"; }
                        if (g.state[i][j][1] == 'R') { dir += "rook"; }
                        if (g.state[i][j][1] == 'B') { dir += "bishop"; }
                        if (g.state[i][j][1] == 'G') { dir += "king"; }
                        if (g.state[i][j][1] == 'K') { dir += "knight"; }
                    }

                    // Reachable squares from getRange are drawn yellow in place of their normal
                    // colour.
                    if (fld[i,j].Equals("0"))
                    {
                        if ((i + j) % 2 == 0) { dir += "-white.gif"; }
                        else { dir += "-green.gif"; }
                    }
                    else
                    {
                        dir += "-yellow.gif";
                    }
                    ImageButton chessCell = (ImageButton)d.FindControl("p" + i + "p" + j + "b");
                    chessCell.Width = 32;
                    chessCell.Height = 32;
                    chessCell.ImageUrl = "images/" + dir;
                    // Each button posts its own index as ccell and the current selection as scell,
                    // which come back as clickedCell and selectedCell.
                    chessCell.PostBackUrl = "Default.aspx?page=10&gid=" + gameId + "&ccell=" + (i * 8 + j) + "&scell=" + selectedCell;
                }
            }
        }

        // Any DrawOffers row for the game counts as a pending offer; the loop only detects
        // presence.
        int testDraw = 0;
        myConnection.Open();
        string q = "select * from DrawOffers where Gid = '" + gameId + "'";
        SqlCommand n1 = new SqlCommand(q, myConnection);
        SqlDataReader r1 = n1.ExecuteReader();
        while (r1.Read())
        {
            testDraw = 1;
        }
        r1.Close();
         

        // With no offer pending, only the player on move gets the offer-draw and give-up links.
        if (testDraw == 0)
        {
            d.GameHelp.Visible = false;
            if (selFlag == 1)
            {
                d.GameMenu.Visible = true;
                d.GameHelp.Visible = true;
                d.GameMenu.Rows.Clear();
                TableRow offerDrawRow = new TableRow();
                TableRow giveupRow = new TableRow();
                TableCell offerDrawCell = new TableCell();
                TableCell giveupCell = new TableCell();

                LinkButton bodRemizu = new LinkButton();
                LinkButton giveupLink = new LinkButton();

                bodRemizu.Text = "Ponúknuť remízu";
                bodRemizu.PostBackUrl = "Default.aspx?page=11&gid="+gameId;

                offerDrawCell.Controls.Add(bodRemizu);

                giveupLink.Text = "Vzdať sa";
                giveupLink.PostBackUrl = "Default.aspx?page=12&gid="+gameId;

                giveupCell.Controls.Add(giveupLink);

                offerDrawRow.Cells.Add(offerDrawCell);
                giveupRow.Cells.Add(giveupCell);
                

                d.GameMenu.Rows.Add(offerDrawRow);
                d.GameMenu.Rows.Add(giveupRow);
            }
        }
        else
        {
            // With an offer pending, the player on move sees a waiting message and the other
            // player gets accept and refuse links carrying ans=yes or ans=no.
            if (selFlag == 1)
            {
                d.GameMenu.Visible = true;
                d.GameHelp.Visible = false;


                TableRow drawwait_row = new TableRow();
                TableCell drawwait_cell = new TableCell();

                d.GameMenu.Rows.Add(drawwait_row);
                drawwait_row.Cells.Add(drawwait_cell);
                drawwait_cell.Text = "Ponúkli ste remízu, očakáva sa odpoveď protihráča.";
            }
            else
            {
                d.GameMenu.Visible = true;
                d.GameHelp.Visible = false;
                TableRow acceptRow = new TableRow();
                TableRow refuseRow = new TableRow();
                TableRow textoferRow = new TableRow();
                TableCell acceptCell = new TableCell();
                TableCell refuseCell = new TableCell();
                TableCell textoferCell = new TableCell();

                d.GameMenu.Rows.Add(textoferRow);
                d.GameMenu.Rows.Add(acceptRow);
                d.GameMenu.Rows.Add(refuseRow);

                textoferRow.Cells.Add(textoferCell);
                acceptRow.Cells.Add(acceptCell);
                refuseRow.Cells.Add(refuseCell);

                textoferCell.Text = "Protihráč vám ponúkol remízu.";

                LinkButton acceptDrawLink = new LinkButton();
                LinkButton refuseDrawLink = new LinkButton();

                acceptDrawLink.Text = "Prijať";
                acceptDrawLink.PostBackUrl = "Default.aspx?page=13&gid=" + gameId + "&ans=yes";

                acceptCell.Controls.Add(acceptDrawLink);

                refuseDrawLink.Text = "Odmietnuť";
                refuseDrawLink.PostBackUrl = "Default.aspx?page=13&gid=" + gameId + "&ans=no";

                refuseCell.Controls.Add(refuseDrawLink);
            }
        }
        myConnection.Close();

    }

    /// <summary>
    /// Lists a user's notifications newest first, each as its own small bordered table with the
    /// send time, the encoded text, a link to its target and a delete link.
    /// </summary>
    public void notifications(int userId, SachovyPortal._Default d)
    {
        d.NotificationsPanel.Visible = true;
        d.NotificationTable.Rows.Clear();

        myConnection.Open();
        SqlDataReader r = null;
        string s = "select * from Notifications where ToPlayer = '"+userId+"' order by Sent desc";
        SqlCommand n = new SqlCommand(s, myConnection);
        r = n.ExecuteReader();
        d.NotificationTable.BorderWidth = 0;
        // The first Read both detects an empty list and loads the first row, which is why the loop
        // below is a do-while.
        if (!r.Read())
        {
            TableRow NoMsgR = new TableRow();
            d.NotificationTable.Rows.Add(NoMsgR);
            TableCell NoMsgC = new TableCell();
            NoMsgC.Text = "Momentálne nemáte žiadne notifikácie";
            NoMsgR.Cells.Add(NoMsgC);
            myConnection.Close();
            return;
        }
        do
        {
            TableRow OuterRow = new TableRow();
            d.NotificationTable.Rows.Add(OuterRow);

            TableCell OuterCell = new TableCell();

            OuterRow.Cells.Add(OuterCell);
            Table msg = new Table();
            TableRow UpperRow = new TableRow();
            TableRow LowerRow = new TableRow();
            TableRow LowestRow = new TableRow();
            OuterCell.Controls.Add(msg);

            msg.BorderWidth = 1;

            msg.Rows.Add(UpperRow);
            msg.Rows.Add(LowerRow);
            msg.Rows.Add(LowestRow);

            TableCell LeftCell = new TableCell();
            TableCell RightCell = new TableCell();
            TableCell LL = new TableCell();
            TableCell LR = new TableCell();

            RightCell.Width = 540;

            UpperRow.Cells.Add(LeftCell);
            LowerRow.Cells.Add(RightCell);
            LowestRow.Cells.Add(LL);
            LowestRow.Cells.Add(LR);

            LeftCell.ColumnSpan = 2;
            RightCell.ColumnSpan = 2;

            msg.Width = 400;
            msg.Height = 80;

            // Only the text is HTML-encoded; the time is written as the database value's string
            // form.
            LeftCell.Text = r["Sent"].ToString();
            RightCell.Text = HttpUtility.HtmlEncode(r["Text"].ToString());

            LinkButton toMsgLnk = new LinkButton();
            LinkButton deleteMsgLnk = new LinkButton();

            toMsgLnk.PostBackUrl = r["Link"].ToString();
            toMsgLnk.Text = "Presunúť sa";
            LL.Controls.Add(toMsgLnk);

            // Delete links carry the notification's Nid, which handleNotificationDelete receives.
            deleteMsgLnk.PostBackUrl = "Default.aspx?page=14&Nid=" + r["Nid"].ToString();
            deleteMsgLnk.Text = "Zmazať";
            LR.Controls.Add(deleteMsgLnk);

        } while (r.Read());

        r.Close();

        myConnection.Close();
    }

    /// <summary>
    /// Looks up the owner before deleting so the owner's list can be redrawn afterwards; if no row
    /// matches, nothing is deleted and the list is drawn for user -1.
    /// </summary>
    public void handleNotificationDelete(int Nid, SachovyPortal._Default d)
    {
        myConnection.Open();
        string s = "select * from Notifications where Nid = '"+Nid+"'";
        SqlCommand n = new SqlCommand(s, myConnection);
        int ToPlayerID = -1;
        
            SqlDataReader reader = null;
            reader = n.ExecuteReader();
            if (reader.Read())
            {
                ToPlayerID = int.Parse(reader["ToPlayer"].ToString());
            }
            reader.Close();
            string ss = "delete from Notifications where Nid = '" + Nid + "'";
            SqlCommand nn = new SqlCommand(ss, myConnection);
            nn.ExecuteNonQuery();
        myConnection.Close();
        // Called after Close because notifications opens the connection itself.
        this.notifications(ToPlayerID, d);
    }
    /// <summary>
    /// Shows one message with its sender's nick through a join on the sender id, then marks it
    /// read.
    /// </summary>
    public void sprava(int MsgId, SachovyPortal._Default d)
    {

        d.msgdisplay.Visible = true;

        myConnection.Open();
        string s = "select * from Messages,Users where Messages.MsgId = '" + MsgId + "' and Users.Uid = Messages.FromUid";
        SqlCommand n = new SqlCommand(s, myConnection);
        SqlDataReader reader = null;
        reader = n.ExecuteReader();

        // With no matching message the display panel stays visible but its fields are left
        // unchanged.
        if (reader.Read())
        {
            d.MsgSender.Text = "Odosielateľ: " + HttpUtility.HtmlEncode(reader["Nick"].ToString().Trim());
            d.MsgSubject.Text = "Predmet: " + HttpUtility.HtmlEncode(reader["Subject"].ToString().Trim());
            d.MsgTime.Text = "Čas prijatia: " + reader["TimeSent"].ToString();
            d.MsgContent.Text = HttpUtility.HtmlEncode(reader["Message"].ToString());

            d.DeleteMsg.PostBackUrl = "Default.aspx?page=15&Mid=" + reader["MsgId"];
            d.ReplyMsg.PostBackUrl = "Default.aspx?page=5&target=" + reader["Uid"];
        }
        reader.Close();

        // Runs whether or not the message was found, so a missing id is simply a no-op update.
        string ss = "update Messages set AlreadyRead='True' where Messages.MsgId = '" + MsgId + "'";
        SqlCommand nn = new SqlCommand(ss,myConnection);
        nn.ExecuteNonQuery();

        myConnection.Close();

    }

    /// <summary>
    /// Deletes by id and then redraws the inbox; inbox opens the connection itself, so this closes
    /// first.
    /// </summary>
    public void deleteMsg(int Mid, SachovyPortal._Default d) {

        myConnection.Open();

        string s = "delete from Messages where Messages.MsgId = '" + Mid + "'";
        SqlCommand n = new SqlCommand(s, myConnection);
        n.ExecuteNonQuery();

        myConnection.Close();
        inbox(d);     

    }
    /// <summary>
    /// Lists messages addressed to the logged-in user, oldest first, with unread ones in bold and
    /// each subject linking to the message view.
    /// </summary>
    public void inbox(SachovyPortal._Default d)
    {
        d.PlaceHolder1.Controls.Clear();

        myConnection.Open();
        // The recipient is found by matching the stored nick to the lowercased login name.
        string s = "select * from Messages m,Users u where u.uid = m.ToUid and u.nick = @nick order by TimeSent";
        SqlCommand n = new SqlCommand(s, myConnection);
        n.Parameters.AddWithValue("@nick", d.User.Identity.Name.ToLowerInvariant());
        SqlDataReader reader = null;
        reader = n.ExecuteReader();


        d.inboxDisplay.Visible = true;

        // Rows are copied into lists so the reader can be closed before the per-sender lookups,
        // since a SqlConnection allows only one open reader at a time by default.
        ArrayList uid = new ArrayList();
        ArrayList sbj = new ArrayList();
        ArrayList sent = new ArrayList();
        ArrayList MsgId = new ArrayList();
        ArrayList AlreadyRead = new ArrayList();

        int displayCounter = 0;

        while (reader.Read())
        {
            uid.Add(reader["FromUid"]);
            sent.Add(reader["TimeSent"].ToString());
            sbj.Add(reader["Subject"].ToString().Trim());
            MsgId.Add(reader["MsgId"]);
            AlreadyRead.Add(reader["AlreadyRead"].ToString());
            displayCounter++;
        }

        TableRow ColRow = new TableRow();
        d.MessageLister.Rows.Add(ColRow);
        ColRow.Font.Bold = true;
        ColRow.Font.Size = 14;

        TableCell ColOdosielatel = new TableCell();
        ColOdosielatel.Text = "Odosielateľ";
        ColRow.Cells.Add(ColOdosielatel);

        TableCell ColPredmet = new TableCell();
        ColPredmet.Text = "Predmet";
        ColRow.Cells.Add(ColPredmet);

        TableCell ColCasPrijatia = new TableCell();
        ColCasPrijatia.Text = "Čas prijatia";
        ColRow.Cells.Add(ColCasPrijatia);

        reader.Close();

        int i = -1;
        while (++i < displayCounter)
        {
            TableRow aRow = new TableRow();
            // AlreadyRead is compared as text, so only a value whose string form is exactly
            // "False" makes the row bold.
            if (AlreadyRead[i].Equals("False")) aRow.Font.Bold = true;
            d.MessageLister.Rows.Add(aRow);

            TableCell aCell;
            aCell = new TableCell();
            string us = "";

            // One extra query per message fetches the sender's nick; an unknown sender id makes
            // the indexer below throw.
            s = "select * from Users u where u.uid = '" + uid[i] + "'";
            SqlCommand nn = new SqlCommand(s, myConnection);
            SqlDataReader reader1 = nn.ExecuteReader();
            reader1.Read();

            us = reader1["Nick"].ToString();

            reader1.Close();
            aCell.Text = HttpUtility.HtmlEncode(us.Trim());
            aRow.Cells.Add(aCell);

            aCell = new TableCell();

            LinkButton MsgDisp = new LinkButton();
            MsgDisp.Text = HttpUtility.HtmlEncode(sbj[i].ToString());
            MsgDisp.PostBackUrl = "Default.aspx?page=6&msg=" + MsgId[i];
            aCell.Controls.Add(MsgDisp);

            aRow.Cells.Add(aCell);

            aCell = new TableCell();
            aCell.Text = sent[i].ToString();
            aRow.Cells.Add(aCell);
        }
        myConnection.Close();
    }



}
