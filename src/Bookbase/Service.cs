/*
 * Builds the data behind a set of Bookbase web views and the option lists for their filters. Each
 * QueryWebViewN method fetches records from MaintainData.QueryService and turns the master table
 * into a TableView of ExpandoObject rows through ToGenericTableView, using a per-column callback
 * that adds fields such as a full File path. Keyword and station filters then run over the source
 * rows and copy the converted row at the same index. The Find methods return id/name pairs from
 * API.Service, most with a leading 0 "ALL" entry. The only shared state is the static logger, used
 * when the debug flag is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Dynamic;
using TSMS_API.Web._VB;

namespace TSMS_API.Web.Bookbase
{
    public class Service
    {

        /// <summary>
        /// One logger for the whole class, keyed to the declaring type; only the debug traces in
        /// the QueryWebView methods write to it.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the "ttype" schema list as is, without the 0 "ALL" entry that the other Find
        /// lists prepend.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindStructureTypes()
        {
            return API.Service.FindSchemaListInfo("ttype");
        }

        /// <summary>
        /// Project header fields plus the structure table for one tunnel; the year and overburden
        /// fields stay null when the database value is DBNull.
        /// </summary>
        public class WebView1
        {

            public string StartCity { get; set; }
            public string EndCity { get; set; }
            public string StartStation { get; set; }
            public string EndStation { get; set; }
            public string Grade { get; set; }
            public string Designer { get; set; }
            public string Supervisor { get; set; }
            public string Contractor { get; set; }
            public string CompletionYear { get; set; }
            public string ToperatingYear { get; set; }
            public string ToverBurden { get; set; }

            public API.TableView<ExpandoObject> StructureInfoRecords { get; set; }

        }

        /// <summary>
        /// Fills the header fields from the first project-info row, then converts the structure
        /// records for the given structure type; debug only controls the log lines.
        /// </summary>
        public static WebView1 QueryWebView1(int tunnelId, int structureTypeId, bool debug = true)
        {
            var webView1 = new WebView1();

            var exportProjInfoTable = MaintainData.QueryService.GetTunnelProjectInfoRecords(tunnelId);
            if (debug)
            {
                logger.Debug($"\nWebView1.StartCity, WebView1.EndCity, WebView1.StartStation, WebView1.EndStation, WebView1.Grade, WebView1.Designer, WebView1.Supervisor, WebView1.Contractor: TSMS_API.MaintainData.QueryService.GetTunnelProjectInfoRecords(tunnelId={tunnelId})");
            }

            // When the project table is null the header fields all stay null, but the structure
            // records are still queried below.
            if (exportProjInfoTable != null)
            {
                webView1.StartCity = Conversions.ToString(exportProjInfoTable.Rows[0]["startcity"]);
                webView1.EndCity = Conversions.ToString(exportProjInfoTable.Rows[0]["endcity"]);
                webView1.StartStation = Conversions.ToString(exportProjInfoTable.Rows[0]["startstation"]);
                webView1.EndStation = Conversions.ToString(exportProjInfoTable.Rows[0]["endstation"]);
                webView1.Grade = Conversions.ToString(exportProjInfoTable.Rows[0]["tgrade"]);
                webView1.Designer = Conversions.ToString(exportProjInfoTable.Rows[0]["tdesigner"]);
                webView1.Supervisor = Conversions.ToString(exportProjInfoTable.Rows[0]["tsupervisor"]);
                webView1.Contractor = Conversions.ToString(exportProjInfoTable.Rows[0]["tcontractor"]);
                // The year columns are checked against DBNull so that a missing year leaves the
                // property null rather than converting DBNull.
                if (exportProjInfoTable.Rows[0]["tcompletionyear"] != DBNull.Value)
                {
                    webView1.CompletionYear = Conversions.ToString(exportProjInfoTable.Rows[0]["tcompletionyear"]);
                }
                if (exportProjInfoTable.Rows[0]["toperatingyear"] != DBNull.Value)
                {
                    webView1.ToperatingYear = Conversions.ToString(exportProjInfoTable.Rows[0]["toperatingyear"]);
                }
                // Overburden is tested both for a null reference and for DBNull before it is
                // converted.
                if (exportProjInfoTable.Rows[0]["toverburden"] != null && Information.IsDBNull(exportProjInfoTable.Rows[0]["toverburden"]) == false)
                    webView1.ToverBurden = Conversions.ToString(exportProjInfoTable.Rows[0]["toverburden"]);
            }

            var exportStructureTable = MaintainData.QueryService.QueryStructureInfoRecords(tunnelId, structureTypeId);
            if (debug)
            {
                logger.Debug($"\nWebView1.StructureInfoRecords: TSMS_API.MaintainData.QueryService.QueryStructureInfoRecords(tunnelId={tunnelId}, structureTypeId={structureTypeId})");
            }
            // The callback gets the column index i and maps source attribute _DataN to output
            // field DataN with N = i + 1, so i = 0 reads _Data1 and writes Data1; it returns 0
            // only after writing a float column itself.
            webView1.StructureInfoRecords = exportStructureTable.Master.ToGenericTableView((i, row, newRow) =>
            {
                var attr = Util.GetAttr<object>(row, "_Data" + (i + 1));
                // The boxed value's runtime type must be float for this branch; other types, and
                // null, go through the else path.
                if (attr != null && attr.GetType().IsAssignableFrom(typeof(float)))
                {
                    var value = (float)attr;
                    IDictionary<string, object> fields = newRow;
                    // A zero float shows as an empty string, for example 0 becomes "" while 12.5
                    // becomes "12.5".
                    if (value == 0)
                        fields["Data" + (i + 1)] = "";
                    else
                        fields["Data" + (i + 1)] = value.ToString();
                    return 0;
                }

                return i + 1;
            });

            return webView1;
        }

        /// <summary>
        /// The first entry always has id 0 and the section's name, followed by one entry per tunnel
        /// in that section with its tunid and Data1 as the name.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindReportBelongs(int sectionId)
        {
            var tunnelInfo = API.QueryService.QueryTunnelsInfoBySection(sectionId);
            var result = new List<KeyValuePair<int, string>>();

            // Only the first name returned for the section is used.
            var resultSectionName = API.Service.FindSectionName(0, sectionId);
            result.Add(new KeyValuePair<int, string>(0, resultSectionName[0].Value));
            foreach (var row in tunnelInfo.Master.Rows)
            {
                result.Add(new KeyValuePair<int, string>(row.tunid, row.Data1));
            }
            return result;
        }

        /// <summary>
        /// Report types with a 0 "ALL" entry placed before the schema entries.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindReportTypes()
        {
            var result = API.Service.FindSchemaListInfo("report_type");
            result.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return result;
        }

        public class WebView2
        {
            public API.TableView<ExpandoObject> ReportDocRecords { get; set; }
        }

        /// <summary>
        /// tunnelId is not passed to the query; it only picks the folder used to build each row's
        /// File path.
        /// </summary>
        public static WebView2 QueryWebView2(int sectionId, int mainReportBelongId, int reportTypeId, int tunnelId, string? keyword = null, bool debug = true)
        {
            var webView2 = new WebView2();

            var reportDocTable = MaintainData.QueryService.QueryReportDocRecords(sectionId, mainReportBelongId, reportTypeId);
            if (debug)
            {
                logger.Debug($"\nWebView2.ReportDocRecords: TSMS_API.MaintainData.QueryService.QueryReportDocRecords(sectionId={sectionId}, mainReportBelongId={mainReportBelongId}, reportTypeId={reportTypeId})");
            }
            // A null result is reported as DataNotExistException instead of an empty view.
            if (Information.IsNothing(reportDocTable))
                throw new QueryService.DataNotExistException();

            // At column index 2 the file name in _Data3 becomes File, the tunnel's report-document
            // folder plus a backslash plus the name, or null when the name is null or empty.
            var table = reportDocTable.Master.ToGenericTableView((i, row, newRow) =>
            {
                dynamic newRow_ = newRow;
                switch (i)
                {
                    case 2:
                        var attr = Util.GetAttr<object>(row, "_Data3");
                        if (String.IsNullOrEmpty((string)attr))
                            newRow_.File = null;
                        else
                            newRow_.File = API.Service.GetFullDirName(tunnelId, (int)API.QueryService.TunnelInfoType.ReportDocFile) + "\\" + attr;
                        break;
                }
                return i + 1;
            });

            // A new view is built from the same headers so that only the rows passing the keyword
            // filter are copied in.
            webView2.ReportDocRecords = new API.TableView<ExpandoObject>();
            webView2.ReportDocRecords.Headers = table.Headers;
            webView2.ReportDocRecords.Rows = new List<ExpandoObject>();

            // Source row i and converted row i are taken as the same record, so the filter reads
            // the raw row and adds table.Rows[i].
            for (var i = 0; i < reportDocTable.Master.Rows.Count; i++)
            {
                var row = reportDocTable.Master.Rows[i];
                var show = true;
                // string.Contains is ordinal and case-sensitive; an empty keyword matches every
                // row, while a null keyword skips the filter.
                if (keyword != null) show = row.Data3!.Contains(keyword);
                if (show) webView2.ReportDocRecords.Rows.Add(table.Rows[i]);
            }


            return webView2;
        }

        public static List<KeyValuePair<int, string>> FindDrawingTypes()
        {
            var result = API.Service.FindSchemaListInfo("drawingtype");
            result.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return result;
        }

        public static List<KeyValuePair<int, string>> FindDrawingStructureTypes()
        {
            var result = API.Service.FindSchemaListInfo("drawingstructtype");
            result.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return result;
        }

        public static List<KeyValuePair<int, string>> FindDrawingFigureTypes()
        {
            var result = API.Service.FindSchemaListInfo("drawingfiguretype");
            result.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return result;
        }

        public static float FindStationDiff(int tunnelId)
        {
            return API.Service.FindStationdiff(tunnelId);
        }

        public class WebView3
        {
            public API.TableView<ExpandoObject> BuiltDrawingRecords { get; set; }
        }

        /// <summary>
        /// Filters drawings by type ids in the query, then by station range and file-name keyword
        /// in memory; a station bound of 0 means no bound.
        /// </summary>
        public static WebView3 QueryWebView3(int tunnelId, int drawingTypeId, int drawingstructureTypeId, int drawingFigureTypeId, int startStation = 0, int endStation = 0, string? keyword = null, bool debug = true)
        {
            var webView3 = new WebView3();

            // The second argument is passed as an empty string.
            var builtDrawingTable = MaintainData.QueryService.QueryBuiltDrawingRecords(tunnelId, "", drawingTypeId, drawingstructureTypeId, drawingFigureTypeId);
            if (debug)
            {
                logger.Debug($"\nWebView3.BuiltDrawingRecords: TSMS_API.MaintainData.QueryService.QueryBuiltDrawingRecords(tunnelId={tunnelId}, \"\", drawingTypeId={drawingTypeId}, drawingstructureTypeId={drawingstructureTypeId}, drawingFigureTypeId={drawingFigureTypeId})");
            }
            if (Information.IsNothing(builtDrawingTable))
                throw new QueryService.DataNotExistException();

            // At column index 1 the file name in _Data5 becomes File under the tunnel's
            // built-drawing folder, or null when the name is empty.
            var table = builtDrawingTable.Master.ToGenericTableView((i, row, newRow) =>
            {
                dynamic newRow_ = newRow;
                switch (i)
                {
                    case 1:
                        var attr = Util.GetAttr<object>(row, "_Data5");
                        if (String.IsNullOrEmpty((string)attr))
                            newRow_.File = null;
                        else
                            newRow_.File = API.Service.GetFullDirName(tunnelId, (int)API.QueryService.TunnelInfoType.BuildDrawingFile) + "\\" + attr;
                        break;
                }
                return i + 1;
            });

            webView3.BuiltDrawingRecords = new API.TableView<ExpandoObject>();
            webView3.BuiltDrawingRecords.Headers = table.Headers;
            webView3.BuiltDrawingRecords.Rows = new List<ExpandoObject>();

            for (var i = 0; i < builtDrawingTable.Master.Rows.Count; i++)
            {
                var row = builtDrawingTable.Master.Rows[i];
                var show = true;
                // A row whose Data6 converts to 0 passes the lower bound. Example: with
                // startStation 100, Data6 150 is shown and Data6 80 is hidden.
                if (startStation != 0 && Conversions.ToInteger(row.Data6) != 0 && row.Data6 != null)
                    show = Conversions.ToInteger(row.Data6) >= startStation;
                // The upper bound is inclusive: with endStation 200, Data7 200 is shown and 250 is
                // hidden; a row whose Data7 converts to 0 passes.
                if (endStation != 0 && Conversions.ToInteger(row.Data7) != 0 && row.Data7 != null)
                    show = show && !(Conversions.ToInteger(row.Data7) > endStation);
                if (keyword != null)
                    show = show && row.Data5!.Contains(keyword); // Data5: Filename

                if (show) webView3.BuiltDrawingRecords.Rows.Add(table.Rows[i]);
            }


            return webView3;
        }

        public class WebView4
        {
            /// <summary>
            /// One maintenance method with up to three levels of type names above it and, when
            /// present, its price analysis table.
            /// </summary>
            public struct MaintainType
            {
                public string Level1 { get; set; }
                public string? Level2 { get; set; }
                public string? Level3 { get; set; }
                public string MethodId { get; set; }
                public string Method { get; set; }
                public string Unit { get; set; }
                public string UnitPrice { get; set; }
                public string FigureName { get; set; }
                public string FigureNameFilePath { get; set; }
                public string Remarks { get; set; }

                public API.TableView<ExpandoObject> PriceAnalysisRecords { get; set; }

            }

            public List<MaintainType> MaintainTypeRecords { get; set; }
        }

        /// <summary>
        /// Rebuilds the type hierarchy from the digits of each type id, then walks it upward for
        /// every method that matches the keyword.
        /// </summary>
        public static WebView4 QueryWebView4(int sectionId, int tunnelId, string? keyword = null)
        {
            var webView4 = new WebView4();

            // Each type id maps to its row and its derived parent id, so the walk below can climb
            // without further queries.
            var flatMaintainType = MaintainData.QueryService.GetMaintainTypeRecords(sectionId, "0");
            var flatMaintainTypes = new Dictionary<string, Tuple<DataRow, string?>>();
            foreach (DataRow row in flatMaintainType.Rows)
            {
                var typeId = (string)row["type_id"];
                string? parentTypeId;
                // The parent id is derived from the first '0' in the id. "123" has none, so its
                // parent is "120"; "1200" has '0' at index 2, so the digit before it is zeroed,
                // giving "1000"; an id that starts with '0' has no parent.
                var index0 = typeId.IndexOf('0');
                if (index0 == -1)
                {
                    parentTypeId = typeId.Substring(0, typeId.Length - 1) + '0';
                }
                else if (index0 == 0)
                {
                    parentTypeId = null;
                }
                else
                {
                    char[] parentTypeIdChars = typeId.ToCharArray();
                    parentTypeIdChars[index0 - 1] = '0';
                    parentTypeId = new string(parentTypeIdChars);
                }
                flatMaintainTypes[typeId] = new Tuple<DataRow, string?>(row, parentTypeId);
            }

            var maintainMethod = MaintainData.QueryService.GetMaintainMethodRecords(sectionId, "0");
            webView4.MaintainTypeRecords = new List<WebView4.MaintainType>();
            // The method-id suffix length comes from the first method row and the first type row,
            // for example "123001" and "1230" give 2; every id is taken to have those lengths.
            var methodIdLength = maintainMethod.Rows[0]["method_id"].ToString()!.Length;
            var methodSuffixLength = methodIdLength - flatMaintainType.Rows[0]["type_id"].ToString()!.Length;
            foreach (DataRow row in maintainMethod.Rows)
            {
                var methodId = (string)row["method_id"];
                var method = (string)row["method"];
                // Methods whose name lacks the keyword are skipped before the hierarchy walk and
                // the price query.
                if (keyword != null && method.Contains(keyword) == false)
                    continue;
                // Dropping the suffix gives the owning type id, for example "123001" becomes
                // "1230".
                var typeId = methodId.Substring(0, methodId.Length - methodSuffixLength);
                var types = new Stack<DataRow>();
                // Pushes the type row and then each ancestor; the walk stops at a null parent or
                // at a parent id that is not in the dictionary, so the outermost type found ends
                // up on top of the stack.
                while (true)
                {
                    var item = flatMaintainTypes[typeId];
                    types.Push(item.Item1);
                    typeId = item.Item2;
                    if (typeId == null || flatMaintainTypes.ContainsKey(typeId) == false)
                        break;
                }

                // Popping yields the outermost type first; when the chain has more than three
                // entries, only the three outermost are kept.
                var level1 = (string)types.Pop()["type_name"];
                string? level2 = null;
                string? level3 = null;
                if (types.Count != 0) level2 = (string)types.Pop()["type_name"];
                if (types.Count != 0) level3 = (string)types.Pop()["type_name"];
                // MaintainType is a struct, so it is filled completely before Add; the list keeps
                // a copy, and changes made to the local after Add would not reach it.
                WebView4.MaintainType maintainType = new WebView4.MaintainType
                {
                    Level1 = level1,
                    Level2 = level2,
                    Level3 = level3,
                    MethodId = row["method_id"].ToString()!,
                    Method = method,
                    Unit = row["unit"].ToString()!,
                    UnitPrice = row["unit_price"].ToString()!,
                    FigureName = row["figureName"].ToString()!,
                    FigureNameFilePath = API.Service.GetFullDirName(5, (int)API.QueryService.SystemBaseInfoType.MaintainMethodFigure) + "\\" + row["figureName"].ToString()!,
                    Remarks = row["remarks"].ToString()!
                };

                // PriceAnalysisRecords stays null unless the table exists, has rows and Checked is
                // true.
                var priceInfoTable = MaintainData.QueryService.QueryPriceAnalysisRecords(sectionId, methodId);
                if (!Information.IsNothing(priceInfoTable))
                    if (priceInfoTable.Master.Rows.Count > 0 && priceInfoTable.Checked == true)
                        maintainType.PriceAnalysisRecords = priceInfoTable.Master.ToGenericTableView();

                webView4.MaintainTypeRecords.Add(maintainType);
            }

            return webView4;
        }

        /// <summary>
        /// Photo types with a 0 "ALL" entry placed before the schema entries.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindPhotoTypes()
        {
            var result = API.Service.FindSchemaListInfo("photo_type");
            result.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return result;
        }

        public class WebView5
        {
            public API.TableView<ExpandoObject> PhotoRecords { get; set; }
        }

        /// <summary>
        /// Same flow as the report and drawing views: query, convert with a File column, then
        /// keyword filter on the file name.
        /// </summary>
        public static WebView5 QueryWebView5(int tunnelId, int photoTypeId, string? keyword = null, bool debug = true)
        {
            var webView5 = new WebView5();

            var photoTable = MaintainData.QueryService.QueryTunRelatedPhotoRecords(tunnelId, photoTypeId);

            if (debug)
            {
                logger.Debug($"\nWebView5.PhotoRecords: TSMS_API.MaintainData.QueryService.QueryTunRelatedPhotoRecords(tunnelId={tunnelId}, photoTypeId={photoTypeId})");
            }

            // A null photo table raises DataNotExistException.
            if (Information.IsNothing(photoTable))
                throw new QueryService.DataNotExistException();

            // At column index 1 the file name in _Data2 becomes File under the tunnel's photo
            // folder, or null when it is empty.
            var table = photoTable.Master.ToGenericTableView((i, row, newRow) =>
            {
                dynamic newRow_ = newRow;
                switch (i)
                {
                    case 1:
                        var attr = Util.GetAttr<object>(row, "_Data2");
                        if (String.IsNullOrEmpty((string)attr))
                            newRow_.File = null;
                        else
                            newRow_.File = API.Service.GetFullDirName(tunnelId, (int)API.QueryService.TunnelInfoType.PhotoFile) + "\\" + attr;
                        break;
                }
                return i + 1;
            });

            webView5.PhotoRecords = new API.TableView<ExpandoObject>();
            webView5.PhotoRecords.Headers = table.Headers;
            webView5.PhotoRecords.Rows = new List<ExpandoObject>();

            for (var i = 0; i < photoTable.Master.Rows.Count; i++)
            {
                var row = photoTable.Master.Rows[i];
                // Rows whose Data2 file name lacks the keyword are left out; a null keyword keeps
                // every row.
                if (keyword != null && row.Data2!.Contains(keyword) == false)
                    continue;

                webView5.PhotoRecords.Rows.Add(table.Rows[i]);
            }

            return webView5;
        }


    }
}
