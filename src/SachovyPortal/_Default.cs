/*
 * Serves a chess-portal page whose content is chosen on each request by the "page" query-string
 * value. Page_Load first checks the database, builds the menu for the current login state and, for
 * a signed-in user, counts notifications, unread messages and unread challenges. It then runs the
 * handler for that page value. Each handler clears PlaceHolder1, shows its own panel and fills
 * ASP.NET tables from SQL over Users, Messages, Challenges, Games, Turns, DrawOffers and
 * Notifications, and some views and game actions go to the Executer built on the same connection.
 * Button handlers submit the registration, message and challenge forms and report the result
 * through oznam. Every method here opens and closes the single shared SqlConnection around its own
 * work.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Collections;

namespace SachovyPortal
{
    public class _Default : System.Web.UI.Page
    {
        /// <summary>
        /// The code reads and writes these controls but never creates them, so each must already be
        /// assigned by the page before Page_Load runs; most are panels and tables whose Visible
        /// flag and rows the handlers below set per request.
        /// </summary>
        public System.Web.UI.HtmlControls.HtmlForm form1;
        public System.Web.UI.WebControls.Login Login1;
        public System.Web.UI.WebControls.LoginStatus LoginStatus1;
        public System.Web.UI.WebControls.Label loginStatusLabel;
        public System.Web.UI.WebControls.LinkButton register;
        public System.Web.UI.WebControls.LinkButton novinky;
        public System.Web.UI.WebControls.LinkButton players;
        public System.Web.UI.WebControls.LinkButton messages;
        public System.Web.UI.WebControls.LinkButton challengesLink;
        public System.Web.UI.WebControls.LinkButton games;
        public System.Web.UI.WebControls.Panel notifications;
        public System.Web.UI.WebControls.Table NotificationHolder;
        public System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
        public System.Web.UI.WebControls.CreateUserWizard CreateUserWizard2;
        public System.Web.UI.WebControls.CreateUserWizardStep step1;
        public System.Web.UI.WebControls.Panel msgsendform;
        public System.Web.UI.WebControls.TextBox UidTo;
        public System.Web.UI.WebControls.TextBox subject;
        public System.Web.UI.WebControls.TextBox message;
        public System.Web.UI.WebControls.Button msgformbutton;
        public System.Web.UI.WebControls.Panel msgdisplay;
        public System.Web.UI.WebControls.Label MsgSender;
        public System.Web.UI.WebControls.Label MsgTime;
        public System.Web.UI.WebControls.Label MsgSubject;
        public System.Web.UI.WebControls.Label MsgContent;
        public System.Web.UI.WebControls.LinkButton DeleteMsg;
        public System.Web.UI.WebControls.LinkButton ReplyMsg;
        public System.Web.UI.WebControls.Panel inboxDisplay;
        public System.Web.UI.WebControls.Table MessageLister;
        public System.Web.UI.WebControls.Panel playerListPanel;
        public System.Web.UI.WebControls.Table PlayerList;
        public System.Web.UI.WebControls.Panel playerDetails;
        public System.Web.UI.WebControls.Table playerDetailsTable;
        public System.Web.UI.WebControls.LinkButton msgSendURL;
        public System.Web.UI.WebControls.Button challengePlayer;
        public System.Web.UI.WebControls.Panel ChallengesListPanel;
        public System.Web.UI.WebControls.Table Challenges;
        public System.Web.UI.WebControls.Button ChallengeAnyone;
        public System.Web.UI.WebControls.Panel ChallengerFormPanel;
        public System.Web.UI.WebControls.TextBox Challengedplayer;
        public System.Web.UI.WebControls.TextBox ChallengeMessage;
        public System.Web.UI.WebControls.Button SendChallenge;
        public System.Web.UI.WebControls.Panel GamesListPanel;
        public System.Web.UI.WebControls.Table OpenedGamesTable;
        public System.Web.UI.WebControls.Table FinishedGamesTable;
        public System.Web.UI.WebControls.Panel NotificationsPanel;
        public System.Web.UI.WebControls.Table NotificationTable;
        public System.Web.UI.WebControls.Panel GamePanel;
        public System.Web.UI.WebControls.Table GameHeader;
        public System.Web.UI.WebControls.Table GamesStatus;
        /// <summary>
        /// Sixty-four ImageButton controls follow, one for each pair of digits 0 to 7 in the
        /// pattern pXpYb.
        /// </summary>
        public System.Web.UI.WebControls.ImageButton p0p0b;
        public System.Web.UI.WebControls.ImageButton p0p1b;
        public System.Web.UI.WebControls.ImageButton p0p2b;
        public System.Web.UI.WebControls.ImageButton p0p3b;
        public System.Web.UI.WebControls.ImageButton p0p4b;
        public System.Web.UI.WebControls.ImageButton p0p5b;
        public System.Web.UI.WebControls.ImageButton p0p6b;
        public System.Web.UI.WebControls.ImageButton p0p7b;
        public System.Web.UI.WebControls.ImageButton p1p0b;
        public System.Web.UI.WebControls.ImageButton p1p1b;
        public System.Web.UI.WebControls.ImageButton p1p2b;
        public System.Web.UI.WebControls.ImageButton p1p3b;
        public System.Web.UI.WebControls.ImageButton p1p4b;
        public System.Web.UI.WebControls.ImageButton p1p5b;
        public System.Web.UI.WebControls.ImageButton p1p6b;
        public System.Web.UI.WebControls.ImageButton p1p7b;
        public System.Web.UI.WebControls.ImageButton p2p0b;
        public System.Web.UI.WebControls.ImageButton p2p1b;
        public System.Web.UI.WebControls.ImageButton p2p2b;
        public System.Web.UI.WebControls.ImageButton p2p3b;
        public System.Web.UI.WebControls.ImageButton p2p4b;
        public System.Web.UI.WebControls.ImageButton p2p5b;
        public System.Web.UI.WebControls.ImageButton p2p6b;
        public System.Web.UI.WebControls.ImageButton p2p7b;
        public System.Web.UI.WebControls.ImageButton p3p0b;
        public System.Web.UI.WebControls.ImageButton p3p1b;
        public System.Web.UI.WebControls.ImageButton p3p2b;
        public System.Web.UI.WebControls.ImageButton p3p3b;
        public System.Web.UI.WebControls.ImageButton p3p4b;
        public System.Web.UI.WebControls.ImageButton p3p5b;
        public System.Web.UI.WebControls.ImageButton p3p6b;
        public System.Web.UI.WebControls.ImageButton p3p7b;
        public System.Web.UI.WebControls.ImageButton p4p0b;
        public System.Web.UI.WebControls.ImageButton p4p1b;
        public System.Web.UI.WebControls.ImageButton p4p2b;
        public System.Web.UI.WebControls.ImageButton p4p3b;
        public System.Web.UI.WebControls.ImageButton p4p4b;
        public System.Web.UI.WebControls.ImageButton p4p5b;
        public System.Web.UI.WebControls.ImageButton p4p6b;
        public System.Web.UI.WebControls.ImageButton p4p7b;
        public System.Web.UI.WebControls.ImageButton p5p0b;
        public System.Web.UI.WebControls.ImageButton p5p1b;
        public System.Web.UI.WebControls.ImageButton p5p2b;
        public System.Web.UI.WebControls.ImageButton p5p3b;
        public System.Web.UI.WebControls.ImageButton p5p4b;
        public System.Web.UI.WebControls.ImageButton p5p5b;
        public System.Web.UI.WebControls.ImageButton p5p6b;
        public System.Web.UI.WebControls.ImageButton p5p7b;
        public System.Web.UI.WebControls.ImageButton p6p0b;
        public System.Web.UI.WebControls.ImageButton p6p1b;
        public System.Web.UI.WebControls.ImageButton p6p2b;
        public System.Web.UI.WebControls.ImageButton p6p3b;
        public System.Web.UI.WebControls.ImageButton p6p4b;
        public System.Web.UI.WebControls.ImageButton p6p5b;
        public System.Web.UI.WebControls.ImageButton p6p6b;
        public System.Web.UI.WebControls.ImageButton p6p7b;
        public System.Web.UI.WebControls.ImageButton p7p0b;
        public System.Web.UI.WebControls.ImageButton p7p1b;
        public System.Web.UI.WebControls.ImageButton p7p2b;
        public System.Web.UI.WebControls.ImageButton p7p3b;
        public System.Web.UI.WebControls.ImageButton p7p4b;
        public System.Web.UI.WebControls.ImageButton p7p5b;
        public System.Web.UI.WebControls.ImageButton p7p6b;
        public System.Web.UI.WebControls.ImageButton p7p7b;
        public System.Web.UI.WebControls.Table GameMenu;
        public System.Web.UI.HtmlControls.HtmlTableRow GameHelp;

        /// <summary>
        /// Created anew in Page_Load on every request and shared by every method and by executer;
        /// SqlConnection.Open throws when the connection is already open, so each method must close
        /// it before returning or before calling another method that opens it.
        /// </summary>
        private System.Data.SqlClient.SqlConnection myConnection;
        /// <summary>
        /// Built in Page_Load around myConnection, so it shares the same open/close discipline;
        /// calls pass this page so the Executer can work on its controls.
        /// </summary>
        private Executer executer;

        /// <summary>
        /// Raw value of the "page" query-string parameter, replaced by "0" when absent; Page_Load
        /// compares it as a string against "0" to "15".
        /// </summary>
        private string state = "0";
        /// <summary>
        /// Uid of the player whose details hrac rendered during this request; it stays -1
        /// otherwise, and vyzvatHraca uses it to prefill the challenge form.
        /// </summary>
        private int playerViewed = -1;
        private int selectedCell = -1;

        /// <summary>
        /// Returns playerViewed, which is -1 unless hrac has already run earlier in the same
        /// request.
        /// </summary>
        public int getViewedPlayer()
        {
            return playerViewed;
        }

        /// <summary>
        /// Hides every content panel so that, after this call, only the panel a handler turns back
        /// on is displayed; Page_Load and vyzvat both call it before choosing a view.
        /// </summary>
        protected void initComponents()
        {
            CreateUserWizard2.Visible = false;
            msgsendform.Visible = false;
            msgdisplay.Visible = false;
            inboxDisplay.Visible = false;
            playerDetails.Visible = false;
            playerListPanel.Visible = false;
            ChallengesListPanel.Visible = false;
            GamesListPanel.Visible = false;
            ChallengerFormPanel.Visible = false;
            GamePanel.Visible = false;
            NotificationsPanel.Visible = false;
        }

        /// <summary>
        /// Runs the whole request: connection setup, login-dependent header and counters, then
        /// dispatch on the page value. The handlers run in the order of the if statements below,
        /// and each one reads its own extra query-string parameters.
        /// </summary>
        public void Page_Load(object sender, System.EventArgs e)
        {
            // Clearing the placeholder and hiding all panels first guarantees that leftovers from
            // the markup do not show alongside the view chosen below.
            PlaceHolder1.Controls.Clear();
            initComponents();
            // Vytvorenie connection stringu
            myConnection = new System.Data.SqlClient.SqlConnection(
                "Data Source=.\\SQLExpress;" +
                "Integrated Security=True;" +
                "User Instance=True;" +
                "Database=SachovyPortal;" +
                "AttachDBFilename=|DataDirectory|SachovyPortal.mdf");
            // Overenie, ci je DB dostupna
            myConnection.Open();
            // If the database cannot be reached, Open throws here and the request fails before any
            // header or view is built; the connection is closed again so later code can open it.
            myConnection.Close();
            // The Executer receives the connection in its closed state.
            executer = new Executer(myConnection);
            // Vyhladanie UId prihlaseneho hraca
            int UId = -1;
            // Signed-in branch: nicks are stored in lower case at registration, so every lookup
            // here passes the identity name through ToLowerInvariant to match.
            if (User.Identity.IsAuthenticated)
            {
                loginStatusLabel.Text = "Prihlásený: " + Server.HtmlEncode(User.Identity.Name);
                myConnection.Open();
                string queryString = "select * from Users where Users.Nick = @nick";
                System.Data.SqlClient.SqlCommand cmd =
                new System.Data.SqlClient.SqlCommand(queryString, myConnection);
                cmd.Parameters.AddWithValue("@nick", User.Identity.Name.ToLowerInvariant());
                System.Data.SqlClient.SqlDataReader myReader = null;
                myReader = cmd.ExecuteReader();
                // When no Users row matches the nick, UId stays -1 and that value is still passed
                // to executer.notifications for page 0.
                if (myReader.Read())
                {
                    UId = int.Parse(myReader["Uid"].ToString());
                }
                myReader.Close();
                // notifications
                string askForNotifications = "select * from Notifications,Users where (Users.Uid = Notifications.ToPlayer) and (Users.Nick = @nick)";
                // Counts every Notifications row addressed to the user, with no read/unread
                // filter, by joining on Users.Uid = ToPlayer and matching the nick.
                System.Data.SqlClient.SqlCommand notifCommand =
                new System.Data.SqlClient.SqlCommand(askForNotifications, myConnection);
                notifCommand.Parameters.AddWithValue("@nick", User.Identity.Name.ToLowerInvariant());
                myReader = null;
                myReader = notifCommand.ExecuteReader();
                int notifs = 0;
                // The count is taken by reading every returned row; with three rows the loop runs
                // three times and the link reads "3 notifikácií".
                while (myReader.Read())
                {
                    notifs++;
                }
                notifications.Visible = true;
                NotificationHolder.Rows.Clear();
                System.Web.UI.WebControls.TableRow NotificationRow = new System.Web.UI.WebControls.TableRow();
                System.Web.UI.WebControls.TableCell NotificationCell = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.LinkButton NotificationLink = new System.Web.UI.WebControls.LinkButton();
                NotificationLink.Text = notifs + " notifikácií";
                // Each counter row is a link back to this page with a page value: 0 for
                // notifications here, 3 for the inbox and 4 for challenges below.
                NotificationLink.PostBackUrl = "Default.aspx?page=0";
                NotificationCell.Controls.Add(NotificationLink);
                NotificationRow.Cells.Add(NotificationCell);
                NotificationHolder.Rows.Add(NotificationRow);
                myReader.Close();
                // pocet nezobrazenych sprav
                string askMsgs = "select * from Messages,Users where (Users.Uid = Messages.ToUiD) and (Users.Nick = @nick) and (Messages.AlreadyRead = 'False')";
                // Counts only messages whose AlreadyRead column compares equal to 'False', so
                // opening a message must set it to another value for this counter to drop.
                System.Data.SqlClient.SqlCommand newMsgsQuery =
                    new System.Data.SqlClient.SqlCommand(askMsgs, myConnection);
                newMsgsQuery.Parameters.AddWithValue("@nick", User.Identity.Name.ToLowerInvariant());
                myReader = null;
                // The notifications reader was closed just above; only one open reader per
                // connection is allowed, so that Close must stay before this ExecuteReader.
                myReader = newMsgsQuery.ExecuteReader();
                int newMessages = 0;
                while (myReader.Read())
                {
                    newMessages++;
                }
                // The unread-messages reader is still open while this row is built and is only
                // closed right before the challenges query runs.
                NotificationRow = new System.Web.UI.WebControls.TableRow();
                NotificationCell = new System.Web.UI.WebControls.TableCell();
                NotificationLink = new System.Web.UI.WebControls.LinkButton();
                NotificationLink.Text = newMessages + " neprečítaných správ";
                NotificationLink.PostBackUrl = "Default.aspx?page=3";
                NotificationCell.Controls.Add(NotificationLink);
                NotificationRow.Cells.Add(NotificationCell);
                NotificationHolder.Rows.Add(NotificationRow);
                // pocet nezobrazenych vyziev
                string askForChallenges = "select * from Challenges, Users where Challenges.Challenged = Users.Uid and Users.Nick = @nick and (Challenges.AlreadyRead = 'False')";
                System.Data.SqlClient.SqlCommand newChallengesQuery =
                    new System.Data.SqlClient.SqlCommand(askForChallenges, myConnection);
                newChallengesQuery.Parameters.AddWithValue("@nick", User.Identity.Name.ToLowerInvariant());
                // Closes the unread-messages reader; it must come before ExecuteReader on the next
                // line, or the connection would have two open readers.
                myReader.Close();
                myReader = null;
                myReader = newChallengesQuery.ExecuteReader();
                // newMessages is reused to hold the count of unread challenges, matched on
                // Challenges.Challenged and AlreadyRead = 'False'.
                newMessages = 0;
                while (myReader.Read())
                {
                    newMessages++;
                }
                NotificationRow = new System.Web.UI.WebControls.TableRow();
                NotificationCell = new System.Web.UI.WebControls.TableCell();
                NotificationLink = new System.Web.UI.WebControls.LinkButton();
                NotificationLink.Text = newMessages + " nových výziev";
                NotificationLink.PostBackUrl = "Default.aspx?page=4";
                NotificationCell.Controls.Add(NotificationLink);
                NotificationRow.Cells.Add(NotificationCell);
                NotificationHolder.Rows.Add(NotificationRow);
                // The connection is closed before dispatch so every handler can open it again
                // itself.
                myConnection.Close();

                // Signed-in users get the games, news, challenges and messages menu links and no
                // login box; the else branch reverses each of these settings.
                Login1.Visible = false;
                games.Visible = true;
                novinky.Visible = true;
                challengesLink.Visible = true;
                messages.Visible = true;
            }
            else
            {
                // Anonymous visitors see no counters and can use only the page values that are not
                // gated on authentication: 1, 2 and 7.
                notifications.Visible = false;
                loginStatusLabel.Text = "Nikto nie je prihlásený";
                Login1.Visible = true;
                games.Visible = false;
                novinky.Visible = false;
                challengesLink.Visible = false;
                messages.Visible = false;
            }
            // A missing "page" parameter means "0", which for a signed-in user shows notifications
            // and for an anonymous one shows nothing extra.
            state = Request.QueryString["page"];
            if (state == null)
                state = "0";
            // Each page check is a separate statement, and an if without braces governs only the
            // next statement, so exactly the checks matching state run, in this order.
            if (User.Identity.IsAuthenticated)
                if (state.Equals("0"))
                {
                    // notifications
                    executer.notifications(UId, this);
                }
            // Registration form, available without signing in.
            if (state.Equals("1"))
            {
                registrovat();
            }
            if (User.Identity.IsAuthenticated)
                if (state.Equals("5"))
                {
                    poslat();
                }
            if (User.Identity.IsAuthenticated)
                if (state.Equals("4"))
                {
                    vyzvy();
                }
            if (User.Identity.IsAuthenticated)
                if (state.Equals("3"))
                {
                    executer.inbox(this);
                }
            // Player list, available without signing in.
            if (state.Equals("2"))
            {
                hraci();
            }
            // Page 6 shows one message; without a "msg" parameter it falls back to the player list
            // and returns, which skips every later check.
            if (User.Identity.IsAuthenticated)
                if (state.Equals("6"))
                {
                    if (Request.QueryString["msg"] == null)
                    {
                        hraci();
                        return;
                    }
                    // "msg" must be an integer string, since int.Parse throws on anything else.
                    int msgId = int.Parse(Request.QueryString["msg"]);
                    // The message is shown only when its recipient is the signed-in user;
                    // otherwise the inbox is shown in its place.
                    bool auth = verifyMessage(msgId, User.Identity.Name.ToLowerInvariant());
                    if (auth == true)
                    {
                        executer.sprava(msgId, this);
                    }
                    else
                    {
                        executer.inbox(this);
                    }
                    // Zisti, ci sa sprava patri danemu prihlasenemu uzivatelovi
                    // Ak ano, tak mu ju zobraz
                    // Ak nie, presmeruj ho na inbox
                }
            // Player details need no sign-in; "plr" must be present and numeric for int.Parse, and
            // an unknown Uid falls back to the full player list.
            if (state.Equals("7"))
            {
                int plrUId = int.Parse(Request.QueryString["plr"]);
                bool auth = verifyUser(plrUId);
                if (auth == true)
                {
                    hrac(plrUId);
                }
                else
                {
                    hraci();
                }
            }
            if (User.Identity.IsAuthenticated)
                if (state.Equals("8"))
                {
                    partie();
                }
                // Despite the deeper indentation, this and the following checks are not inside the
                // page 8 block; the braces there close after partie, so each if here stands on its
                // own.
                if (User.Identity.IsAuthenticated)
                    if (state.Equals("9"))
                    {
                        // Request.QueryString looks up keys without regard to case, so the "chid"
                        // links built in vyzvy reach this "Chid" lookup.
                        int chid = int.Parse(Request.QueryString["Chid"]);
                        string ans = Request.QueryString["ans"];
                        // Vytvorenie/neakceptovanie hry
                        TryToCreateGame(ans, chid);
                    }
                if (User.Identity.IsAuthenticated)
                    if (state.Equals("10"))
                    {
                        // Page 10 shows a game; "ccell" and "scell" are optional and default to -1
                        // when absent, and both go to executer.ShowGame as given.
                        int gid = int.Parse(Request.QueryString["Gid"]);
                        int chessboardCell = -1;
                        int selectedChessboardCell = -1;
                        if (Request.QueryString["ccell"] != null)
                            chessboardCell = int.Parse(Request.QueryString["ccell"]);
                        if (Request.QueryString["scell"] != null)
                            selectedChessboardCell = int.Parse(Request.QueryString["scell"]);
                        executer.ShowGame(gid, chessboardCell, selectedChessboardCell, this);
                    }
                if (User.Identity.IsAuthenticated)
                    if (state.Equals("11"))
                    {
                        // Page 11 records a draw offer for game "gid"; the key lookup ignores
                        // case, so "Gid" links work too.
                        int gid = int.Parse(Request.QueryString["gid"]);
                        handleDrawOffer(gid);
                    }
                if (User.Identity.IsAuthenticated)
                    if (state.Equals("12"))
                    {
                        // Page 12 passes the game id straight to the Executer's give-up handling.
                        int gid = int.Parse(Request.QueryString["gid"]);
                       
                        handleGiveUp(gid);
                    }
                if (User.Identity.IsAuthenticated)
                    if (state.Equals("13"))
                    {
                        // Page 13 answers a pending draw offer; the answer itself is read from
                        // "ans" inside handleDrawOfferResponse.
                        int gid = int.Parse(Request.QueryString["gid"]);
                        handleDrawOfferResponse(gid);
                    }
                if (User.Identity.IsAuthenticated)
                    if (state.Equals("14"))
                    {
                        // Page 14 deletes a notification by "Nid"; any ownership check is left to
                        // the Executer.
                        int nid = int.Parse(Request.QueryString["Nid"]);
                        executer.handleNotificationDelete(nid, this);
                    }
                if (User.Identity.IsAuthenticated)
                    if (state.Equals("15"))
                    {
                        // Page 15 deletes a message by "Mid" through the Executer.
                        int msgid = int.Parse(Request.QueryString["Mid"]);
                        executer.deleteMsg(msgid,this);
                    }
        }
        /// <summary>
        /// Thin wrapper that hands the game id and this page to the Executer.
        /// </summary>
        protected void handleGiveUp(int gameId)
        {
            executer.handleGiveup(gameId, this);
        }
        /// <summary>
        /// Applies the signed-in player's yes/no answer to the opponent's draw offer in game
        /// gameId, then notifies the offerer and shows the game.
        /// </summary>
        protected void handleDrawOfferResponse(int gameId)
        {
            Game d = new Game(-1, -1, -1);
            // fillFromDatabase receives the connection while it is closed; this method opens it
            // only after that call returns.
            d.fillFromDatabase(gameId, myConnection);
            myConnection.Open();
            // Zisti Uid prihlaseneho hraca
            int UId = -1;
            // The responder and the offerer are derived from Result: with Result 0 the responder
            // is BlackID and the offerer WhiteID, with Result 1 the reverse; any other Result
            // leaves both at -1.
            int toUid = -1;
            // From
            if (d.Result == 0)
                UId = d.BlackID;
            if (d.Result == 1)
                UId = d.WhiteID;
            // To
            if (d.Result == 0)
                toUid = d.WhiteID;
            if (d.Result == 1)
                toUid = d.BlackID;

            System.Data.SqlClient.SqlDataReader myReader = null;
            // Looks up the responder's nick; if no row matches, the connection is closed and
            // nothing else happens.
            string query = "select * from users where uid = '" + UId + "'";
            System.Data.SqlClient.SqlCommand cmd =
                new System.Data.SqlClient.SqlCommand(query, myConnection);
            myReader = cmd.ExecuteReader();
            if (myReader.Read() == false)
            {
                // user not found
                myConnection.Close();
            }
            else
            {
                string PlayerOne = myReader["Nick"].ToString().Trim();
                myReader.Close();
                myReader = null;
                query = "select * from users where uid = '" + toUid + "'";
                cmd =
                    new System.Data.SqlClient.SqlCommand(query, myConnection);
                myReader = cmd.ExecuteReader();
                if (myReader.Read() == false)
                {
                    // user not found
                    myConnection.Close();
                    return;
                }
                // Both nicks are trimmed so they compare equal to the lower-case identity name;
                // only the responder (PlayerOne) may answer, and the connection is already closed
                // when the check returns early.
                string PlayerTwo = myReader["Nick"].ToString().Trim();
                myReader.Close();
                myConnection.Close();
                // Overenie, ci je vyzvany user spravny
                if (!User.Identity.Name.ToLowerInvariant().Equals(PlayerOne))
                {
                    return;
                }
                // "ans" must be exactly "yes" (resultvalue 1) or "no" (resultvalue 0); any other
                // value returns before the database is touched.
                int resultvalue = -1;
                if (Request.QueryString["ans"].Equals("yes"))
                    resultvalue = 1;
                if (Request.QueryString["ans"].Equals("no"))
                    resultvalue = 0;
                if (resultvalue < 0)
                    return;
                myConnection.Open();
                // Deleting the offer first makes the answer one-shot: a repeated request finds no
                // row, ExecuteNonQuery returns 0 and the method stops without changing the game or
                // sending a second notice.
                query = "delete from DrawOffers where OfferingPlayer = '" + toUid + "' and Gid = '" + gameId + "'";
                cmd =
                    new System.Data.SqlClient.SqlCommand(query, myConnection);
                int offers = cmd.ExecuteNonQuery();
                myConnection.Close();
                if (offers == 0)
                    return;

                // Accepting sets Result to 2, the value partie lists as a finished draw, and
                // writes the game back.
                if (resultvalue == 1)
                {
                    // remiza
                    d.Result = 2;
                    // updateToDatabase also gets the connection in its closed state; it is
                    // reopened afterwards for the notification insert.
                    d.updateToDatabase(gameId, myConnection);
                    myConnection.Open();
                    query = "insert into Notifications (ToPlayer,Sent,Text,Link) values('";
                    query += toUid + "','";
                    // The "s" format yields a sortable yyyy-MM-ddTHH:mm:ss string, which is stored
                    // as Sent.
                    query += System.DateTime.Now.ToString("s") + "','";
                    query += "Hráč " + PlayerOne + " prijal vašu ponuku na remízu vo vzájomnom zápase. Zápas sa týmto skončil. Na stránku s detailami hry sa presuniete po kliknutí na linku.','";
                    // The notification link targets page 10 for this game, so the offerer can open
                    // it straight from the notifications list.
                    string id = "Default.aspx?page=10&Gid=";
                    query += id + gameId + "')";
                    cmd =
                    new System.Data.SqlClient.SqlCommand(query, myConnection);
                    cmd.ExecuteNonQuery();
                    myConnection.Close();
                }
                else
                {
                    // bez
                    myConnection.Open();
                    // Declining only notifies the offerer; the game row is left unchanged, so play
                    // continues.
                    query = "insert into Notifications (ToPlayer,Sent,Text,Link) values('";
                    query += toUid + "','";
                    query += System.DateTime.Now.ToString("s") + "','";
                    query += "Hráč " + PlayerOne + " neakceptoval ponuku na remízu vo vzájomnej hre. Hra pokračuje vašim ťahom. Na stránku s detailami hry sa presuniete po kliknutí na linku.','";
                    string id = "Default.aspx?page=10&Gid=";
                    query += id + gameId + "')";
                    cmd =
                    new System.Data.SqlClient.SqlCommand(query, myConnection);
                    cmd.ExecuteNonQuery();
                    myConnection.Close();
                }
                // Presun default na partikularnu hru a vypis moznosti
                executer.ShowGame(gameId, -1, -1, this);
            }
        }
        /// <summary>
        /// Records that the signed-in player offers a draw in game gid, unless that player already
        /// has an open offer, then notifies the opponent and shows the game.
        /// </summary>
        protected void handleDrawOffer(int gid)
        {
            Game d = new Game(-1, -1, -1);
            d.fillFromDatabase(gid, myConnection);
            // The offering player is taken from Result: 0 selects WhiteID and 1 selects BlackID,
            // the opposite mapping from the one handleDrawOfferResponse uses for the responder.
            myConnection.Open();
            // Zisti Uid prihlaseneho hraca
            int UId = -1;
            // From
            if (d.Result == 0)
                UId = d.WhiteID;
            if (d.Result == 1)
                UId = d.BlackID;
            System.Data.SqlClient.SqlDataReader myReader = null;
            string query = "select * from users where uid = '" + UId + "'";
            System.Data.SqlClient.SqlCommand cmd =
                new System.Data.SqlClient.SqlCommand(query, myConnection);
            myReader = cmd.ExecuteReader();
            if (myReader.Read() == false)
            {
                // user not found
                myConnection.Close();
            }
            else
            {
                // Only the player whose turn Result points to may offer; anyone else returns with
                // nothing written.
                string PlayerOne = myReader["Nick"].ToString().Trim();
                myReader.Close();
                // Overenie, ci je prihlaseny user spravny
                if (!User.Identity.Name.ToLowerInvariant().Equals(PlayerOne))
                {
                    myConnection.Close();
                    return;
                }
                // An existing DrawOffers row for this player and game ends the method, so repeated
                // clicks never stack offers or notifications.
                query = "select * from DrawOffers where Gid = '" + gid + "' and OfferingPlayer = '" + UId + "'";
                cmd =
                    new System.Data.SqlClient.SqlCommand(query, myConnection);
                myReader = cmd.ExecuteReader();
                if (myReader.Read() == true)
                {
                    // Hrac uz predtym dal ponuku na remizu, cize novu znovu nenavrhuj
                    myConnection.Close();
                    return;
                }
                myReader.Close();
                // The offer row is what handleDrawOfferResponse later deletes; it must exist
                // before the opponent can answer.
                query = "insert into DrawOffers (OfferingPlayer,Gid) values('" + UId + "','" + gid + "')";
                cmd =
                    new System.Data.SqlClient.SqlCommand(query, myConnection);
                cmd.ExecuteNonQuery();
                query = "insert into Notifications (ToPlayer,Sent,Text,Link) values('";
                // The recipient is whichever ID the offerer is not; exactly one of these two
                // conditions holds while WhiteID and BlackID differ.
                if (UId == d.BlackID)
                {
                    query += d.WhiteID + "','";
                }
                if (UId == d.WhiteID)
                {
                    query += d.BlackID + "','";
                }
                query += System.DateTime.Now.ToString("s") + "','";
                query += "Hráč " + PlayerOne + " vám vo vzájomnej hre ponúkol remízu. Momentálne sa čaká na vašu odpoveď. Na stránku s detailami hry sa presuniete po kliknutí na linku.','";
                string id = "Default.aspx?page=10&Gid=";
                query += id + gid + "')";
                cmd =
                    new System.Data.SqlClient.SqlCommand(query, myConnection);
                cmd.ExecuteNonQuery();
                myConnection.Close();
                // Presun default na partikularnu hru a vypis moznosti
                executer.ShowGame(gid, -1, -1, this);
            }
        }
        /// <summary>
        /// Handles a challenged player's answer: "no" messages the challenger and deletes the
        /// challenge; "yes" picks colours at random, messages the challenger, deletes the challenge
        /// and inserts a new game.
        /// </summary>
        public void TryToCreateGame(string answer, int chid)
        {
            // Zisti value
            myConnection.Open();
            // An unknown chid returns at once after closing the connection.
            string query = "select * from Challenges where (Chid = '" + chid + "')";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            // Vytiahnutie Uid z databazy
            int challengerValue = -1;
            int challengedValue = -1;
            // Challenger and Challenged hold Users.Uid values; both are parsed from the row's text
            // form.
            if (myReader.Read())
            {
                challengerValue = int.Parse(myReader["Challenger"].ToString());
                challengedValue = int.Parse(myReader["Challenged"].ToString());
            }
            else
            {
                myConnection.Close();
                return;
            }
            myReader.Close();
            // Vyzvu moze prijat alebo odmietnut iba vyzvany hrac
            query = "select Nick from Users where Uid = @uid";
            // Compares the challenged player's trimmed nick with the signed-in name, so a URL
            // carrying someone else's chid changes nothing.
            cmd = new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmd.Parameters.AddWithValue("@uid", challengedValue);
            object challengedNick = cmd.ExecuteScalar();
            if (challengedNick == null || !challengedNick.ToString().Trim().Equals(User.Identity.Name.ToLowerInvariant()))
            {
                myConnection.Close();
                return;
            }
            if (answer.Equals("no"))
            {
                query = "insert into Messages (FromUid, ToUid, Subject, TimeSent, Message, AlreadyRead) values ('" + challengedValue + "','" + challengerValue + "','Odmietnutie výzvy','" + System.DateTime.Now.ToString("s") + "','Vaša výzva bola hráčom odmietnutá.','False')";
                cmd = new System.Data.SqlClient.SqlCommand(query, myConnection);
                cmd.ExecuteNonQuery();
                query = "delete from Challenges where Chid = '" + chid + "'";
                cmd = new System.Data.SqlClient.SqlCommand(query, myConnection);
                cmd.ExecuteNonQuery();
            }
            // An answer other than "yes" or "no" falls through both branches and only closes the
            // connection.
            if (answer.Equals("yes"))
            {
                Random rand = new Random();
                // Next(2) returns 0 or 1 with equal chance; per the existing note, 1 means the
                // challenger plays white and the acceptor black.
                int colorvalue = rand.Next(2);
                // 1, biela, 0, cierna
                System.Web.UI.WebControls.Label msg = new System.Web.UI.WebControls.Label();
                if (colorvalue == 1)
                {
                    msg.Text = "Nová partia bola vytvorená. Vaša farba bola zvolená ako čierna.";
                }
                else
                {
                    msg.Text = "Nová partia bola vytvorená. Vaša farba bola zvolená ako biela, takže sa očakáva váš ťah.";
                }
                // The acceptor's notice goes into PlaceHolder1; the challenger is told the
                // opposite colour through the message below.
                PlaceHolder1.Controls.Add(msg);

                query = "insert into Messages (FromUid, ToUid, Subject, TimeSent, Message, AlreadyRead) values ('" + challengedValue + "','" + challengerValue + "','Prijatie výzvy','" + System.DateTime.Now.ToString("s") + "','";
                if (colorvalue == 1)
                {
                    query += "Vaša výzva bola akceptovaná. Nová partia bola vytvorená a vaša farba bola zvolená biela, takže sa očakáva váš ťah.";
                }
                else
                {
                    query += "Vaša výzva bola akceptovaná. Nová partia bola vytvorená a vaša farba bola zvolená čierna.";
                }
                query += "','False')";
                cmd = new System.Data.SqlClient.SqlCommand(query, myConnection);
                cmd.ExecuteNonQuery();
                // The challenge row is deleted before the game is inserted, so the same chid
                // cannot create a second game even if the insert later fails.
                query = "delete from Challenges where Chid = '" + chid + "'";
                cmd = new System.Data.SqlClient.SqlCommand(query, myConnection);
                cmd.ExecuteNonQuery();
                Game d;
                // With colorvalue 1 the challenger is passed first, matching the message that
                // tells the challenger they play white; with 0 the acceptor is passed first.
                if (colorvalue == 1)
                {
                    d = new Game(challengerValue, challengedValue, -1);
                }
                else
                {
                    d = new Game(challengedValue, challengerValue, -1);
                }
                // insertToDatabase is called with the connection closed, following the same order
                // as the other Game calls in this class.
                myConnection.Close();
                d.insertToDatabase(myConnection);
            }
            // Reached on every path past the ownership check; Close on an already-closed
            // SqlConnection does nothing, so the second close after the "yes" branch is harmless.
            myConnection.Close();
        }
        /// <summary>
        /// Returns true only when message MsgId exists and the trimmed nick of its recipient
        /// (joined through ToUiD) equals user in lower case; a missing message gives false.
        /// </summary>
        private bool verifyMessage(int MsgId, string user)
        {
            myConnection.Open();
            string query = "select * from Messages,Users where (Users.Uid = Messages.ToUiD) and (Messages.MsgId = '"+MsgId+"')";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            System.Data.SqlClient.SqlDataReader myReader = null;
            bool returnValue = false;
            myReader = cmd.ExecuteReader();
            if (myReader.Read())
            {
                string recipientNick = myReader["Nick"].ToString().Trim();
                if (recipientNick.Equals(user.ToLowerInvariant()))
                {
                    returnValue = true;
                }
            }
            myConnection.Close();
            return returnValue;
        }
        /// <summary>
        /// Returns true when a Users row with this Uid exists; Page_Load uses it to pick between
        /// the player detail and the full list.
        /// </summary>
        private bool verifyUser(int UId)
        {
            myConnection.Open();
            string query = "select * from Users where Uid = '" + UId + "'";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            System.Data.SqlClient.SqlDataReader myReader = null;
            bool returnValue = false;
            myReader = cmd.ExecuteReader();
            if (myReader.Read())
            {
                returnValue = true;
            }
            myConnection.Close();
            return returnValue;
        }
        /// <summary>
        /// Checks the login form's credentials by recomputing the stored password form and
        /// comparing it with the Password column for that nick; an unknown nick or a null
        /// connection gives false.
        /// </summary>
        protected bool SiteAuthenticate(string _userName, string _password)
        {
            if (myConnection == null)
                return false;
            myConnection.Open();
            // The quote doubling is applied to the password before hashing, exactly as
            // CreateUserWizard_CreateUser does at registration, so a password containing ' hashes
            // the same in both places; changing one method without the other would make such
            // passwords never match.
            string userName = _userName.Replace("'", "''");
            string password = _password.Replace("'", "''");
            string query = "select password from users where nick = '" + userName + "'";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            // The 16-byte MD5 digest is turned into a string with ASCII decoding, which maps every
            // byte above 127 to '?'; registration stores the value produced by the same steps, so
            // the comparison stays consistent.
            System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] bs = System.Text.Encoding.ASCII.GetBytes(password);
            string s = System.Text.Encoding.ASCII.GetString(x.ComputeHash(bs));
            if (myReader.Read() == true)
            {
                // Both sides are trimmed before comparing, so trailing spaces in the stored column
                // do not matter.
                string checkP = ((string)(myReader["password"])).Trim();
                myReader.Close();
                myConnection.Close();
                if (checkP.Equals(s.Trim()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                myReader.Close();
                myConnection.Close();
                return false;
            }
        }
        /// <summary>
        /// Registers a user and returns false if the nick already exists or the birth date does not
        /// parse; on success it inserts one Users row whose password form matches what
        /// SiteAuthenticate later recomputes.
        /// </summary>
        protected bool CreateUserWizard_CreateUser(string _nick, string _password, string _firstname,
            string _lastname, string _email, string _country, string _city, string _birth,
            bool _gender)
        {
            // Primarne zaregistrovat uzivatela do "users"
            myConnection.Open();
            // These quote-doubled values are used both in the collision query and, for the
            // password, as the input to the hash.
            _nick = _nick.Replace("'", "''");
            _password = _password.Replace("'", "''");
            // insert statement
            string query = "insert into users (Nick,Password,FirstName,LastName,EMail,Country,City,Birth,Gender) values ('";
            // Kolizia Check
            string queryKoliz = "select * from users where nick = '" + _nick + "'";
            // The collision check matches the nick as typed, while the insert below stores it
            // lower-cased.
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(queryKoliz, myConnection);
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            if (myReader.Read() == true)
            {
                // v databaze existuje aspon jeden riadok kde sa zhoduju
                // Toto znamena koliziu uzivatelskych mien
                myConnection.Close();
                return false;
            }
            myReader.Close();
            // DateTime.Parse uses the server's current culture; any text it rejects makes the
            // method return false without inserting.
            bool check = true;
            DateTime result;
            result = new System.DateTime();
            try
            {
                result = DateTime.Parse(_birth);
            }
            catch (Exception)
            {
                check = false;
            }
            if (!check)
            {
                myConnection.Close();
                return false;
            }
            // Nicks are stored lower-cased, which is why every lookup in this class lower-cases
            // the signed-in name.
            query += _nick.ToLowerInvariant();
            query += "',";
            System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] bs = System.Text.Encoding.ASCII.GetBytes(_password);
            string s = System.Text.Encoding.ASCII.GetString(x.ComputeHash(bs));
            // Password hash and the free-text profile fields are sent as parameters; null profile
            // values are replaced by empty strings.
            query += "@password,@firstname,@lastname,@email,@country,@city,'";
            System.Web.UI.WebControls.Label msg;
            try
            {
                // Birth is written in the sortable "s" format, keeping only the parsed date and
                // time.
                query += result.ToString("s");
            }
            catch (Exception ex)
            {
                msg = new System.Web.UI.WebControls.Label();
                msg.Text = ex.Message;
                PlaceHolder1.Controls.Add(msg);
                myConnection.Close();
                return false;
            }
            query += "','";
            // A bool concatenated into the string becomes "True" or "False", which hrac later
            // tests against "False".
            query += _gender;
            query += "')";
            cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmd.Parameters.AddWithValue("@password", s);
            cmd.Parameters.AddWithValue("@firstname", _firstname ?? "");
            cmd.Parameters.AddWithValue("@lastname", _lastname ?? "");
            cmd.Parameters.AddWithValue("@email", _email ?? "");
            cmd.Parameters.AddWithValue("@country", _country ?? "");
            cmd.Parameters.AddWithValue("@city", _city ?? "");
            cmd.ExecuteNonQuery();
            myConnection.Close();
            return true;
        }
        /// <summary>
        /// Runs after a successful login and replaces the placeholder content with a short notice.
        /// </summary>
        protected void Login1_LoggedIn(object sender, System.EventArgs e)
        {
            PlaceHolder1.Controls.Clear();
            System.Web.UI.WebControls.Label msg = new System.Web.UI.WebControls.Label();
            msg.Text = "User lognuty";
            PlaceHolder1.Controls.Add(msg);
        }

        /// <summary>
        /// Hands the login control's own authentication decision to SiteAuthenticate.
        /// </summary>
        protected void Login1_Authenticate(object sender, System.Web.UI.WebControls.AuthenticateEventArgs e)
        {
            e.Authenticated = SiteAuthenticate(Login1.UserName, Login1.Password);
        }

        /// <summary>
        /// Reads the wizard's fields through pole and the "Gender" radio list; its SelectedValue
        /// must parse as a bool, so the list items need "True"/"False" values or bool.Parse throws.
        /// </summary>
        protected void CreateUserButton_Click(object sender, System.EventArgs e)
        {
            System.Web.UI.WebControls.RadioButtonList gender =
                (System.Web.UI.WebControls.RadioButtonList)step1.ContentTemplateContainer.FindControl("Gender");
            if (CreateUserWizard_CreateUser(pole("UserName"), pole("Password"), pole("FirstName"), pole("LastName"),
                pole("Email"), pole("Country"), pole("City"), pole("Birth"), bool.Parse(gender.SelectedValue)))
                oznam("Registrácia prebehla úspešne, môžete sa prihlásiť.");
            else
                oznam("Registrácia sa nepodarila: prezývka je obsadená alebo dátum narodenia nie je správny.");
        }

        /// <summary>
        /// A false return covers both a missing recipient and a missing sender row, although the
        /// notice mentions only the recipient; the typed name is HTML-encoded because oznam prints
        /// text as-is.
        /// </summary>
        protected void msgformbutton_Click(object sender, System.EventArgs e)
        {
            if (sendMessage(UidTo.Text, subject.Text, message.Text))
                oznam("Správa bola odoslaná.");
            else
                oznam("Správu sa nepodarilo odoslať: hráč " + Server.HtmlEncode(UidTo.Text) + " neexistuje.");
        }

        /// <summary>
        /// Challenges the player shown on the details page through playerViewed.
        /// </summary>
        protected void challengePlayer_Click(object sender, System.EventArgs e)
        {
            vyzvatHraca();
        }

        /// <summary>
        /// Passing -1 opens an empty challenge form with no prefilled opponent.
        /// </summary>
        protected void ChallengeAnyone_Click(object sender, System.EventArgs e)
        {
            vyzvat(-1);
        }

        /// <summary>
        /// On false the entered nick is HTML-encoded before being shown, since oznam does no
        /// encoding.
        /// </summary>
        protected void SendChallenge_Click(object sender, System.EventArgs e)
        {
            if (sendChallenge(Challengedplayer.Text, ChallengeMessage.Text))
                oznam("Výzva bola odoslaná.");
            else
                oznam("Výzvu sa nepodarilo odoslať: hráč " + Server.HtmlEncode(Challengedplayer.Text) + " neexistuje.");
        }

        /// <summary>
        /// Returns the Text of the TextBox with this ID in the wizard step's template; the ID must
        /// exist and be a TextBox, otherwise FindControl's null causes an exception.
        /// </summary>
        private string pole(string id)
        {
            return ((System.Web.UI.WebControls.TextBox)step1.ContentTemplateContainer.FindControl(id)).Text;
        }

        /// <summary>
        /// Replaces whatever the placeholder holds with a single label; Label.Text is rendered
        /// without encoding, so callers must encode any user-supplied part.
        /// </summary>
        private void oznam(string text)
        {
            PlaceHolder1.Controls.Clear();
            System.Web.UI.WebControls.Label msg = new System.Web.UI.WebControls.Label();
            msg.Text = text;
            PlaceHolder1.Controls.Add(msg);
        }

        /// <summary>
        /// Shows the registration wizard; the actual insert happens in CreateUserButton_Click.
        /// </summary>
        protected void registrovat()
        {
            PlaceHolder1.Controls.Clear();
            CreateUserWizard2.Visible = true;
        }

        /// <summary>
        /// Lists the signed-in user's challenges oldest first with accept and decline links, then
        /// marks them all read.
        /// </summary>
        protected void vyzvy()
        {
            PlaceHolder1.Controls.Clear();
            myConnection.Open();
            int UId = -1;
            string query = "select * from Challenges ch,Users u where u.uid = ch.Challenged and u.nick = @nick order by TimeSent";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmd.Parameters.AddWithValue("@nick", User.Identity.Name.ToLowerInvariant());
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            ChallengesListPanel.Visible = true;
            Challenges.Rows.Clear();
            // Rows are buffered into parallel lists because the per-row nick lookup below needs
            // its own reader, and the connection allows only one open reader at a time.
            ArrayList Challengers = new ArrayList();
            ArrayList Challids = new ArrayList();
            ArrayList Messages = new ArrayList();
            ArrayList TimeSents = new ArrayList();
            int normalcounter = 0;
            while (myReader.Read())
            {
                // UId ends up holding the signed-in user's Uid from the joined Users row; with no
                // challenges it stays -1.
                UId = int.Parse(myReader["Uid"].ToString());
                Challengers.Add(myReader["Challenger"]);
                TimeSents.Add(myReader["TimeSent"].ToString());
                Messages.Add(myReader["message"].ToString());
                Challids.Add(myReader["Chid"]);
                normalcounter++;
            }
            // The header row has five cells, the last two left empty above the accept and decline
            // link columns.
            System.Web.UI.WebControls.TableRow tabRow = new System.Web.UI.WebControls.TableRow();
            Challenges.Rows.Add(tabRow);
            tabRow.Font.Bold = true;
            tabRow.Font.Size = 14;
            System.Web.UI.WebControls.TableCell tabCell = new System.Web.UI.WebControls.TableCell();
            tabCell.Text = "Vyzývateľ";
            tabRow.Cells.Add(tabCell);
            System.Web.UI.WebControls.TableCell tabCell1 = new System.Web.UI.WebControls.TableCell();
            tabCell1.Text = "Čas prijatia";
            tabRow.Cells.Add(tabCell1);
            System.Web.UI.WebControls.TableCell tabCell2 = new System.Web.UI.WebControls.TableCell();
            tabCell2.Text = "Správa";
            tabRow.Cells.Add(tabCell2);
            tabRow.Cells.Add(new System.Web.UI.WebControls.TableCell());
            tabRow.Cells.Add(new System.Web.UI.WebControls.TableCell());
            // Potvrdzujeme citanie
            myReader.Close();
            // Every challenge addressed to the user is marked read after listing, which brings the
            // page-load counter to zero on the next request.
            query = "update Challenges set AlreadyRead = 'True' where (Challenged = '" + UId + "')";
            System.Data.SqlClient.SqlCommand cmdx =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmdx.ExecuteNonQuery();
            int tmp = -1;
            // The pre-increment makes tmp run from 0 to normalcounter - 1, one table row per
            // buffered challenge.
            while (++tmp < normalcounter)
            {
                tabRow = new System.Web.UI.WebControls.TableRow();
                Challenges.Rows.Add(tabRow);
                // Vyber z DB login Usera ChallengerUid
                tabCell = new System.Web.UI.WebControls.TableCell();
                string login = "";
                string queryx = "select * from Users u where u.uid = '" + Challengers[tmp] + "'";
                cmd =
                new System.Data.SqlClient.SqlCommand(queryx, myConnection);
                myReader = cmd.ExecuteReader();
                // Assumes the challenger's Users row exists; Read's result is not checked before
                // the Nick column is read.
                myReader.Read();
                login = myReader["Nick"].ToString();
                myReader.Close();
                tabCell.Text = Server.HtmlEncode(login.Trim());
                tabRow.Cells.Add(tabCell);
                tabCell = new System.Web.UI.WebControls.TableCell();
                tabCell.Text = TimeSents[tmp].ToString();
                tabRow.Cells.Add(tabCell);
                tabCell = new System.Web.UI.WebControls.TableCell();
                tabCell.Text = Server.HtmlEncode(Messages[tmp].ToString());
                tabRow.Cells.Add(tabCell);
                tabCell = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.LinkButton tabLink = new System.Web.UI.WebControls.LinkButton();
                tabLink.Text = "Prijať";
                tabCell.Controls.Add(tabLink);
                tabRow.Cells.Add(tabCell);
                // Both links go to page 9 with the challenge id; TryToCreateGame then confirms
                // that the signed-in user is the challenged player.
                tabLink.PostBackUrl = "Default.aspx?page=9&ans=yes&chid="+Challids[tmp].ToString();
                tabCell = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.LinkButton tabLink1 = new System.Web.UI.WebControls.LinkButton();
                tabLink1.Text = "Odmietnuť";
                tabCell.Controls.Add(tabLink1);
                tabRow.Cells.Add(tabCell);
                tabLink1.PostBackUrl = "Default.aspx?page=9&ans=no&chid=" + Challids[tmp].ToString();
            }
            myConnection.Close();
        }

        /// <summary>
        /// playerViewed is set only if hrac ran earlier in this same request, so it depends on the
        /// posting page's URL still carrying page=7 and plr.
        /// </summary>
        protected void vyzvatHraca()
        {
            vyzvat(playerViewed);
        }

        /// <summary>
        /// Shows only the challenge form; a negative Uid leaves the opponent box empty, and any
        /// other value prefills it with that user's nick if one exists.
        /// </summary>
        protected void vyzvat(int Uid)
        {
            PlaceHolder1.Controls.Clear();
            initComponents();
            ChallengerFormPanel.Visible = true;
            if (Uid < 0)
            {
                return;   
            }
            string login = "";
            myConnection.Open();
            string query = "select * from Users where uid = '" + Uid + "'";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            if (myReader.Read())
            {
                login = myReader["Nick"].ToString();
            }
            myConnection.Close();
            Challengedplayer.Text = login;

        }

        /// <summary>
        /// Resolves both nicks to Uids, inserts an unread challenge and returns true; false when
        /// either nick is missing.
        /// </summary>
        protected bool sendChallenge(string challengedPlr, string message)
        {
            myConnection.Open();
            // Vytiahnutie UIDS pre fromUid(1) a toUid (2)
            // 1
            string query = "select * from Users where Nick = @nick";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            // The challenged nick is matched as typed, without lower-casing.
            cmd.Parameters.AddWithValue("@nick", challengedPlr ?? "");
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            int challengedUid = -1;
            if (myReader.Read())
            {
                challengedUid = (int)myReader["Uid"];
            }
            else
            {
                myConnection.Close();
                return false;
            }
            myReader.Close();
            // 1 koniec
            // 2
            int challengerUid = -1;
            query = "select * from Users where Nick = @nick";
            cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmd.Parameters.AddWithValue("@nick", User.Identity.Name.ToLowerInvariant());
            myReader = cmd.ExecuteReader();
            if (myReader.Read())
            {
                challengerUid = (int)myReader["Uid"];
            }
            else
            {
                myConnection.Close();
                return false;
            }
            myReader.Close();
            // 2 koniec
            // Uid ziskane, teraz send konstrukcia
            query = "insert into Challenges (Challenger, Challenged, Message, TimeSent, AlreadyRead) values ('" + challengerUid + "','" + challengedUid + "',@message,'" + System.DateTime.Now.ToString("s") + "','False')";
            // The message text goes in as a parameter; the Uids and the "s"-format timestamp are
            // built into the string.
            cmd = new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmd.Parameters.AddWithValue("@message", message ?? "");
            cmd.ExecuteNonQuery();
            myReader.Close();
            myConnection.Close();
            return true;
        }

        /// <summary>
        /// Lists every user as a link to that player's details page (page 7 with the Uid).
        /// </summary>
        protected void hraci()
        {
            PlaceHolder1.Controls.Clear();
            myConnection.Open();
            string query = "select * from Users";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            playerListPanel.Visible = true;
            PlayerList.Rows.Clear();
            while (myReader.Read())
            {
                System.Web.UI.WebControls.TableRow tabRow = new System.Web.UI.WebControls.TableRow();
                PlayerList.Rows.Add(tabRow);
                System.Web.UI.WebControls.TableCell tabCell = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.LinkButton tabLink = new System.Web.UI.WebControls.LinkButton();
                tabLink.Text = Server.HtmlEncode(myReader["Nick"].ToString());
                // The link carries Users.Uid, which Page_Load checks again with verifyUser before
                // calling hrac.
                tabLink.PostBackUrl = "Default.aspx?page=7&plr=" + myReader["Uid"].ToString();
                tabCell.Controls.Add(tabLink);
                tabRow.Cells.Add(tabCell);
            }
            myConnection.Close();
        }

        /// <summary>
        /// Renders one player's profile rows and records the Uid in playerViewed for the challenge
        /// button.
        /// </summary>
        protected void hrac(int Uid)
        {
            playerViewed = Uid;
            playerDetailsTable.Rows.Clear();
            playerDetails.Visible = true;
            PlaceHolder1.Controls.Clear();
            // The send-message link carries the Uid as "target", which poslat turns back into a
            // nick.
            msgSendURL.PostBackUrl = "Default.aspx?page=5&target=" + Uid;
            myConnection.Open();
            string query = "select * from Users where Uid = '" + Uid + "'";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            if (myReader.Read())
            {
                System.Web.UI.WebControls.TableRow tabRow = new System.Web.UI.WebControls.TableRow();
                System.Web.UI.WebControls.TableCell tabCell = new System.Web.UI.WebControls.TableCell();
                tabRow.Font.Bold = true;
                string loginName = myReader["Nick"].ToString().Trim();
                // Users viewing their own profile lose the send-message link; anonymous visitors
                // lose both the message and challenge links.
                if (loginName.Equals(User.Identity.Name.ToLowerInvariant()))
                {
                    msgSendURL.Visible = false;
                }
                if (!User.Identity.IsAuthenticated)
                {
                    msgSendURL.Visible = false;
                    challengePlayer.Visible = false;
                }
                tabCell.Text = Server.HtmlEncode(loginName);
                tabRow.Cells.Add(tabCell);
                playerDetailsTable.Rows.Add(tabRow);
                tabRow = new System.Web.UI.WebControls.TableRow();
                tabCell = new System.Web.UI.WebControls.TableCell();
                tabCell.Text = "Meno: " + Server.HtmlEncode(myReader["FirstName"].ToString());
                tabRow.Cells.Add(tabCell);
                playerDetailsTable.Rows.Add(tabRow);
                tabRow = new System.Web.UI.WebControls.TableRow();
                tabCell = new System.Web.UI.WebControls.TableCell();
                tabCell.Text = "Priezvisko: " + Server.HtmlEncode(myReader["LastName"].ToString());
                tabRow.Cells.Add(tabCell);
                playerDetailsTable.Rows.Add(tabRow);
                tabRow = new System.Web.UI.WebControls.TableRow();
                tabCell = new System.Web.UI.WebControls.TableCell();
                tabCell.Text = "E-mail: " + Server.HtmlEncode(myReader["EMail"].ToString());
                tabRow.Cells.Add(tabCell);
                playerDetailsTable.Rows.Add(tabRow);
                tabRow = new System.Web.UI.WebControls.TableRow();
                tabCell = new System.Web.UI.WebControls.TableCell();
                tabCell.Text = "Krajina: " + Server.HtmlEncode(myReader["Country"].ToString());
                tabRow.Cells.Add(tabCell);
                playerDetailsTable.Rows.Add(tabRow);
                tabRow = new System.Web.UI.WebControls.TableRow();
                tabCell = new System.Web.UI.WebControls.TableCell();
                tabCell.Text = "Mesto: " + Server.HtmlEncode(myReader["City"].ToString());
                tabRow.Cells.Add(tabCell);
                playerDetailsTable.Rows.Add(tabRow);
                tabRow = new System.Web.UI.WebControls.TableRow();
                tabCell = new System.Web.UI.WebControls.TableCell();
                tabCell.Text = "Dátum narodenia: " + myReader["Birth"].ToString();
                tabRow.Cells.Add(tabCell);
                playerDetailsTable.Rows.Add(tabRow);
                tabRow = new System.Web.UI.WebControls.TableRow();
                tabCell = new System.Web.UI.WebControls.TableCell();
                // The stored Gender's text "False" selects one label; any other text, including
                // the empty string from a DBNull value, selects the other.
                if (myReader["Gender"].ToString().Equals("False"))
                {
                    tabCell.Text = "Pohlavie: Žena";
                }
                else
                {
                    tabCell.Text = "Pohlavie: Muž";
                }
                tabRow.Cells.Add(tabCell);
                playerDetailsTable.Rows.Add(tabRow);
            }
            myConnection.Close();
        }

        /// <summary>
        /// Shows the message form and, when "target" is given, prefills the recipient with that
        /// user's nick, or leaves it empty if none matches.
        /// </summary>
        protected void poslat()
        {
            PlaceHolder1.Controls.Clear();
            msgsendform.Visible = true;

            if (Request.QueryString["target"] != null)
            {
                string login = "";
                myConnection.Open();
                string query = "select * from Users where uid = @target";
                System.Data.SqlClient.SqlCommand cmd =
                new System.Data.SqlClient.SqlCommand(query, myConnection);
                cmd.Parameters.AddWithValue("@target", Request.QueryString["target"]);
                System.Data.SqlClient.SqlDataReader myReader = null;
                myReader = cmd.ExecuteReader();
                if (myReader.Read() == true)
                {
                    login = myReader["Nick"].ToString();
                }
                myConnection.Close();
                UidTo.Text = login;
            }

        }

        /// <summary>
        /// Same two lookups as sendChallenge: the recipient nick as typed, then the signed-in user;
        /// inserts an unread message and returns true, or false if either is missing.
        /// </summary>
        protected bool sendMessage(string komu, string predmet, string sprava)
        {
            myConnection.Open();
            // Vytiahnutie UIDS pre fromUid(1) a toUid (2)
            // 1
            string query = "select * from Users where Nick = @nick";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmd.Parameters.AddWithValue("@nick", komu ?? "");
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            int toUid = -1;
            if (myReader.Read())
            {
                toUid = (int)myReader["Uid"];
            }
            else
            {
                myConnection.Close();
                return false;
            }
            myReader.Close();
            // 1 koniec
            // 2
            int fromUid = -1;
            query = "select * from Users where Nick = @nick";
            cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmd.Parameters.AddWithValue("@nick", User.Identity.Name.ToLowerInvariant());
            myReader = cmd.ExecuteReader();
            if (myReader.Read())
            {
                fromUid = (int)myReader["Uid"];
            }
            else
            {
                myConnection.Close();
                return false;
            }
            myReader.Close();
            // 2 koniec
            // Uid ziskane, teraz send konstrukcia
            query = "insert into Messages (FromUid, ToUid, Subject, TimeSent, Message, AlreadyRead) values ('" + fromUid + "','" + toUid + "',@subject,'" + System.DateTime.Now.ToString("s") + "',@message,'False')";
            // Subject and body are parameters, with null turned into empty strings; the Uids and
            // timestamp are built into the string.
            cmd = new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmd.Parameters.AddWithValue("@subject", predmet ?? "");
            cmd.Parameters.AddWithValue("@message", sprava ?? "");
            cmd.ExecuteNonQuery();
            myReader.Close();
            myConnection.Close();
            return true;
        }

        /// <summary>
        /// Lists the signed-in user's games split into open and finished tables, with opponent,
        /// move state and a details link for each.
        /// </summary>
        public void partie()
        {
            PlaceHolder1.Controls.Clear();
            myConnection.Open();
            GamesListPanel.Visible = true;
             
            int UId = -1;
            string query = "select * from Users where nick = @nick";
            System.Data.SqlClient.SqlCommand cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            cmd.Parameters.AddWithValue("@nick", User.Identity.Name.ToLowerInvariant());
            System.Data.SqlClient.SqlDataReader myReader = null;
            myReader = cmd.ExecuteReader();
            if (myReader.Read())
            {
                UId = int.Parse(myReader["Uid"].ToString());
            }
            myReader.Close();
            // Spytaj sa databazy na partie hraca
            query = "select * from Games where ((WhiteID = '" + UId + "') or (BlackID = '" + UId + "'))";
            // Game ids are buffered as strings because each game later needs several queries of
            // its own while this reader would still be open.
            cmd =
            new System.Data.SqlClient.SqlCommand(query, myConnection);
            myReader = null;
            myReader = cmd.ExecuteReader();
            ArrayList OpenedGames = new ArrayList();
            int counterOpened = 0;
            ArrayList FinishedGames = new ArrayList();
            int counterFinished = 0;
            while (myReader.Read())
            {
                // This local int is unrelated to the page's string field state, which it hides
                // inside the loop; Result below 2 counts as open, anything else as finished.
                int state = int.Parse(myReader["Result"].ToString());
                if (state < 2)
                {
                    OpenedGames.Add(myReader["Gid"].ToString());
                    counterOpened++;
                }
                else
                {
                    FinishedGames.Add(myReader["Gid"].ToString());
                    counterFinished++;
                }
            }
            myReader.Close();
            myConnection.Close();
            // An empty category gets a single placeholder row instead of an empty table.
            if (counterOpened == 0)
            {
                System.Web.UI.WebControls.TableRow newTablerow = new System.Web.UI.WebControls.TableRow();
                System.Web.UI.WebControls.TableCell newCell = new System.Web.UI.WebControls.TableCell();
                newCell.Text = "Nie sú žiadne rozohraté hry hry";
                newTablerow.Cells.Add(newCell);
                OpenedGamesTable.Rows.Add(newTablerow);
            }
            for (int i = 0; i < counterOpened; i++)
            {
                int gid = int.Parse(OpenedGames[i].ToString());
                Game d = new Game(-1, -1, -1);
                // fillFromDatabase again runs before the connection is opened for the nick
                // lookups.
                d.fillFromDatabase(gid, myConnection);
                myConnection.Open();
                query = "select * from users where Uid = '" + d.WhiteID + "'";
                cmd =
                new System.Data.SqlClient.SqlCommand(query, myConnection);
                myReader = cmd.ExecuteReader();
                myReader.Read();
                string WhiteNick = myReader["Nick"].ToString();
                myReader.Close();
                query = "select * from users where Uid = '" + d.BlackID + "'";
                cmd =
                new System.Data.SqlClient.SqlCommand(query, myConnection);
                myReader = cmd.ExecuteReader();
                myReader.Read();
                string BlackNick = myReader["Nick"].ToString();
                myReader.Close();
                System.Web.UI.WebControls.TableRow newTablerow = new System.Web.UI.WebControls.TableRow();
                OpenedGamesTable.Rows.Add(newTablerow);
                System.Web.UI.WebControls.TableCell newCell = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.TableCell newCell1 = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.TableCell newCell2 = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.TableCell newCell3 = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.LinkButton newCell3x = new System.Web.UI.WebControls.LinkButton();
                newCell.Text = Server.HtmlEncode(User.Identity.Name) + " (";
                // user = whiteplayer
                if (User.Identity.Name.ToLowerInvariant().Equals(WhiteNick.Trim()))
                {
                    newCell.Text += "Biely)";
                    newCell1.Text = Server.HtmlEncode(BlackNick) + " (Čierny)";
                }
                if (User.Identity.Name.ToLowerInvariant().Equals(BlackNick.Trim()))
                {
                    newCell.Text += "Čierny)";
                    newCell1.Text = Server.HtmlEncode(WhiteNick) + " (Biely)";
                }
                /* Init cellx */
                newCell3x.Text = "Detaily";
                newCell3x.PostBackUrl = "Default.aspx?page=10&gid=" + gid;
                newCell3.Controls.Add(newCell3x);
                /* End Init cellx */
                // Ziskaj aktualnu hodnotu ktora zobrazi ci je na tahu
                string query1 = "select * from Turns where Gid = '" + gid + "'";
                // The number of Turns rows for the game is the number of moves already played.
                System.Data.SqlClient.SqlCommand cmd1 =
                new System.Data.SqlClient.SqlCommand(query1, myConnection);
                myReader = cmd1.ExecuteReader();
                int turnCount = 0;
                while (myReader.Read())
                {
                    turnCount = turnCount + 1;
                }
                myReader.Close();
                // The next move number is the played count plus one; with 3 recorded turns the
                // cell starts "4. ťah".
                newCell2.Text = (turnCount + 1) + ". ťah ";
                // An even turn count means white is to move and an odd count means black; with 3
                // turns it is black's move, so the row is bold only for the black player.
                if(((turnCount%2 == 1)&&(User.Identity.Name.ToLowerInvariant().Equals(BlackNick.Trim()))) ||
                    ((turnCount%2 == 0)&&(User.Identity.Name.ToLowerInvariant().Equals(WhiteNick.Trim()))))
                {
                    newCell2.Text += "(môj ťah)";
                    newTablerow.Font.Bold = true;
                }
                else
                {
                    newCell2.Text += "(súperov ťah)";
                }
                newTablerow.Cells.Add(newCell);
                newTablerow.Cells.Add(newCell1);
                newTablerow.Cells.Add(newCell2);
                newTablerow.Cells.Add(newCell3);
                myConnection.Close();
            }
            // Finished games use the same nick lookups but show the outcome instead of the move
            // state.
            if (counterFinished == 0)
            {
                System.Web.UI.WebControls.TableRow newTablerow = new System.Web.UI.WebControls.TableRow();
                System.Web.UI.WebControls.TableCell newCell = new System.Web.UI.WebControls.TableCell();
                newCell.Text = "Nie sú žiadne ukončené hry";
                newTablerow.Cells.Add(newCell);
                FinishedGamesTable.Rows.Add(newTablerow);
            }
            for (int i = 0; i < counterFinished; i++)
            {
                int gid = int.Parse(FinishedGames[i].ToString());
                Game d = new Game(-1, -1, -1);
                d.fillFromDatabase(gid, myConnection);
                myConnection.Open();
                query = "select * from users where Uid = '" + d.WhiteID + "'";
                cmd =
                new System.Data.SqlClient.SqlCommand(query, myConnection);
                myReader = cmd.ExecuteReader();
                myReader.Read();
                string WhiteNick = myReader["Nick"].ToString();
                myReader.Close();
                query = "select * from users where Uid = '" + d.BlackID + "'";
                cmd =
                new System.Data.SqlClient.SqlCommand(query, myConnection);
                myReader = cmd.ExecuteReader();
                myReader.Read();
                string BlackNick = myReader["Nick"].ToString();
                myReader.Close();
                System.Web.UI.WebControls.TableRow newTablerow = new System.Web.UI.WebControls.TableRow();
                FinishedGamesTable.Rows.Add(newTablerow);
                System.Web.UI.WebControls.TableCell newCell = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.TableCell newCell1 = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.TableCell newCell2 = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.TableCell newCell3 = new System.Web.UI.WebControls.TableCell();
                System.Web.UI.WebControls.LinkButton newCell3x = new System.Web.UI.WebControls.LinkButton();
                newCell.Text = Server.HtmlEncode(User.Identity.Name) + " (";
                // user = whiteplayer
                if (User.Identity.Name.ToLowerInvariant().Equals(WhiteNick.Trim()))
                {
                    newCell.Text += "Biely)";
                    newCell1.Text = Server.HtmlEncode(BlackNick) + " (Čierny)";
                }
                if (User.Identity.Name.ToLowerInvariant().Equals(BlackNick.Trim()))
                {
                    newCell.Text += "Čierny)";
                    newCell1.Text = Server.HtmlEncode(WhiteNick) + " (Biely)";
                }
                /* Init cellx */
                newCell3x.Text = "Detaily";
                newCell3x.PostBackUrl = "Default.aspx?page=10&gid=" + gid;
                newCell3.Controls.Add(newCell3x);
                /* End Init cellx */
                newTablerow.Cells.Add(newCell);
                newTablerow.Cells.Add(newCell1);
                // Result 2 is a draw, 3 a win for the white nick and 4 a win for the black nick;
                // each is read from the viewer's side, so one Result yields "win" for one player
                // and "loss" for the other.
                if (d.Result == 2)
                {
                    // remiza
                    newCell2.Text = "Ukončené remízou";
                }
                if (((d.Result == 3) && User.Identity.Name.ToLowerInvariant().Equals(WhiteNick.Trim())) ||
                    ((d.Result == 4) && User.Identity.Name.ToLowerInvariant().Equals(BlackNick.Trim())))
                {
                    newCell2.Text = "Moje víťazstvo";
                }
                if (((d.Result == 4) && User.Identity.Name.ToLowerInvariant().Equals(WhiteNick.Trim())) ||
                    ((d.Result == 3) && User.Identity.Name.ToLowerInvariant().Equals(BlackNick.Trim())))
                {
                    newCell2.Text = "Moja prehra";
                }
                newTablerow.Cells.Add(newCell2);
                newTablerow.Cells.Add(newCell3);
                myConnection.Close();
            }
        }
    }
}
