/*
 * Backs the patrol web pages and the scheduled alert jobs. The query methods build view objects
 * from MaintainData.QueryService results or from ClimateInfoDAO and ImportantInfoDAO, filtering
 * and sorting rows in memory. The create, update and delete methods turn form values into one-row
 * records and report success from affected-row counts. CheckClimateInfo downloads the earthquake
 * and rainfall feeds with DowloadXMLFile, parses them with GetRecords, asks ControlMod for alerted
 * tunnels and emails their recipients, then either stores a ClimateInfo row or deletes the file.
 * CheckImportantInfo and CheckImportantInfo2 send reminder and tunnel emails, and CreateSqlCommand
 * is the shared filtered SELECT builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TSMS_API.API;
using System.Dynamic;
using Ionic.Zip;
using System.IO;
using System.Xml;
using System.Net;
using System.Data.SqlClient;
using System.Data.Common;
using TSMS_API.Web.Notification;
using System.Security.Cryptography;
using System.Net.Mail;
using TSMS_API.MaintainData;
using log4net;
using TSMS_API.Web;


namespace TSMS_API.Web.Patrol
{
    using QueryService = TSMS_API.MaintainData.QueryService;
    public partial class Service
    {

        /// <summary>
        /// Used only for the optional debug traces in QueryWebView1 and QueryWebView2.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(Service));

        // 階段
        public static List<KeyValuePair<int, string>> FindStages(bool query=true)
        {
            var stages = new List<KeyValuePair<int, string>>();
            // Id 0 is the all-stages filter choice. With query false, only stages 1 and 2 are
            // listed.
            if (query) stages.Add(new KeyValuePair<int, string>(0, "所有階段"));
            stages.Add(new KeyValuePair<int, string>(1, "施工階段"));
            stages.Add(new KeyValuePair<int, string>(2, "營運階段"));
            return stages;
        }

        #region repository


        // 2.1. 查詢隧道事件紀錄表

        public class WebView1
        {
            public List<EventLog> EventLogs { get; set; }

            /// <summary>
            /// CompareTo orders by Date, so List.Sort puts the earliest event first.
            /// </summary>
            public class EventLog : IComparable
            {
                public int EventId { get; set; }
                public int Tsid { get; set; }
                public string Year { get; set; }
                public string Event { get; set; }
                public List<string> Labels { get; set; }
                public List<string> Values { get; set; }
                public DateTime Date { get; set; }

                // new

                public static EventLogRecord Get(int tunnelId, int stageId, int structureId, List<string> values, int eventId=0)
                {
                    // Builds a one-row EventLogRecord from form values, which need at least six
                    // entries. values[0] goes to Data2, values[1] and values[2] are converted to
                    // dates for Data3 and Data4, and values[3] to values[5] fill Data5 to Data7.
                    // eventId stays 0 for a new event and carries the existing id for an update.
                    EventLogRecord row = new EventLogRecord();
                    EventLogRecord.Inner1 r = new EventLogRecord.Inner1()
                    {
                        event_id = eventId,
                        stage = stageId,
                        tid = tunnelId,
                        tsid = structureId,

                        Data2 = values[0],
                        Data3 = _VB.Conversions.ToDate(values[1]),
                        Data4 = _VB.Conversions.ToDate(values[2]),
                        Data5 = values[3],
                        Data6 = values[4],
                        Data7 = values[5]
                    };
                    row.Master.Rows.Add(r);
                    return row;
                }

                /// <summary>
                /// Takes the year from Data3 and builds Event from Data3's month and day plus
                /// Data5. For example, Data3 of 5 March with Data5 "crack" gives "3/5 - crack".
                /// </summary>
                public EventLog(List<string> headers, EventLogRecord.Inner1 row)
                {
                    this.EventId = row.event_id;
                    this.Tsid = row.tsid;
                    this.Year = row.Data3.Year.ToString();
                    this.Event = string.Format("{0}/{1} - {2}", row.Data3.Month, row.Data3.Day, row.Data5);
                    this.Labels = headers;
                    this.Values = new List<string>();
                    // Values lines up with headers position by position. The i-th header, counting
                    // from 1, reads the row attribute "_Data" + i, and a missing or null attribute
                    // becomes "", so Values never holds null.
                    int i = 1;
                    foreach (string label in headers)
                    {
                        object obj = Util.GetAttr(row, "_Data" + i.ToString());
                        if (obj != null) this.Values.Add(obj.ToString());
                        else this.Values.Add("");
                        i += 1;
                    }
                    this.Date = row.Data3;
                }

                public int CompareTo(Object obj)
                {
                    // Any other argument, including null, throws, so a list passed to Sort must
                    // hold only EventLog items.
                    if (obj is EventLog) return this.Date.CompareTo((obj as EventLog).Date);
                    else throw new ArgumentException("Object is not a EventLog");
                }

                /// <summary>
                /// Check if the Values contains the keyword.
                /// </summary>
                /// <param name="keyword"></param>
                /// <returns></returns>
                public bool Contains(string keyword)
                {
                    // A null or empty keyword matches every log. Otherwise the match is a
                    // case-sensitive substring test against each value.
                    if (!string.IsNullOrEmpty(keyword))
                    {
                        var query = this.Values.Where(
                            p => p.Contains(keyword)
                        );
                        return query.Any();
                    }
                    else
                    {
                        return true;
                    }


                }
            }

        }

        /// <summary>
        /// Loads every event log for the stage and tunnel, keeps those whose values contain
        /// keyword, and returns them oldest first.
        /// </summary>
        public static WebView1 QueryWebView1(int tunnelId, int stageId, String keyword=null, bool debug=true)
        {
            WebView1 result = new WebView1();
            EventLogRecord eventLogRecords = QueryService.QueryEventLogRecords(stageId, tunnelId);
            // debug defaults to true, so each call logs the QueryService call and its arguments
            // unless the caller passes false.
            if (debug)
            {
                logger.Debug(String.Format("\n{0}: {1}(stageId={2}, tunnelId={3})",
                    "WebView1.EventLog",
                    "TSMS_API.MaintainData.QueryService.QueryEventLogRecords",
                    stageId, 
                    tunnelId
                ));
            }
            List<WebView1.EventLog> eventLogs = new List<WebView1.EventLog>();
            foreach (EventLogRecord.Inner1 eventLog in eventLogRecords.Master.Rows)
            {
                WebView1.EventLog w = new WebView1.EventLog(eventLogRecords.Master.Headers, eventLog);
                if (w.Contains(keyword))
                    eventLogs.Add(w);
            }
            eventLogs.Sort();
            result.EventLogs = eventLogs;
            return result;
        }


        /// <summary>
        /// Add the event.
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <param name="stageId"></param>
        /// <param name="structureId"></param>
        /// <param name="values"></param>
        /// <returns>true: success</returns>
        public static bool CreateEventLog(int tunnelId, int stageId, int structureId, List<string> values)
        {
            EventLogRecord row = WebView1.EventLog.Get(tunnelId, stageId, structureId, values);
            // Any nonzero affected count counts as success.
            int affected = QueryService.NewEventLogRecords(row);
            return affected != 0;
        }

        /// <summary>
        /// Edit the event.
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <param name="stageId"></param>
        /// <param name="structureId"></param>
        /// <param name="values"></param>
        /// <returns>true: success</returns>
        public static bool UpdateEventLog(int eventId, int tunnelId, int stageId, int structureId, List<string> values)
        {
            // Builds the row the same way as creation, but eventId identifies the record to
            // overwrite.
            EventLogRecord row = WebView1.EventLog.Get(tunnelId, stageId, structureId, values, eventId);
            int affected = QueryService.UpdateEventLogRecords(row);
            return affected != 0;
        }

        /// <summary>
        /// Delete the event.
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns>true: success</returns>
        public static bool DeleteEventLog(int eventId)
        {
            int affected = QueryService.DeleteEventLogRecords(eventId);
            return affected != 0;
        }


        // 2.2. 查詢經常巡查紀錄表

        public class WebView2
        {
            /// <summary>
            /// Rows are ExpandoObjects so each one can carry the extra InspectId member added in
            /// QueryWebView2.
            /// </summary>
            public TableView<ExpandoObject> FrequentInspectRecords { get; set; }

            // new

            public static FrequentInspectRecord GetFrequentInspectRecord(int tunnelId, List<string> values, int inspectId=0)
            {
                // values needs at least 13 entries. values[0] must be a date and is rewritten as
                // yyyy/M/d, so 2021-03-05 becomes "2021/3/5", the format QueryWebView2 compares
                // against. values[5] and values[10] are optional dates and stay "" when empty.
                FrequentInspectRecord row = new FrequentInspectRecord();
                FrequentInspectRecord.Inner1 r = new FrequentInspectRecord.Inner1()
                {
                    inspect_id = inspectId,
                    tid = tunnelId,

                    Data1 = string.Format("{0:yyyy/M/d}", Convert.ToDateTime(values[0])),
                    Data2 = values[1],
                    Data3 = values[2],
                    Data4 = values[3],
                    Data5 = values[4],
                    Data6 = string.IsNullOrEmpty(values[5]) ? "" : string.Format("{0:yyyy/M/d}", Convert.ToDateTime(values[5])),
                    Data7 = values[6],
                    Data8 = values[7],
                    Data9 = values[8],
                    Data10 = values[9],
                    Data11 = string.IsNullOrEmpty(values[10]) ? "" : string.Format("{0:yyyy/M/d}", Convert.ToDateTime(values[10])),
                    Data12 = values[11],
                    Data13 = values[12]
                };
                row.Master.Rows.Add(r);
                return row;
            }

        }

        /// <summary>
        /// Filters are combined with AND, and each one is skipped when its argument is null. The
        /// rows that pass are sorted by Data12.
        /// </summary>
        public static WebView2 QueryWebView2(int tunnelId, String _fixed=null, DateTime? inspectDate=null, String keyword=null, bool debug=true)
        {
            WebView2 result = new WebView2();
            FrequentInspectRecord record = QueryService.QueryFrequentInspectRecords(tunnelId);
            if (debug)
            {
                logger.Debug(String.Format("\n{0}: {1}(tunnelId={2})",
                    "WebView2.FrequentInspectRecords",
                    "TSMS_API.MaintainData.QueryService.QueryFrequentInspectRecords",
                    tunnelId
                ));
            }
            // A missing record is reported as DataNotExistException rather than as an empty view.
            if (_VB.Information.IsNothing(record)) throw new QueryService.DataNotExistException();

            // tv holds the same rows as generic objects. The loop below indexes tv.Rows by
            // position, so it relies on tv.Rows matching record.Master.Rows in count and order.
            TableView<ExpandoObject> tv = Util.ToGenericTableView(record.Master);
            result.FrequentInspectRecords = new TableView<ExpandoObject>();
            result.FrequentInspectRecords.Headers = tv.Headers;
            result.FrequentInspectRecords.Rows = new List<ExpandoObject>();

            int i = 0;
            foreach (FrequentInspectRecord.Inner1 r in record.Master.Rows)
            {
                bool show = true;
                // A blank Data12 always passes. Otherwise the trimmed value must equal _fixed
                // exactly, so with _fixed "Y", both " Y " and "" pass and "N" fails.
                if (_fixed != null) show = string.IsNullOrEmpty(r.Data12) || r.Data12.Trim().Equals(_fixed);
                // This is a text comparison, which works because Data1 is saved as yyyy/M/d: 5
                // March 2021 matches only "2021/3/5".
                if (inspectDate.HasValue) show = show && r.Data1.Equals(String.Format("{0:yyyy/M/d}", inspectDate.GetValueOrDefault()));
                if (keyword != null) show = show && r.Data4.Contains(keyword);
                if (show)
                {
                    // The row shown is tv's own ExpandoObject, extended with the InspectId that
                    // UpdateFrequentInspectRecord and DeleteFrequentInspectRecord take.
                    dynamic row = tv.Rows[i];
                    row.InspectId = r.inspect_id;
                    result.FrequentInspectRecords.Rows.Add(row);
                }
                // i advances for every source row, shown or not, so it stays aligned with tv.Rows.
                i++;
            }
            result.FrequentInspectRecords.Rows.Sort(
                new FrequentInspectRecordComparer()
            );
            return result;
        }

        public class FrequentInspectRecordComparer : IComparer<ExpandoObject>
        {
            /// <summary>
            /// Comparing b to a and then flipping the sign gives ascending order by Data12 under
            /// the current culture, with null before "" and "" before any text. List.Sort is not
            /// stable, so rows with equal Data12 may change places.
            /// </summary>
            public int Compare(ExpandoObject x, ExpandoObject y)
            {
                dynamic a = x, b = y;
                int delta = String.Compare(b.Data12, a.Data12);
                if (delta < 0) return 1;
                else if (delta > 0) return -1;
                else return 0;
            }
        }


        /// <summary>
        /// Edit the frequent inspect record.
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <param name="values">
        /// inspectionDate  weather  maintenanceStandardViolation  violationDescription  
        /// violationImageId  lastInspectionDate  inspectionPerson  inspectionPersonCompany
        /// fixerCompany  lastFixDate  isNormal  file noFileChanged
        /// </param>
        /// <returns>true: success</returns>
        public static bool UpdateFrequentInspectRecord(int inspectId, int tunnelId, List<string> values)
        {
            // Rebuilds the whole row from values, in the layout GetFrequentInspectRecord requires,
            // and overwrites the record with inspectId. Any nonzero affected count is success.
            FrequentInspectRecord row = WebView2.GetFrequentInspectRecord(tunnelId, values, inspectId);
            int affected = QueryService.UpdateFrequentInspectRecords(row);
            return affected != 0;
        }

        /// <summary>
        /// Delete the frequent inspect record.
        /// </summary>
        /// <param name="inspectId"></param>
        /// <returns>true: success</returns>
        public static bool DeleteFrequentInspectRecord(int inspectId)
        {
            int affected = QueryService.DeleteFrequentInspectRecords(inspectId);
            return affected != 0;
        }

        /// <summary>
        /// importFrequentInspect
        /// </summary>
        /// <param name="file"></param>
        /// <returns>true: success</returns>
        public static bool ImportFrequentInspectRecord(String file)
        {
            // Here only exactly one affected row counts as success, while the other edit methods
            // accept any nonzero count.
            int affected = QueryService.importFrequentInspect(file);
            return affected == 1;
        }


        // 2.3. 查詢氣候資訊

        public static WebView3 QueryWebView3(List<KeyValuePair<string, object>> conditions)
        {
            // conditions use the CreateSqlCommand key format, such as ("type=", value). An empty
            // list returns every ClimateInfo row.
            WebView3 result = new WebView3();
            var db = new ClimateInfoDAO();
            result.ClimateInfoRecords = db.GetClimateInfos(conditions);
            return result;
        }

        public class WebView3
        {
            public List<ClimateInfo> ClimateInfoRecords { get; set; }
        }


        // 2.4. 查詢重要記事

        public static WebView4 QueryWebView4(List<KeyValuePair<string, object>> conditions)
        {
            // Each returned item carries its notification recipients, which GetImportantInfos
            // fetches row by row.
            WebView4 result = new WebView4();
            var db = new ImportantInfoDAO();
            result.ImportantInfos = db.GetImportantInfos(conditions);
            return result;
        }

        public class WebView4
        {
            public List<ImportantInfo> ImportantInfos { get; set; }
        }


        // schemaID列表查詢

        public static List<KeyValuePair<int, string>> FindSchemaListInfo()
        {
            return API.Service.FindSchemaListInfo("StaticMapType");
        }

        #endregion

        // Main

        private static SqlCommand CreateSqlCommand(SqlConnection conn, string tableName, List<KeyValuePair<string, object>> conditions)
        {
            // The table name is bracketed, and each key is pasted as-is followed by its parameter
            // name, so a key must end with its comparison operator. For example, [("finished=",
            // false), ("id=", 3)] gives "SELECT * FROM [ImportantInfo] WHERE finished=@parameter0
            // AND id=@parameter1". An empty list adds no WHERE and returns every row.
            string sql = "SELECT * FROM [" + tableName + "]";
            for (int i = 0; i < conditions.Count; i++)
            {
                if (i == 0) sql += " WHERE ";
                sql += conditions[i].Key + "@parameter" + Convert.ToString(i);

                if (i != conditions.Count - 1)
                    sql += " AND ";
            }

            SqlCommand cmd = new SqlCommand(sql, conn);

            // Parameter names reuse the indices of the first loop, so key i always binds to value
            // i. AddWithValue infers the SQL type from each value.
            for (int i = 0; i < conditions.Count; i++)
            {
                cmd.Parameters.AddWithValue("parameter" + Convert.ToString(i), conditions[i].Value);
            }

            return cmd;
            
        }

 
        /// <summary>
        /// Runs the earthquake check and then the rainfall check. Each downloads its own file and
        /// decides on its own whether to store a ClimateInfo row. There is no exception handling,
        /// so a failed download, parse or email in the earthquake step stops the method before the
        /// rainfall step runs.
        /// </summary>
        public static void CheckClimateInfo()
        {
            var notificationDb = new NotificationDAO();
            var notificationSettingsDb = new NotificationSettingsDAO();

            string authorizationkey = "YOUR-CWB-AUTHORIZATION-KEY";
            var climateInfoDb = new ClimateInfoDAO();
            string workDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Files go to static/xml under the application base directory, which must already
            // exist for the download to succeed.
            string directory = Path.Combine(workDirectory, "static", "xml");

            // CheckEarthquakeWeather
            int dataType = 1;
            var earthquakeXml = DowloadXMLFile(dataType, authorizationkey, directory);

            // Produces one Record per station listed in the earthquake report.
            Records earthquakeRecords = GetRecords(earthquakeXml, dataType);
            foreach (Record record in earthquakeRecords._Records)
            {
                // A null result means this station's reading alerts no tunnel. Otherwise each pair
                // holds a tunnel id and the message text to send.
                List<KeyValuePair<int, string>> alertedTunnels = ControlMod.Service.AlertTunByWeather(record.StationName, record.StationCode, record.WeatherValue, record.AlertTime, record.Content, record.DataType);         //在這裡於判斷地震預警
                if (alertedTunnels != null)
                {
                    // One alerting station is enough to mark the whole batch for storage.
                    earthquakeRecords.EnableInspection = true;
                    foreach (var alertedTunnel in alertedTunnels)
                    {
                        string tunnelSubject = "重要氣候資訊通知";
                        string tunnelContent = alertedTunnel.Value + "\n本資訊係由國道隧道維護管理系統自動發送通知，無須回覆!";

                        // Recipients come from the tunnel's notification list, and the
                        // notification settings are fetched again for every send.
                        Email.SendEmails(notificationDb.GetNotificationsWithTunnelId(1, 3, alertedTunnel.Key), notificationSettingsDb.GetNotificationSettings(), tunnelSubject, tunnelContent);

                        // The sets keep each tunnel once even when several stations alert it, but
                        // each alert still sends its own email.
                        earthquakeRecords.NotifiedTunnels.Add(alertedTunnel.Key);
                        earthquakeRecords.NotifiedEmails.Add(alertedTunnel.Value);

                    }
                }
            }

            // 有預警則寫入ClimateInfo。沒有則刪除xml。
            if (earthquakeRecords.EnableInspection)
            {
                // The XML file is kept, and its path is stored in the row's filename column.
                climateInfoDb.AddClimateInfo(earthquakeRecords.Time, "地震", earthquakeRecords.Summary, earthquakeRecords.Filename, earthquakeRecords.EnableInspection, earthquakeRecords.NotifiedTunnels, earthquakeRecords.NotifiedEmails);
            }
            else
            {
                // With no alert the downloaded file is removed, so files without a ClimateInfo row
                // do not pile up in the directory.
                File.Delete(earthquakeXml);
            }


            // CheckRainWeather
            dataType = 2;
            var rainXml = DowloadXMLFile(dataType, authorizationkey, directory);
            Records rainRecords = GetRecords(rainXml, dataType);
            foreach (Record record in rainRecords._Records)
            {
                //在這裡於判斷降雨預警
                List<KeyValuePair<int, string>> alertedTunnels = ControlMod.Service.AlertTunByWeather(record.StationName, record.StationCode, record.WeatherValue, record.AlertTime, record.Content, record.DataType);
                if (alertedTunnels != null)
                {
                    rainRecords.EnableInspection = true;
                    foreach (var alertedTunnel in alertedTunnels)
                    {
                         
                        string tunnelSubject = "重要氣候資訊通知";
                        // The rainfall message is sent exactly as returned, without the
                        // automatic-notice footer that earthquake emails get.
                        string tunnelContent = alertedTunnel.Value;

                        Email.SendEmails(notificationDb.GetNotificationsWithTunnelId(1, 3, alertedTunnel.Key), notificationSettingsDb.GetNotificationSettings(), tunnelSubject, tunnelContent);

                        rainRecords.NotifiedTunnels.Add(alertedTunnel.Key);
                        rainRecords.NotifiedEmails.Add(alertedTunnel.Value);

                    }
                }
            }

            // 有預警則寫入ClimateInfo。沒有則刪除xml。
            if (rainRecords.EnableInspection)
            {
                climateInfoDb.AddClimateInfo(rainRecords.Time, "雨量", rainRecords.Summary, rainRecords.Filename, rainRecords.EnableInspection, rainRecords.NotifiedTunnels, rainRecords.NotifiedEmails);
            }
            else
            {
                File.Delete(rainXml);
            }
        }


        /// <summary>
        /// Sends reminders for unfinished important items whose date is a whole number of weeks
        /// away. currentTime is the count of days from today to Date, and each ReportTime entry is
        /// a number of weeks. With Date 14 days ahead and ReportTime [1, 2], 2 × 7 = 14 matches and
        /// one email goes out. The match must fall exactly on the run day, so the job must run
        /// daily for no reminder to be missed.
        /// </summary>
        public static void CheckImportantInfo()
        {
            var notificationDb = new NotificationDAO();
            var notificationSettingsDb = new NotificationSettingsDAO();
            var importantInfoDb = new ImportantInfoDAO();

            // select * from ImportantInfo where finished = false
            List<KeyValuePair<string, object>> conditions = new List<KeyValuePair<string, object>>();
            conditions.Add(new KeyValuePair<string, object>("finished=", false));
            List<ImportantInfo> importantInfos = importantInfoDb.GetImportantInfos(conditions);

            foreach (var importantInfo in importantInfos)
            {
                // TimeSpan.Days truncates, so a Date 14 days and 6 hours after midnight today
                // still counts as 14. Past dates give negative counts.
                int currentTime = importantInfo.Date.Subtract(DateTime.Today).Days;

                foreach (var time in importantInfo.ReportTime)
                {
                    if (time * 7 == currentTime)
                    {
                        string subject = "「" + importantInfo.Name + "」重要記事提醒";
                        string content = importantInfo.Summary;

                        Email.SendEmails(importantInfo.NotificationList, notificationSettingsDb.GetNotificationSettings(), subject, content);
                        // break limits each item to one email per run, even if ReportTime repeats
                        // a value.
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// Sends the reminder for one item at once, ignoring ReportTime and Finished. An unknown id
        /// sends nothing.
        /// </summary>
        public static void SendTestEmailsByImportantInfo(int importantInfoId)
        {
            var notificationDb = new NotificationDAO();
            var notificationSettingsDb = new NotificationSettingsDAO();
            var importantInfoDb = new ImportantInfoDAO();

            List<KeyValuePair<string, object>> conditions = new List<KeyValuePair<string, object>>();
            conditions.Add(new KeyValuePair<string, object>("id=", importantInfoId));
            List<ImportantInfo> importantInfos = importantInfoDb.GetImportantInfos(conditions);


            foreach (var importantInfo in importantInfos)
            {
                string subject = "「" + importantInfo.Name + "」重要記事提醒";
                string content = importantInfo.Summary;

                Email.SendEmails(importantInfo.NotificationList, notificationSettingsDb.GetNotificationSettings(), subject, content);
            }
        }


        /// <summary>
        /// Emails every tunnel returned by AlertTunByInjureInfo. It returns the prefix text
        /// followed by the tunnels' names joined with "、", or only the prefix when no tunnel is
        /// returned.
        /// </summary>
        public static string CheckImportantInfo2()
        {
            var notificationDb = new NotificationDAO();
            var notificationSettingsDb = new NotificationSettingsDAO();
            string result = "通知隧道：";
            bool first = true;
            List<KeyValuePair<int, string>> alertedTunnels = ControlMod.Service.AlertTunByInjureInfo();
            foreach (var alertedTunnel in alertedTunnels)
            {
                string tunnelSubject = "隧道襯砌異狀統計資料";
                string tunnelContent = alertedTunnel.Value + "\n本資訊係由國道隧道維護管理系統自動發送通知，無須回覆!";
                // first keeps the separator off the first name, so tunnels A and B give the prefix
                // plus "A、B".
                if (first)
                {
                    result = result +API.Service.GetTunNameByTunid(alertedTunnel.Key);
                    first = false;
                }
                
                else
                {
                    result = result + "、" + API.Service.GetTunNameByTunid(alertedTunnel.Key);
                }

                Email.SendEmails(notificationDb.GetNotificationsWithTunnelId(1, 4, alertedTunnel.Key), notificationSettingsDb.GetNotificationSettings(), tunnelSubject, tunnelContent);


            }

            return result;
        }


        /// <summary>
        /// Retrieve record fields from weather station xml.
        /// </summary>
        /// <param name="xml">weather station xml path</param>
        /// <returns></returns>
        public static Records GetRecords(string xml , int dataType)
        {
            // With no resolver, external DTDs and entities referenced by the downloaded file are
            // not fetched.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xml);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // Every XPath below uses prefix a for the feed's namespace, because an unprefixed path
            // would not match the namespaced elements.
            nsmgr.AddNamespace("a", "urn:cwb:gov:tw:cwbcommon:0.1");
            Records r = new Records();
            // 地震
            if (dataType == 1)
            {
                // Both nodes must exist, or reading InnerText on a null node throws. The time must
                // end in the literal "+08:00", which ParseExact matches as text. The result is a
                // DateTime of unspecified kind that holds the clock time as written.
                string content = doc.SelectSingleNode("/a:cwbopendata/a:dataset/a:earthquake/a:reportContent", nsmgr).InnerText;
                DateTime alertTime = DateTime.ParseExact(doc.SelectSingleNode("/a:cwbopendata/a:dataset/a:earthquake/a:earthquakeInfo/a:originTime", nsmgr).InnerText, "yyyy-MM-ddTHH:mm:ss+08:00", System.Globalization.CultureInfo.InvariantCulture);
                r.Filename = xml;
                r.DataType = dataType;
                r.Time = alertTime;
                r.Summary = content;
                r.NotifiedTunnels = new HashSet<int>();
                r.NotifiedEmails = new HashSet<string>();                
                r._Records = new List<Record>();

                // Each station gets its own Record sharing the report's content and time.
                // stationIntensity must be an integer string, or Convert.ToInt32 throws.
                foreach (XmlNode xn in doc.SelectNodes("/a:cwbopendata/a:dataset/a:earthquake/a:intensity/a:shakingArea/a:eqStation", nsmgr))
                {
                    Record wr = new Record();
                    wr.DataType = dataType;
                    wr.Content = content;
                    wr.AlertTime = alertTime;
                    wr.StationName = xn.SelectSingleNode("a:stationName", nsmgr).InnerText;
                    wr.StationCode = xn.SelectSingleNode("a:stationCode", nsmgr).InnerText;
                    wr.WeatherValue = Convert.ToInt32(xn.SelectSingleNode("a:stationIntensity", nsmgr).InnerText);
                    r._Records.Add(wr);
                }
                return r;

            }
            // 雨量
            else
            {
                // Rainfall batches use this fixed summary for every record. Time is the moment of
                // parsing, not a time taken from the feed.
                string content = "。";

                r.Filename = xml;
                r.DataType = dataType;
                r.Time = DateTime.Now;
                r.Summary = content;
                r.NotifiedTunnels = new HashSet<int>();
                r.NotifiedEmails = new HashSet<string>();
                r._Records = new List<Record>();

                foreach (XmlNode xn in doc.SelectNodes("/a:cwbopendata/a:location", nsmgr))
                {
                    Record wr = new Record();
                    wr.DataType = dataType;
                    wr.Content = content;
                    wr.StationName = xn.SelectSingleNode("a:locationName", nsmgr).InnerText;
                    wr.StationCode = xn.SelectSingleNode("a:stationId", nsmgr).InnerText;
                    // Each location has its own observation time, in the same fixed +08:00 form as
                    // the earthquake time.
                    wr.AlertTime = DateTime.ParseExact(xn.SelectSingleNode("a:time/a:obsTime", nsmgr).InnerText, "yyyy-MM-ddTHH:mm:ss+08:00", System.Globalization.CultureInfo.InvariantCulture);
                    foreach (XmlNode node in xn.SelectNodes("a:weatherElement", nsmgr))
                    {
                        string elementName = node.SelectSingleNode("a:elementName", nsmgr).InnerText;
                        // The value is parsed for every element before the name check, so any
                        // value that is not a number throws. It is then truncated toward zero, so
                        // "12.7" becomes 12.
                        int value = (int)Convert.ToDouble(node.SelectSingleNode("a:elementValue/a:value", nsmgr).InnerText);
                        // Only HOUR_24 is kept. A location without it keeps WeatherValue 0, and if
                        // it appears more than once the last one wins.
                        if (elementName.Equals("HOUR_24"))
                        {
                            wr.WeatherValue = value;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    r._Records.Add(wr);
                }
                return r;
            }

        }

        /// <summary>
        /// Writes to directory, which must already exist, and returns the path of the saved XML.
        /// Names carry a timestamp to the second, so two runs within the same second overwrite each
        /// other's file. The earthquake feed arrives as a zip and is unpacked; rainfall is saved as
        /// XML directly.
        /// </summary>
        public static string DowloadXMLFile(int dataType, string authorizationkey, string directory)
        {
            string fileName ="";
            string time = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            // Both feeds use this base URL from settings plus the key; only the dataid parameter
            // differs.
            string url = API.Settings.Instance.OpenDataUrl + "?authorizationkey=" + authorizationkey;


            if (dataType == 1) // 地震
            {
                fileName = Path.Combine(directory, time + "_earthquake.xml");
                // The zip is always downloaded to the same name and is deleted after unpacking.
                string zipPath = Path.Combine(directory, "temp.zip");
                string earthquakeUrl = url + "&dataid=E-A0015-001";

                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(earthquakeUrl, zipPath);
                }
                // The first zip entry is written out under fileName's name.
                UnSingleZipFile(zipPath, fileName);
                File.Delete(zipPath);
            }
            else // 雨量
            {
                fileName = Path.Combine(directory, time + "_rain.xml");
                string rainUrl = url + "&dataid=O-A0002-001";
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(rainUrl, fileName);
                }
            }
            return fileName;
        }



        /// <summary>
        /// 解壓縮
        /// </summary>
        /// <param name="path"></param>
        /// <param name="filename"></param>
        public static void UnSingleZipFile(string path, string filename)
        {
            // Extraction goes to the zip's own directory, not to filename's directory, so callers
            // keep both in one folder, as DowloadXMLFile does.
            string directory = Path.GetDirectoryName(path);
            string entryName = Path.GetFileName(filename);
            using (var zip = Ionic.Zip.ZipFile.Read(path))
            {
                // Only the first entry is used, and an empty archive makes ElementAt throw.
                // Renaming the entry makes it land under filename's name, silently overwriting any
                // existing file.
                ZipEntry e = zip.Entries.ElementAt(0);
                e.FileName = entryName;
                e.Extract(directory, ExtractExistingFileAction.OverwriteSilently);
            }

        }
    }
}
