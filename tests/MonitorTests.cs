/*
 * Exercises the monitoring service against a test database. Each test inserts installations,
 * points, readings, warnings and repairs with raw SQL through the DbTest helper, calls one service
 * query, and compares result rows flattened into pipe-joined strings. T, Install and Read all
 * complete short "MM-dd HH:mm" texts with the same year, so expected times line up with stored
 * ones. Seed builds one shared scenario: tunnel-1 installations of type 2, plus a tunnel-2
 * installation whose readings and repair must never appear in tunnel-1 results. Other tests build
 * smaller scenarios with Install and Read.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using TSMS_API.API;
using Xunit;
using MonitorService = TSMS_API.Web.Monitor.Service;

namespace TSMS_API.Tests
{
    public class MonitorTests : DbTest
    {
        /// <summary>
        /// Query window covering the whole year that T and Read write into; the warning-line series
        /// in WebView2 are drawn between exactly these two bounds.
        /// </summary>
        private static readonly DateTime D0 = new DateTime(2024, 1, 1), D9 = new DateTime(2024, 12, 31);

        /// <summary>
        /// Invariant culture makes the parse independent of the machine culture, so a text such as
        /// "02-05 10:00" yields the same instant that Read stores for it.
        /// </summary>
        private static DateTime T(string date) => DateTime.Parse("2024-" + date, CultureInfo.InvariantCulture);

        /// <summary>
        /// Flattens a row into its column values joined by '|' in the order the row's dictionary
        /// enumerates them, so one string assertion checks every column and their order; a null
        /// column becomes an empty field.
        /// </summary>
        private static string Line(TableView<ExpandoObject> table, int row) => string.Join("|", ((IDictionary<string, object>)table.Rows[row]).Values);

        /// <summary>
        /// Reads one named column through the dictionary indexer, which throws KeyNotFoundException
        /// if the row lacks that key.
        /// </summary>
        private static object V(TableView<ExpandoObject> table, int row, string key) => ((IDictionary<string, object>)table.Rows[row])[key];

        /// <summary>Installation id of a type in tunnel 1, named I{id}, with points P{p} at station 10*p.</summary>
        private void Install(int id, int type, params int[] points) =>
            Sql($"INSERT INTO MonitorInstall (id,tid,monitortype,name) VALUES ({id},1,{type},'I{id}');" +
                string.Concat(points.Select(p => $"INSERT INTO MonitorPoint (id,installid,name,station) VALUES ({p},{id},'P{p}',{p * 10});")));

        /// <summary>
        /// Seconds are appended as ":00", and v2 and v3 default to 0 for types that use fewer
        /// values; the monitortype written here need not match the installation's type, which
        /// SeedWater relies on.
        /// </summary>
        private void Read(int install, int point, int type, string date, double v1, double v2 = 0, double v3 = 0) =>
            Sql($"INSERT INTO MonitorReading (installid,pointid,monitortype,readdate,v1,v2,v3) VALUES ({install},{point},{type},'2024-{date}:00',{v1},{v2},{v3})");

        /// <summary>3D convergence: C1 (tunnel 1) with points P1, P2 and readings, C2 without readings, X1 in tunnel 2.</summary>
        private void Seed() => Sql(
            "INSERT INTO MonitorInstall (id,tid,monitortype,name,station,geostr,geology,structname,installdate,photo,report,description) VALUES " +
            "(1,1,2,'C1',1200.5,'ALL','砂岩','北行線','2020-01-02 00:00:00',X'0102','r1.pdf','頂拱'),(2,1,2,'C2',-5,'III','頁岩','南行線','1900-01-01 00:00:00',X'0304',NULL,NULL)," +
            "(3,2,2,'X1',0,'ALL','','','1900-01-01 00:00:00',NULL,NULL,NULL);" +
            "INSERT INTO MonitorPoint (id,installid,name,station,photo,description) VALUES (1,1,'P1',10,X'05','左側'),(2,1,'P2',20,X'06',NULL),(3,3,'X',0,NULL,NULL);" +
            "INSERT INTO MonitorReading (installid,pointid,monitortype,readdate,v1,v2) VALUES (1,1,2,'2024-01-05 10:00:00',1.5,-2),(1,1,2,'2024-02-05 10:00:00',3,-4)," +
            "(1,2,2,'2024-01-05 10:00:00',0.5,1),(3,3,2,'2023-01-01 00:00:00',7,7);" +
            "INSERT INTO MonitorWarning VALUES (1,2,'行動值',5),(1,2,'警戒值',2);" +
            "INSERT INTO MonitorRepair (installid,pointid,faildate,fixdate,description) VALUES (1,1,'2024-01-20 08:00:00','2024-01-25 00:00:00','更換感測器')," +
            "(1,0,'2024-03-01 00:00:00','1900-01-01 00:00:00','電源故障'),(3,0,'2024-01-10 00:00:00','1900-01-01 00:00:00','X');" +
            "INSERT INTO MonitorRefImage VALUES (1,2,'c.png',NULL)");

        /// <summary>
        /// No rows are inserted first; the expected keys skip 5.
        /// </summary>
        [Fact]
        public void FindMonitorsListsTheChoosableTypes() =>
            Assert.Equal(new[] { 1, 2, 3, 4, 6 }, MonitorService.FindMonitors().Select(kv => kv.Key));

        [Fact]
        public void FindMonitorTypesReadsTheMonitorList()
        {
            // The 'ttype' row checks that only the 'Monitor' category is read, and inserting id 2
            // before id 1 checks that results come back ordered by id.
            Sql("INSERT INTO SchemaList VALUES ('Monitor',2,'內空變位監測'),('ttype',1,'X'),('Monitor',1,'控制點測量')");
            Assert.Equal(new[] { new KeyValuePair<int, string>(1, "控制點測量"), new KeyValuePair<int, string>(2, "內空變位監測") }, MonitorService.FindMonitorTypes());
        }

        [Fact]
        public void InstallationListsOfferAllOnlyWhenAsked()
        {
            Seed();
            // X1 is also type 2 but lies in tunnel 2, so only the two tunnel-1 installations are
            // listed.
            Assert.Equal(new[] { "C1", "C2" }, MonitorService.FindInstallInfos(1, 2).Select(kv => kv.Value));
            // Passing true prepends key 0 with the 'ALL' text; other queries take installation 0
            // to mean every installation.
            Assert.Equal(new[] { 0, 1, 2 }, MonitorService.FindInstallInfos(1, 2, true).Select(kv => kv.Key));
            Assert.Equal("ALL", MonitorService.FindInstallInfos(1, 2, true)[0].Value);
            // FindMonitorInstallInfo lists the same installations without the ALL entry.
            Assert.Equal(new[] { 1, 2 }, MonitorService.FindMonitorInstallInfo(1, 2).Select(kv => kv.Key));
            // Tunnel 1 has no type-3 installation, which gives an empty list rather than an
            // exception.
            Assert.Empty(MonitorService.FindInstallInfos(1, 3));
        }

        [Fact]
        public void DateRangesSpanTheReadings()
        {
            Seed();
            // Earliest and latest reading of installation 1 across both points; P2's only reading
            // shares P1's first time, so the range runs from the first to the second P1 reading.
            Assert.Equal(new KeyValuePair<DateTime, DateTime>(T("01-05 10:00"), T("02-05 10:00")), MonitorService.GetDateRange(1, 2, 1));
            // Argument order here is tunnel, installation, type. Installation 0 covers all the
            // tunnel's type-2 installations, and X1's earlier reading stays out because it lies in
            // tunnel 2.
            Assert.Equal(new[] { T("01-05 10:00"), T("02-05 10:00") }, MonitorService.QueryMonitorDateRangeCommon(1, 0, 2));
        }

        [Fact]
        public void MissingReadingsThrowDataNotExistAndLeaveTablesEmpty()
        {
            Seed();
            // C2 has no readings, so the date range throws instead of returning a default.
            Assert.Throws<Monitor.QueryService.DataNotExistException>(() => MonitorService.GetDateRange(1, 2, 2));
            // Installation 1 has type-2 readings but none at D0, the only time selected, and
            // WebView8 throws.
            Assert.Throws<Monitor.QueryService.DataNotExistException>(() => MonitorService.QueryWebView8(1, 2, 1, new[] { D0 }, 1));
            // WebView2 does not throw for an installation without readings; it leaves the reading
            // table null.
            var view = MonitorService.QueryWebView2(1, 2, 2, D0, D9);
            Assert.Null(view.Monitor3DData);
        }

        [Fact]
        public void SurveyDatesAndPointsAreListedByInstallation()
        {
            Seed();
            // Keys number the installation's distinct reading times from 1 in time order; P2's
            // reading shares the first time, so only two entries appear.
            Assert.Equal(new[] { new KeyValuePair<int, DateTime>(1, T("01-05 10:00")), new KeyValuePair<int, DateTime>(2, T("02-05 10:00")) }, MonitorService.GetMicroDispSurveyDate(1, 1));
            Assert.Equal(new[] { "P1", "P2" }, MonitorService.FindMonitorPoint(1, 2, 1).Select(kv => kv.Value));
        }

        [Fact]
        public void WebView1ShowsControlPointsAndCoordinates()
        {
            Install(1, 1, 1);
            // The UPDATE has no WHERE clause; only installation 1 exists, and the test expects
            // that single coordinate pair back.
            Sql("UPDATE MonitorInstall SET wgsx = 121.5, wgsy = 25.25");
            Read(1, 1, 1, "01-05 10:00", 2700123.234, 300456.567, 12);
            var view = MonitorService.QueryWebView1(1, 1, 1, D0, D9);
            // Times are formatted yyyy/MM/dd HH:mm, and the three values appear with the decimals
            // they were stored with.
            Assert.Equal("P1|2024/01/05 10:00|2700123.234|300456.567|12", Line(view.ControlPts, 0));
            Assert.Equal(new KeyValuePair<double, double>(121.5, 25.25), Assert.Single(view.Coordinate));
        }

        [Fact]
        public void WebView2Shows3DReadingsChartsWarningsAndRepairs()
        {
            Seed();
            var view = MonitorService.QueryWebView2(1, 2, 1, D0, D9);
            // Reference image names are prefixed with the 'files' directory.
            Assert.Equal("files\\c.png", view.RefImg);
            // Installation info is alternating label and value lines; station 1200.5 is split into
            // its thousands and remainder as "1 + 200.5", the same form as in the station-string
            // helper test.
            Assert.Equal("隧道結構體名稱\n北行線\n里程\n1 + 200.5\n地質\n砂岩\n", view.InstallInfo);
            // Rows run by point, then by time, and carry v1 and v2.
            Assert.Equal(new[] { "P1|2024/01/05 10:00|1.5|-2", "P1|2024/02/05 10:00|3|-4", "P2|2024/01/05 10:00|0.5|1" }, Enumerable.Range(0, 3).Select(i => Line(view.Monitor3DData, i)));
            Assert.Equal(new[] { "P1", "P2" }, view.TimeChart1.Names);
            // TimeChart1 holds one v1 series per point; P1's second entry is 3 at its second
            // reading time, and TimeChart2 does the same for v2.
            Assert.Equal(new KeyValuePair<DateTime, float>(T("02-05 10:00"), 3), view.TimeChart1.Values[0][1]);
            Assert.Equal(-4f, view.TimeChart2.Values[0][1].Value);
            // Warning series follow the point series, and the value-2 warning comes before the
            // value-5 one although it was inserted second.
            Assert.Equal(new[] { "P1", "P2", "警戒值", "行動值" }, view.WarningChart.Names);
            // Each warning is a flat line from the window start D0 to its end D9 at the threshold
            // value.
            Assert.Equal(new[] { new KeyValuePair<DateTime, float>(D0, 2), new KeyValuePair<DateTime, float>(D9, 2) }, view.WarningChart.Values[2]);
            // WarningData carries the same thresholds as name|value rows, smaller value first.
            Assert.Equal("警戒值|2", Line(view.WarningData, 0));
            // Both installation-1 repairs appear, the point-specific one and the pointid-0 one, as
            // failure time and text; X1's repair in tunnel 2 is left out.
            Assert.Equal(new[] { "2024/01/20 08:00|更換感測器", "2024/03/01 00:00|電源故障" }, new[] { Line(view.AnnotationRecords, 0), Line(view.AnnotationRecords, 1) });
        }

        [Fact]
        public void WebView3ShowsCracks()
        {
            // Type-3 crack installation with one value per reading.
            Install(5, 3, 5);
            Read(5, 5, 3, "01-05 10:00", 0.3);
            Read(5, 5, 3, "01-06 10:00", 0.4);
            var view = MonitorService.QueryWebView3(1, 3, 5, D0, D9);
            // Row 1 is the later of the two readings, so rows come in time order.
            Assert.Equal("P5|2024/01/06 10:00|0.4", Line(view.MonitorCrackData, 1));
            Assert.Equal(new[] { 0.3f, 0.4f }, view.TimeChart1.Values[0].Select(p => p.Value));
            // Installation 6 reuses the point name P5, showing that series are kept per
            // installation point and not merged by name.
            Sql("INSERT INTO MonitorInstall (id,tid,monitortype,name) VALUES (6,1,3,'I6');INSERT INTO MonitorPoint (id,installid,name,station) VALUES (6,6,'P5',50)");
            Read(6, 6, 3, "01-05 12:00", 0.9);
            // Installation 0 queries every type-3 installation of tunnel 1 and gives one series
            // per point.
            var all = MonitorService.QueryWebView3(1, 3, 0, D0, D9).TimeChart1;
            // There are two 'P5' series: installation 5's two readings and installation 6's single
            // reading.
            Assert.Equal(new[] { "P5:0.3 0.4", "P5:0.9" }, all.Values.Select((s, i) => all.Names[i] + ":" + string.Join(" ", s.Select(p => p.Value))));
        }

        /// <summary>
        /// Installation 6 gets type-4 pressure readings and also type-5 readings written under the
        /// same installation. Installation 7 holds type-7 readings used as rainfall: two on one day
        /// (2 and 3) and one on the next (4).
        /// </summary>
        private void SeedWater()
        {
            Install(6, 4, 6);
            Install(7, 7, 7);
            Read(6, 6, 4, "01-05 10:00", 120);
            Read(6, 6, 5, "01-05 10:00", 3.5);
            Read(7, 7, 7, "01-05 10:00", 2);
            Read(7, 7, 7, "01-05 11:00", 3);
            Read(7, 7, 7, "01-06 09:00", 4);
            // Threshold 100 applies only to installation 6, type 4.
            Sql("INSERT INTO MonitorWarning VALUES (6,4,'警戒值',100)");
        }

        [Fact]
        public void WebView4ShowsPressureSingleWaterAndDailyRain()
        {
            SeedWater();
            // Rain installation 7 follows the installation id, and the last argument 3 asks for
            // both water charts.
            var view = MonitorService.QueryWebView4(1, 4, 6, 7, 1, D0, D9, 3);
            Assert.Equal("P6|2024/01/05 10:00|120", Line(view.MonitorWaterData, 0));
            // The type-5 reading of installation 6 shows up in the single-water table.
            Assert.Equal("P6|2024/01/05 10:00|3.5", Line(view.MonitorSingleWaterData, 0));
            Assert.Equal(120f, view.TimeChart1.Values[0][0].Value);
            Assert.Equal(3.5f, view.TimeChart2.Values[0][0].Value);
            Assert.Equal(new[] { "P6", "警戒值" }, view.WarningChart.Names);
            Assert.Equal("警戒值|100", Line(view.WarningData, 0));
            // Rainfall is summed per day: 2 + 3 = 5 for the first day and 4 for the next, with
            // dates shown without a time.
            Assert.Equal(new[] { "I7|2024/01/05|5", "I7|2024/01/06|4" }, new[] { Line(view.RainFallRecords, 0), Line(view.RainFallRecords, 1) });
            // The daily chart point sits at midnight of its day.
            Assert.Equal(new KeyValuePair<DateTime, float>(new DateTime(2024, 1, 6), 4), view.RainFallChart.Values[0][1]);
        }

        [Fact]
        public void WebView4ChartNumPicksTheWaterChartsAndRainNeedsAGauge()
        {
            SeedWater();
            // Chart number 1 builds only the pressure parts, and rain installation 0 leaves the
            // rainfall records null.
            var pressure = MonitorService.QueryWebView4(1, 4, 6, 0, 0, D0, D9, 1);
            Assert.NotNull(pressure.TimeChart1);
            Assert.Null(pressure.TimeChart2);
            Assert.Null(pressure.MonitorSingleWaterData);
            Assert.Null(pressure.RainFallRecords);
            // Chart number 2 builds only the single-water parts; its warning table is still filled
            // even though no warning chart is built.
            var water = MonitorService.QueryWebView4(1, 4, 6, 0, 0, D0, D9, 2);
            Assert.Null(water.TimeChart1);
            Assert.Null(water.WarningChart);
            Assert.Null(water.MonitorWaterData);
            Assert.Equal(3.5f, water.TimeChart2.Values[0][0].Value);
            Assert.NotNull(water.WarningData);
        }

        [Fact]
        public void WebView5ShowsStackedWaterAllOrThinnedByDataStep()
        {
            Install(8, 6, 8);
            Install(7, 7, 7);
            // Day d gets v1 = d and v2 = 10·d, so each stacked reading is easy to find in the
            // results.
            for (int day = 1; day <= 4; day++) Read(8, 8, 6, $"01-0{day} 10:00", day, day * 10);
            Read(7, 7, 7, "01-05 10:00", 2);
            // Type-6 reference images come as a pair.
            Sql("INSERT INTO MonitorRefImage VALUES (1,6,'a.png','b.png')");
            // With no step argument, every reading is kept.
            var all = MonitorService.QueryWebView5(1, 6, 8, 7, 0, D0, D9);
            Assert.Equal(new[] { "files\\a.png", "files\\b.png" }, new[] { all.RefImg1, all.RefImg2 });
            Assert.Equal(4, all.MonitorStackWaterData.Rows.Count);
            Assert.Equal("P8|2024/01/02 10:00|2|20", Line(all.MonitorStackWaterData, 1));
            Assert.Equal(new[] { 10f, 20f, 30f, 40f }, all.TimeChart2.Values[0].Select(p => p.Value));
            // Unlike WebView4, rainfall records here keep each reading's time instead of daily
            // sums.
            Assert.Equal("I7|2024/01/05 10:00|2", Line(all.RainFallRecords, 0));
            // Step 2 keeps every second reading, starting with the first: days 1 and 3 of the
            // four.
            var thinned = MonitorService.QueryWebView5(1, 6, 8, 0, 0, D0, D9, 2);
            Assert.Equal(new[] { "P8|2024/01/01 10:00|1|10", "P8|2024/01/03 10:00|3|30" }, new[] { Line(thinned.MonitorStackWaterData, 0), Line(thinned.MonitorStackWaterData, 1) });
            // The thinned charts use the same kept readings; TimeChart1 follows v1 and TimeChart2
            // follows v2, as in the full view.
            Assert.Equal(new[] { 1f, 3f }, thinned.TimeChart1.Values[0].Select(p => p.Value));
        }

        [Fact]
        public void WebView6ShowsInstallationsEachWithItsOwnPhoto()
        {
            Seed();
            // The type name in each row comes from SchemaList, and the hint picture comes from
            // HintFigure for tunnel 1.
            Sql("INSERT INTO SchemaList VALUES ('Monitor',2,'內空變位監測');INSERT INTO HintFigure VALUES (1,'hint.png')");
            var view = MonitorService.QueryWebView6(1, 2);
            Assert.Equal("files\\hint.png", view.HintPic);
            var records = view.InstallSectionInfoRecords;
            Assert.Equal(14, records.Headers.Count);
            // The Photo column holds a generated file path, so it is cut from the line before
            // comparing. C2 comes first: its negative station shows as text, it has 0 points, its
            // unset install date shows '-', and with no readings its last reading time is empty.
            Assert.Equal("2|C2|隧道外|內空變位監測|0|0|III|頁岩|南行線|0|-||true||", Line(records, 0).Replace("|" + V(records, 0, "Photo"), ""));
            // C1 shows its station in split form, 2 points, an unpadded install date and its
            // latest reading time.
            Assert.Equal("1|C1|1 + 200.5|內空變位監測|0|0|ALL|砂岩|北行線|2|2020/1/2|2024/02/05 10:00|true|r1.pdf|頂拱", Line(records, 1).Replace("|" + V(records, 1, "Photo"), ""));
            // Each Photo path names a file holding that installation's own blob bytes.
            Assert.Equal(new byte[] { 3, 4 }, File.ReadAllBytes((string)V(records, 0, "Photo")));
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes((string)V(records, 1, "Photo")));
        }

        [Fact]
        public void WebView6_2ShowsPointsEachWithItsOwnPhoto()
        {
            Seed();
            var records = MonitorService.QueryWebView6_2(1, 2, 1).InstallPointInfoRecords;
            // Points list name, station, description (NULL shown as empty) and a flag, with Photo
            // cut out as in WebView6.
            Assert.Equal(new[] { "P1|10|左側|true", "P2|20||true" }, new[] { 0, 1 }.Select(i => Line(records, i).Replace("|" + V(records, i, "Photo"), "")));
            Assert.Equal(new byte[] { 5 }, File.ReadAllBytes((string)V(records, 0, "Photo")));
            Assert.Equal(new byte[] { 6 }, File.ReadAllBytes((string)V(records, 1, "Photo")));
        }

        [Fact]
        public void WebView7ShowsRepairsWithUnsetDatesAsDash()
        {
            Seed();
            var records = MonitorService.QueryWebView7(1, 2).MonitorRepairInfoRecords;
            // Rows list installation, point, failure date, text and completion date. The pointid-0
            // repair has an empty point and its unset completion date shows '-'; the failure date
            // is zero-padded and the completion date is not. X1's repair stays out.
            Assert.Equal(new[] { "C1|P1|2024/01/20|更換感測器|2024/1/25", "C1||2024/03/01|電源故障|-" }, new[] { Line(records, 0), Line(records, 1) });
        }

        [Fact]
        public void WebView8ShowsMicroDisplacementProfiles()
        {
            // Type-8 installation 9 with P9 at station 90 and P10 at station 100.
            Install(9, 8, 9, 10);
            Read(9, 9, 8, "01-05 10:00", 1.5, 0.5);
            Read(9, 10, 8, "01-05 10:00", 2, -1);
            // A later reading that the list of selected times leaves out.
            Read(9, 9, 8, "02-05 10:00", 2.5, 1);
            Sql("INSERT INTO MonitorWarning VALUES (9,8,'警戒值',3)");
            // Only the first reading time is selected, and the last argument 10 scales the profile
            // charts.
            var view = MonitorService.QueryWebView8(1, 8, 9, new[] { T("01-05 10:00") }, 10);
            Assert.Equal(new[] { "P9|2024/01/05 10:00|1.5|0.5", "P10|2024/01/05 10:00|2|-1" }, new[] { Line(view.microDispRecords, 0), Line(view.microDispRecords, 1) });
            Assert.Equal(new[] { "2024/01/05 10:00" }, view.DispChart.XYChart1.Names);
            // Each profile point is (station, v1 × 10): P9 gives (90, 1.5 × 10 = 15) and P10 gives
            // (100, 20).
            Assert.Equal(new[] { new KeyValuePair<float, float>(90, 15), new KeyValuePair<float, float>(100, 20) }, view.DispChart.XYChart1.Values[0]);
            // The deformation chart applies the same factor to v2: 0.5 × 10 = 5 and −1 × 10 = −10.
            Assert.Equal(new[] { 5f, -10f }, view.DefChart.XYChart1.Values[0].Select(p => p.Value));
            // The warning chart keeps the unscaled v1 values, and its next series draws threshold
            // 3 at each station.
            Assert.Equal(new[] { 1.5f, 2f }, view.WarningChart.XYWarningChart.Values[0].Select(p => p.Value));
            Assert.Equal(new[] { new KeyValuePair<float, float>(90, 3), new KeyValuePair<float, float>(100, 3) }, view.WarningChart.XYWarningChart.Values[1]);
        }

        [Fact]
        public void WebView9ShowsCeilingDeformationAndItsMaxima()
        {
            // Type-10 installation: v1 drops to −5 at the second reading, and v2 ends at −1.5 at
            // the third.
            Install(11, 10, 11);
            Read(11, 11, 10, "01-05 10:00", -2, 1);
            Read(11, 11, 10, "01-06 10:00", -5, 0.5);
            Read(11, 11, 10, "01-07 10:00", -3, -1.5);
            // pointid is left to its column default, so the repair is listed for the whole
            // installation.
            Sql("INSERT INTO MonitorRepair (installid,faildate,description) VALUES (11,'2024-01-06 00:00:00','儀器校正')");
            var view = MonitorService.QueryWebView9(1, 11, 10, D0, D9, 0);
            Assert.Equal("P11|2024/01/06 10:00|-5|0.5", Line(view.CeilingDefRecords, 1));
            Assert.Equal(new[] { -2f, -5f, -3f }, view.TimeChart1.Values[0].Select(p => p.Value));
            Assert.Equal(new[] { 1f, 0.5f, -1.5f }, view.TimeChart2.Values[0].Select(p => p.Value));
            // The maxima row pairs v1 −5 and its reading time with v2 −1.5, which comes from a
            // different reading, so the two columns are found separately.
            Assert.Equal("P11|2024/01/06 10:00|-5|-1.5", Line(view.CeilingDefMaxValuesRecords, 0));
            Assert.Equal("2024/01/06 00:00|儀器校正", Line(view.AnnotationRecords, 0));
            // A second type-10 installation reuses the point name P11, and installation 13 of type
            // 2 must be ignored by a type-10 query.
            Sql("INSERT INTO MonitorInstall (id,tid,monitortype,name) VALUES (12,1,10,'I12'),(13,1,2,'I13');INSERT INTO MonitorPoint (id,installid,name,station) VALUES (12,12,'P11',5),(13,13,'P13',6)");
            Read(12, 12, 10, "01-05 10:00", -1, 2);
            Read(13, 13, 2, "01-05 10:00", 9, 9);
            // Installation 0 gives one maxima row per installation point, and the type-2 value 9
            // does not appear.
            var max = MonitorService.QueryWebView9(1, 0, 10, D0, D9, 0).CeilingDefMaxValuesRecords;
            Assert.Equal(new[] { "P11|2024/01/05 10:00|-1|2", "P11|2024/01/06 10:00|-5|-1.5" }, max.Rows.Select((r, i) => Line(max, i)));
        }

        [Fact]
        public void WebView10ShowsLevelingProfilesWarningsAndDates()
        {
            // Leveling installation 12 with points at stations 120, 130 and 140.
            Install(12, 9, 12, 13, 14);
            string[] dates = { "01-05 10:00", "01-06 10:00", "01-07 10:00" };
            // Reading d of point p gets v1 = 100 − 0.01·d and v2 = −d·(p − 8), so P12 moves 0, −4,
            // −8 and P13 moves 0, −5, −10.
            for (int d = 0; d < 3; d++)
                foreach (int p in new[] { 12, 13, 14 }) Read(12, p, 9, dates[d], 100 - d * 0.01, -d * (p - 8), 0);
            // Thresholds 10 and 20, plus a repair on point 13 for the annotations.
            Sql("INSERT INTO MonitorWarning VALUES (12,9,'警戒值',10),(12,9,'行動值',20);" +
                "INSERT INTO MonitorRepair (installid,pointid,faildate,description) VALUES (12,13,'2024-01-06 00:00:00','水準點重設')");
            // Stations 115 to 135 keep P12 and P13 and leave out P14 at 140.
            var view = MonitorService.QueryWebView10(1, 9, 12, 0, dates.Select(T).ToArray(), 115, 135);
            // Three selected dates times two points in range gives six rows.
            Assert.Equal(6, view.LevelingRecords.Rows.Count);
            Assert.Equal("P13|2024/01/07 10:00|99.98|-10", Line(view.LevelingRecords, 5));
            Assert.Equal(new[] { "2024/01/05 10:00", "2024/01/06 10:00", "2024/01/07 10:00" }, view.LevelingChart.Names);
            // One series per date of (station, v2); the third date gives (120, −8) and (130, −10).
            Assert.Equal(new[] { new KeyValuePair<float, float>(120, -8), new KeyValuePair<float, float>(130, -10) }, view.LevelingChart.Values[2]);
            // Series 3 and 4 follow the three date series; the value-20 threshold spans the
            // station range 115 to 135.
            Assert.Equal(new[] { new KeyValuePair<float, float>(115, 20), new KeyValuePair<float, float>(135, 20) }, view.WarningChart.Values[4]);
            Assert.Single(view.WarningRecords.Rows);
            // Only P13's last reading, −10, reaches a threshold (10). P12's −8 does not, and P14's
            // −12 lies outside the station range.
            Assert.Equal("P13|130|2024/01/07 10:00|警戒值|99.98|-10|10", Line(view.WarningRecords, 0));
            Assert.Equal(new[] { "P12", "P13" }, view.DateLevelingChart2.Names);
            // DateLevelingChart2 has one series per point over time; P13's is 0, −5, −10.
            Assert.Equal(new[] { 0f, -5f, -10f }, view.DateLevelingChart2.Values[1].Select(p => p.Value));
            Assert.Equal("2024/01/06 00:00|水準點重設", Line(view.AnnotationRecords, 0));

            // Under ALL (installation 0) the leveling queries keep to leveling readings.
            Sql("INSERT INTO MonitorInstall (id,tid,monitortype,name) VALUES (13,1,7,'R');INSERT INTO MonitorPoint (id,installid,name,station) VALUES (15,13,'R1',125)");
            // The rain point at station 125 lies inside the range, and its value 30 would pass
            // both thresholds, so any mix-in would show in the results.
            Read(13, 15, 7, "01-05 10:00", 30, 30);
            // An earlier reading time that must not appear among the leveling survey dates.
            Read(13, 15, 7, "01-04 10:00", 5);
            var all = MonitorService.QueryWebView10(1, 9, 0, 0, dates.Select(T).ToArray(), 115, 135);
            Assert.Equal(new[] { "P12", "P13" }, Enumerable.Range(0, all.LevelingRecords.Rows.Count).Select(i => V(all.LevelingRecords, i, "Data1")).Distinct());
            Assert.Single(all.WarningRecords.Rows);
            // Each date series still holds exactly the two leveling points.
            Assert.Equal(new[] { 2, 2, 2 }, all.LevelingChart.Values.Select(v => v.Count));
            Assert.Equal(dates.Select(T), MonitorService.GetLevelingSurveyDate(1, 0, 0).Select(kv => kv.Value));
            // Keys are the leveling point ids; point 15 of the rain installation is absent.
            Assert.Equal(new[] { 12, 13, 14 }, MonitorService.GetLevelingStation(1, 0, 0).Select(kv => kv.Key));
        }

        [Fact]
        public void WebView11ShowsGeodeticDisplacementAndMarks()
        {
            Install(13, 11, 15);
            Read(13, 15, 11, "01-05 10:00", 1, 2, -3);
            // The geodetic view takes no type argument.
            var view = MonitorService.QueryWebView11(1, 13, D0, D9);
            Assert.Equal("P15|2024/01/05 10:00|1|2|-3", Line(view.GeoDefRecords, 0));
            // Marks list point name, station 10 × 15 = 150 and an empty last field.
            Assert.Equal("P15|150|", Line(view.GeoDefMarksRecords, 0));
            // The East, North and Up charts take v1, v2 and v3.
            Assert.Equal(new[] { 1f, 2f, -3f }, new[] { view.TimeChartEast, view.TimeChartNorth, view.TimeChartUp }.Select(c => c.Values[0][0].Value));
        }

        [Fact]
        public void RepairListsFilterByInstallationPointAndDates()
        {
            Seed();
            // Installation 0 means every installation. The end bound leaves out the later
            // pointid-0 repair, and X1's repair lies in tunnel 2.
            var all = MonitorService.QueryInstrumentRepairList(1, 2, 0, D0, T("02-01 00:00"));
            // The headers are the fixed column keys 'x' and 'text'.
            Assert.Equal(new List<string> { "x", "text" }, all.Headers);
            Assert.Single(all.Rows);
            Assert.Equal("2024/01/20 08:00|更換感測器", Line(all, 0));
            // Only point 1 is asked for, so the installation-wide pointid-0 repair is left out
            // even with the full window.
            var point = MonitorService.QueryInstrumentRepairListWithPointId(1, 2, 1, D0, D9, 1);
            Assert.Equal("2024/01/20 08:00|更換感測器", Line(point, 0));
            Assert.Single(point.Rows);
        }
    }
}
