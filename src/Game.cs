public class Game
{
    public int WhiteID;
    public int BlackID;
    public int Result;
    public int StateFlag;
    public int TurnsWODeath;
    public int WhiteKingMoved;
    public int BlackKingMoved;
    public string[][] state;

    public Game(int whiteId, int blackId, int gameId) { }
    public void insertToDatabase(System.Data.SqlClient.SqlConnection conn) { }
    public void fillFromDatabase(int gameId, System.Data.SqlClient.SqlConnection conn) { }
    public void updateToDatabase(int gameId, System.Data.SqlClient.SqlConnection conn) { }
    public string[,] getRange(char colour, char piece, int x, int y) { return null; }
    public bool checkCheck(char colour) { return false; }
    public bool checkCheckMate(char colour) { return false; }
    public bool checkPat(char colour) { return false; }
}
