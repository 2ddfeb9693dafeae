/*
 * Checks the geology query service against rock mass ratings and geology intervals that each test
 * puts into its own fresh database. The two seed helpers run first, and the assertions then read
 * back station ranges, view tables, chart series and file paths. Every station, count and class
 * asserted below follows from the seeded rows, so editing a seed means recomputing them.
 */
using System.Linq;
using TSMS_API.Web.Geology;
using Xunit;
using NotExist = TSMS_API.Geology.QueryService.DataNotExistException;

namespace TSMS_API.Tests
{
    public class GeologyTests : DbTest
    {
        // Structure 10 of tunnel 1 (offset 2000): RMR 55 (class III) at 1200, 84 (I) at 1250, 4 (V) at 1400.
        private void Ratings() => Sql(
            "INSERT INTO Tunnel VALUES (1,1,'T',2000,'T1'),(2,1,'U',0,'U1');INSERT INTO TunStructure VALUES (10,1,'N',0),(11,1,'S',0);" +
            "INSERT INTO InfoFolder VALUES (1,0,'reports');INSERT INTO RockMassRating VALUES " +
            "(1,10,1200,7,13,10,20,10,-5,3,'2024-03-05 00:00:00','R1'),(2,10,1250,12,17,15,25,15,0,1,NULL,NULL),(3,10,1400,2,3,5,0,4,-10,6,NULL,NULL)");

        [Fact]
        public void StationRangeIsCutTo150PastItsStart()
        {
            Ratings();
            // The ratings of structure 10 lie at 1200, 1250 and 1400, so the full range is 1200 to
            // 1400, while the cut range ends 150 past the start, at 1350.
            Assert.Equal((1200f, 1400f), (Service.GetMaxMinStationRange(10).Key, Service.GetMaxMinStationRange(10).Value));
            Assert.Equal((1200f, 1350f), (Service.GetStationRange(10).Key, Service.GetStationRange(10).Value));
        }

        [Fact]
        public void ASpanOf150IsKeptAndAStructureWithoutRatingsThrows()
        {
            Ratings();
            // Structure 11 spans exactly 150 (100 to 250), so its end stays at 250; structure 12
            // has no ratings, so both range lookups throw.
            Sql("INSERT INTO RockMassRating VALUES (4,11,100,7,13,10,20,10,0,3,NULL,NULL),(5,11,250,7,13,10,20,10,0,3,NULL,NULL)");
            Assert.Equal(250f, Service.GetStationRange(11).Value);
            Assert.Throws<NotExist>(() => Service.GetMaxMinStationRange(12));
            Assert.Throws<NotExist>(() => Service.GetStationRange(12));
        }

        [Fact]
        public void WebView1ShowsTheRatingsOfTheRangeWithReportsAndCharts()
        {
            Ratings();
            // The operating stations add the tunnel's 2000 offset, so 1200 and 1300 become 3200
            // and 3300; only the ratings at 1200 and 1250 fall in the range.
            var view = Service.QueryWebView1(1, 10, 1200, 1300);
            Assert.Equal(("3200", "3300"), (view.OpStationStart, view.OpStationEnd));
            Assert.Equal("報告", view.RMRRecord.Headers[11]);
            dynamic first = view.RMRRecord.Rows[0], second = view.RMRRecord.Rows[1];
            Assert.Equal(2, view.RMRRecord.Rows.Count);
            // The first row's total of 55 is the sum of its six rating columns, 7+13+10+20+10-5.
            // Its date comes out as yyyy/MM/dd and its report name R1 is kept.
            Assert.Equal(new[] { "1200", "7", "-5", "55", "3", "3", "2024/03/05", "R1" },
                new string[] { first.Data1, first.Data2, first.Data7, first.Data8, first.Data9, first.Data10, first.Data11, first.Data12 });
            // The report path joins the tunnel folder T1, the reports folder from InfoFolder and
            // the report name with a .pdf extension.
            Assert.Equal(@"files\T1\reports\R1.pdf", first.File);
            // The second row sums 12+17+15+25+15+0 to 84, which is class 1, and its null report
            // gives an empty file path.
            Assert.Equal(("84", "1", ""), ((string)second.Data8, (string)second.Data9, (string)second.File));
            Assert.Equal(new[] { "RMR", "岩體分類", "支撐類型" }, new[] { view.RMRChart.Names[0], view.RockStyleChart.Names[0], view.SupportVChart.Names[0] });
            Assert.Equal("里程", view.RMRChart.XAxisLabel);
            Assert.Equal(new[] { "1200", "1250" }, view.RMRChart.Values[0].Select(v => v.Name));
            Assert.Equal(new[] { 55f, 84f }, view.RMRChart.Values[0].Select(v => v.Value));
            // The rock class series follows the computed classes, while the support series matches
            // the rows' support column (3 and 1); both happen to read 3 and 1 here.
            Assert.Equal(new[] { 3f, 1f }, view.RockStyleChart.Values[0].Select(v => v.Value));
            Assert.Equal(new[] { 3f, 1f }, view.SupportVChart.Values[0].Select(v => v.Value));
        }

        [Fact]
        public void WebView2_2CountsTheRatingsOfEachRockClass()
        {
            Ratings();
            // The class counts come from totals of 55 (III), 84 (I) and 4 (V, from 2+3+5+0+4-10),
            // with zero for the empty classes II and IV.
            var chart = Service.QueryWebView2_2(10).Chart1;
            Assert.Equal(new[] { "I", "II", "III", "IV", "V" }, chart.Values[0].Select(v => v.Name));
            Assert.Equal(new[] { 1f, 0f, 1f, 0f, 1f }, chart.Values[0].Select(v => v.Value));
            Assert.Equal("岩體分類", chart.Names[0]);
        }

        /// <summary>
        /// Interval 1 lies on structure 11 from 1100 to 1300 and interval 2 on structure 10 from
        /// 1000 to 1100; they are inserted out of station order.
        /// </summary>
        private void Intervals() => Sql("INSERT INTO GeologyInterval VALUES " +
            "(1,1,11,1100,1300,100,300,'砂岩','木山層','砂頁岩互層','湧水'),(2,1,10,1000,1100,0,100,'頁岩','南港層','頁岩',NULL)");

        [Fact]
        public void WebView2ShowsTheMapLegendAndIntervals()
        {
            Ratings();
            Intervals();
            Sql("INSERT INTO GeologyMap VALUES (1,'map1.png','legend1.png')");
            var view = Service.QueryWebView2(1);
            // The map and legend file names get a files folder prefix.
            Assert.Equal((@"files\map1.png", @"files\legend1.png"), (view.RefGeoMap, view.RefGeoLegend));
            // The list comes back ordered by start station, so the interval starting at 1000 comes
            // first even though it was inserted second.
            Assert.Equal(new[] { 1000f, 1100f }, view.GeologyInfoList.Select(g => g.NowStartSta));
            var g = view.GeologyInfoList[1];
            Assert.Equal((1300f, 100f, 300f), (g.NowEndSta, g.ExcStartSta, g.ExcEndSta));
            Assert.Equal(("砂岩", "木山層", "砂頁岩互層", "湧水"), (g.GeoType, g.GeoName, g.GeoContent, g.SpecialNotes));
        }

        [Fact]
        public void GeologyWithoutMapStructureAndStationFiltersAndNoData()
        {
            Ratings();
            Intervals();
            var view = Service.QueryWebView2(1);
            // Without a GeologyMap row the map and legend are null, but the intervals are still
            // listed.
            Assert.Null(view.RefGeoMap);
            Assert.Null(view.RefGeoLegend);
            Assert.Equal(2, view.GeologyInfoList.Count);
            // Structure 10 with stations 0 and 0 keeps only its own interval. Structure 0 with
            // stations 1150 to 1400 keeps only the interval that overlaps that range, 1100 to
            // 1300.
            Assert.Equal("頁岩", TSMS_API.Geology.QueryService.QueryGeologyRecords(1, 0, 0, 10).Master.Rows.Single().Data5);
            Assert.Equal("砂岩", TSMS_API.Geology.QueryService.QueryGeologyRecords(1, 1150, 1400, 0).Master.Rows.Single().Data5);
            // Tunnel 2 has no geology intervals, so the view throws.
            Assert.Throws<NotExist>(() => Service.QueryWebView2(2));
        }
    }
}
