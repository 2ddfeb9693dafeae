/*
 * Checks the repair lookups and the two repair-record queries against seeded tunnels in two
 * sections, one row in each structure table, three structure types, two projects and several
 * records. Each test reads the seeded rows back through Service, comparing ALL-prefixed lookup
 * lists, formatted record cells, photo paths, and the exception raised when a filter leaves
 * nothing.
 */
using System.Collections.Generic;
using TSMS_API.Web;
using TSMS_API.Web.Reinforcement;
using Xunit;

namespace TSMS_API.Tests
{
    public class ReinforcementTests : DbTest
    {
        /// <summary>
        /// Shortens each expected id and name pair.
        /// </summary>
        private static KeyValuePair<int, string> P(int id, string name) => new KeyValuePair<int, string>(id, name);

        /// <summary>
        /// The assertions read repair-record columns after the id as project, tunnel, structure
        /// type and structure; a NULL note, a NULL photo and an empty photo sit in record 2.
        /// </summary>
        public ReinforcementTests() => Sql(
            "INSERT INTO Tunnel (id, sectionid, name) VALUES (1, 1, '北隧道'), (2, 1, '南隧道'), (3, 2, '東隧道');" +
            "INSERT INTO TunStructure (id, tid, name) VALUES (1, 1, '主坑');INSERT INTO OtherStructure VALUES (1, 1, '變電站');INSERT INTO Shaft VALUES (1, 2, '通風豎井');" +
            "INSERT INTO SchemaList VALUES ('structtype', 1, '隧道'), ('structtype', 2, '其他設施'), ('structtype', 3, '豎井');" +
            "INSERT INTO RepairProject VALUES (1, 1, '112年補修', 'rep1'), (2, 2, '東區補修', 'rep2');" +
            "INSERT INTO RepairRecord VALUES (1, 1, 1, 1, 1, 1234.5, '裂縫', '注射工法', 2, '2024-05-01 00:00:00', '無', 'a.jpg', 'b.jpg')," +
            "(2, 1, 2, 3, 1, 10, '滲水', '導水工法', 1.5, '2024-06-02 00:00:00', NULL, NULL, ''), (3, 2, 3, 1, 1, 5, '剝落', '修補', 1, NULL, NULL, NULL, NULL);" +
            "INSERT INTO RepairOtherRecord VALUES (1, 1, 2, '排水溝', '清淤', 30, 'm', '2024-07-03 00:00:00', '汛期前'), (2, 2, 3, '照明', '更換', 4, '盞', NULL, NULL);");

        [Fact]
        public void FindProjectsGivesTheRepairProjectsOfTheTunnelsSection() =>
            Assert.Equal(new[] { P(1, "112年補修") }, Service.FindProjects(2));

        [Fact]
        public void FindTunnelsGivesAllThenTheTunnelsOfTheSection() =>
            Assert.Equal(new[] { P(0, "ALL"), P(1, "北隧道"), P(2, "南隧道") }, Service.FindTunnels(1));

        [Fact]
        public void FindStructureTypesGivesAllThenTheStructTypeList() =>
            Assert.Equal(new[] { P(0, "ALL"), P(1, "隧道"), P(2, "其他設施"), P(3, "豎井") }, Service.FindStructureTypes(1));

        [Fact]
        public void FindStructuresGivesTheTunnelsStructuresOtherInstallationsOrShafts()
        {
            // The type picks the table: 1 the tunnel structures, 2 the other installations, 3 the
            // shafts, each filtered by tunnel, so the shaft appears only under tunnel 2.
            Assert.Equal(new[] { P(0, "ALL"), P(1, "主坑") }, Service.FindStructures(1, 1));
            Assert.Equal(new[] { P(0, "ALL"), P(1, "變電站") }, Service.FindStructures(1, 2));
            Assert.Equal(new[] { P(0, "ALL"), P(1, "通風豎井") }, Service.FindStructures(2, 3));
            // A type of the list with no structure lookup of its own offers only ALL.
            Assert.Equal(new[] { P(0, "ALL") }, Service.FindStructures(1, 4));
        }

        [Fact]
        public void NoTunnelOrTypeGivesEmptyLists()
        {
            // A zero tunnel or type gives an empty list, not ALL alone.
            Assert.Empty(Service.FindStructureTypes(0));
            Assert.Empty(Service.FindStructures(1, 0));
            Assert.Empty(Service.FindStructures(0, 1));
            Assert.Empty(Service.FindProjects(99));
        }

        [Fact]
        public void QueryWebView1GivesTheRepairRecordsWithBeforeAndAfterPhotos()
        {
            // Tunnel 0 in the third argument matches every tunnel of project 1, so records 1 and 2
            // return and record 3 of project 2 does not.
            var rows = Service.QueryWebView1(1, 1, 0).RepairRecords.Rows;
            Assert.Equal(2, rows.Count);
            dynamic a = rows[0], b = rows[1];
            // Amounts print without trailing zeros, 1234.5 and 2, and the date loses its time and
            // takes slashes, 2024/05/01.
            Assert.Equal(new[] { "北隧道", "隧道", "主坑", "1234.5", "裂縫", "注射工法", "2", "2024/05/01", "無", "a.jpg", "b.jpg" },
                new string[] { a.Data1, a.Data2, a.Data3, a.Data4, a.Data5, a.Data6, a.Data7, a.Data8, a.Data9, a.Data10, a.Data11 });
            // Photo paths join files, the project folder rep1 and the file name with backslashes.
            Assert.Equal(@"files\rep1\a.jpg", a.BeforePhoto);
            Assert.Equal(@"files\rep1\b.jpg", a.AfterPhoto);
            // A NULL note, a NULL photo and an empty photo all come back as empty strings.
            Assert.Equal(new string[] { "南隧道", "豎井", "通風豎井", "", "", "" }, new string[] { b.Data1, b.Data2, b.Data3, b.Data9, b.BeforePhoto, b.AfterPhoto });
        }

        [Fact]
        public void QueryWebView2GivesTheOtherRepairRecords()
        {
            // Only other-record 1 belongs to project 1; 30 prints as 30 and the date is
            // reformatted like the repair records.
            dynamic row = Assert.Single(Service.QueryWebView2(1, 1, 0).RepairOtherRecords.Rows);
            Assert.Equal(new[] { "南隧道", "排水溝", "清淤", "30", "m", "2024/07/03", "汛期前" },
                new string[] { row.Data1, row.Data2, row.Data3, row.Data4, row.Data5, row.Data6, row.Data7 });
        }

        [Fact]
        public void RecordsAreFilteredByTunnelTypeAndStructureAndNoneThrows()
        {
            // Tunnel 2 leaves only record 2.
            dynamic row = Assert.Single(Service.QueryWebView1(1, 1, 2).RepairRecords.Rows);
            Assert.Equal("滲水", row.Data5);
            // Type 1 and structure 1 leave only record 1.
            row = Assert.Single(Service.QueryWebView1(1, 1, 0, 1, 1).RepairRecords.Rows);
            Assert.Equal("裂縫", row.Data5);
            // No record has type 2.
            Assert.Throws<QueryService.DataNotExistException>(() => Service.QueryWebView1(1, 1, 0, 2));
            // Record 2 has type 3 but sits in tunnel 2, so tunnel 1 with type 3 matches nothing.
            Assert.Throws<QueryService.DataNotExistException>(() => Service.QueryWebView1(1, 1, 1, 3));
            // Changing the second argument to 2 matches no record and throws.
            Assert.Throws<QueryService.DataNotExistException>(() => Service.QueryWebView1(1, 2, 0));
            Assert.Throws<QueryService.DataNotExistException>(() => Service.QueryWebView2(1, 1, 1));
            // A first argument of 3 matches no other record and throws.
            Assert.Throws<QueryService.DataNotExistException>(() => Service.QueryWebView2(3, 1, 0));
        }
    }
}
