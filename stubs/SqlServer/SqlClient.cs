// Stand-in for SQL Server's System.Data.SqlClient: the Miracle Service database runs on PostgreSQL here.
// SqlConnection, SqlCommand, SqlDataReader and SqlParameter, with only the members the program calls, hand
// each statement on to PostgreSQL through Npgsql after rewriting the T-SQL forms the program writes.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace System.Data.SqlClient
{
    public class SqlConnection
    {
        internal NpgsqlConnection oConnection;

        // "Data Source=…;Persist Security Info=True;DATABASE=…;User ID=…;Password=…;MultipleActiveResultSets=true"
        public SqlConnection(string connectionString)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
            foreach (string sPart in connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = sPart.Split(new[] { '=' }, 2);
                string sValue = pair.Length > 1 ? pair[1].Trim() : "";
                switch (pair[0].Trim().ToUpperInvariant())
                {
                    case "DATA SOURCE":
                        builder.Host = sValue;
                        break;
                    case "DATABASE":
                        builder.Database = sValue;
                        break;
                    case "USER ID":
                        builder.Username = sValue;
                        break;
                    case "PASSWORD":
                        builder.Password = sValue;
                        break;
                }
            }
            oConnection = new NpgsqlConnection(builder.ConnectionString);
        }

        public void Open()
        {
            oConnection.Open();
        }
    }

    public class SqlParameter
    {
        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        internal string ParameterName { get; private set; }
        internal object Value { get; private set; }
    }

    public class SqlParameterCollection
    {
        internal List<SqlParameter> oParameters = new List<SqlParameter>();

        public void Clear()
        {
            oParameters.Clear();
        }

        public void AddRange(SqlParameter[] values)
        {
            oParameters.AddRange(values);
        }
    }

    public class SqlCommand
    {
        private readonly SqlConnection oConnection;
        private SqlDataReader oReader;

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            oConnection = connection;
            Parameters = new SqlParameterCollection();
        }

        public string CommandText { get; set; }

        public SqlParameterCollection Parameters { get; private set; }

        // PostgreSQL allows one open reader on a connection: the reader takes its whole result here
        public SqlDataReader ExecuteReader()
        {
            CheckNoOpenReader();
            using (NpgsqlCommand command = Prepare())
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                string[] columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                List<object[]> rows = new List<object[]>();
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                oReader = new SqlDataReader(columns, rows);
                return oReader;
            }
        }

        public int ExecuteNonQuery()
        {
            CheckNoOpenReader();
            using (NpgsqlCommand command = Prepare())
            {
                return command.ExecuteNonQuery();
            }
        }

        // as on SQL Server, a command runs nothing more while a reader it opened is still open
        private void CheckNoOpenReader()
        {
            if (oReader != null && !oReader.IsClosed)
                throw new InvalidOperationException("There is already an open DataReader associated with this Command which must be closed first.");
        }

        private NpgsqlCommand Prepare()
        {
            string sql = ToPostgres(CommandText);
            NpgsqlCommand command = new NpgsqlCommand(sql, oConnection.oConnection);
            foreach (SqlParameter parameter in Parameters.oParameters)
            {
                if (Regex.IsMatch(sql, Regex.Escape(parameter.ParameterName) + @"\b"))
                    command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        // The T-SQL forms of the program's statements, written for PostgreSQL
        internal static string ToPostgres(string sql)
        {
            // EXECUTE procedure 'argument'
            Match execute = Regex.Match(sql, @"^\s*EXECUTE\s+(\w+)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (execute.Success)
                sql = string.Format("CALL {0}({1})", execute.Groups[1].Value, execute.Groups[2].Value.Trim());
            // STUFF((SELECT 'sep' + value FROM … FOR XML PATH('')), 1, n, ''): the values joined with 'sep'
            sql = Regex.Replace(sql, @"STUFF\(\(SELECT\s+'([^']*)'\s*\+\s*(.+?)\s+FROM\s+(.+?)\s+FOR\s+XML\s+PATH\(''\)\)\s*,\s*1\s*,\s*\d+\s*,\s*''\)",
                m => string.Format("(SELECT string_agg({0}, '{1}') FROM {2})", m.Groups[2].Value, m.Groups[1].Value, m.Groups[3].Value),
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // outside string literals: [name] is name, and + beside a string literal joins strings
            string[] parts = Regex.Split(sql, @"('(?:[^']|'')*')");
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                string sPart = parts[i];
                if (i % 2 == 0)
                {
                    sPart = Regex.Replace(sPart, @"\[(\w+)\]", "$1");
                    if (i > 0)
                        sPart = Regex.Replace(sPart, @"^(\s*)\+", "$1||");
                    if (i < parts.Length - 1)
                        sPart = Regex.Replace(sPart, @"\+(\s*N?)$", "||$1");
                }
                result.Append(sPart);
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// This reader does not implement IDisposable, unlike SqlClient's SqlDataReader, so it cannot
    /// stand in a using statement; its Dispose and Close only mark it closed.
    /// </summary>
    public class SqlDataReader
    {
        private readonly string[] oColumns;
        private readonly List<object[]> oRows;
        private int iRow = -1;

        internal SqlDataReader(string[] columns, List<object[]> rows)
        {
            oColumns = columns;
            oRows = rows;
        }

        public bool HasRows
        {
            get { return oRows.Count > 0; }
        }

        public bool IsClosed { get; private set; }

        public bool Read()
        {
            iRow++;
            return iRow < oRows.Count;
        }

        public object GetValue(int i)
        {
            return oRows[iRow][i];
        }

        public object this[string name]
        {
            get
            {
                int i = Array.FindIndex(oColumns, c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
                if (i < 0)
                    throw new IndexOutOfRangeException(name);
                return oRows[iRow][i];
            }
        }

        public void Close()
        {
            IsClosed = true;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
