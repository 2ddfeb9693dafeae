/*
 * Persists dated reminder items in the ImportantInfo table. Items can be read with filters,
 * inserted with the new id returned, deleted, or updated either by one named column or by all
 * editable columns. Reading attaches each item's notification recipients through NotificationDAO,
 * which issues that lookup once per row while the main reader is still open. ReportTime is kept as
 * a comma-joined integer column, and CheckImportantInfo treats each number as a count of weeks
 * before Date at which to send a reminder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using TSMS_API.ControlMod;
using TSMS_API.Web.Notification;


namespace TSMS_API.Web.Patrol
{
    public partial class Service
    {
        #region Model

        /// <summary>
        /// A reminder item. The daily check loads only rows whose finished column is false, so
        /// Finished items get no reminders.
        /// </summary>
        public class ImportantInfo
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public DateTime Date { get; set; }
            public bool Finished { get; set; }
            public string Summary { get; set; }

            public List<Notification.Notification> NotificationList { get; set; }
            public List<int> ReportTime { get; set; }

            public ImportantInfo(int id, string name, DateTime date, bool finished, string summary, List<Notification.Notification> notificationList, List<int> reportTime)
            {
                Id = id;
                Name = name;
                Date = date;
                Finished = finished;
                Summary = summary;
                NotificationList = notificationList;
                ReportTime = reportTime;
            }
        }

        #endregion


        #region DAO

        public class ImportantInfoDAO
        {
            /// <summary>
            /// Conditions follow the CreateSqlCommand key format, such as ("finished=", false) or
            /// ("id=", 5). An empty list returns every row.
            /// </summary>
            public List<ImportantInfo> GetImportantInfos(List<KeyValuePair<string, object>> conditions)
            {
                List<ImportantInfo> importantInfos = new List<ImportantInfo>();
                using var conn = Database.GetConnection();
                conn.Open();
                SqlCommand command = CreateSqlCommand(conn, "ImportantInfo", conditions);

                using DbDataReader r = command.ExecuteReader();
                while (r.Read())
                {

                    List<int> reportTime;
                    var notificationDb = new NotificationDAO();
                    // Recipients are looked up by this row's id through a separate NotificationDAO
                    // query, so reading n rows performs n extra lookups.
                    List<Notification.Notification> notificationList = notificationDb.GetNotificationsWithOtherKey(1, 4, (int)r["id"]);
                    // An empty column gives no report times, and "1,2" gives [1, 2]. Any piece
                    // that is not an integer makes Convert.ToInt32 throw.
                    if (((string)r["reportTime"]).Equals(""))
                        reportTime = new List<int>();
                    else
                        reportTime = ((String)r["reportTime"]).Split(',').Select(x => Convert.ToInt32(x)).ToList<int>();

                    ImportantInfo importantInfo = new ImportantInfo(
                        (Int32)r["id"],
                        (String)r["name"],
                        (DateTime)r["date"],
                        (bool)r["finished"],
                        (String)r["summary"],
                        notificationList,
                        reportTime
                    );
                    importantInfos.Add(importantInfo);
                }
                r.Close();
                conn.Close();
                return importantInfos;
            }


            public int AddImportantInfo(string name, DateTime date, bool finished, string summary, List<int> reportTime)
            {
                using var conn = Database.GetConnection();
                conn.Open();

                // OUTPUT INSERTED.ID returns the identity of the new row, which ExecuteScalar
                // reads. The unboxing cast to int below needs that column to be an int.
                SqlCommand command = new SqlCommand("INSERT INTO [ImportantInfo] (name, date, finished, summary, reportTime) OUTPUT INSERTED.ID VALUES ( @name, @date, @finished, @summary, @reportTime)", conn);
                command.Parameters.AddWithValue("name", name);
                command.Parameters.AddWithValue("date", date);
                command.Parameters.AddWithValue("finished", finished);
                command.Parameters.AddWithValue("summary", summary);
                // [1, 2] is stored as "1,2" and an empty list as "", matching what
                // GetImportantInfos parses.
                command.Parameters.AddWithValue("reportTime", String.Join(",", reportTime.Select(x => x.ToString()).ToArray()));

                int id = (int)command.ExecuteScalar();
                conn.Close();

                return id;
            }


            /// <summary>
            /// Returns false when no row has this id.
            /// </summary>
            public bool DelImportantInfo(int id)
            {
                using var conn = Database.GetConnection();
                conn.Open();
                SqlCommand command = new SqlCommand("delete from [ImportantInfo] where id=@id", conn);
                command.Parameters.AddWithValue("id", id);
                bool success = true;
                if (command.ExecuteNonQuery() <= 0)
                {
                    success = false;
                }
                conn.Close();
                return success;
            }


            public bool UpdateImportantInfo(int id, string field, string value)
            {
                using var conn = Database.GetConnection();
                conn.Open();

                // A column name cannot be a parameter, so it is spliced in brackets with any "]"
                // doubled to keep it one quoted identifier. A null field becomes "[]". The value
                // is bound as text, and SQL Server converts it to the column's type.
                SqlCommand command = new SqlCommand("UPDATE [ImportantInfo] SET [" + (field ?? "").Replace("]", "]]") + "]=@value WHERE [id]=@id", conn);
                command.Parameters.AddWithValue("value", value);
                command.Parameters.AddWithValue("id", id);
                bool success = true;
                if (command.ExecuteNonQuery() <= 0)
                {
                    success = false;
                }
                conn.Close();
                return success;
            }

            /// <summary>
            /// Unlike AddImportantInfo, this overload takes reportTime already joined and stores it
            /// verbatim. Callers must pass the comma-separated integer form, such as "1,2" or "",
            /// that GetImportantInfos can split.
            /// </summary>
            public bool UpdateImportantInfo(int id, string name, DateTime date, bool finished, string reportTime, string summary)
            {
                using var conn = Database.GetConnection();
                conn.Open();

                SqlCommand command = new SqlCommand("UPDATE [ImportantInfo] SET [name]=@name, [date]=@date, [finished]=@finished,[reportTime]=@reportTime, [summary]=@summary WHERE [id]=@id", conn);
                command.Parameters.AddWithValue("name", name);
                command.Parameters.AddWithValue("date", date);
                command.Parameters.AddWithValue("finished", finished);
                command.Parameters.AddWithValue("reportTime", reportTime);
                command.Parameters.AddWithValue("summary", summary);
                command.Parameters.AddWithValue("id", id);
                bool success = true;
                if (command.ExecuteNonQuery() <= 0)
                {
                    success = false;
                }
                conn.Close();
                return success;
            }


        }


        #endregion
    }
}
