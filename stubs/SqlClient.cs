// Stand-in for SQL Server Express: the members of System.Data.SqlClient that the portal calls,
// handing on to Mono.Data.Sqlite on the file that AttachDBFilename names (|DataDirectory| is the
// site's App_Data). When that file does not exist yet, it is made from the schema beside it
// (same name, .sql). Kept from SQL Server: whole numbers come back as Int32, names in reader["..."]
// ignore case, datetime columns come back as DateTime and sort as dates (collation DATUM), text comes
// back whole, zero characters included (Mono.Data.Sqlite itself reads it only up to the first one).
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    [SqliteFunction(Name = "DATUM", FuncType = FunctionType.Collation)]
    public class DatumCollation : SqliteFunction
    {
        public override int Compare(string x, string y)
        {
            return DateTime.Parse(x).CompareTo(DateTime.Parse(y));
        }
    }

    public class SqlConnection
    {
        private static readonly object createLock = new object();
        private readonly string file;
        internal SqliteConnection inner;

        static SqlConnection()
        {
            SqliteFunction.RegisterFunction(typeof(DatumCollation));
        }

        public SqlConnection(string connectionString)
        {
            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string
                ?? Path.Combine(Web.HttpRuntime.AppDomainAppPath, "App_Data");
            foreach (string part in connectionString.Split(';'))
                if (part.StartsWith("AttachDBFilename=", StringComparison.OrdinalIgnoreCase))
                    file = Path.Combine(dataDirectory, part.Substring(17).Replace("|DataDirectory|", ""));
        }

        public void Open()
        {
            lock (createLock)
            {
                bool create = !File.Exists(file);
                inner = new SqliteConnection("Data Source=" + file);
                inner.Open();
                if (create)
                    new SqliteCommand(File.ReadAllText(Path.ChangeExtension(file, ".sql")), inner).ExecuteNonQuery();
            }
        }

        public void Close()
        {
            inner.Close();
        }
    }

    public class SqlCommand
    {
        private readonly SqliteCommand inner;
        private readonly SqlConnection connection;

        public SqlCommand(string query, SqlConnection conn)
        {
            inner = new SqliteCommand(query);
            connection = conn;
        }

        public SqliteParameterCollection Parameters
        {
            get { return inner.Parameters; }
        }

        public int ExecuteNonQuery()
        {
            inner.Connection = connection.inner;
            return inner.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            inner.Connection = connection.inner;
            return inner.ExecuteScalar();
        }

        public SqlDataReader ExecuteReader()
        {
            inner.Connection = connection.inner;
            SqlDataReader result = new SqlDataReader();
            using (SqliteDataReader r = inner.ExecuteReader())
            {
                while (r.Read())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        object value = r.IsDBNull(i) ? DBNull.Value
                            : r.GetFieldType(i) == typeof(DateTime) ? DateTime.Parse(r.GetString(i))
                            : r.GetFieldType(i) == typeof(string) ? Text(r, i)
                            : r.GetValue(i);
                        row[r.GetName(i)] = value is long ? (int)(long)value : value;
                    }
                    result.rows.Add(row);
                }
            }
            return result;
        }

        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly FieldInfo activeStatement = typeof(SqliteDataReader).GetField("_activeStatement", Hidden);
        private static readonly FieldInfo statementHandle = activeStatement.FieldType.GetField("_sqlite_stmt", Hidden);
        private static readonly FieldInfo nativeHandle = typeof(CriticalHandle).GetField("handle", Hidden);
        [DllImport("sqlite3")] private static extern IntPtr sqlite3_column_text(IntPtr statement, int column);
        [DllImport("sqlite3")] private static extern int sqlite3_column_bytes(IntPtr statement, int column);

        // the text of the column with its length as SQLite keeps it, from the reader's current statement
        private static string Text(SqliteDataReader r, int column)
        {
            IntPtr native = (IntPtr)nativeHandle.GetValue(statementHandle.GetValue(activeStatement.GetValue(r)));
            IntPtr text = sqlite3_column_text(native, column);
            byte[] bytes = new byte[sqlite3_column_bytes(native, column)];
            Marshal.Copy(text, bytes, 0, bytes.Length);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
    }

    public class SqlDataReader
    {
        internal readonly List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        private int current = -1;

        public bool Read()
        {
            return ++current < rows.Count;
        }

        public object this[string name]
        {
            get { return rows[current][name]; }
        }

        public void Close()
        {
        }
    }
}
