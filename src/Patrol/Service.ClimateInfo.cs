/*
 * Reads and writes rows of the ClimateInfo table. The tunnel id and email collections are each
 * stored as one comma-joined text column: AddClimateInfo joins them and GetClimateInfos splits
 * them back, with an empty string meaning an empty collection. Reads use the shared
 * CreateSqlCommand filter builder, and each method opens and disposes its own connection.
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
        /// One stored alert. Type is a label such as the earthquake or rainfall one passed by
        /// CheckClimateInfo, Filename is the path of the kept source XML, and the two collections
        /// are read back from comma-joined text columns.
        /// </summary>
        public class ClimateInfo
        {
            public int Id { get; set; }
            public string Type { get; set; }
            public DateTime Time { get; set; }
            public string Summary { get; set; }
            public string Filename { get; set; }
            public bool EnableInspection { get; set; }
            /// <summary>
            /// Order follows the stored text, and repeated ids survive here, unlike in the HashSet
            /// passed to AddClimateInfo.
            /// </summary>
            public List<int> TunnelIdList { get; set; }
            public HashSet<String> EmailList { get; set; }

            public ClimateInfo(int id, string type, string summary, DateTime time, string filename, bool enableInspection, List<int> tunnelIdList, HashSet<String> emailList)
            {
                Id = id;
                Type = type;
                Time = time;
                Summary = summary;
                Filename = filename;
                EnableInspection = enableInspection;
                TunnelIdList = tunnelIdList;
                EmailList = emailList;              
            }
        }

        #endregion


        #region DAO

        public class ClimateInfoDAO
        {
            /// <summary>
            /// Runs a SELECT built by CreateSqlCommand, so each condition key must carry its own
            /// comparison operator, for example "type=". An empty list returns every row. Every
            /// column read is cast directly, so each must be non-NULL.
            /// </summary>
            public List<ClimateInfo> GetClimateInfos(List<KeyValuePair<string, object>> conditions)
            {
                List<ClimateInfo> climateInfos = new List<ClimateInfo>();
                using var conn = Database.GetConnection();
                conn.Open();
                SqlCommand command = CreateSqlCommand(conn, "ClimateInfo", conditions);
                using DbDataReader r = command.ExecuteReader();
                while (r.Read())
                {
                    List<int> tunnelIdList;
                    // An empty string means no tunnels; otherwise "3,7" becomes [3, 7]. Every
                    // piece must parse as an integer, so a trailing comma such as "3," makes
                    // Convert.ToInt32 throw on the empty piece.
                    if (((string)r["tunnelIdList"]).Equals(""))
                        tunnelIdList = new List<int>();
                    else
                        tunnelIdList = ((string)r["tunnelIdList"]).Split(',').Select(x => Convert.ToInt32(x)).ToList<int>();

                    HashSet<String> emailList;
                    if (((string)r["EmailList"]).Equals(""))
                    {
                        emailList = new HashSet<String>();
                    }
                    else
                    {
                        // Splitting "a,b,a" yields a set of two entries, so repeated entries
                        // collapse and the stored order is not kept.
                        string[] ss = ((string)r["EmailList"]).Split(',');
                        emailList = new HashSet<String>(ss);
                    }

                    ClimateInfo climateInfo = new ClimateInfo(
                        (Int32)r["id"],
                        (String)r["type"],
                        (String)r["summary"],
                        (DateTime)r["time"],
                        (String)r["filename"],
                        (bool)r["enableInspection"],
                        tunnelIdList,
                        emailList

                    );
                    climateInfos.Add(climateInfo);
                }
                r.Close();
                conn.Close();
                return climateInfos;
            }



            /// <summary>
            /// Returns true when the INSERT reports at least one affected row. Set entries must not
            /// contain commas, because GetClimateInfos splits on them.
            /// </summary>
            public bool AddClimateInfo(DateTime time, string type, string summary, string filename, bool enableInspection, HashSet<int> tunnelIdList, HashSet<String> emailList)
            {
                using var conn = Database.GetConnection();
                conn.Open();
                SqlCommand command = new SqlCommand("INSERT INTO [ClimateInfo] (time, type, summary, filename, enableInspection, tunnelIdList, emailList) VALUES (@time, @type, @summary, @filename, @enableInspection, @tunnelIdList, @emailList)", conn);
                command.Parameters.AddWithValue("time", time);
                command.Parameters.AddWithValue("type", type);
                command.Parameters.AddWithValue("summary", summary);
                command.Parameters.AddWithValue("filename", filename);
                command.Parameters.AddWithValue("enableInspection", enableInspection);
                // The set {3, 7} is stored as "3,7". An empty set is stored as "", which
                // GetClimateInfos reads back as an empty list.
                command.Parameters.AddWithValue("tunnelIdList", String.Join(",", tunnelIdList.Select(x => x.ToString()).ToArray()));
                command.Parameters.AddWithValue("emailList", String.Join(",", emailList));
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
