/*
 * Runs each call on its own connection, opened and disposed inside Run, so a command's results
 * must be fully read within the delegate that Run is given. Table copies every row into memory
 * before the reader and connection close. Pairs and Rows both build on Table. Rows fills each new
 * object through Set, which finds the member for a column and uses ConvertTo to turn the column's
 * value into that member's type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;

namespace TSMS_API.API
{
    /// <summary>
    /// Runs one query on TSMS_API.Web.Database's connection, with a parameter for every value,
    /// and closes the connection. Rows fill objects by name: each result column sets the
    /// instance field (or else property) of the same name, the mirror of Util.GetAttr.
    /// </summary>
    internal static class Db
    {
        /// <summary>
        /// Includes non-public members so that private backing fields such as _Data1 can be filled
        /// straight from a column alias.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        private static T Run<T>(string sql, (string name, object value)[] args, Func<SqlCommand, T> run)
        {
            using (SqlConnection conn = TSMS_API.Web.Database.GetConnection())
            {
                conn.Open();
                using (var cmd = new SqlCommand(sql, conn))
                {
                    foreach (var (name, value) in args)
                        cmd.Parameters.AddWithValue(name, value);
                    // The connection is still open here; it closes as soon as run returns.
                    return run(cmd);
                }
            }
        }

        public static int Execute(string sql, params (string, object)[] args) => Run(sql, args, cmd => cmd.ExecuteNonQuery());

        /// <summary>The first value of the first row, or null where there is none or it is NULL.</summary>
        public static object Scalar(string sql, params (string, object)[] args) =>
            Run(sql, args, cmd => { var v = cmd.ExecuteScalar(); return v is DBNull ? null : v; });

        public static DataTable Table(string sql, params (string, object)[] args) => Run(sql, args, cmd =>
        {
            var table = new DataTable();
            using (var reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
            }
            return table;
        });

        /// <summary>Id and name pairs from the first two columns.</summary>
        public static List<KeyValuePair<int, string>> Pairs(string sql, params (string, object)[] args)
        {
            var list = new List<KeyValuePair<int, string>>();
            foreach (DataRow row in Table(sql, args).Rows)
                list.Add(new KeyValuePair<int, string>(Convert.ToInt32(row[0]), Convert.ToString(row[1])));
            return list;
        }

        public static List<T> Rows<T>(string sql, params (string, object)[] args) where T : new()
        {
            var list = new List<T>();
            foreach (DataRow row in Table(sql, args).Rows)
            {
                var item = new T();
                foreach (DataColumn column in row.Table.Columns)
                    Set(item, column.ColumnName, row[column]);
                list.Add(item);
            }
            return list;
        }

        private static void Set(object item, string name, object value)
        {
            // A field is looked up first and wins over a property of the same name; if neither
            // exists, the whole Rows call throws, so every selected column needs a matching
            // member.
            var field = item.GetType().GetField(name, Members);
            var property = field == null ? item.GetType().GetProperty(name, Members) : null;
            Type type = field?.FieldType ?? property?.PropertyType;
            if (type == null) throw new MissingMemberException(item.GetType().Name, name);
            object converted = ConvertTo(value, type);
            if (field != null) field.SetValue(item, converted);
            else property.SetValue(item, converted);
        }

        private static object ConvertTo(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            // An object member keeps DBNull as it is; a plain value type gets its default (int
            // gives 0); int? or a reference type gets null.
            if (value == null || value is DBNull)
                return target == typeof(object) ? value : (type.IsValueType && target == type ? Activator.CreateInstance(type) : null);
            if (target == typeof(object) || target.IsInstanceOfType(value)) return value;
            if (target == typeof(string))
                return value is DateTime d ? d.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (target == typeof(DateTime) && value is string s) return DateTime.Parse(s, CultureInfo.InvariantCulture);
            // Covers numeric widening and narrowing; for example, an Int64 value of 7 going to an
            // int field becomes 7, while a value outside the int range throws.
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
