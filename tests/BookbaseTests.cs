/*
 * Checks the Bookbase Service's five web views and their option lists against one seeded data set.
 * The constructor, which xUnit runs before each test, inserts an office, a section, two tunnels
 * and their documents, drawings, maintenance methods, price lines and photos through Sql. Each
 * test then calls a Service query and compares fields or row values. Rows come back as
 * ExpandoObject, and the Row and Column helpers read them by key. The expectations show the views'
 * conversions: numbers as strings, file names as paths under the tunnel's folder, and some option
 * lists headed by ALL.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using TSMS_API.Web.Bookbase;
using Xunit;

namespace TSMS_API.Tests
{
    public class BookbaseTests : DbTest
    {
        public BookbaseTests()
        {
            // Tunnel 1 has the folder T1 and the value 100 that FindStationDiff returns. The
            // InfoFolder names doc, dwg and photo appear in the expected file paths, and method is
            // the folder for maintenance figures.
            Sql(@"INSERT INTO EngineeringOffice VALUES (1,'北區');
INSERT INTO Section VALUES (1,1,'雪山段');
INSERT INTO Tunnel VALUES (1,1,'雪山隧道',100,'T1'),(2,1,'彭山隧道',0,'T2');
INSERT INTO InfoFolder VALUES (1,0,'doc'),(2,0,'dwg'),(3,0,'photo'),(101,5,'method');
INSERT INTO SchemaList VALUES ('ttype',1,'主坑'),('ttype',2,'導坑'),('report_type',1,'年報'),('report_type',2,'檢測報告'),
 ('drawingtype',1,'竣工圖'),('drawingtype',2,'設計圖'),('drawingstructtype',1,'襯砌'),('drawingfiguretype',1,'平面'),('drawingfiguretype',2,'斷面'),
 ('photo_type',1,'洞口'),('photo_type',2,'內部');
INSERT INTO TunnelProjectInfo VALUES (1,'宜蘭','台北','0K+000','12K+900','一級','甲設計','乙監造','丙營造',2006,NULL,350.5);
INSERT INTO TunStructureInfo VALUES (1,1,1,'南下線',0,12900,12900,10.5,0,'雙車道'),(2,1,2,'導坑',0,12900,12900,4,4,NULL);
INSERT INTO ReportDoc VALUES (1,1,0,1,'全段年報','annual.pdf',NULL),(2,1,1,2,'雪山檢測','check-1.pdf','x'),(3,1,2,1,'彭山年報','annual-2.pdf',NULL);
INSERT INTO BuiltDrawing VALUES (1,1,'D-01','主坑斷面',1,1,2,'d01.dwg',1000,2000),(2,1,'D-02','導坑平面',2,1,1,'d02.dwg',3000,4000),
 (3,1,'D-03','總圖',1,1,1,'d03.dwg',NULL,NULL),(4,2,'D-09','彭山',1,1,1,'p.dwg',0,0);
INSERT INTO MaintainType VALUES (1,'100','裂縫'),(1,'120','注入'),(1,'123','環氧樹脂'),(1,'200','剝落'),(2,'100','他段');
INSERT INTO MaintainMethod VALUES (1,'12304','低壓注入','m',1500,'f1.png',NULL),(1,'20001','敲除','m2',300,'f2.png','人工');
INSERT INTO PriceAnalysis VALUES (1,1,'12304','樹脂','kg',2,500,NULL),(2,1,'12304','工資','工',0.5,2000,'日'),(3,2,'12304','他段','式',1,1,NULL);
INSERT INTO TunPhoto VALUES (1,1,1,'p1.jpg','北口','2020-05-01 00:00:00'),(2,1,2,'p2.jpg','車道',NULL),(3,2,1,'p3.jpg','南口',NULL);");
        }

        /// <summary>
        /// ExpandoObject implements IDictionary&lt;string, object&gt;, so a row's values can be
        /// read by keys such as "Data3".
        /// </summary>
        private static IDictionary<string, object> Row(API.TableView<ExpandoObject> view, int i) => view.Rows[i];

        /// <summary>
        /// The cast to string would throw on a column whose values are not strings; null values
        /// pass through as null.
        /// </summary>
        private static string[] Column(API.TableView<ExpandoObject> view, string key) =>
            view.Rows.Select(r => (string)((IDictionary<string, object>)r)[key]).ToArray();

        [Fact]
        public void WebView1ShowsProjectInfoAndStructuresOfTheTypeWithZeroEmpty()
        {
            Assert.Equal(new[] { "主坑", "導坑" }, Service.FindStructureTypes().Select(p => p.Value));
            // Only structures of type 1 are kept, so the pilot tunnel row of type 2 is left out
            // and Assert.Single holds.
            var view = Service.QueryWebView1(1, 1);
            // The NULL operating year stays null, while the year 2006 and the overburden 350.5
            // become strings.
            Assert.Equal(new[] { "宜蘭", "台北", "0K+000", "12K+900", "一級", "甲設計", "乙監造", "丙營造", "2006", null, "350.5" },
                new[] { view.StartCity, view.EndCity, view.StartStation, view.EndStation, view.Grade, view.Designer, view.Supervisor,
                    view.Contractor, view.CompletionYear, view.ToperatingYear, view.ToverBurden });
            Assert.Equal("名稱", view.StructureInfoRecords.Headers[0]);
            var row = Row(view.StructureInfoRecords, 0);
            Assert.Single(view.StructureInfoRecords.Rows);
            // The seed values 0, 12900, 12900, 10.5 and 0 come back as "", "12900", "12900",
            // "10.5" and "": numbers become strings and zero becomes empty.
            Assert.Equal(new object[] { "南下線", "", "12900", "12900", "10.5", "", "雙車道" }, Enumerable.Range(1, 7).Select(k => row["Data" + k]));
        }

        [Fact]
        public void WebView2ListsReportDocumentsWithFilePaths()
        {
            // The section itself is listed first under key 0, then each tunnel of the section by
            // id.
            Assert.Equal(new[] { "0 雪山段", "1 雪山隧道", "2 彭山隧道" }, Service.FindReportBelongs(1).Select(p => p.Key + " " + p.Value));
            Assert.Equal(new[] { "ALL", "年報", "檢測報告" }, Service.FindReportTypes().Select(p => p.Value));
            var docs = Service.QueryWebView2(1, 0, 0, 1).ReportDocRecords;
            // All three reports come back, including the section-level annual.pdf and tunnel 2's
            // annual-2.pdf.
            Assert.Equal(new[] { "annual.pdf", "check-1.pdf", "annual-2.pdf" }, Column(docs, "Data3"));
            // check-1.pdf belongs to tunnel 1, so its path joins that tunnel's folder T1 and the
            // doc folder: files\T1\doc\check-1.pdf.
            Assert.Equal(new object[] { "檢測報告", "雪山檢測", "x", "files\\T1\\doc\\check-1.pdf" },
                new[] { "Data1", "Data2", "Data4", "File" }.Select(k => Row(docs, 1)[k]));
        }

        [Fact]
        public void WebView3ListsBuiltDrawingsWithFilePaths()
        {
            Assert.Equal(new[] { "ALL", "竣工圖", "設計圖" }, Service.FindDrawingTypes().Select(p => p.Value));
            Assert.Equal(new[] { "ALL", "襯砌" }, Service.FindDrawingStructureTypes().Select(p => p.Value));
            Assert.Equal(new[] { "ALL", "平面", "斷面" }, Service.FindDrawingFigureTypes().Select(p => p.Value));
            Assert.Equal(100f, Service.FindStationDiff(1));
            var drawings = Service.QueryWebView3(1, 0, 0, 0).BuiltDrawingRecords;
            // D-09 is a drawing of tunnel 2 and is left out.
            Assert.Equal(new[] { "D-01", "D-02", "D-03" }, Column(drawings, "Data1"));
            // The stations 1000 and 2000 come back as strings in Data6 and Data7.
            Assert.Equal(new object[] { "主坑斷面", "files\\T1\\dwg\\d01.dwg", "竣工圖", "襯砌", "d01.dwg", "1000", "2000" },
                new[] { "Data2", "File", "Data3", "Data4", "Data5", "Data6", "Data7" }.Select(k => Row(drawings, 0)[k]));
        }

        [Fact]
        public void WebView4ListsMethodsUnderTheirTypePathWithPriceAnalysis()
        {
            var methods = Service.QueryWebView4(1, 1).MaintainTypeRecords;
            Assert.Equal(2, methods.Count);
            var m = methods[0];
            // Method 12304 resolves all three level names. Its NULL remark comes back as "", and
            // its figure path uses the method folder with no tunnel folder.
            Assert.Equal(new[] { "裂縫", "注入", "環氧樹脂", "12304", "低壓注入", "m", "1500", "files\\method\\f1.png", "" },
                new[] { m.Level1, m.Level2, m.Level3, m.MethodId, m.Method, m.Unit, m.UnitPrice, m.FigureNameFilePath, m.Remarks });
            Assert.Equal(new[] { "樹脂", "工資" }, Column(m.PriceAnalysisRecords, "Data1"));
            // Data5 is the line's amount: 2 × 500 and 0.5 × 2000 both give 1000. The price line
            // seeded under the second group is not included.
            Assert.Equal(new[] { "1000", "1000" }, Column(m.PriceAnalysisRecords, "Data5"));
            Assert.Equal("0.5", Row(m.PriceAnalysisRecords, 1)["Data3"]);
            var two = methods[1];
            // Method 20001 gets only a first-level name, and its other levels stay null.
            Assert.Equal(new[] { "剝落", null, null, "敲除", "人工" }, new[] { two.Level1, two.Level2, two.Level3, two.Method, two.Remarks });
            // With no price lines, the method's PriceAnalysisRecords is null rather than an empty
            // table.
            Assert.Null(two.PriceAnalysisRecords);
        }

        [Fact]
        public void WebView5ListsPhotosWithFilePaths()
        {
            Assert.Equal(new[] { "ALL", "洞口", "內部" }, Service.FindPhotoTypes().Select(p => p.Value));
            var photos = Service.QueryWebView5(1, 0).PhotoRecords;
            // p3.jpg belongs to tunnel 2 and is left out.
            Assert.Equal(new[] { "p1.jpg", "p2.jpg" }, Column(photos, "Data2"));
            // The stored 2020-05-01 00:00:00 is shown as the date 2020/05/01, without the time.
            Assert.Equal(new object[] { "洞口", "files\\T1\\photo\\p1.jpg", "北口", "2020/05/01" },
                new[] { "Data1", "File", "Data3", "Data4" }.Select(k => Row(photos, 0)[k]));
        }

        [Fact]
        public void BelongingTypeStationAndKeywordFiltersNarrowTheRows()
        {
            // Belonging 1 keeps only tunnel 1's report.
            Assert.Equal(new[] { "check-1.pdf" }, Column(Service.QueryWebView2(1, 1, 0, 1).ReportDocRecords, "Data3"));
            // Type 1 keeps both annual reports, whatever they belong to.
            Assert.Equal(new[] { "annual.pdf", "annual-2.pdf" }, Column(Service.QueryWebView2(1, 0, 1, 1).ReportDocRecords, "Data3"));
            // The keyword -2 matches the file name annual-2.pdf, since its title 彭山年報 does not
            // contain it.
            Assert.Equal(new[] { "annual-2.pdf" }, Column(Service.QueryWebView2(1, 0, 0, 1, "-2").ReportDocRecords, "Data3"));

            Assert.Equal(new[] { "D-01", "D-03" }, Column(Service.QueryWebView3(1, 1, 1, 0).BuiltDrawingRecords, "Data1"));
            Assert.Equal(new[] { "D-01" }, Column(Service.QueryWebView3(1, 0, 0, 2).BuiltDrawingRecords, "Data1"));
            // D-03 has no stations and passes both station ranges. D-02 (3000 to 4000) lies inside
            // 2500 to 4500, and D-01 (1000 to 2000) inside 0 to 2500.
            Assert.Equal(new[] { "D-02", "D-03" }, Column(Service.QueryWebView3(1, 0, 0, 0, 2500, 4500).BuiltDrawingRecords, "Data1"));
            Assert.Equal(new[] { "D-01", "D-03" }, Column(Service.QueryWebView3(1, 0, 0, 0, 0, 2500).BuiltDrawingRecords, "Data1"));
            // The keyword d02 matches the file name d02.dwg.
            Assert.Equal(new[] { "D-02" }, Column(Service.QueryWebView3(1, 0, 0, 0, 0, 0, "d02").BuiltDrawingRecords, "Data1"));

            // The keyword 注入 keeps 低壓注入 and drops 敲除.
            Assert.Equal(new[] { "低壓注入" }, Service.QueryWebView4(1, 1, "注入").MaintainTypeRecords.Select(m => m.Method));

            Assert.Equal(new[] { "p2.jpg" }, Column(Service.QueryWebView5(1, 2).PhotoRecords, "Data2"));
            Assert.Equal(new[] { "p1.jpg" }, Column(Service.QueryWebView5(1, 0, "p1").PhotoRecords, "Data2"));
        }

        [Fact]
        public void QueriesWithoutRowsThrowDataNotExistOrLeaveTheViewEmpty()
        {
            // Tunnel 2 has no project info row, and view 1 then returns null fields and no rows
            // instead of throwing.
            var view = Service.QueryWebView1(2, 1);
            Assert.Null(view.StartCity);
            Assert.Empty(view.StructureInfoRecords.Rows);
            // Views 2, 3 and 5 throw DataNotExistException when their filters match no row.
            Assert.Throws<Web.QueryService.DataNotExistException>(() => Service.QueryWebView2(1, 2, 2, 2));
            Assert.Throws<Web.QueryService.DataNotExistException>(() => Service.QueryWebView3(2, 2, 0, 0));
            Assert.Throws<Web.QueryService.DataNotExistException>(() => Service.QueryWebView5(2, 2));
        }
    }
}
