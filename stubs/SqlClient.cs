// Stand-in for System.Data.SqlClient: SQL Server can't be had here, so these classes hand each
// command on to SQLite through Microsoft.Data.Sqlite. Only the members the code calls are here.
// It translates what SQLite lacks (OUTPUT INSERTED.x ... VALUES (...) becomes VALUES (...)
// RETURNING x) and types each value by its column's declared type, as SQL Server's client would.
using System;
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public SqlConnection() { }
        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString
        {
            get => Inner.ConnectionString;
            set => Inner.ConnectionString = value;
        }

        public void Open() => Inner.Open();
        public void Close() => Inner.Close();
        public void Dispose() => Inner.Dispose();
    }

    public class SqlParameterCollection
    {
        private readonly SqliteCommand command;
        internal SqlParameterCollection(SqliteCommand command) { this.command = command; }

        /// <summary>
        /// A null value is sent as DBNull here. SQL Server's client treats a parameter whose value
        /// is null as not supplied, and the command fails.
        /// </summary>
        public void AddWithValue(string parameterName, object value) =>
            command.Parameters.AddWithValue(parameterName, value ?? DBNull.Value);
    }

    public class SqlCommand : IDisposable
    {
        private static readonly Regex Output = new Regex(@"\s+OUTPUT\s+INSERTED\.(\w+)\s+(VALUES\s*\(.*\))\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private readonly SqliteCommand inner;

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            inner = connection.Inner.CreateCommand();
            inner.CommandText = Output.Replace(cmdText, " $2 RETURNING $1");
            Parameters = new SqlParameterCollection(inner);
        }

        public SqlParameterCollection Parameters { get; }

        public SqlDataReader ExecuteReader() => new SqlDataReader(inner.ExecuteReader());

        public int ExecuteNonQuery() => inner.ExecuteNonQuery();

        /// <summary>The first column of the first row, typed like a reader's value; null without rows.</summary>
        public object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
                return reader.Read() ? reader.GetValue(0) : null;
        }

        public void Dispose() => inner.Dispose();
    }

    public class SqlDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;
        internal SqlDataReader(SqliteDataReader inner) { this.inner = inner; }

        /// <summary>The .NET type of a declared column type, as SQL Server's client returns it.</summary>
        private static Type MapType(string declared)
        {
            string t = (declared ?? "").ToUpperInvariant();
            int paren = t.IndexOf('(');
            if (paren >= 0) t = t.Substring(0, paren);
            switch (t.Trim())
            {
                // SMALLINT and TINYINT come back as int here, while SQL Server's client returns
                // short and byte. Any declared type not listed comes back as a string.
                case "INT": case "INTEGER": case "SMALLINT": case "TINYINT": return typeof(int);
                case "BIGINT": return typeof(long);
                case "BIT": case "BOOLEAN": return typeof(bool);
                case "DATETIME": case "DATE": case "DATETIME2": case "SMALLDATETIME": return typeof(DateTime);
                case "REAL": return typeof(float);
                case "FLOAT": case "DOUBLE": return typeof(double);
                case "DECIMAL": case "NUMERIC": case "MONEY": return typeof(decimal);
                case "BLOB": case "VARBINARY": case "BINARY": case "IMAGE": return typeof(byte[]);
                default: return typeof(string);
            }
        }

        public override Type GetFieldType(int ordinal) => MapType(inner.GetDataTypeName(ordinal));

        public override object GetValue(int ordinal)
        {
            if (inner.IsDBNull(ordinal)) return DBNull.Value;
            Type type = GetFieldType(ordinal);
            object raw = inner.GetValue(ordinal);
            if (type == typeof(DateTime))
                return raw is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture) : Convert.ToDateTime(raw, CultureInfo.InvariantCulture);
            if (type == typeof(byte[])) return raw is string text ? Text.Encoding.UTF8.GetBytes(text) : raw;
            if (type == typeof(string)) return raw is byte[] bytes ? Text.Encoding.UTF8.GetString(bytes) : Convert.ToString(raw, CultureInfo.InvariantCulture);
            return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override int Depth => inner.Depth;
        public override bool Read() => inner.Read();
        public override bool NextResult() => inner.NextResult();
        public override void Close() => inner.Close();
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        /// <summary>
        /// Each typed getter here converts the value, so GetInt32 on a text column holding "12"
        /// gives 12. SQL Server's client does no conversion in its typed getters and throws
        /// InvalidCastException on a type mismatch.
        /// </summary>
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal));
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));
        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal));
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) =>
            inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) =>
            inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    }
}
