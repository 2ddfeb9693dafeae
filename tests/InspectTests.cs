/*
 * Exercises the inspection views against a seeded tunnel with one lining structure, one gallery
 * and several inspection projects. Each test runs Seed first, sometimes followed by SeedNdt or its
 * own inserts, and then reads table rows through the dictionary helpers, because rows are dynamic
 * objects whose cells are named Data1, Data2 and so on. Besides tables, the views write map images
 * and thumbnails to disk, and the tests check both the file names and that the files exist. The
 * counts and percentages asserted below are traced from the seeded damage rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TSMS_API.Web;
using Xunit;
using InspectViews = TSMS_API.Web.Inspect.Service;

namespace TSMS_API.Tests
{
    public class InspectTests : DbTest
    {
        /// <summary>
        /// Photo paths are the tunnel folder T1 followed by the photo folder seeded in InfoFolder,
        /// with a trailing separator so that a file name can be appended.
        /// </summary>
        private const string Photos = @"files\T1\photo\";

        /// <summary>
        /// Rows are dynamic objects that also implement a string-keyed dictionary, so a cell can be
        /// read by a computed key such as Data3.
        /// </summary>
        private static object Get(dynamic row, string key) => ((IDictionary<string, object>)row)[key];

        /// <summary>
        /// Returns the cells Data1 through Data{count}, cast to string; a cell holding a non-string
        /// value would fail the cast.
        /// </summary>
        private static string[] Cells(dynamic row, int count) =>
            Enumerable.Range(1, count).Select(n => (string)Get(row, "Data" + n)).ToArray();

        /// <summary>Tunnel 1: lining structure 1 (sectors 11-13), gallery 2 (sectors 21-22), projects and damage rows.</summary>
        private void Seed() => Sql(@"
            INSERT INTO Tunnel (id, sectionid, name, folder) VALUES (1, 1, '雪山', 'T1');
            INSERT INTO InfoFolder VALUES (3, 0, 'photo');
            INSERT INTO TunStructure VALUES (1, 1, '北上線', 0), (2, 1, '導坑', 1);
            INSERT INTO Sector VALUES (11, 1, 'S1', 1000, 1100), (12, 1, 'S2', 1100, 1200), (13, 1, 'S3', 1200, 1300), (21, 2, 'G1', 0, 100), (22, 2, 'G2', 100, 200);
            INSERT INTO Project (id, tid, tsid, kind, structtype, projtype, name) VALUES (1, 1, 1, 1, 1, 1, '2020檢測'), (2, 1, 1, 1, 1, 3, '2022檢測'),
                (3, 1, 2, 2, 1, 1, '導坑檢測'), (4, 1, 1, 5, 1, 1, 'NDT甲'), (5, 1, 1, 5, 1, 1, 'NDT乙'), (6, 1, 1, 3, 2, 1, '機房檢測'), (7, 1, 1, 6, 1, 1, '水設施檢測');
            INSERT INTO TunInjure (tid, tsid, projid, sectorid, station, injuretype, size, judge, imagefile) VALUES
                (1, 1, 1, 11, 1050, '裂縫', 0.2, 'B', 'a.jpg'), (1, 1, 1, 11, 1060, '裂縫', 0.5, 'A', NULL), (1, 1, 1, 12, 1150, '剝落', 0, 'C', 'c.jpg'),
                (1, 1, 2, 12, 1150, '裂縫', 2, 'B', NULL), (1, 1, 2, 13, 1250, '裂縫', 4, 'A', NULL), (1, 2, 3, 21, 50, '滲水', 0, 'C', 'g.jpg');");

        [Fact]
        public void WebView1ListsDamageOfTheSectorRangeWithPhotosAndMaps()
        {
            Seed();
            // The arguments are tunnel 1, structure 1, project 1 and sectors 11 to 12. All three
            // damage rows of project 1 fall in S1 or S2, and the project 2 rows are left out.
            var view = InspectViews.QueryWebView1(1, 1, 1, 11, 12);
            Assert.Equal(new[] { "里程", "區段", "損傷類型", "裂縫寬度(mm)", "判定" }, view.TunInjureRecord.Headers);
            Assert.Equal(new[] { "1050", "S1", "裂縫", "0.2", "B" }, Cells(view.TunInjureRecord.Rows[0], 5));
            Assert.Equal(new[] { "1060|A", "1150|C" }, view.TunInjureRecord.Rows.Skip(1).Select(r => Get(r, "Data1") + "|" + Get(r, "Data5")));
            // A damage row with a null image file gets the bare photo folder as its photo path,
            // not an empty string.
            Assert.Equal(new[] { Photos + "a.jpg", Photos, Photos + "c.jpg" }, view.TunInjureRecord.Rows.Select(r => Get(r, "Photo")));
            // Each map file name ends with a key that starts with the tunnel, structure and
            // project ids and contains the sector range 11_12.
            Assert.EndsWith("InspectWallMap_1_1_1_0_11_12_0_0_1_1.png", view.TunWallMap);
            Assert.EndsWith("InspectRoadMap_1_1_1_0_11_12_0_0_1_1.png", view.TunRoadMap);
            Assert.True(File.Exists(view.TunWallMap) && File.Exists(view.TunRoadMap));

            // A sector that is not on the structure is no sector range.
            Assert.Throws<QueryService.InvalidSectorData>(() => InspectViews.QueryWebView1(1, 1, 1, 11, 21));
            // The gallery view enforces the same rule: sector 11 belongs to structure 1, not to
            // gallery structure 2.
            Assert.Throws<QueryService.InvalidSectorData>(() => InspectViews.QueryWebView5(1, 2, 3, 11, 22, 0, false, false));
        }

        [Fact]
        public void WebView5ListsGalleryDamageAndMaps()
        {
            Seed();
            // Gallery structure 2 with project 3 over sectors 21 to 22 has a single damage row, at
            // station 50 in G1, and its photo is prefixed like the lining photos.
            var view = InspectViews.QueryWebView5(1, 2, 3, 21, 22, 0, true, false, true);
            Assert.Equal(new[] { "50", "G1", "滲水", "0", "C" }, Cells(Assert.Single(view.TunInjureRecord.Rows), 5));
            Assert.Equal(Photos + "g.jpg", Get(view.TunInjureRecord.Rows[0], "Photo"));
            // The gallery maps use their own name prefix, with the same id and sector layout as
            // the lining maps.
            Assert.EndsWith("GalleryWallMap_1_2_3_0_21_22_1_0_0_1.png", view.TunWallMap);
            Assert.True(File.Exists(view.TunRoadMap));
        }

        /// <summary>
        /// Project 4 has two NDT records, one per method, and project 5 has one record that serves
        /// as the comparison; only project 4 with method 1 has a map and legend.
        /// </summary>
        private void SeedNdt() => Sql(@"
            INSERT INTO SchemaList VALUES ('NDT', 1, '透地雷達'), ('NDT', 2, '敲擊回音');
            INSERT INTO NDTInspect (projid, ndtid, station, position, inspectdate, thickness, strength, voiddepth, cover, judge, remark, datafile, photo1, photo2) VALUES
                (4, 1, 1050, '拱頂', '2021-03-01 00:00:00', 30, 280, 0, 5, 'B', '良好', 'd1.dat', 'p1.jpg', NULL),
                (4, 2, 1150, '側壁', '2021-03-02 00:00:00', 28, 250, 3, 4, 'C', NULL, NULL, NULL, 'p4.jpg'),
                (5, 1, 1060, '拱頂', '2019-03-01 00:00:00', 31, 290, 0, 5, 'A', NULL, NULL, NULL, NULL);
            INSERT INTO NDTMap VALUES (4, 1, 'm1.png', 'l1.png');");

        [Fact]
        public void WebView2ListsNdtRecordsWithFilesMapLegendAndComparison()
        {
            Seed(); SeedNdt();
            // Method 1 with stations 0 and 0 keeps the single method 1 record of project 4, and
            // the last argument, project 5, fills the second table.
            var view = InspectViews.QueryWebView2(1, 1, 1, 4, 1, 0, 0, 5);
            var row = Assert.Single(view.NDTRecord.Rows);
            Assert.Equal(13, view.NDTRecord.Headers.Count);
            // The first cell is the method name looked up in SchemaList, and the date is formatted
            // as yyyy/MM/dd.
            Assert.Equal(new[] { "透地雷達", "1050", "拱頂", "2021/03/01", "30", "280", "0", "5", "B", "良好" }, Cells(row, 10));
            // The data file and the first photo get the photo folder prefix, while the null second
            // photo becomes an empty string.
            Assert.Equal(new object[] { Photos + "d1.dat", Photos + "p1.jpg", "" }, new[] { Get(row, "File"), Get(row, "Photo1"), Get(row, "Photo2") });
            Assert.Equal(Photos + "m1.png", view.NDTMap);
            Assert.Equal(Photos + "l1.png", view.NDTLegend);
            Assert.Equal(new[] { "1060", "A" }, new[] { Get(view.NDTRecord2.Rows.Single(), "Data2"), Get(view.NDTRecord2.Rows[0], "Data9") });
        }

        [Fact]
        public void NdtRecordsFilterByMethodAndStationAndNeedAKnownProject()
        {
            Seed(); SeedNdt();
            // Method 0 lists the records of both methods. With no single method there is no map,
            // and with no comparison project the second table is null.
            var all = InspectViews.QueryWebView2(1, 1, 1, 4, 0);
            Assert.Equal(new[] { "透地雷達", "敲擊回音" }, all.NDTRecord.Rows.Select(r => Get(r, "Data1")));
            Assert.Null(all.NDTMap);
            Assert.Null(all.NDTRecord2);
            // Stations 1100 to 1200 keep only the record at 1150.
            Assert.Equal("側壁", Get(InspectViews.QueryWebView2(1, 1, 1, 4, 0, 1100, 1200).NDTRecord.Rows.Single(), "Data3"));
            // Changing the third argument from 1 to 2 gives an empty table rather than an
            // exception, while project 1, which is not an NDT project, throws.
            Assert.Empty(InspectViews.QueryWebView2(1, 1, 2, 4, 0).NDTRecord.Rows);
            Assert.Throws<QueryService.DataNotExistException>(() => InspectViews.QueryWebView2(1, 1, 1, 1, 0));
            // A comparison project that is not an NDT project of the tunnel leaves the comparison table null.
            Assert.Null(InspectViews.QueryWebView2(1, 1, 1, 4, 0, 0, 0, 1).NDTRecord2);
        }

        [Fact]
        public void WebView3EvaluatesSectorsAndCountsJudgementsAndCrackWidthsForProjectTypes1And2()
        {
            Seed();
            // Project 1 over sectors 11 to 13 is compared with project 2. Project 1 found
            // judgements B and A in S1, C in S2 and nothing in S3.
            var view = InspectViews.QueryWebView3(1, 1, 1, 11, 13, 2);
            var sectors = view.TunSectorEvaluationRecord.Rows;
            // Each sector row gives the name, start, end and the project's damage count, here 2
            // for the rows at 1050 and 1060 in S1.
            Assert.Equal(new[] { "S1", "1000", "1100", "2" }, Cells(sectors[0], 4));
            // Data5 is the sector id as an int and Data6 is the project's worst judgement (A beats
            // B in S1). Data7 is the comparison project's judgement, empty where that project
            // found nothing.
            Assert.Equal(new object[] { 11, "A", "" }, new[] { Get(sectors[0], "Data5"), Get(sectors[0], "Data6"), Get(sectors[0], "Data7") });
            // S2 shows C against project 2's B, and S3 shows nothing against project 2's A.
            Assert.Equal(new[] { "C|B", "|A" }, sectors.Skip(1).Select(r => Get(r, "Data6") + "|" + Get(r, "Data7")));

            var percent = view.TunInjurePercentCalChart.Values.Single();
            // Percentages are taken over sectors by their worst judgement: S1 (A), S2 (C) and the
            // undamaged S3 each make up a third, and B gets 0.
            Assert.Equal(new[] { "A", "B", "C", "無損傷" }, percent.Select(v => v.Name));
            Assert.Equal(new[] { 33.3f, 0f, 33.3f, 33.3f }, percent.Select(v => (float)Math.Round(v.Value, 1)));

            // The history row counts sectors per judgement A, B and C, not damage rows, so the
            // three damage rows of project 1 give 1, 0, 1.
            Assert.Equal(new[] { "2020檢測", "1", "0", "1" }, Cells(view.RecordData.Rows.Single(), 4));
            Assert.Equal(new[] { 1f, 0f, 1f }, view.RecordDataChart.Values.Single().Select(v => v.Value));
            Assert.Equal(new[] { "2020檢測" }, view.RecordDataChart.Names);

            // For project 1, whose crack widths are 0.2 and 0.5, the width row reads 1, 1, 0, 0.
            var sizes = view.RecordData2.Rows.Single();
            Assert.Equal(new[] { "2020檢測", "1", "1", "0", "0" }, Cells(sizes, 5));
            // Each width row carries its own chart with the same four counts.
            Assert.Equal(new[] { 1f, 1f, 0f, 0f }, ((API.ChartView)Get(sizes, "Chart")).Values.Single().Select(v => v.Value));
        }

        [Fact]
        public void WebView3GivesTypes3To5OnlyTheTableOverTheProjectHistoryAndStopsWithoutSectors()
        {
            Seed();
            // Project 2 has project type 3, so the history table lists both projects 1 and 2 of
            // the structure and there is no history chart.
            var view = InspectViews.QueryWebView3(1, 1, 2, 11, 13);
            // The sectors of project 2, S2 (B) and S3 (A), give 1, 1, 0.
            Assert.Equal(new[] { "2020檢測|1|0|1", "2022檢測|1|1|0" }, view.RecordData.Rows.Select(r => string.Join("|", Cells(r, 4))));
            Assert.Null(view.RecordDataChart);
            // Project 2's crack widths of 2 and 4 fall in the last two width columns.
            Assert.Equal(new[] { "0", "0", "1", "1" }, Cells(view.RecordData2.Rows[1], 5).Skip(1));
            // A start sector after the end sector selects no sectors, so the view throws.
            Assert.Throws<QueryService.DataNotExistException>(() => InspectViews.QueryWebView3(1, 1, 1, 13, 11));
        }

        [Fact]
        public void WebView4ShowsOtherStructureStationsPhotosAndRecords()
        {
            Seed();
            Sql(@"INSERT INTO OtherStructure VALUES (1, 1, '通風機房');
                INSERT INTO OtherStructureInfo VALUES (1, 1234.5, NULL, 'r1.jpg', NULL);
                INSERT INTO OtherStructureInspect (projid, osid, inspectdate, station, position, item, injuretype, size, judge, remark, imagefile) VALUES
                    (6, 1, '2022-05-01 00:00:00', 1240, '入口', '牆面', '裂縫', 0.4, 'B', '追蹤', 'o1.jpg'),
                    (6, 1, '2022-05-02 00:00:00', 1250, '出口', '地坪', '積水', 0, 'C', NULL, NULL);");
            // Other structure 1 with project 6: station 1234.5 is shown as 1 k+ 234.5, the null
            // second station as a dash, and the null second reference photo stays null.
            var view = InspectViews.QueryWebView4(1, 1, 6);
            Assert.Equal(new object[] { "1 k+ 234.5", "-", Photos + "r1.jpg", null }, new[] { view.Sta1, view.Sta2, view.RefPhoto1, view.RefPhoto2 });
            var rows = view.OtherStructureRecord.Rows;
            // The ninth cell holds the raw image file name, while Photo holds the prefixed path.
            Assert.Equal(new[] { "2022/05/01", "1240", "入口", "牆面", "裂縫", "0.4", "B", "追蹤", "o1.jpg" }, Cells(rows[0], 9));
            // Unlike the damage rows of the lining view, a null image here gives a null photo
            // rather than the bare folder.
            Assert.Equal(new object[] { Photos + "o1.jpg", null }, rows.Select(r => Get(r, "Photo")));
        }

        [Fact]
        public void WebView6PairsLeftAndRightImagesAndWritesQuarterThumbnails()
        {
            Seed();
            // Writes 40 by 20 images named a to e and z into the test folder; the database stores
            // their full paths.
            string img = Path.Combine(Dir, "img");
            Directory.CreateDirectory(img);
            foreach (var name in "abcdez")
                using (var bitmap = new Bitmap(40, 20)) bitmap.Save(Path.Combine(img, name + ".png"));
            // Area 1 is the left image and area 2 the right. Image e is inserted before d to show
            // that pairing goes by area, not by insert order, and z at 1500 lies outside the
            // queried range.
            Sql($@"INSERT INTO InspectImage (projid, tsid, station, imgarea, imgfile) VALUES
                (1, 1, 1020, '2', '{img}/e.png'), (1, 1, 1000, '1', '{img}/a.png'), (1, 1, 1000, '2', '{img}/b.png'),
                (1, 1, 1010, '1', '{img}/c.png'), (1, 1, 1020, '1', '{img}/d.png'), (1, 1, 1500, '1', '{img}/z.png');
                INSERT INTO InspectImageDist VALUES (1, 1, 'dist.csv');");
            var view = InspectViews.QueryWebView6(1, 1, 1000, 1100);
            Assert.Equal("dist.csv", view.DistFile);
            // Rows come in station order 1000, 1010, 1020; station 1010 has no area 2 image, so
            // its right side is blank.
            Assert.Equal(new[] { "a.png|b.png", "c.png|", "d.png|e.png" }, view.ImageInfoRecord.Rows.Select(r => Path.GetFileName(r.Key) + "|" + Path.GetFileName(r.Value)));
            // Each image in range gets a thumbnail at a quarter of each side, 40 by 20 down to 10
            // by 5, saved next to it with an _tn suffix; z is out of range and gets none.
            foreach (var name in "abcde")
                using (var thumb = Image.FromFile(Path.Combine(img, name + "_tn.png"))) Assert.Equal(new Size(10, 5), thumb.Size);
            Assert.False(File.Exists(Path.Combine(img, "z_tn.png")));
            // A station range with no images throws.
            Assert.Throws<QueryService.DataNotExistException>(() => InspectViews.QueryWebView6(1, 1, 2000, 3000));
        }

        [Fact]
        public void WebView7ShowsProjectsSideBySideWithOwnMapCopies()
        {
            Seed();
            // The lists are read by position: entry n pairs structure n, project n and sectors n.
            // Two entries fill project1 and project2 and leave project3 null.
            var view = InspectViews.QueryWebView7(1, new List<int> { 1, 1 }, new List<int> { 1, 2 }, new List<int> { 11, 11 }, new List<int> { 13, 13 });
            // Each project's map file names carry that project's id, so project 2 gets its own
            // health map and side bar copies, separate from those of project 1.
            Assert.EndsWith("InspectWallMap_1_1_1_0_11_13_0_0_0_0_0.png", view.project1.Option0LeftPic);
            Assert.EndsWith("LinerHealthMap_1_1_2_11_13_100_0_1.png", view.project2.Option1RightPic);
            Assert.EndsWith("LinerHealthSideBar_1_1_2_11_13_100_0.png", view.project2.Option1LeftPic);
            Assert.True(new[] { view.project1.Option0LeftPic, view.project1.Option1RightPic, view.project2.Option0LeftPic }.All(File.Exists));
            Assert.Null(view.project3);
            // The history row of project 2 counts its sectors S2 (B) and S3 (A) as 1, 1, 0.
            Assert.Equal(new[] { "2022檢測", "1", "1", "0" }, Cells(view.project2.Option2Records.Rows[1], 4));
            // Option3 is the sector evaluation of project 2: S3 spans 1200 to 1300 with one damage
            // row, sector id 13 and judgement A.
            Assert.Equal(new[] { "S3", "1200", "1300", "1", "13", "A" }, Cells(view.project2.Option3Records.Rows[2], 6));
            // The sectors of project 2 are A, B and undamaged once each, so A, B and the undamaged
            // share each get a third and C gets 0.
            Assert.Equal(new[] { 33.3f, 33.3f, 0f, 33.3f }, view.project2.Option3Chart.Values[0].Select(v => (float)Math.Round(v.Value, 1)));
            // The width row of project 1 matches the single-project view, 1, 1, 0, 0.
            Assert.Equal(new[] { "1", "1", "0", "0" }, Cells(view.project1.Option4Records.Rows[0], 5).Skip(1));
        }

        [Fact]
        public void WebView8ListsWaterFacilityRecordsInTheDateRange()
        {
            Seed();
            Sql(@"INSERT INTO WaterAuxInspect (projid, inspectdate, station, facility, condition, judge, remark) VALUES
                (7, '2023-01-10 00:00:00', 1010, '排水溝', '淤積', 'B', '清理'), (7, '2023-02-10 00:00:00', 1020, '集水井', '正常', 'C', NULL),
                (7, '2023-03-10 00:00:00', 1030, '排水溝', '破損', 'A', NULL);");
            // The end date 2023-02-10 includes a record stamped at midnight that day, while the
            // March record is left out.
            var view = InspectViews.QueryWebView8(1, 7, new DateTime(2023, 1, 1), new DateTime(2023, 2, 10));
            Assert.Equal(new[] { "檢查日期", "里程", "設施", "檢查狀況", "判定", "備註" }, view.Records.Headers);
            Assert.Equal(new[] { "2023/01/10", "1010", "排水溝", "淤積", "B", "清理" }, Cells(view.Records.Rows[0], 6));
            Assert.Equal("2023/02/10", Get(view.Records.Rows[1], "Data1"));
            Assert.Equal(2, view.Records.Rows.Count);
            // A date range or a tunnel with no records gives null Records rather than an empty
            // table.
            Assert.Null(InspectViews.QueryWebView8(1, 7, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31)).Records);
            Assert.Null(InspectViews.QueryWebView8(2, 7, new DateTime(2023, 1, 1), new DateTime(2023, 12, 31)).Records);
        }

        [Fact]
        public void StructureLookupsOfferAllAndTheStructuresOfEachType()
        {
            Seed();
            // Structure types come from the structtype rows of SchemaList, with an ALL entry of
            // key 0 placed first.
            Sql(@"INSERT INTO SchemaList VALUES ('structtype', 1, '隧道'), ('structtype', 2, '其他設施'), ('structtype', 3, '豎井');
                INSERT INTO OtherStructure VALUES (1, 1, '通風機房'); INSERT INTO Shaft VALUES (1, 1, '豎井一');");
            Func<List<KeyValuePair<int, string>>, string> names = list => string.Join(",", list.Select(kv => kv.Key + kv.Value));
            Assert.Equal("0ALL,1隧道,2其他設施,3豎井", names(InspectViews.FindStructureTypes()));
            // Type 0 gives only ALL, type 1 the lining structure, type 2 the other structures,
            // type 3 the shafts, and the unknown type 4 only ALL.
            Assert.Equal("0ALL", names(InspectViews.FindStructures(1, 0)));
            Assert.Equal("0ALL,1北上線", names(InspectViews.FindStructures(1, 1)));
            Assert.Equal("0ALL,1通風機房", names(InspectViews.FindStructures(1, 2)));
            Assert.Equal("0ALL,1豎井一", names(InspectViews.FindStructures(1, 3)));
            Assert.Equal("0ALL", names(InspectViews.FindStructures(1, 4)));
            // The gallery lookups give the gallery structure for type 1 and the shafts for type 3.
            Assert.Equal("0ALL,2導坑", names(InspectViews.FindGalleryStructures(1, 1)));
            Assert.Equal("0ALL,1豎井一", names(InspectViews.FindGalleryStructures(1, 3)));
            Assert.Equal("0ALL", names(InspectViews.FindGalleryStructures(1, 4)));
            // The other-structure list has no ALL entry.
            Assert.Equal("1通風機房", names(InspectViews.FindOtherStructures(1)));
            // The range comes from the lining sectors, 1000 to 1300, written as kilometres plus
            // three-digit metres; the gallery sectors from 0 to 200 do not lower its start.
            Assert.Equal("1K+000 ~ 1K+300", InspectViews.GetTunStationRange(1));
        }

        [Fact]
        public void ProjectAndListLookupsReturnTheirEntries()
        {
            Seed();
            Sql(@"INSERT INTO SchemaList VALUES ('NDT', 1, '透地雷達'), ('StaticMapType', 1, '健康度圖');");
            Func<List<KeyValuePair<int, string>>, string> names = list => string.Join(",", list.Select(kv => kv.Key + kv.Value));
            // Only projects 4 and 5, the kind 5 rows, are returned, and a third argument of 2
            // matches none.
            Assert.Equal("4NDT甲,5NDT乙", names(InspectViews.FindProjects(1, 1, 1)));
            Assert.Equal("", names(InspectViews.FindProjects(1, 1, 2)));
            // The NDT list gets an ALL entry; the StaticMapType list has none and leaves out the
            // NDT rows.
            Assert.Equal("0ALL,1透地雷達", names(InspectViews.FindNDTs()));
            // The other-structure and water-facility lookups return project 6 (kind 3) and project
            // 7 (kind 6).
            Assert.Equal("6機房檢測", names(InspectViews.FindProjectsByOtherStructure(1, 1)));
            Assert.Equal("1健康度圖", names(InspectViews.FindSchemaListInfo()));
            Assert.Equal("7水設施檢測", names(InspectViews.FindWaterAuxProjectsByStructure(1, 1)));
        }
    }
}
