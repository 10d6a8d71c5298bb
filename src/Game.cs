/*
 * Holds one chess game's players, result, flags and board, saves it to and loads it from the Games
 * table, and works out where pieces may go. getRange builds a piece's reach, using dosah for
 * stepping and sliding pieces and handling pawns and castling itself. checkCheck asks each enemy
 * piece's getRange whether it reaches the king. mozeTahat tries every reachable move on a copied
 * board to see whether the king gets out of check, and checkCheckMate and checkPat combine the two
 * answers. prechodSach and mozeTahat change the shared state field while testing but put it back
 * before returning.
 */
using System.Data.SqlClient;

// Partia: hraci, stav sachovnice a pravidla tahov.
// state[x][y]: farba (W/B) a figurka (Q dama, P pesiak, R veza, B strelec, G kral, K jazdec), "  " prazdne.
// Riadok 0 je zakladny rad cierneho, riadok 7 bieleho; bieli pesiaci tahaju k riadku 0.
public class Game
{
    public int WhiteID;
    public int BlackID;
    // 0 na tahu biely, 1 na tahu cierny, 2 remiza, 3 vyhral biely, 4 vyhral cierny
    public int Result;
    // 1 ak je hrac na tahu v sachu
    public int StateFlag;
    public int TurnsWODeath;
    /// <summary>
    /// 0 means this side may still castle; getRange reads it before offering the king's two-column
    /// move.
    /// </summary>
    public int WhiteKingMoved;
    public int BlackKingMoved;
    /// <summary>
    /// Indexed state[row][column]; the constructor allocates every row, and fillFromDatabase writes
    /// into those rows without allocating them.
    /// </summary>
    public string[][] state = new string[8][];

    /// <summary>
    /// Offsets are (row, column) steps: rook lines, bishop diagonals, knight jumps; dosah walks
    /// them.
    /// </summary>
    private static readonly int[,] rovno = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
    private static readonly int[,] sikmo = { { 1, 1 }, { 1, -1 }, { -1, 1 }, { -1, -1 } };
    private static readonly int[,] skoky = { { 1, 2 }, { 2, 1 }, { -1, 2 }, { -2, 1 }, { 1, -2 }, { 2, -1 }, { -1, -2 }, { -2, -1 } };

    // gid: cislo partie, -1 kym nie je v databaze
    public Game(int whiteId, int blackId, int gid)
    {
        WhiteID = whiteId;
        BlackID = blackId;
        // Back rank by column, the same for both colours, so the king starts on column 4, where
        // the castling code in getRange and mozeTahat expects it.
        string zaklad = "RKBQGBKR";
        for (int x = 0; x < 8; x++)
        {
            state[x] = new string[8];
            for (int y = 0; y < 8; y++)
            {
                state[x][y] = "  ";
                if (x == 0) state[x][y] = "B" + zaklad[y];
                if (x == 1) state[x][y] = "BP";
                if (x == 6) state[x][y] = "WP";
                if (x == 7) state[x][y] = "W" + zaklad[y];
            }
        }
    }

    public void insertToDatabase(SqlConnection conn)
    {
        // Goes through ulozit like the update, so both bind the same named parameters.
        ulozit("insert into Games (WhiteID, BlackID, Result, StateFlag, TurnsWODeath, WhiteKingMoved, BlackKingMoved, State) " +
            "values (@WhiteID, @BlackID, @Result, @StateFlag, @TurnsWODeath, @WhiteKingMoved, @BlackKingMoved, @State)", -1, conn);
    }

    public void updateToDatabase(int gid, SqlConnection conn)
    {
        ulozit("update Games set WhiteID = @WhiteID, BlackID = @BlackID, Result = @Result, StateFlag = @StateFlag, " +
            "TurnsWODeath = @TurnsWODeath, WhiteKingMoved = @WhiteKingMoved, BlackKingMoved = @BlackKingMoved, State = @State " +
            "where Gid = @Gid", gid, conn);
    }

    private void ulozit(string query, int gid, SqlConnection conn)
    {
        // Rows are joined in order into 128 characters, two per cell; e.g. the start position
        // begins "BRBKBBBQ". fillFromDatabase reads it back at the same offsets.
        string s = "";
        for (int x = 0; x < 8; x++)
            s += string.Concat(state[x]);
        // Opens and closes the connection itself, so the connection passed in must be closed on
        // entry.
        conn.Open();
        SqlCommand cmd = new SqlCommand(query, conn);
        cmd.Parameters.AddWithValue("@Gid", gid);
        cmd.Parameters.AddWithValue("@WhiteID", WhiteID);
        cmd.Parameters.AddWithValue("@BlackID", BlackID);
        cmd.Parameters.AddWithValue("@Result", Result);
        cmd.Parameters.AddWithValue("@StateFlag", StateFlag);
        cmd.Parameters.AddWithValue("@TurnsWODeath", TurnsWODeath);
        cmd.Parameters.AddWithValue("@WhiteKingMoved", WhiteKingMoved);
        cmd.Parameters.AddWithValue("@BlackKingMoved", BlackKingMoved);
        cmd.Parameters.AddWithValue("@State", s);
        cmd.ExecuteNonQuery();
        conn.Close();
    }

    public void fillFromDatabase(int gid, SqlConnection conn)
    {
        conn.Open();
        SqlCommand cmd = new SqlCommand("select * from Games where Gid = @Gid", conn);
        cmd.Parameters.AddWithValue("@Gid", gid);
        SqlDataReader reader = cmd.ExecuteReader();
        // When no row has this Gid, every field keeps its current value, so a new Game still holds
        // the start position.
        if (reader.Read())
        {
            WhiteID = (int)reader["WhiteID"];
            BlackID = (int)reader["BlackID"];
            Result = (int)reader["Result"];
            StateFlag = (int)reader["StateFlag"];
            TurnsWODeath = (int)reader["TurnsWODeath"];
            WhiteKingMoved = (int)reader["WhiteKingMoved"];
            BlackKingMoved = (int)reader["BlackKingMoved"];
            string s = reader["State"].ToString();
            for (int x = 0; x < 8; x++)
                for (int y = 0; y < 8; y++)
                    state[x][y] = s.Substring(16 * x + 2 * y, 2);
        }
        reader.Close();
        conn.Close();
    }

    // Policka, kam moze figurka z (x, y) tahat; "0" tam, kam nemoze. Ci tah nenecha vlastneho krala v sachu, sa tu nezistuje.
    // rosada: ci sa ma ponuknut aj rosada (pri hladani sachu nie: rosadou kral nic nenapadne).
    public string[,] getRange(char colour, char piece, int x, int y, bool rosada = true)
    {
        // Every square starts as "0"; only reachable ones are set to "1".
        string[,] range = new string[8, 8];
        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
                range[i, j] = "0";
        if (piece == 'P')
        {
            // White pawns head toward row 0, so the step is −1 for white and +1 for black.
            int smer = colour == 'W' ? -1 : 1;
            // A pawn on the far row has no square ahead, so it gets no moves at all.
            if (x + smer >= 0 && x + smer < 8)
            {
                if (state[x + smer][y][0] == ' ')
                {
                    range[x + smer, y] = "1";
                    // The double step is tried only when the single step is free and the pawn is
                    // on its start row; e.g. white at (6,1) gets (5,1) and (4,1).
                    if (x == (colour == 'W' ? 6 : 1) && state[x + 2 * smer][y][0] == ' ')
                        range[x + 2 * smer, y] = "1";
                }
                // Looks at columns y−1 and y+1 only and marks them just when an opposing piece
                // stands there; a pawn never captures straight ahead.
                for (int j = y - 1; j <= y + 1; j += 2)
                    if (j >= 0 && j < 8 && state[x + smer][j][0] != ' ' && state[x + smer][j][0] != colour)
                        range[x + smer, j] = "1";
            }
        }
        // Knights take one jump per offset and ignore pieces in between.
        if (piece == 'K') dosah(range, colour, x, y, skoky, false);
        if (piece == 'R' || piece == 'Q') dosah(range, colour, x, y, rovno, true);
        if (piece == 'B' || piece == 'Q') dosah(range, colour, x, y, sikmo, true);
        if (piece == 'G')
        {
            dosah(range, colour, x, y, rovno, false);
            dosah(range, colour, x, y, sikmo, false);
            // rosada: kral sa este nepohol, nie je v sachu, policka medzi nim a vezou su prazdne a policko, cez ktore prejde, nie je napadnute
            if (rosada && (colour == 'W' ? WhiteKingMoved : BlackKingMoved) == 0 && y == 4 && !checkCheck(colour))
            {
                // Long side: rook on column 0, columns 1–3 empty, column 3 not attacked; the king
                // goes to column 2.
                if (state[x][0] == colour + "R" && state[x][1] == "  " && state[x][2] == "  " && state[x][3] == "  " && !prechodSach(colour, x, 3))
                    range[x, 2] = "1";
                // Short side: rook on column 7, columns 5 and 6 empty, column 5 not attacked; the
                // king goes to column 6. The landing square itself is judged later, by mozeTahat,
                // on the resulting board.
                if (state[x][7] == colour + "R" && state[x][5] == "  " && state[x][6] == "  " && !prechodSach(colour, x, 5))
                    range[x, 6] = "1";
            }
        }
        return range;
    }

    // Bol by kral z (x, 4) v sachu na prazdnom policku (x, j)?
    private bool prechodSach(char colour, int x, int j)
    {
        // The caller has already checked that (x, j) is empty, so writing "  " back there leaves
        // the board as it was.
        state[x][j] = state[x][4];
        state[x][4] = "  ";
        bool sach = checkCheck(colour);
        state[x][4] = state[x][j];
        state[x][j] = "  ";
        return sach;
    }

    private void dosah(string[,] range, char colour, int x, int y, int[,] smery, bool dalej)
    {
        for (int s = 0; s < smery.GetLength(0); s++)
        {
            for (int i = x + smery[s, 0], j = y + smery[s, 1]; i >= 0 && i < 8 && j >= 0 && j < 8; i += smery[s, 0], j += smery[s, 1])
            {
                // Empty and enemy squares are marked, own pieces never; any occupied square ends
                // the walk, so a capture is offered but nothing behind it.
                if (state[i][j][0] != colour) range[i, j] = "1";
                // With dalej false (king, knight) only the first square in each direction counts.
                if (!dalej || state[i][j][0] != ' ') break;
            }
        }
    }

    // Je kral danej farby napadnuty?
    public bool checkCheck(char colour)
    {
        string kral = colour + "G";
        int kx = -1, ky = -1;
        for (int x = 0; x < 8; x++)
            for (int y = 0; y < 8; y++)
                if (state[x][y] == kral) { kx = x; ky = y; }
        // With no king on the board, the colour is never in check.
        if (kx < 0) return false;
        for (int x = 0; x < 8; x++)
            for (int y = 0; y < 8; y++)
                if (state[x][y][0] != ' ' && state[x][y][0] != colour && getRange(state[x][y][0], state[x][y][1], x, y, false)[kx, ky] != "0")
                    return true;
        return false;
    }

    public bool checkCheckMate(char colour)
    {
        return checkCheck(colour) && !mozeTahat(colour);
    }

    public bool checkPat(char colour)
    {
        return !checkCheck(colour) && !mozeTahat(colour);
    }

    // Ma dana farba tah, po ktorom jej kral nie je v sachu?
    private bool mozeTahat(char colour)
    {
        // Keeps the real board; each trial works on a fresh copy, so the original cells are never
        // written.
        string[][] povodny = state;
        for (int x = 0; x < 8; x++)
            for (int y = 0; y < 8; y++)
            {
                if (povodny[x][y][0] != colour) continue;
                // Here state again points at the original board, because each trial restores it
                // before the next getRange.
                string[,] range = getRange(colour, povodny[x][y][1], x, y);
                for (int i = 0; i < 8; i++)
                    for (int j = 0; j < 8; j++)
                    {
                        if (range[i, j] == "0") continue;
                        state = new string[8][];
                        // Each row is cloned; the cells are immutable strings, so the copy can be
                        // changed freely.
                        for (int r = 0; r < 8; r++) state[r] = (string[])povodny[r].Clone();
                        state[i][j] = state[x][y];
                        state[x][y] = "  ";
                        // A king moving two columns is castling, so its rook moves too: to column
                        // 2 takes the rook from 0 to 3, otherwise from 7 to 5.
                        if (state[i][j][1] == 'G' && (j - y == 2 || y - j == 2))
                        {
                            state[i][j == 2 ? 3 : 5] = state[i][j == 2 ? 0 : 7];
                            state[i][j == 2 ? 0 : 7] = "  ";
                        }
                        bool vyhnutie = !checkCheck(colour);
                        // Restored before returning, or the game would go on with the trial board.
                        state = povodny;
                        if (vyhnutie) return true;
                    }
            }
        return false;
    }
}
