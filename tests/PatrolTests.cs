/*
 * Tests the patrol service against the test database: event logs, frequent inspection records,
 * climate and important-info records, and the scheduled checks that send mail. Data goes in with
 * raw SQL or through the service, then is read back through QueryWebView methods whose filters
 * take conditions keyed by column and operator, such as "type=". Mail tests start an SmtpSink
 * through Mail. The climate check also reads XML feeds from an OpenDataServer serving the files
 * under Feeds, so its expected values come from those files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stubs;
using Xunit;
using Patrol = TSMS_API.Web.Patrol.Service;
using Conditions = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>;

namespace TSMS_API.Tests
{
    public class PatrolTests : DbTest
    {
        /// <summary>
        /// Directory of sample feed files, read directly by GetRecords and served by
        /// OpenDataServer.
        /// </summary>
        private static readonly string Feeds = Path.Combine(AppContext.BaseDirectory, "data", "patrol");

        /// <summary>
        /// The caller owns the sink and must dispose it; the settings rows point the mail sender at
        /// its local port.
        /// </summary>
        private SmtpSink Mail()
        {
            var sink = new SmtpSink(Path.Combine(Dir, "mail"));
            Sql($"INSERT INTO NotificationSettings VALUES ('mailFrom','tsms@example.com'),('mailPwd','pw'),('serverAddress','127.0.0.1'),('serverPort','{sink.Port}'),('enableSSL','false'),('senderName','TSMS')");
            return sink;
        }

        /// <summary>
        /// Tunnel ids 1 to 3 are what the imports and threshold checks resolve against.
        /// </summary>
        private void Tunnels() => Sql("INSERT INTO Tunnel (id, sectionid, name) VALUES (1, 1, '雪山隧道'), (2, 1, '彭山隧道'), (3, 1, '新澳隧道')");

        /// <summary>
        /// By position, the event columns are id, stage, tunnel, structure, type, start, end,
        /// title, description and handling. Events 2 and 3 use structure 2, and event 4 is in
        /// tunnel 2.
        /// </summary>
        private void EventLogs() => Sql("INSERT INTO TunStructure (id, tid, name) VALUES (1, 1, '北上線'), (2, 1, '南下線');" +
            "INSERT INTO EventLog VALUES (1, 2, 1, 1, '災害', '2023-05-07 00:00:00', '2023-05-08 00:00:00', '落石', '邊坡落石', '已清除')," +
            "(2, 1, 1, 2, '施工', '2021-01-02 00:00:00', '2021-01-03 00:00:00', '湧水', '開挖面湧水', '灌漿止水')," +
            "(3, 2, 1, 2, '事故', '2024-02-01 00:00:00', NULL, '車禍', '追撞', '拖吊'), (4, 2, 2, 3, '事故', '2024-03-01 00:00:00', NULL, '火災', '', '')");

        /// <summary>
        /// Returns the ids of the events QueryWebView1 lists, in its order.
        /// </summary>
        private static int[] Events(int tunnelId, int stageId, string keyword = null) =>
            Patrol.QueryWebView1(tunnelId, stageId, keyword).EventLogs.Select(e => e.EventId).ToArray();

        /// <summary>
        /// Values for a new event: type, start and end dates in slash form, title, description and
        /// handling.
        /// </summary>
        private static readonly List<string> Event = new List<string> { "災害", "2023/6/1", "2023/6/2", "坍方", "仰拱隆起", "封閉車道" };

        [Fact]
        public void StagesAndStaticMapTypesAreListed()
        {
            // Key 0 is offered by default as the all-stages choice; passing false leaves only the
            // two stage names.
            Assert.Equal(new[] { 0, 1, 2 }, Patrol.FindStages().Select(s => s.Key));
            Assert.Equal(new[] { "施工階段", "營運階段" }, Patrol.FindStages(false).Select(s => s.Value));
            // Only the StaticMapType rows are listed, ordered by id, although they were inserted
            // out of order.
            Sql("INSERT INTO SchemaList VALUES ('StaticMapType', 2, '平面圖'), ('StaticMapType', 1, '位置圖'), ('ttype', 1, '公路隧道')");
            Assert.Equal(new[] { "1:位置圖", "2:平面圖" }, Patrol.FindSchemaListInfo().Select(s => s.Key + ":" + s.Value));
        }

        [Fact]
        public void QueryWebView1ListsTheEventLogsOldestFirst()
        {
            EventLogs();
            var logs = Patrol.QueryWebView1(1, 0).EventLogs;
            // Events are ordered by start time, so the oldest, event 2, comes first.
            Assert.Equal(new[] { 2, 1, 3 }, logs.Select(e => e.EventId));
            // The event text is month/day without padding, a dash and the title; Tsid is the
            // structure id.
            Assert.Equal(("2021", "1/2 - 湧水", 2), (logs[0].Year, logs[0].Event, logs[0].Tsid));
            Assert.Equal(("結構物", "處理情形", 7), (logs[0].Labels[0], logs[0].Labels[6], logs[0].Values.Count));
            // Indexes 2 and 3, the start and end times, are skipped because their text form is not
            // compared here; index 0 is the structure name looked up from TunStructure.
            Assert.Equal(new[] { "南下線", "施工", "湧水", "開挖面湧水", "灌漿止水" }, logs[0].Values.Where((v, i) => i != 2 && i != 3));
        }

        [Fact]
        public void QueryWebView1FiltersByTunnelStageAndKeyword()
        {
            EventLogs();
            // Stage 2 in tunnel 1 keeps events 1 and 3.
            Assert.Equal(new[] { 1, 3 }, Events(1, 2));
            Assert.Equal(new[] { 4 }, Events(2, 0));
            // The keyword matches the title of event 1.
            Assert.Equal(new[] { 1 }, Events(1, 0, "落石"));
            // The keyword also matches structure names, so both events on structure 2 are found.
            Assert.Equal(new[] { 2, 3 }, Events(1, 0, "南下"));
            // Filters combine: event 1 matches the keyword but belongs to stage 2.
            Assert.Empty(Events(1, 1, "落石"));
            // An unknown tunnel gives an empty list, unlike QueryWebView2, which throws.
            Assert.Empty(Events(9, 0));
        }

        [Fact]
        public void CreateEventLogAddsTheEvent()
        {
            Sql("INSERT INTO TunStructure (id, tid, name) VALUES (1, 1, '北上線')");
            // The arguments are tunnel, stage and structure; the stored event is read back under
            // stage 2.
            Assert.True(Patrol.CreateEventLog(1, 2, 1, Event));
            var log = Assert.Single(Patrol.QueryWebView1(1, 2).EventLogs);
            Assert.Equal(("2023", "6/1 - 坍方", 1), (log.Year, log.Event, log.Tsid));
            Assert.Equal(new[] { "北上線", "災害", "坍方", "仰拱隆起", "封閉車道" }, log.Values.Where((v, i) => i != 2 && i != 3));
            // Only the start of the end-time text is checked, since a time part may follow it.
            Assert.StartsWith("2023/6/2", log.Values[3]);
        }

        [Fact]
        public void UpdateEventLogRewritesTheEvent()
        {
            EventLogs();
            // Event 3 moves to stage 1 of tunnel 1 and takes the new values; its new start time
            // sorts it after event 2.
            Assert.True(Patrol.UpdateEventLog(3, 1, 1, 1, Event));
            Assert.Equal(new[] { 2, 3 }, Events(1, 1));
            Assert.Equal("6/1 - 坍方", Patrol.QueryWebView1(1, 1).EventLogs[1].Event);
            // An unknown id updates nothing and returns false.
            Assert.False(Patrol.UpdateEventLog(99, 1, 1, 1, Event));
        }

        [Fact]
        public void DeleteEventLogRemovesTheEvent()
        {
            EventLogs();
            Assert.True(Patrol.DeleteEventLog(1));
            Assert.Equal(new[] { 2, 3 }, Events(1, 0));
            // A second delete finds nothing and returns false.
            Assert.False(Patrol.DeleteEventLog(1));
        }

        /// <summary>
        /// isnormal is N, Y or NULL; rows 1 and 3 share a date, and row 4 belongs to tunnel 2.
        /// </summary>
        private void Inspections() => Sql("INSERT INTO FrequentInspect (id, tid, inspectdate, weather, description, inspector, isnormal) VALUES " +
            "(1, 1, '2024/3/5', '晴', '排水溝阻塞', '王小明', 'N'), (2, 1, '2024/3/12', '雨', '照明故障', '李大華', 'Y'), (3, 1, '2024/3/5', '晴', '路面積水', '王小明', NULL)," +
            "(4, 2, '2024/3/5', '晴', '排水溝阻塞', '陳一', 'N')");

        /// <summary>
        /// Ids of the inspections QueryWebView2 lists, boxed so they compare equal to the expected
        /// object arrays.
        /// </summary>
        private static object[] Inspected(int tunnelId, string _fixed = null, DateTime? date = null, string keyword = null) =>
            Patrol.QueryWebView2(tunnelId, _fixed, date, keyword).FrequentInspectRecords.Rows.Select(r => (object)((dynamic)r).InspectId).ToArray();

        [Fact]
        public void QueryWebView2ListsTheInspectionsSortedByTheirState()
        {
            Inspections();
            // Rows sort by state: the NULL-state row 3 first, then N, then Y.
            var view = Patrol.QueryWebView2(1).FrequentInspectRecords;
            Assert.Equal(13, view.Headers.Count);
            Assert.Equal(("巡查日期", "是否正常"), (view.Headers[0], view.Headers[11]));
            dynamic first = view.Rows[0], last = view.Rows[2];
            // Dates show unpadded, and a NULL state shows as an empty string.
            Assert.Equal((3, "2024/3/5", "路面積水", "王小明", ""), ((int)first.InspectId, (string)first.Data1, (string)first.Data4, (string)first.Data7, (string)first.Data12));
            Assert.Equal((2, "照明故障", "Y"), ((int)last.InspectId, (string)last.Data4, (string)last.Data12));
        }

        [Fact]
        public void QueryWebView2FiltersByStateDateAndKeyword()
        {
            Inspections();
            // Filtering on N also returns the NULL-state row.
            Assert.Equal(new object[] { 3, 1 }, Inspected(1, "N"));
            // The date filter keeps tunnel 1's two inspections of that day; row 4 is in tunnel 2.
            Assert.Equal(new object[] { 3, 1 }, Inspected(1, date: new DateTime(2024, 3, 5)));
            Assert.Equal(new object[] { 3 }, Inspected(1, "Y", new DateTime(2024, 3, 5)));
            // The keyword matches the description.
            Assert.Equal(new object[] { 1 }, Inspected(1, keyword: "排水"));
            // A tunnel without inspections throws instead of returning an empty table.
            Assert.Throws<MaintainData.QueryService.DataNotExistException>(() => Patrol.QueryWebView2(9));
        }

        [Fact]
        public void UpdateFrequentInspectRecordRewritesTheInspection()
        {
            Inspections();
            // Thirteen values in column order; dashed dates are accepted and later shown in slash
            // form.
            var values = new List<string> { "2024-04-01", "陰", "是", "護欄損壞", "P01", "2024-03-01", "張三", "養護科", "甲公司", "更換護欄", "2024-04-02", "Y", "a.pdf" };
            Assert.True(Patrol.UpdateFrequentInspectRecord(1, 1, values));
            dynamic row = Patrol.QueryWebView2(1, keyword: "護欄").FrequentInspectRecords.Rows.Single();
            // All three dates come back unpadded in slash form.
            Assert.Equal((1, "2024/4/1", "2024/3/1", "2024/4/2", "甲公司", "a.pdf"), ((int)row.InspectId, (string)row.Data1, (string)row.Data6, (string)row.Data11, (string)row.Data9, (string)row.Data13));
            // An unknown id returns false.
            Assert.False(Patrol.UpdateFrequentInspectRecord(99, 1, values));
        }

        [Fact]
        public void DeleteFrequentInspectRecordRemovesTheInspection()
        {
            Inspections();
            Assert.True(Patrol.DeleteFrequentInspectRecord(2));
            Assert.Equal(new object[] { 3, 1 }, Inspected(1));
            Assert.False(Patrol.DeleteFrequentInspectRecord(2));
        }

        [Fact]
        public void ImportFrequentInspectRecordAddsEveryLineOrReportsFailure()
        {
            // The tunnels must exist, since each CSV line starts with a tunnel id.
            Tunnels();
            string file = Path.Combine(Dir, "inspect.csv");
            // Two lines, for tunnels 1 and 2, mixing dashed and slashed dates and leaving some
            // dates empty.
            File.WriteAllText(file, "1,2024-03-05,晴,否,無,,2024-02-05,王小明,養護科,,,,Y,\n2,2024/3/6,雨,是,積水,P2,,陳一,養護科,乙公司,抽水,2024-03-07,N,b.jpg\n");
            Assert.True(Patrol.ImportFrequentInspectRecord(file));
            dynamic row = Patrol.QueryWebView2(1).FrequentInspectRecords.Rows.Single();
            // Empty date fields come back as empty strings.
            Assert.Equal(("2024/3/5", "2024/2/5", "王小明", "", "Y"), ((string)row.Data1, (string)row.Data6, (string)row.Data7, (string)row.Data11, (string)row.Data12));
            row = Patrol.QueryWebView2(2).FrequentInspectRecords.Rows.Single();
            Assert.Equal(("2024/3/6", "", "2024/3/7", "b.jpg"), ((string)row.Data1, (string)row.Data6, (string)row.Data11, (string)row.Data13));

            // Tunnel 9 does not exist, so the import reports failure.
            File.WriteAllText(file, "9,2024-03-05,晴,否,無,,,王小明,養護科,,,,Y,\n");
            Assert.False(Patrol.ImportFrequentInspectRecord(file));
            // Nothing was inserted for tunnel 9, so its query still throws.
            Assert.Throws<MaintainData.QueryService.DataNotExistException>(() => Patrol.QueryWebView2(9));
        }

        [Fact]
        public void ClimateInfoIsAddedAndFoundByConditions()
        {
            var dao = new Patrol.ClimateInfoDAO();
            // The arguments are time, type, summary, file name, inspection flag, tunnel ids and
            // mail texts.
            Assert.True(dao.AddClimateInfo(new DateTime(2024, 4, 3, 7, 58, 9), "地震", "規模6.1", "q.xml", true, new HashSet<int> { 1, 2 }, new HashSet<string> { "訊息一", "訊息二" }));
            Assert.True(dao.AddClimateInfo(new DateTime(2024, 4, 5, 8, 0, 0), "雨量", "。", "r.xml", true, new HashSet<int>(), new HashSet<string>()));
            // Each condition pairs a column with an operator, here equality on type.
            var info = Assert.Single(Patrol.QueryWebView3(new Conditions { new("type=", "地震") }).ClimateInfoRecords);
            Assert.Equal((new DateTime(2024, 4, 3, 7, 58, 9), "規模6.1", "q.xml", true), (info.Time, info.Summary, info.Filename, info.EnableInspection));
            Assert.Equal(new[] { 1, 2 }, info.TunnelIdList);
            // The mail texts are sorted first because their stored order is not compared.
            Assert.Equal(new[] { "訊息一", "訊息二" }, info.EmailList.OrderBy(e => e));
            // A time-after condition picks the second record, whose empty sets read back empty.
            var rain = Assert.Single(Patrol.QueryWebView3(new Conditions { new("time>", new DateTime(2024, 4, 4)) }).ClimateInfoRecords);
            Assert.Equal(("雨量", 0, 0), (rain.Type, rain.TunnelIdList.Count, rain.EmailList.Count));
        }

        /// <summary>
        /// Entries 1 and 2 are unfinished and entry 3 is finished. The last column lists report
        /// weeks, "4,2" for entry 1. Subscribers under submodule 4 link to an entry through an
        /// otherKey equal to its id.
        /// </summary>
        private void ImportantInfos(DateTime date) => Sql($"INSERT INTO ImportantInfo VALUES (1, '防汛演練', '{date:yyyy-MM-dd HH:mm:ss}', 0, '請備妥抽水機', '4,2')," +
            $"(2, '消防檢查', '{date:yyyy-MM-dd HH:mm:ss}', 0, '檢查消防栓', '1'), (3, '年度檢測', '{date:yyyy-MM-dd HH:mm:ss}', 1, '委外檢測', '2');" +
            "INSERT INTO Notification (moduleId, subModuleId, email, otherKey) VALUES (1, 4, 'a@example.com', 1), (1, 4, 'b@example.com', 2), (1, 4, 'c@example.com', 3)");

        [Fact]
        public void QueryWebView4FindsImportantInfoByConditions()
        {
            ImportantInfos(new DateTime(2024, 6, 1));
            // A finished=false condition keeps entries 1 and 2.
            var infos = Patrol.QueryWebView4(new Conditions { new("finished=", false) }).ImportantInfos;
            Assert.Equal(new[] { 1, 2 }, infos.Select(i => i.Id));
            Assert.Equal(("防汛演練", new DateTime(2024, 6, 1), false, "請備妥抽水機"), (infos[0].Name, infos[0].Date, infos[0].Finished, infos[0].Summary));
            // Report weeks keep their stored order.
            Assert.Equal(new[] { 4, 2 }, infos[0].ReportTime);
            // Only the subscriber whose otherKey is 1 is attached to entry 1.
            Assert.Equal("a@example.com", Assert.Single(infos[0].NotificationList).Email);
        }

        [Fact]
        public void ImportantInfoIsAddedUpdatedAndDeleted()
        {
            var dao = new Patrol.ImportantInfoDAO();
            // Returns the new id; the report weeks are stored in the given order, 4 then 1.
            int id = dao.AddImportantInfo("颱風整備", new DateTime(2024, 7, 1), false, "巡查邊坡", new List<int> { 4, 1 });
            Func<Patrol.ImportantInfo> read = () => dao.GetImportantInfos(new Conditions { new("id=", id) }).Single();
            Assert.Equal(("颱風整備", new DateTime(2024, 7, 1), false, "4,1"), (read().Name, read().Date, read().Finished, string.Join(",", read().ReportTime)));
            // The three-argument form changes one named column.
            Assert.True(dao.UpdateImportantInfo(id, "summary", "巡查邊坡與排水"));
            Assert.Equal("巡查邊坡與排水", read().Summary);
            // The full form replaces every field, with the report weeks passed as text.
            Assert.True(dao.UpdateImportantInfo(id, "颱風後檢查", new DateTime(2024, 7, 8), true, "1", "清理落石"));
            Assert.Equal(("颱風後檢查", new DateTime(2024, 7, 8), true, "清理落石", 1), (read().Name, read().Date, read().Finished, read().Summary, read().ReportTime.Single()));
            Assert.True(dao.DelImportantInfo(id));
            // Deleting again returns false.
            Assert.False(dao.DelImportantInfo(id));
        }

        [Fact]
        public void GetRecordsReadsTheEarthquakeAndRainfallFeeds()
        {
            // The second argument picks the feed kind: 1 for the earthquake file, 2 for rainfall.
            var quake = Patrol.GetRecords(Path.Combine(Feeds, "E-A0015-001.xml"), 1);
            Assert.Equal((new DateTime(2024, 4, 3, 7, 58, 9), "花蓮外海發生規模6.1地震"), (quake.Time, quake.Summary));
            Assert.Equal(new[] { "頭城 A01 5", "坪林 A02 3" }, quake._Records.Select(r => $"{r.StationName} {r.StationCode} {r.WeatherValue}"));
            // Each record copies the report's time and summary.
            Assert.Equal((quake.Time, quake.Summary), (quake._Records[0].AlertTime, quake._Records[0].Content));
            var rain = Patrol.GetRecords(Path.Combine(Feeds, "O-A0002-001.xml"), 2);
            // The rainfall feed yields '。' as its summary.
            Assert.Equal("。", rain.Summary);
            Assert.Equal(new[] { "坪林 C01 120", "礁溪 C02 0" }, rain._Records.Select(r => $"{r.StationName} {r.StationCode} {r.WeatherValue}"));
            // Rainfall records carry per-station times from the feed.
            Assert.Equal(new DateTime(2024, 4, 3, 8, 10, 0), rain._Records[1].AlertTime);
        }

        [Fact]
        public void CheckClimateInfoMailsTheTunnelsWhoseThresholdIsReached()
        {
            using var sink = Mail();
            using var openData = new OpenDataServer(Feeds);
            // The climate check fetches its feeds from this local server.
            API.Settings.Instance.OpenDataUrl = openData.Url;
            string xmlDir = Path.Combine(AppContext.BaseDirectory, "static", "xml");
            // Feed files saved by earlier runs are removed, so the file assertions see only this
            // run's output.
            foreach (string f in Directory.GetFiles(xmlDir, "*.xml")) File.Delete(f);
            Tunnels();
            // A01 reports intensity 5, which reaches tunnel 1's threshold 4 and tunnel 2's
            // threshold 5, so equality counts. A02 reports 3 against 4, and C01 reports 120
            // against 200, so tunnel 3 gets no mail on this run.
            Sql("INSERT INTO WeatherStation (code, name, tid, intensity, rainfall) VALUES ('A01', '頭城', 1, 4, NULL), ('A01', '頭城', 2, 5, NULL), ('A02', '坪林', 3, 4, NULL), ('C01', '坪林', 3, NULL, 200);" +
                "INSERT INTO Notification (moduleId, subModuleId, email, tunnelId) VALUES (1, 3, 'a@example.com', 1), (1, 3, 'b@example.com', 2), (1, 3, 'c@example.com', 3)");

            Patrol.CheckClimateInfo();
            var mails = sink.Messages();
            // Only the subscribers of tunnels 1 and 2 are mailed.
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, mails.Select(m => m.To));
            Assert.Equal("重要氣候資訊通知", mails[0].Subject);
            Assert.StartsWith("2024/04/03 07:58 頭城測站震度5級，已達雪山隧道警戒值4級。花蓮外海發生規模6.1地震", mails[0].Body);
            Assert.Contains("無須回覆", mails[0].Body);
            var info = Assert.Single(Patrol.QueryWebView3(new Conditions()).ClimateInfoRecords);
            // One earthquake record is kept, listing both alerted tunnels.
            Assert.Equal(("地震", new DateTime(2024, 4, 3, 7, 58, 9), "1,2"), (info.Type, info.Time, string.Join(",", info.TunnelIdList)));
            // The stored mail texts include the one written for tunnel 2.
            Assert.Contains("2024/04/03 07:58 頭城測站震度5級，已達彭山隧道警戒值5級。花蓮外海發生規模6.1地震", info.EmailList);
            // The fetched feed is saved once, under the stored file name.
            Assert.Equal(new[] { info.Filename }, Directory.GetFiles(xmlDir, "*.xml"));

            File.Delete(info.Filename);
            // Intensity 9 is now out of reach, while rainfall 120 equals the value C01 reports for
            // tunnel 3.
            Sql("UPDATE WeatherStation SET intensity = 9, rainfall = 120");
            Patrol.CheckClimateInfo();
            // The sink keeps earlier messages, so index 2 is the first mail of the second run.
            var mail = sink.Messages()[2];
            Assert.Equal(("c@example.com", "2024/04/03 08:00 坪林測站24小時累積雨量120毫米，已達新澳隧道警戒值120毫米。"), (mail.To, mail.Body));
            var rain = Assert.Single(Patrol.QueryWebView3(new Conditions { new("type=", "雨量") }).ClimateInfoRecords);
            Assert.Equal(new[] { 3 }, rain.TunnelIdList);
            // Only the rainfall feed is saved on this run; the deleted earthquake file is not
            // written again.
            Assert.Equal(new[] { rain.Filename }, Directory.GetFiles(xmlDir, "*.xml"));
            File.Delete(rain.Filename);
        }

        [Fact]
        public void CheckImportantInfoMailsTheEntriesDueInAListedNumberOfWeeks()
        {
            using var sink = Mail();
            // Every entry falls due in exactly 14 days, two weeks ahead.
            ImportantInfos(DateTime.Today.AddDays(14));
            // Entry 3 is reopened, so its report weeks alone decide whether it is mailed.
            Assert.True(new Patrol.ImportantInfoDAO().UpdateImportantInfo(3, "finished", "False"));
            Patrol.CheckImportantInfo();
            var mails = sink.Messages();
            // Entries 1 and 3 both list week 2, so their subscribers are mailed; entry 2 lists
            // only week 1 and is skipped.
            Assert.Equal(new[] { "a@example.com", "c@example.com" }, mails.Select(m => m.To));
            Assert.Equal(("「防汛演練」重要記事提醒", "請備妥抽水機"), (mails[0].Subject, mails[0].Body));
        }

        [Fact]
        public void SendTestEmailsByImportantInfoMailsTheEntryAtOnce()
        {
            using var sink = Mail();
            ImportantInfos(DateTime.Today.AddDays(100));
            // Entry 3 is mailed at once, although it is finished and due in 100 days; the unknown
            // id 99 sends nothing.
            Patrol.SendTestEmailsByImportantInfo(3);
            Patrol.SendTestEmailsByImportantInfo(99);
            var mail = Assert.Single(sink.Messages());
            Assert.Equal(("c@example.com", "「年度檢測」重要記事提醒", "委外檢測"), (mail.To, mail.Subject, mail.Body));
        }

        [Fact]
        public void CheckImportantInfo2MailsTheDamageStatisticsOfTunnelsWithSevereDamage()
        {
            using var sink = Mail();
            Tunnels();
            // Tunnel 1 has grades A, A, B and C; tunnel 2 has only B; tunnel 3 has C and A.
            Sql("INSERT INTO TunInjure (tid, tsid, projid, sectorid, station, judge) VALUES (1,1,1,1,100,'A'), (1,1,1,1,110,'A'), (1,1,1,1,120,'B'), (1,1,1,1,130,'C'), (2,2,2,2,100,'B'), (3,3,3,3,100,'C'), (3,3,3,3,110,'A');" +
                "INSERT INTO Notification (moduleId, subModuleId, email, tunnelId) VALUES (1, 4, 'a@example.com', 1), (1, 4, 'b@example.com', 2), (1, 4, 'c@example.com', 3)");
            // Only tunnels with at least one A are notified, and their names are joined into the
            // returned text.
            Assert.Equal("通知隧道：雪山隧道、新澳隧道", Patrol.CheckImportantInfo2());
            var mails = sink.Messages();
            Assert.Equal(new[] { "a@example.com", "c@example.com" }, mails.Select(m => m.To));
            Assert.Equal("隧道襯砌異狀統計資料", mails[0].Subject);
            // Counts per grade for tunnel 1: 2 A, 1 B, 1 C.
            Assert.StartsWith("雪山隧道襯砌異狀統計：A級 2 處、B級 1 處、C級 1 處。", mails[0].Body);
            // Grades with no entries are written as 0.
            Assert.StartsWith("新澳隧道襯砌異狀統計：A級 1 處、B級 0 處、C級 1 處。", mails[1].Body);
            Assert.Contains("無須回覆", mails[1].Body);
        }
    }
}
