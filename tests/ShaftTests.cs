/*
 * Checks the shaft lookups and the shaft view, which gathers a reference image, a structure table,
 * inspection records and media for one tunnel, shaft and project. The constructor seeds a tunnel
 * with folder T1, a photo folder, two shafts, three projects, two records, one info row and one
 * media row, and the tests compare built paths and formatted cells.
 */
using System.Collections.Generic;
using TSMS_API.Web;
using TSMS_API.Web.Shaft;
using Xunit;

namespace TSMS_API.Tests
{
    public class ShaftTests : DbTest
    {
        public ShaftTests() => Sql(
            "INSERT INTO Tunnel (id, sectionid, name, folder) VALUES (1, 1, '北隧道', 'T1');INSERT INTO InfoFolder VALUES (3, 0, 'photo');" +
            "INSERT INTO Shaft VALUES (1, 1, '一號豎井'), (2, 1, '二號豎井');INSERT INTO ShaftRefImage VALUES (1, 'ref.png');" +
            "INSERT INTO Project (id, tid, tsid, kind, name) VALUES (1, 1, 1, 4, '豎井檢測'), (2, 1, 1, 1, '襯砌檢測'), (3, 1, 2, 4, '二號檢測');" +
            "INSERT INTO ShaftRecord VALUES (1, 1, 1, 12.5, '北', '井壁', '裂縫', 0.3, 'B', '2024-05-01 00:00:00', '王', '監測', '無', 'p.jpg'), (2, 3, 2, 1, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);" +
            "INSERT INTO ShaftInfo VALUES (1, 45.5, 6, 'RC', 1998, '通風');INSERT INTO Media VALUES (1, 1, 3, 1, 'v.mp4', '入口');");

        private static KeyValuePair<int, string> P(int id, string name) => new KeyValuePair<int, string>(id, name);

        [Fact]
        public void FindShaftsGivesTheTunnelsShafts() => Assert.Equal(new[] { P(1, "一號豎井"), P(2, "二號豎井") }, Service.FindShafts(1));

        /// <summary>
        /// Project 2 shares tunnel 1 and shaft 1 but has kind 1, and is left out.
        /// </summary>
        [Fact]
        public void FindProjectsGivesTheShaftsProjects() => Assert.Equal(new[] { P(1, "豎井檢測") }, Service.FindProjects(1, 1));

        [Fact]
        public void QueryWebView1GivesImageStructureRecordsAndMedia()
        {
            var view = Service.QueryWebView1(1, 1, 1);
            // The reference path joins files, the tunnel folder T1 and the image name.
            Assert.Equal(@"files\T1\ref.png", view.RefImage);
            // The labels are fixed, and the values are the info row's cells printed without
            // trailing zeros.
            Assert.Equal(new[] { "深度(m)", "內徑(m)", "結構型式", "完工年", "用途" }, view.Labels);
            Assert.Equal(new[] { "45.5", "6", "RC", "1998", "通風" }, view.Values);
            dynamic r = Assert.Single(view.ShaftRecords.Rows), m = Assert.Single(view.MediaRecords.Rows);
            // Record and media files sit under the tunnel folder and the photo folder row's name,
            // and the date drops its time.
            Assert.Equal(new[] { "12.5", "北", "井壁", "裂縫", "0.3", "B", "2024/05/01", "王", "監測", "無", "p.jpg", @"files\T1\photo\p.jpg" },
                new string[] { r.Data1, r.Data2, r.Data3, r.Data4, r.Data5, r.Data6, r.Data7, r.Data8, r.Data9, r.Data10, r.Data11, r.File });
            Assert.Equal(new[] { "v.mp4", @"files\T1\photo\v.mp4", "入口" }, new string[] { m.Data1, m.File, m.Data2 });
        }

        [Fact]
        public void NoRecordsThrowsAndMissingStructureOrMediaStayNull()
        {
            // Project 2 has no shaft records, so the view throws.
            Assert.Throws<QueryService.DataNotExistException>(() => Service.QueryWebView1(1, 1, 2));
            var view = Service.QueryWebView1(1, 2, 3);
            // A NULL photo gives an empty File, and shaft 2 has no info or media rows, so those
            // parts are null rather than empty.
            Assert.Equal("", ((dynamic)Assert.Single(view.ShaftRecords.Rows)).File);
            Assert.Null(view.Labels);
            Assert.Null(view.Values);
            Assert.Null(view.MediaRecords);
        }
    }
}
