/*
 * Tests the shared lookup queries over a small hierarchy that the constructor inserts before each
 * test: two offices, three sections, three tunnels, four structures, three sectors and four
 * projects.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using QueryService = TSMS_API.Web.QueryService;

namespace TSMS_API.Tests
{
    public class LookupTests : DbTest
    {
        /// <summary>
        /// Structures 1000, 1001 and 1003 are lining (last column 0) and 1002 is a gallery. Sectors
        /// 1 and 2 belong to 1000 and sector 3 to the gallery.
        /// </summary>
        public LookupTests()
        {
            Sql(@"INSERT INTO EngineeringOffice VALUES (1,'北區工程處'),(2,'南區工程處');
                INSERT INTO Section VALUES (10,1,'基隆段'),(11,1,'景美段'),(20,2,'屏東段');
                INSERT INTO Tunnel VALUES (100,10,'八堵隧道',0,'t100'),(101,11,'木柵隧道',0,'t101'),(200,20,'草埔隧道',0,'t200');
                INSERT INTO TunStructure VALUES (1000,100,'北上線',0),(1001,100,'南下線',0),(1002,100,'導坑',1),(1003,101,'北上線',0);
                INSERT INTO Sector VALUES (1,1000,'S1',12000,12050),(2,1000,'S2',12050,12100.5),(3,1002,'G1',12000,12030);
                INSERT INTO Project VALUES (1,100,1000,1,1,1,'104年檢測'),(2,100,1001,1,1,1,'南下檢測'),(3,100,1002,2,1,1,'導坑檢測'),(4,100,1000,5,1,1,'透地雷達');");
        }

        private static string[] Names(List<KeyValuePair<int, string>> list) => list.Select(kv => kv.Key + ":" + kv.Value).ToArray();

        [Fact]
        public void OfficesSectionsAndTunnelsAreListedWithZeroAsAll()
        {
            Assert.Equal(new[] { "1:北區工程處", "2:南區工程處" }, Names(QueryService.FindALLEngineeringOffice()));
            Assert.Equal(new[] { "10:基隆段", "11:景美段", "20:屏東段" }, Names(QueryService.FindALLSection()));
            // Office 1 owns sections 10 and 11; office 2 owns only section 20 and so only tunnel
            // 200.
            Assert.Equal(new[] { "10:基隆段", "11:景美段" }, Names(QueryService.FindSectionsByEnginerringOffice(1)));
            Assert.Equal(new[] { "100:八堵隧道", "101:木柵隧道", "200:草埔隧道" }, Names(QueryService.FindALLTunnel()));
            Assert.Equal(new[] { "200:草埔隧道" }, Names(QueryService.FindTunnelsByEnginerringOffice(2)));
            Assert.Equal(new[] { "101:木柵隧道" }, Names(QueryService.FindTunnelsBySection(11)));
        }

        [Fact]
        public void HierarchyGivesOfficeSectionAndTunnel()
        {
            var h = QueryService.GetTunnelHierarcy(101);
            Assert.Equal((1, "北區工程處", 11, "景美段", 101, "木柵隧道"), (h.OfficeId, h.OfficeName, h.SectionId, h.SectionName, h.TunnelId, h.TunnelName));
        }

        [Fact]
        public void StructuresAreSplitIntoLiningAndGallery()
        {
            Assert.Equal(new[] { "1000:北上線", "1001:南下線" }, Names(QueryService.FindStructures(100)));
            Assert.Equal(new[] { "1002:導坑" }, Names(QueryService.FindGalleryStructures(100)));
        }

        [Fact]
        public void StationRangeOfAStructureComesFromItsSectors()
        {
            // The range takes the lowest sector start, 12000, and the highest end, 12100.5, of
            // structure 1000, ignoring gallery sector 3; structure 1001 has no sectors and gives 0
            // to 0.
            Assert.Equal(new KeyValuePair<float, float>(12000f, 12100.5f), QueryService.FindMaxMinStationInfo(1000));
            Assert.Equal(new KeyValuePair<float, float>(0f, 0f), QueryService.FindMaxMinStationInfo(1001));
        }

        [Fact]
        public void ProjectsAreFoundByStructureAndByGallery()
        {
            // Project 4 also sits on structure 1000 but has kind 5, so only project 1, of kind 1,
            // is returned.
            Assert.Equal(new[] { "1:104年檢測" }, Names(QueryService.FindProjects(1000)));
            Assert.Equal(new[] { "3:導坑檢測" }, Names(QueryService.FindProjectsByGallery(100, 1002)));
        }

        [Fact]
        public void SectorsTheirStationsAndTheSectorAtAStation()
        {
            Assert.Equal(new[] { "1:S1", "2:S2" }, Names(QueryService.FindSectors(1000)));
            // The station given for sector 2 is its start, 12050.
            Assert.Equal(12050f, QueryService.FindStationBySectorid(1000, 2));
            // Station 12070 lies in S2 (12050 to 12100.5); 13000 is past every sector of tunnel
            // 100 and gives an empty name.
            Assert.Equal("S2", QueryService.GetSectorNameByStation(100, 12070f));
            Assert.Equal("", QueryService.GetSectorNameByStation(100, 13000f));
        }
    }
}
