/*
 * Checks the damage-pattern lookups and queries against two seeded force rows and two pattern
 * rows, one holding image bytes and one holding NULLs. The constructor seeds the data through Sql
 * before each test, and the tests compare Service results with lists, fields and files written to
 * disk.
 */
using System.Collections.Generic;
using System.IO;
using TSMS_API.Web;
using TSMS_API.Web.Pattern;
using Xunit;

namespace TSMS_API.Tests
{
    public class PatternTests : DbTest
    {
        public PatternTests() => Sql(
            "INSERT INTO DamageForce VALUES (1, '地壓'), (2, '水壓');" +
            "INSERT INTO DamagePattern VALUES (1, 1, '膨脹性地盤', '側壓', '縱向裂縫', X'89504E47', X'0102', '維護手冊', '甲顧問'), (2, 2, '水壓', '背壓', '滲水', NULL, NULL, NULL, NULL);");

        [Fact]
        public void FindDamageForcesGivesAllThenTheCauses() =>
            Assert.Equal(new[] { new KeyValuePair<int, string>(0, "ALL"), new KeyValuePair<int, string>(1, "地壓"), new KeyValuePair<int, string>(2, "水壓") },
                Service.FindDamageForces());

        [Fact]
        public void QueryWebView1GivesThePatternsWithTheirImagesWrittenOut()
        {
            // The expected file name carries the call's 7 and 1 followed by 0, and the bytes read
            // back must equal the stored blob.
            var p = Assert.Single(Service.QueryWebView1(7, 1).DamagePatterns);
            Assert.Equal(new[] { "膨脹性地盤", "側壓", "縱向裂縫", "維護手冊", "甲顧問" }, new[] { p.Causes, p.LoadingDir, p.Feature, p.Source, p.Provider });
            Assert.EndsWith("Pattern_PerspectiveView_7_1_0.png", p.PerspectiveView);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(p.PerspectiveView));
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(p.ExpandMap));
        }

        [Fact]
        public void AllCausesGiveEveryPatternMissingImagesNullAndNoneThrows()
        {
            // Force 0 matches the ALL entry and returns both patterns in id order.
            var patterns = Service.QueryWebView1(7, 0).DamagePatterns;
            Assert.Equal(new[] { "膨脹性地盤", "水壓" }, patterns.ConvertAll(p => p.Causes));
            // A NULL blob gives a null path rather than an empty file.
            Assert.Null(patterns[1].PerspectiveView);
            Assert.Null(patterns[1].ExpandMap);
            // Force 9 has no patterns, so the query throws rather than returning an empty list.
            Assert.Throws<QueryService.DataNotExistException>(() => Service.QueryWebView1(7, 9));
        }
    }
}
