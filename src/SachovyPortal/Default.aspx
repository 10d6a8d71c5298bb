<%@ Page Language="C#" AutoEventWireup="true" Inherits="SachovyPortal._Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Šachový portál</title>
</head>
<body>
<form id="form1" runat="server">
    <table>
        <tr>
            <td><asp:Label ID="loginStatusLabel" runat="server" /> <asp:LoginStatus ID="LoginStatus1" runat="server" LoginText="" LogoutText="Odhlásiť" /></td>
            <td><asp:Panel ID="notifications" runat="server"><asp:Table ID="NotificationHolder" runat="server" /></asp:Panel></td>
        </tr>
    </table>
    <asp:Login ID="Login1" runat="server" TitleText="Prihlásenie" UserNameLabelText="Prezývka:" PasswordLabelText="Heslo:"
        LoginButtonText="Prihlásiť" FailureText="Nesprávna prezývka alebo heslo." DisplayRememberMe="false"
        OnAuthenticate="Login1_Authenticate" OnLoggedIn="Login1_LoggedIn" />
    <div>
        <asp:LinkButton ID="register" runat="server" PostBackUrl="Default.aspx?page=1">Registrácia</asp:LinkButton> |
        <asp:LinkButton ID="novinky" runat="server" PostBackUrl="Default.aspx?page=0">Novinky</asp:LinkButton> |
        <asp:LinkButton ID="players" runat="server" PostBackUrl="Default.aspx?page=2">Hráči</asp:LinkButton> |
        <asp:LinkButton ID="messages" runat="server" PostBackUrl="Default.aspx?page=3">Správy</asp:LinkButton> |
        <asp:LinkButton ID="challengesLink" runat="server" PostBackUrl="Default.aspx?page=4">Výzvy</asp:LinkButton> |
        <asp:LinkButton ID="games" runat="server" PostBackUrl="Default.aspx?page=8">Partie</asp:LinkButton>
    </div>
    <asp:PlaceHolder ID="PlaceHolder1" runat="server" />

    <asp:CreateUserWizard ID="CreateUserWizard2" runat="server">
        <WizardSteps>
            <asp:CreateUserWizardStep ID="step1" runat="server">
                <ContentTemplate>
                    <table>
                        <tr><td>Prezývka:</td><td><asp:TextBox ID="UserName" runat="server" /></td></tr>
                        <tr><td>Heslo:</td><td><asp:TextBox ID="Password" runat="server" TextMode="Password" /></td></tr>
                        <tr><td>Meno:</td><td><asp:TextBox ID="FirstName" runat="server" /></td></tr>
                        <tr><td>Priezvisko:</td><td><asp:TextBox ID="LastName" runat="server" /></td></tr>
                        <tr><td>E-mail:</td><td><asp:TextBox ID="Email" runat="server" /></td></tr>
                        <tr><td>Krajina:</td><td><asp:TextBox ID="Country" runat="server" /></td></tr>
                        <tr><td>Mesto:</td><td><asp:TextBox ID="City" runat="server" /></td></tr>
                        <tr><td>Dátum narodenia:</td><td><asp:TextBox ID="Birth" runat="server" /></td></tr>
                        <tr><td>Pohlavie:</td><td><asp:RadioButtonList ID="Gender" runat="server" RepeatDirection="Horizontal">
                            <asp:ListItem Value="True" Selected="True">Muž</asp:ListItem>
                            <asp:ListItem Value="False">Žena</asp:ListItem>
                        </asp:RadioButtonList></td></tr>
                        <tr><td></td><td><asp:Button ID="CreateUserButton" runat="server" Text="Registrovať" OnClick="CreateUserButton_Click" /></td></tr>
                    </table>
                </ContentTemplate>
                <CustomNavigationTemplate></CustomNavigationTemplate>
            </asp:CreateUserWizardStep>
        </WizardSteps>
    </asp:CreateUserWizard>

    <asp:Panel ID="msgsendform" runat="server">
        <table>
            <tr><td>Komu:</td><td><asp:TextBox ID="UidTo" runat="server" /></td></tr>
            <tr><td>Predmet:</td><td><asp:TextBox ID="subject" runat="server" /></td></tr>
            <tr><td>Správa:</td><td><asp:TextBox ID="message" runat="server" TextMode="MultiLine" Rows="6" Columns="50" /></td></tr>
            <tr><td></td><td><asp:Button ID="msgformbutton" runat="server" Text="Odoslať" OnClick="msgformbutton_Click" /></td></tr>
        </table>
    </asp:Panel>

    <asp:Panel ID="msgdisplay" runat="server">
        <asp:Label ID="MsgSender" runat="server" /><br />
        <asp:Label ID="MsgSubject" runat="server" /><br />
        <asp:Label ID="MsgTime" runat="server" /><br />
        <asp:Label ID="MsgContent" runat="server" /><br />
        <asp:LinkButton ID="ReplyMsg" runat="server">Odpovedať</asp:LinkButton> |
        <asp:LinkButton ID="DeleteMsg" runat="server">Zmazať</asp:LinkButton>
    </asp:Panel>

    <asp:Panel ID="inboxDisplay" runat="server">
        <asp:Table ID="MessageLister" runat="server" />
    </asp:Panel>

    <asp:Panel ID="playerListPanel" runat="server">
        <asp:Table ID="PlayerList" runat="server" />
    </asp:Panel>

    <asp:Panel ID="playerDetails" runat="server">
        <asp:Table ID="playerDetailsTable" runat="server" />
        <asp:LinkButton ID="msgSendURL" runat="server">Poslať správu</asp:LinkButton>
        <asp:Button ID="challengePlayer" runat="server" Text="Vyzvať na partiu" OnClick="challengePlayer_Click" />
    </asp:Panel>

    <asp:Panel ID="ChallengesListPanel" runat="server">
        <asp:Table ID="Challenges" runat="server" />
        <asp:Button ID="ChallengeAnyone" runat="server" Text="Vyzvať hráča" OnClick="ChallengeAnyone_Click" />
    </asp:Panel>

    <asp:Panel ID="ChallengerFormPanel" runat="server">
        <table>
            <tr><td>Vyzvaný hráč:</td><td><asp:TextBox ID="Challengedplayer" runat="server" /></td></tr>
            <tr><td>Správa:</td><td><asp:TextBox ID="ChallengeMessage" runat="server" TextMode="MultiLine" Rows="4" Columns="50" /></td></tr>
            <tr><td></td><td><asp:Button ID="SendChallenge" runat="server" Text="Odoslať výzvu" OnClick="SendChallenge_Click" /></td></tr>
        </table>
    </asp:Panel>

    <asp:Panel ID="GamesListPanel" runat="server">
        <h3>Rozohraté partie</h3>
        <asp:Table ID="OpenedGamesTable" runat="server" />
        <h3>Ukončené partie</h3>
        <asp:Table ID="FinishedGamesTable" runat="server" />
    </asp:Panel>

    <asp:Panel ID="NotificationsPanel" runat="server">
        <asp:Table ID="NotificationTable" runat="server" />
    </asp:Panel>

    <asp:Panel ID="GamePanel" runat="server">
        <asp:Table ID="GameHeader" runat="server" />
        <asp:Table ID="GamesStatus" runat="server" />
        <table cellspacing="0" cellpadding="0">
            <tr><td><asp:ImageButton ID="p0p0b" runat="server" /></td><td><asp:ImageButton ID="p0p1b" runat="server" /></td><td><asp:ImageButton ID="p0p2b" runat="server" /></td><td><asp:ImageButton ID="p0p3b" runat="server" /></td><td><asp:ImageButton ID="p0p4b" runat="server" /></td><td><asp:ImageButton ID="p0p5b" runat="server" /></td><td><asp:ImageButton ID="p0p6b" runat="server" /></td><td><asp:ImageButton ID="p0p7b" runat="server" /></td></tr>
            <tr><td><asp:ImageButton ID="p1p0b" runat="server" /></td><td><asp:ImageButton ID="p1p1b" runat="server" /></td><td><asp:ImageButton ID="p1p2b" runat="server" /></td><td><asp:ImageButton ID="p1p3b" runat="server" /></td><td><asp:ImageButton ID="p1p4b" runat="server" /></td><td><asp:ImageButton ID="p1p5b" runat="server" /></td><td><asp:ImageButton ID="p1p6b" runat="server" /></td><td><asp:ImageButton ID="p1p7b" runat="server" /></td></tr>
            <tr><td><asp:ImageButton ID="p2p0b" runat="server" /></td><td><asp:ImageButton ID="p2p1b" runat="server" /></td><td><asp:ImageButton ID="p2p2b" runat="server" /></td><td><asp:ImageButton ID="p2p3b" runat="server" /></td><td><asp:ImageButton ID="p2p4b" runat="server" /></td><td><asp:ImageButton ID="p2p5b" runat="server" /></td><td><asp:ImageButton ID="p2p6b" runat="server" /></td><td><asp:ImageButton ID="p2p7b" runat="server" /></td></tr>
            <tr><td><asp:ImageButton ID="p3p0b" runat="server" /></td><td><asp:ImageButton ID="p3p1b" runat="server" /></td><td><asp:ImageButton ID="p3p2b" runat="server" /></td><td><asp:ImageButton ID="p3p3b" runat="server" /></td><td><asp:ImageButton ID="p3p4b" runat="server" /></td><td><asp:ImageButton ID="p3p5b" runat="server" /></td><td><asp:ImageButton ID="p3p6b" runat="server" /></td><td><asp:ImageButton ID="p3p7b" runat="server" /></td></tr>
            <tr><td><asp:ImageButton ID="p4p0b" runat="server" /></td><td><asp:ImageButton ID="p4p1b" runat="server" /></td><td><asp:ImageButton ID="p4p2b" runat="server" /></td><td><asp:ImageButton ID="p4p3b" runat="server" /></td><td><asp:ImageButton ID="p4p4b" runat="server" /></td><td><asp:ImageButton ID="p4p5b" runat="server" /></td><td><asp:ImageButton ID="p4p6b" runat="server" /></td><td><asp:ImageButton ID="p4p7b" runat="server" /></td></tr>
            <tr><td><asp:ImageButton ID="p5p0b" runat="server" /></td><td><asp:ImageButton ID="p5p1b" runat="server" /></td><td><asp:ImageButton ID="p5p2b" runat="server" /></td><td><asp:ImageButton ID="p5p3b" runat="server" /></td><td><asp:ImageButton ID="p5p4b" runat="server" /></td><td><asp:ImageButton ID="p5p5b" runat="server" /></td><td><asp:ImageButton ID="p5p6b" runat="server" /></td><td><asp:ImageButton ID="p5p7b" runat="server" /></td></tr>
            <tr><td><asp:ImageButton ID="p6p0b" runat="server" /></td><td><asp:ImageButton ID="p6p1b" runat="server" /></td><td><asp:ImageButton ID="p6p2b" runat="server" /></td><td><asp:ImageButton ID="p6p3b" runat="server" /></td><td><asp:ImageButton ID="p6p4b" runat="server" /></td><td><asp:ImageButton ID="p6p5b" runat="server" /></td><td><asp:ImageButton ID="p6p6b" runat="server" /></td><td><asp:ImageButton ID="p6p7b" runat="server" /></td></tr>
            <tr><td><asp:ImageButton ID="p7p0b" runat="server" /></td><td><asp:ImageButton ID="p7p1b" runat="server" /></td><td><asp:ImageButton ID="p7p2b" runat="server" /></td><td><asp:ImageButton ID="p7p3b" runat="server" /></td><td><asp:ImageButton ID="p7p4b" runat="server" /></td><td><asp:ImageButton ID="p7p5b" runat="server" /></td><td><asp:ImageButton ID="p7p6b" runat="server" /></td><td><asp:ImageButton ID="p7p7b" runat="server" /></td></tr>
        </table>
        <table>
            <tr id="GameHelp" runat="server"><td>Kliknite na svoju figúrku a potom na žlté políčko, kam ňou chcete ťahať.</td></tr>
        </table>
        <asp:Table ID="GameMenu" runat="server" />
    </asp:Panel>
</form>
</body>
</html>
