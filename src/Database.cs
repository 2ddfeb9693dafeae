/*
 * Builds a new, unopened SQL Server connection from the configured connection string, so opening
 * and disposing it are left to the caller.
 */
using System.Data.SqlClient;

namespace TSMS_API.Web {
    public class Database {
        public static SqlConnection GetConnection()
        {
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = API.Settings.Instance.ConnectionString;
            return conn;
        }
    }
}
