/*
 * Builds the data objects behind a set of inspection web views. Each QueryWebView method calls the
 * inspection query services and checks what comes back. It then turns each record's Master table
 * into a generic expando table through Util.ToGenericTableView and adds derived fields such as
 * photo paths, chart series or station text. The Find methods feed selection lists, and several of
 * them put a (0, "ALL") entry first. A missing required record raises a query-service exception,
 * while optional parts are left null; each query call is logged through the shared logger when
 * debug is true, which is the default.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using log4net;
using API = TSMS_API.API;
using TSMS_API.Inspect;
using TSMS_API.Web._VB;

namespace TSMS_API.Web.Inspect
{
    /// <summary>
    /// Static entry points grouped by region, one region per web view; the class holds no state
    /// besides the static logger declared at its end.
    /// </summary>
    public class Service
    {
#region WebView1

        /// <summary>
        /// Result of QueryWebView1: the injury record table with a Photo column added to each row,
        /// plus the wall and road map values, which stay null when the map query yields no wall
        /// map.
        /// </summary>
        public class WebView1
        {
            public API.TableView<ExpandoObject> TunInjureRecord { get; set; }
            public string TunWallMap { get; set; }
            public string TunRoadMap { get; set; }
        }

        /// <summary>
        /// 取出歷次襯砌檢測狀況明細表的資料，顯示在左側。
        /// 右側的全隧道平面展開圖含有斷面號碼、格式化顯示圖。
        /// </summary>
        public static WebView1 QueryWebView1(int tunnelId, int structureId, int projectId,
            int startSectorId, int endSectorId, int comparisonProjectId = 0, bool injureLable = false,
            bool repairPlotMode = true, bool debug = true)
        {
            WebView1 result = new WebView1();

            // Injury records for the sector range; a null result is treated as invalid sector data
            // and aborts the whole view, so no map query is made.
            TunInjureRecord injureRecord = TSMS_API.Inspect.QueryService.QueryTunInjureRecords(
                tunnelId, structureId, projectId, startSectorId, endSectorId);
            // The format array lists the view fields being filled and the query being called, then
            // the argument values, so the log line reads like the call itself; nothing is
            // formatted when debug is false.
            if (debug) { logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, projectId={4}, startSectorId={5}, endSectorId={6})",
                new[] { "WebView1.TunInjureRecord", "TSMS_API.Inspect.QueryService.QueryTunInjureRecords", tunnelId.ToString(),
                    structureId.ToString(), projectId.ToString(), startSectorId.ToString(), endSectorId.ToString() }); }

            if (Information.IsNothing(injureRecord)) { throw new QueryService.InvalidSectorData(); }

            // The loop below pairs the i-th Master row with the i-th generic row, so it relies on
            // ToGenericTableView keeping Master's row order and count.
            result.TunInjureRecord = Util.ToGenericTableView<TunInjureRecord.Inner2>(injureRecord.Master);
            int i = 0;
            foreach (TunInjureRecord.Inner2 row in injureRecord.Master.Rows)
            {
                dynamic newRow = result.TunInjureRecord.Rows[i++];
                // Photo is PhotoPath and the file name joined by a backslash, e.g. "D:\photos" and
                // "a.jpg" give "D:\photos\a.jpg"; an empty or null imageFileName still yields
                // PhotoPath followed by a backslash.
                newRow.Photo = injureRecord.PhotoPath + @"\" + row.imageFileName;
            }

            // This view has no separate compare flag, so repairPlotMode is passed in both of the
            // last two positions, after injureLable and a fixed 0.
            TunMapRecord mapRecord = TSMS_API.Inspect.QueryService.QueryInspectMapDraw(
                tunnelId, structureId, projectId, comparisonProjectId, startSectorId, endSectorId,
                injureLable, 0, repairPlotMode, repairPlotMode);
            if (debug) { logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, projectId={4}, comparisonProjectId={5}, startSectorId={6}, endSectorId={7}, injureLable={8}, 0, repairPlotMode={9}, repairPlotMode={10})",
                new[] { "WebView1.TunWallMap, WebView1.TunRoadMap", "TSMS_API.Inspect.QueryService.QueryInspectMapDraw",
                    tunnelId.ToString(), structureId.ToString(), projectId.ToString(), comparisonProjectId.ToString(),
                    startSectorId.ToString(), endSectorId.ToString(), injureLable.ToString(), repairPlotMode.ToString(), repairPlotMode.ToString() }); }

            // Both maps are copied only when the wall map is present; the road map is then taken
            // as it is and may itself be null.
            if (!Information.IsNothing(mapRecord.TunWallMap))
            {
                result.TunWallMap = mapRecord.TunWallMap;
                result.TunRoadMap = mapRecord.TunRoadMap;
            }

            return result;
        }

        /// <summary>
        /// Structure type list from the schema with (0, "ALL") placed first; key 0 is the value
        /// FindStructures answers with the ALL entry alone.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindStructureTypes()
        {
            List<KeyValuePair<int, string>> result = API.Service.FindSchemaListInfo("structtype");
            result.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return result;
        }

        /// <summary>
        /// Returns the structure list for one tunnel and structure type, headed by (0, "ALL"); the
        /// list depends only on the type id, as the switch below chooses.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindStructures(int tunnelId, int structureTypeId)
        {
            List<KeyValuePair<int, string>> result = null;
            // Type 0, like any type without a list of its own, yields only the "ALL" entry. Types
            // 1 to 3 choose the lining, other-structure or shaft list.
            switch (structureTypeId)
            {
                case 0:
                default:
                    result = new List<KeyValuePair<int, string>>();
                    break;
                case (int)ConstService.StructTypes.Tunnel:
                    result = API.Service.FindStructuresName(tunnelId, 0);
                    break;
                case (int)ConstService.StructTypes.OtherInstallation:
                    result = TSMS_API.Inspect.Service.FindOtherStructures(tunnelId);
                    break;
                case (int)ConstService.StructTypes.Shaft:
                    result = TSMS_API.Shaft.Service.FindShafts(tunnelId);
                    break;
            }
            // Inserting at index 0 keeps ALL ahead of whatever the chosen service returned; the
            // list from the service is modified in place.
            result.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return result;
        }

        /// <summary>
        /// Unlike the other list methods, no ALL entry is added, so the caller gets only the
        /// projects the service returns.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindProjects(int tunnelId, int structureId, int structureTypeId)
        {
            return API.Service.FindNDTProjsByStructure(tunnelId, structureId, structureTypeId);
        }

        /// <summary>
        /// NDT method list with (0, "ALL") placed first, built the same way as FindStructureTypes.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindNDTs()
        {
            List<KeyValuePair<int, string>> result = API.Service.FindSchemaListInfo("NDT");
            result.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return result;
        }


#endregion

#region WebView2

        /// <summary>
        /// Result of QueryWebView2: primary and comparison NDT tables plus map and legend values;
        /// NDTRecord2 stays null unless a comparison record is found.
        /// </summary>
        public class WebView2
        {
            public API.TableView<ExpandoObject> NDTRecord { get; set; }
            public API.TableView<ExpandoObject> NDTRecord2 { get; set; }
            public string NDTMap { get; set; }
            public string NDTLegend { get; set; }
        }

        /// <summary>
        /// Queries NDT records for one project and method over the start/end range, throws
        /// DataNotExistException when there are none, copies the map and legend names and converts
        /// the table with a callback that builds file paths; a second query fills the comparison
        /// table.
        /// </summary>
        public static WebView2 QueryWebView2(int tunnelId, int structureId, int structureTypeId, int projectId, int NDTId,
            float start = 0, float end = 0, int comparisonProjectId = -1, bool debug = true)
        {
            WebView2 result = new WebView2();
            // start and end default to 0 and are passed through unchanged, together with a fixed
            // trailing 0.
            NDTRecord ndtRecord = TSMS_API.Inspect.QueryService.QueryNDTRecords(tunnelId, structureId, structureTypeId, projectId, NDTId, start, end, 0);
            if (debug)
            {
                logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, structureTypeId={4}, projectId={5}, NDTId={6}, start={7}, end={8}, 0)",
                    new[] { "WebView2.NDTMap, WebView2.NDTLegend, WebView2.NDTRecord", "TSMS_API.Inspect.QueryService.QueryNDTRecords",
                        tunnelId.ToString(), structureId.ToString(), structureTypeId.ToString(), projectId.ToString(), NDTId.ToString(),
                        start.ToString(), end.ToString() });
            }
            if (Information.IsNothing(ndtRecord)) { throw new QueryService.DataNotExistException(); }

            // A null or empty name leaves the property null rather than an empty string.
            if (!string.IsNullOrEmpty(ndtRecord.NDTMapName)) result.NDTMap = ndtRecord.NDTMapName;
            if (!string.IsNullOrEmpty(ndtRecord.NDTLegendName)) result.NDTLegend = ndtRecord.NDTLegendName;

            // Defined once so the primary and comparison tables get the same column handling; it
            // captures ndtRecord, so paths in both tables are built from the primary record's
            // PhotoPath.
            Func<API.TableView<NDTRecord.Inner2>, API.TableView<ExpandoObject>> toTable =
                delegate (API.TableView<NDTRecord.Inner2> master) {
                    // Column indices 10, 11 and 12 add File, Photo1 and Photo2 from the _Data11,
                    // _Data12 and _Data13 attributes, an offset of one between index and attribute
                    // number; every other index adds nothing.
                    return Util.ToGenericTableView<NDTRecord.Inner2>(master, (int i, object row, ExpandoObject newRow) => {
                        dynamic tmpRow = newRow;
                        switch (i)
                        {
                            case 10:
                                // The attribute value is cast to string, so a null becomes a null
                                // string and is handled by the empty test below.
                                string filename = (string)Util.GetAttr<object>(row, "_Data11");
                                if (!String.IsNullOrEmpty(filename)) {
                                    // An empty file name gives "" rather than a path ending in a
                                    // backslash, unlike the Photo column of WebView1.
                                    tmpRow.File = ndtRecord.PhotoPath + @"\" + filename;
                                } else {
                                    tmpRow.File = "";
                                }
                                break;
                            case 11:
                                string filename1 = (string)Util.GetAttr<object>(row, "_Data12");
                                if (!String.IsNullOrEmpty(filename1)) {
                                    tmpRow.Photo1 = ndtRecord.PhotoPath + @"\" + filename1;
                                } else {
                                    tmpRow.Photo1 = "";
                                }
                                break;
                            case 12:
                                string filename2 = (string)Util.GetAttr<object>(row, "_Data13");
                                if (!String.IsNullOrEmpty(filename2)) {
                                    tmpRow.Photo2 = ndtRecord.PhotoPath + @"\" + filename2;
                                } else {
                                    tmpRow.Photo2 = "";
                                }
                                break;
                        }
                        // Every index, handled or not, returns the index plus one.
                        return ++i;
                    });
                };
            

            result.NDTRecord = toTable(ndtRecord.Master);

            // A comparison table is only queried for a positive id. The default of -1 and 0 both
            // leave NDTRecord2 null, as does a comparison project that the query does not know.
            if (comparisonProjectId > 0)
            {
                // Same tunnel, structure, type, method and range as the primary query; only the
                // project id differs.
                NDTRecord comparisonRecord = TSMS_API.Inspect.QueryService.QueryNDTRecords(tunnelId, structureId, structureTypeId, comparisonProjectId, NDTId, start, end, 0);
                if (debug)
                {
                    logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, structureTypeId={4}, comparisonProjectId={5}, NDTId={6}, start={7}, end={8}, 0)",
                        new[] { "WebView2.NDTRecord2", "TSMS_API.Inspect.QueryService.QueryNDTRecords",
                        tunnelId.ToString(), structureId.ToString(), structureTypeId.ToString(), comparisonProjectId.ToString(), NDTId.ToString(),
                        start.ToString(), end.ToString() });
                }
                // A missing comparison record is not an error, unlike a missing primary record.
                if (!Information.IsNothing(comparisonRecord)) result.NDTRecord2 = toTable(comparisonRecord.Master);
            }

            return result;
        }


#endregion

#region WebView3

        /// <summary>
        /// Result of QueryWebView3: sector evaluation table, injury percentage chart, judge
        /// statistics table and chart, and a size statistics table whose rows each carry their own
        /// chart.
        /// </summary>
        public class WebView3
        {
            public API.TableView<ExpandoObject> TunSectorEvaluationRecord { get; set; }
            public API.ChartView TunInjurePercentCalChart { get; set; }
            public API.TableView<ExpandoObject> RecordData { get; set; }
            public API.ChartView RecordDataChart { get; set; }
            public API.TableView<ExpandoObject> RecordData2 { get; set; }
        }

        /// <summary>
        /// The evaluation table and percentage chart are required and throw DataNotExistException
        /// when missing. The judge and size statistics are optional, and the project type found by
        /// GetProjType decides how much of the judge statistics is shown.
        /// </summary>
        public static WebView3 QueryWebView3(int tunnelId, int structureId, int projectId, int startSectorId,
            int endSectorId, int comparisonProjectId = 0, bool debug = true)
        {
            WebView3 result = new WebView3();

            TunSectorEvaluationRecord evaluation = TSMS_API.Inspect.QueryService.QueryTunSectorEvaluationData(
            structureId, projectId, startSectorId, endSectorId, comparisonProjectId);
            if (debug) {
                logger.DebugFormat("\n{0}: {1}(structureId={2}, projectId={3}, startSectorId={4}, endSectorId={5}, comparisonProjectId={6})",
                new[] { "WebView3.TunSectorEvaluationRecord", "TSMS_API.Inspect.QueryService.QueryTunSectorEvaluationData",
                    structureId.ToString(), projectId.ToString(), startSectorId.ToString(), endSectorId.ToString(), comparisonProjectId.ToString() });
            }

            // The || chain short-circuits, so Checked and Master are read only for a non-null
            // record; a record that is unchecked or has no rows throws just like a missing one.
            if (Information.IsNothing(evaluation) || !evaluation.Checked || evaluation.Master.Rows.Count == 0) { throw new QueryService.DataNotExistException(); }

            // For column index 4 the callback sets Data5 from _sectorid and for index 5 it sets
            // Data6 from _Injurejudge, returning 0 in both cases; other indices return the index
            // plus one.
            result.TunSectorEvaluationRecord = Util.ToGenericTableView<TunSectorEvaluationRecord.Inner2>(evaluation.Master, (i, row, newRow) =>
            {
                dynamic tmpRow = newRow;
                switch (i)
                {
                    case 4:
                        tmpRow.Data5 = (Util.GetAttr<object>(row, "_sectorid"));
                        return 0;
                    case 5:
                        tmpRow.Data6 = ((string)Util.GetAttr<object>(row, "_Injurejudge"));
                        return 0;
                }
                return ++i;
            });


            // The chart covers the same tunnel, structure, project and sector range as the table
            // above; it takes no comparison project.
            InnerChart percentChart = TSMS_API.Inspect.QueryService.QueryTunInjurePercentCal(tunnelId, structureId, projectId, startSectorId, endSectorId);
            if (debug) {
                logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, projectId={4}, startSectorId={5}, endSectorId={6})",
                new[] { "WebView3.TunInjurePercentCalChart", "TSMS_API.Inspect.QueryService.QueryTunInjurePercentCal",
                    tunnelId.ToString(), structureId.ToString(), projectId.ToString(), startSectorId.ToString(), endSectorId.ToString() });
            }

            if (Information.IsNothing(percentChart)) { throw new QueryService.DataNotExistException(); }

            result.TunInjurePercentCalChart = percentChart.Chart1;

            // projectType stays 0 when GetProjType returns null or an empty list, which puts the
            // judge statistics in no branch of the switch below.
            int projectType = 0;
            List<KeyValuePair<int, string>> projectTypes = API.QueryService.GetProjType(tunnelId, projectId);
            if (debug) {
                logger.DebugFormat("\n{0}: {1}(tunnelId={2}, projectId={3})",
                new[] { "WebView3.???", "TSMS_API.API.QueryService.GetProjType",
                    tunnelId.ToString(), projectId.ToString() });
            }

            if (!Information.IsNothing(projectTypes))
            {
                // Each pass overwrites projectType, so the key of the last pair wins; e.g. keys 2
                // then 4 give type 4, which shows the table without a chart.
                foreach (KeyValuePair<int, string> kv in projectTypes) projectType = kv.Key;
            }


            //'判定歷年統計
            RecordData judgeStatistics = TSMS_API.Inspect.QueryService.QueryTunSectorInjureJudgeCal(
                tunnelId, structureId, projectId, startSectorId, endSectorId);
            if (debug) {
                logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, projectId={4}, startSectorId={5}, endSectorId={6})",
                new[] { "WebView3.RecordData, WebView3.RecordDataChart", "TSMS_API.Inspect.QueryService.QueryTunSectorInjureJudgeCal",
                    tunnelId.ToString(), structureId.ToString(), projectId.ToString(), startSectorId.ToString(), endSectorId.ToString() });
            }

            // Judge statistics are optional; a null record leaves RecordData and RecordDataChart
            // null instead of throwing.
            if (!Information.IsNothing(judgeStatistics))
            {
                if (judgeStatistics.Master.Rows.Count > 0 & !Information.IsNothing(judgeStatistics))
                {
                    // Project types 1 and 2 get both the table and a chart with one group per row.
                    // Types 3 to 5 get only the table. Any other project type, including 0 when no type
                    // was found, leaves RecordData and RecordDataChart null.
                    switch (projectType)
                    {
                        case 1:
                        case 2:
                            
                            result.RecordData = Util.ToGenericTableView<RecordData.Inner2>(judgeStatistics.Master);
                            result.RecordDataChart = new API.ChartView();
                            foreach (RecordData.Inner2 row in judgeStatistics.Master.Rows)
                            {
                                // Each row adds one series of three values from Data2, Data3 and
                                // Data4, all labelled with Data1; e.g. row ("A", "3", "5", "1")
                                // adds 3, 5 and 1 under "A". int.Parse throws FormatException on
                                // text that is not an integer, including an empty string.
                                List<API.ChartValue> m = new List<API.ChartValue>();
                                m.Add(new API.ChartValue(row.Data1, int.Parse(row.Data2)));
                                m.Add(new API.ChartValue(row.Data1, int.Parse(row.Data3)));
                                m.Add(new API.ChartValue(row.Data1, int.Parse(row.Data4)));
                                result.RecordDataChart.Values.Add(m);
                                // Values and Names grow together, so the n-th name labels the n-th
                                // series.
                                result.RecordDataChart.Names.Add(row.Data1);
                            }
                            break;
                        case 3:
                        case 4:
                        case 5:

                            result.RecordData = Util.ToGenericTableView<RecordData.Inner2>(judgeStatistics.Master);
                            break;
                    }
                }
            }


            //'裂縫寬度歷年統計
            RecordData sizeStatistics = TSMS_API.Inspect.QueryService.QueryTunInjureSizeCal(tunnelId, structureId, projectId, startSectorId, endSectorId);
            if (debug) {
                logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, projectId={4}, startSectorId={5}, endSectorId={6})",
                new[] { "WebView3.RecordData2", "TSMS_API.Inspect.QueryService.QueryTunInjureSizeCal",
                    tunnelId.ToString(), structureId.ToString(), projectId.ToString(), startSectorId.ToString(), endSectorId.ToString() });
            }


            // Size statistics are optional as well; a null record or an empty Master leaves
            // RecordData2 null.
            if (!Information.IsNothing(sizeStatistics))
            {
                if (sizeStatistics.Master.Rows.Count > 0 & !Information.IsNothing(sizeStatistics))
                {
                    // Each callback call assigns a fresh ChartView to the row's Chart property, so
                    // every row ends with its own empty chart, which the loop below then fills.
                    result.RecordData2 = Util.ToGenericTableView<RecordData.Inner2>(sizeStatistics.Master, (i, row, newRow) =>
                    {
                        dynamic tmpRow = newRow;
                        tmpRow.Chart = new API.ChartView();
                        return ++i;
                    });
                    
                    int rows_index = 0;
                    foreach (RecordData.Inner2 row in sizeStatistics.Master.Rows)
                    {

                        List<API.ChartValue> m = new List<API.ChartValue>();
                        // The column count comes from the headers minus one, reading _Data2
                        // onward; with four headers, col runs 0 to 2 and reads _Data2, _Data3 and
                        // _Data4.
                        for (int col = 0; col < result.RecordData2.Headers.Count() - 1; col++)
                        {
                            // The value goes through ToString and then float.Parse, which uses the
                            // current culture's number format, so the text must be a number in
                            // that format.
                            string v = Util.GetAttr<RecordData.Inner2>(row, "_Data" + (col + 2)).ToString();
                            m.Add(new API.ChartValue(row.Data1, float.Parse(v)));
                        }

                        // rows_index pairs each Master row with the generic row at the same
                        // position, as in QueryWebView1.
                        dynamic newRow = result.RecordData2.Rows[rows_index++];
                        newRow.Chart.Values.Add(m);
                        newRow.Chart.Names.Add(row.Data1);
                    }
                }
            }

            return result;
        }


#endregion

#region WebView4

        /// <summary>
        /// Result of QueryWebView4: station text for two stations, the other-structure record table
        /// and two reference photo values.
        /// </summary>
        public class WebView4
        {
            public string Sta1 { get; set; }
            public string Sta2 { get; set; }
            public API.TableView<ExpandoObject> OtherStructureRecord { get; set; }
            public string RefPhoto1 { get; set; }
            public string RefPhoto2 { get; set; }
        }

        /// <summary>
        /// Passes straight through to the inspection service; no ALL entry is added, unlike
        /// FindStructures for the same structure type.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindOtherStructures(int tunnelId)
        {
            return TSMS_API.Inspect.Service.FindOtherStructures(tunnelId);
        }

        public static List<KeyValuePair<int, string>> FindProjectsByOtherStructure(int tunnelId, int otherStructureId)
        {
            return API.Service.FindProjectsByOtherStruct(tunnelId, otherStructureId);
        }

        /// <summary>
        /// Fills the station text and photos from the structure info when it exists and is checked,
        /// then the record table when it has rows; nothing throws here, so missing data leave the
        /// fields null.
        /// </summary>
        public static WebView4 QueryWebView4(int tunnelId, int otherStructureId, int projectId, bool debug = true)
        {
            WebView4 result = new WebView4();
            OtherStructureInfo structureInfo = TSMS_API.Inspect.QueryService.QueryOtherStructures(tunnelId, otherStructureId);
            if (debug) { logger.DebugFormat("\n{0}: {1}(tunnelId={2}, otherStructureId={3})",
                new[] { "WebView4.Sta1, WebView4.Sta2, WebView4.RefPhoto1, WebView4.RefPhoto2",
                    "TSMS_API.Inspect.QueryService.QueryOtherStructures",
                    tunnelId.ToString(), otherStructureId.ToString() }); }

            if (!Information.IsNothing(structureInfo) && structureInfo.Checked)
            {
                // Each row overwrites Sta1, Sta2 and the photos, so with several rows the last
                // row's values remain.
                foreach (OtherStructureInfo.Inner2 row in structureInfo.Master.Rows)
                {
                    float station;
                    string str;

                    if (!Information.IsDBNull(row.Data2))
                    {
                        station = Conversions.ToSingle(row.Data2);
                        if (station > 0) {
                            // Formats the station in kilometres plus metres; e.g. 12345.5 gives
                            // Floor(12.3455) = 12 and 12345.5 - 12000 = 345.5, so "12 k+ 345.5".
                            // The metres are not padded, so 12005 gives "12 k+ 5", and zero or
                            // negative stations give "-".
                            str = Conversions.ToString(Math.Floor(station / 1000)) + " k+ " + Conversions.ToString(station - Math.Floor(station / 1000) * 1000);
                        } else {
                            str = "-";
                        }
                    } else {
                        str = "-";
                    }
                    result.Sta1 = str;

                    // Same formatting for the second station, taken from Data3.
                    if (!Information.IsDBNull(row.Data3))
                    {
                        station = Conversions.ToSingle(row.Data3);
                        if (station > 0) {
                            str = Conversions.ToString(Math.Floor(station / 1000)) + " k+ " + Conversions.ToString(station - Math.Floor(station / 1000) * 1000);
                        } else {
                            str = "-";
                        }
                    } else {
                        str = "-";
                    }
                    result.Sta2 = str;

                    if (!Information.IsDBNull(row.image1) || !Information.IsNothing(row.image1))
                    {
                        result.RefPhoto1 = row.image1;
                    }

                    if (!Information.IsDBNull(row.image2) || !Information.IsNothing(row.image2))
                    {
                        result.RefPhoto2 = row.image2;
                    }

                }
            }

            OtherStructureRecord structureRecords = TSMS_API.Inspect.QueryService.QueryOtherStructureRecords(projectId, otherStructureId, 0);
            if (debug) { logger.DebugFormat("\n{0}: {1}(projectId={2}, otherStructureId={3})",
                new[] { "WebView4.OtherStructureRecord", "TSMS_API.Inspect.QueryService.QueryOtherStructureRecords",
                    projectId.ToString(), otherStructureId.ToString() }); }

            // The table is built only for a non-null record with at least one row; otherwise
            // OtherStructureRecord stays null.
            if (!Information.IsNothing(structureRecords) && structureRecords.Master.Rows.Count > 0)
            {
                result.OtherStructureRecord = Util.ToGenericTableView<OtherStructureRecord.Inner2>(structureRecords.Master,
                    (i, row, newRow) =>
                    {
                        // Only column index 8 adds Photo, from the _image attribute; an empty file
                        // name gives null here, where QueryWebView2 uses "".
                        if (i == 8)
                        {
                            dynamic tmpRow = newRow;
                            string filename = (string)Util.GetAttr<object>(row, "_image");
                            if (!String.IsNullOrEmpty(filename)) {
                                tmpRow.Photo = structureRecords.PhotoPath + @"\" + filename;
                            } else {
                                tmpRow.Photo = null;
                            }
                        }
                        return ++i;
                    }
                );
            }

            return result;
        }


#endregion

#region WebView5

        /// <summary>
        /// Same shape as WebView1, filled by QueryWebView5 from the gallery queries.
        /// </summary>
        public class WebView5
        {
            public API.TableView<ExpandoObject> TunInjureRecord { get; set; }
            public string TunWallMap { get; set; }
            public string TunRoadMap { get; set; }
        }

        /// <summary>
        /// 取出歷次襯砌檢測狀況明細表的資料，顯示在左側。
        /// 右側的全隧道平面展開圖含有斷面號碼、格式化顯示圖。
        /// </summary>
        public static WebView5 QueryWebView5(int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId,
            int comparisonProjectId, bool injureLable, bool repairPlotMode, bool comparePlotMode = false, bool debug = true)
        {
            WebView5 result = new WebView5();

            // Gallery records instead of lining records; a null result raises InvalidSectorData,
            // as in QueryWebView1.
            TunInjureRecord injureRecord = TSMS_API.Inspect.QueryService.QueryGalleryInsRecords(tunnelId, structureId, projectId, startSectorId, endSectorId);
            if (debug) { logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, projectId={4}, startSectorId={5}, endSectorId={6})",
                new[] { "WebView5.TunInjureRecord", "TSMS_API.Inspect.QueryService.QueryGalleryInsRecords", tunnelId.ToString(),
                    structureId.ToString(), projectId.ToString(), startSectorId.ToString(), endSectorId.ToString() }); }

            if (Information.IsNothing(injureRecord)) { throw new QueryService.InvalidSectorData(); }

            result.TunInjureRecord = Util.ToGenericTableView<TunInjureRecord.Inner2>(injureRecord.Master);
            int i = 0;
            foreach (TunInjureRecord.Inner2 row in injureRecord.Master.Rows)
            {
                dynamic newRow = result.TunInjureRecord.Rows[i++];
                newRow.Photo = injureRecord.PhotoPath + @"\" + row.imageFileName;
            }

            // Unlike QueryWebView1, the last flag is comparePlotMode, passed separately and
            // defaulting to false, while repairPlotMode is a required argument here.
            TunMapRecord mapRecord = TSMS_API.Inspect.QueryService.QueryGalleryMapDraw(tunnelId, structureId, projectId, comparisonProjectId, startSectorId,
                endSectorId, injureLable, 0, repairPlotMode, comparePlotMode);
            if (debug) { logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, projectId={4}, comparisonProjectId={5}, startSectorId={6}, endSectorId={7}, injureLable={8}, 0, repairPlotMode={9}, comparePlotMode={10})",
                new[] { "WebView5.TunWallMap, WebView5.TunRoadMap", "TSMS_API.Inspect.QueryService.QueryGalleryMapDraw",
                    tunnelId.ToString(), structureId.ToString(), projectId.ToString(), comparisonProjectId.ToString(),
                    startSectorId.ToString(), endSectorId.ToString(), injureLable.ToString(), repairPlotMode.ToString(), comparePlotMode.ToString() }); }

            if (!Information.IsNothing(mapRecord.TunWallMap))
            {
                result.TunWallMap = mapRecord.TunWallMap;
                result.TunRoadMap = mapRecord.TunRoadMap;
            }
            
            return result;
        }


#endregion

#region WebView6

        /// <summary>
        /// Result of QueryWebView6: image files grouped as left/right pairs, plus the DistFile
        /// value copied from the query result.
        /// </summary>
        public class WebView6
        {
            public API.TableView<KeyValuePair<string, string>> ImageInfoRecord { get; set; }
            public string DistFile { get; set; }
        }

        /// <summary>
        /// Same as FindStructures except that the tunnel type reads gallery structure names.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindGalleryStructures(int tunnelId, int structureTypeId)
        {
            List<KeyValuePair<int, string>> result = null;
            switch (structureTypeId)
            {
                case 0:
                default:
                    result = new List<KeyValuePair<int, string>>();
                    break;
                case (int)ConstService.StructTypes.Tunnel:
                    result = API.Service.FindGalleryStructName(tunnelId, 0);
                    break;
                case (int)ConstService.StructTypes.OtherInstallation:
                    result = TSMS_API.Inspect.Service.FindOtherStructures(tunnelId);
                    break;
                case (int)ConstService.StructTypes.Shaft:
                    result = TSMS_API.Shaft.Service.FindShafts(tunnelId);
                    break;
            }
            result.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return result;
        }

        /// <summary>
        /// Passes straight through to the API service for one structure.
        /// </summary>
        public static string GetTunStationRange(int structureId)
        {
            return API.Service.GetTunStationRange(structureId);
        }

        /// <summary>
        /// Queries image info for the station range, throws DataNotExistException when there is
        /// none, groups the rows into left/right pairs and creates any thumbnail that is missing on
        /// disk for each non-empty file.
        /// </summary>
        public static WebView6 QueryWebView6(int tsId, int projectId, float startStation, float endStation, bool debug = true)
        {
            WebView6 result = new WebView6();
            ImageInspect.ImageInfoRecord imageInfo = ImageInspect.QueryService.QueryImageInfoRange(tsId, projectId, startStation, endStation, 0);
            if (debug) { logger.DebugFormat("\n{0}: {1}(tsId={2}, projectId={3}, startStation={4}, endStation={5}, 0)",
                new[] { "WebView6.ImageInfoRecord, WebView6.DistFile", "TSMS_API.ImageInspect.QueryService.QueryImageInfoRange",
                    tsId.ToString(), projectId.ToString(), startStation.ToString(), endStation.ToString() }); }

            if (Information.IsNothing(imageInfo)) { throw new QueryService.DataNotExistException(); }
            // This table is built directly from pairs rather than through ToGenericTableView, so
            // its rows are KeyValuePair values with Key as the left file and Value as the right.
            API.TableView<KeyValuePair<string, string>> table = new API.TableView<KeyValuePair<string, string>>();
            result.DistFile = imageInfo.DistFile;
            List<string[]> pairs = new List<string[]>();
            // Rows are read in order and grouped into pairs. A row whose imgarea is "1" starts a
            // new pair holding its file on the left and an empty right side. Every other row
            // writes its file into the right side of the most recent pair, so a later such row
            // replaces an earlier one; before any such pair it starts one with an empty left side.
            foreach (ImageInspect.ImageInfoRecord.Inner2 row in imageInfo.Master.Rows) {
                if (row.imgarea == "1") {
                    string[] tuple = { row.imgfile, "" };
                    pairs.Add(tuple);
                } else {
                    if (pairs.Count == 0) pairs.Add(new[] { "", "" });
                    pairs[pairs.Count - 1][1] = row.imgfile;
                }
            }
            foreach (string[] tuple in pairs) {
                table.Rows.Add(new KeyValuePair<string, string>(tuple[0], tuple[1]));
            }

            result.ImageInfoRecord = table;

            // The application base directory is prefixed only to paths that start with a
            // backslash; other paths are used as they are.
            string webRoot = AppDomain.CurrentDomain.BaseDirectory;

            foreach (KeyValuePair<string, string> row in result.ImageInfoRecord.Rows) {
                if (!row.Key.Equals("")) {
                    string imagePath;
                    // Substring(0, 1) is safe here because empty keys are skipped by the test
                    // above.
                    if (row.Key.Substring(0, 1).Equals(@"\")) {
                        imagePath = webRoot + row.Key;
                    } else {
                        imagePath = row.Key;
                    }
                    // The thumbnail path inserts "_tn" before the file's extension. For example,
                    // "C:\site\img\a.jpg" becomes "C:\site\img\a_tn.jpg". The thumbnail is only
                    // created when that file does not exist yet, so an existing thumbnail is never
                    // regenerated.
                    string imageThumbPath = Path.ChangeExtension(imagePath, null) + "_tn" + Path.GetExtension(imagePath);
                    // CreateThumb opens the source file, so a missing or unreadable image raises
                    // an exception that ends the whole query.
                    if (!File.Exists(imageThumbPath)) CreateThumb(imagePath, imageThumbPath);
                }
                // The right-hand file goes through the same path and thumbnail steps as the left.
                if (!row.Value.Equals("")) {
                    string imagePath;
                    if (row.Value.Substring(0, 1).Equals(@"\")) {
                        imagePath = webRoot + row.Value;
                    } else {
                        imagePath = row.Value;
                    }
                    string imageThumbPath = Path.ChangeExtension(imagePath, null) + "_tn" + Path.GetExtension(imagePath);
                    if (!File.Exists(imageThumbPath)) CreateThumb(imagePath, imageThumbPath);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes a thumbnail at a quarter of the source size using integer division; e.g. 1023 x
        /// 767 gives 255 x 191. Both images are disposed by the using declarations when the method
        /// returns.
        /// </summary>
        private static void CreateThumb(string sourceFile, string targetFile)
        {
            using System.Drawing.Image image = System.Drawing.Image.FromFile(sourceFile);
            int imageWidth = image.Width / 4;
            int imageHeight = image.Height / 4;
            using System.Drawing.Image thumbnail = image.GetThumbnailImage(imageWidth, imageHeight, () => false, new IntPtr(0));
            thumbnail.Save(targetFile);
        }

        #endregion

#region WebView7

        /// <summary>
        /// One project's results for WebView7: Option0 holds the inspection map, Option1 the health
        /// map, Option2 the judge statistics, Option3 the evaluation table and percentage chart,
        /// and Option4 the size statistics.
        /// </summary>
        public class _WebView7
        {
            public string Option0RightPic { get; set; }
            public string Option0LeftPic { get; set; }
            public string Option1RightPic { get; set; }
            public string Option1LeftPic { get; set; }
            public API.TableView<ExpandoObject> Option2Records { get; set; }
            public API.TableView<ExpandoObject> Option3Records { get; set; }
            public API.ChartView Option3Chart { get; set; }
            public API.TableView<ExpandoObject> Option4Records { get; set; }
        }

        /// <summary>
        /// Holds up to three project views by position in the input lists; a field stays null when
        /// its position was not queried.
        /// </summary>
        public class WebView7
        {
            public _WebView7 project1 = null;
            public _WebView7 project2 = null;
            public _WebView7 project3 = null;
        }

        /// <summary>
        /// Builds one project's view without a comparison project. The tables are left null when
        /// their record is missing or unchecked, and nothing is thrown for them.
        /// </summary>
        public static _WebView7 _QueryWebView7(int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId, bool debug = true)
        {
            int comparisonProjectId = 0;
            _WebView7 result = new _WebView7();

            TunMapRecord inspectMap = TSMS_API.Inspect.QueryService.QueryInspectMapDraw(
                tunnelId, structureId, projectId, comparisonProjectId, startSectorId, endSectorId,
                false, 0, false, false);
            // The right picture is the road map and the left picture the wall map.
            result.Option0RightPic = inspectMap.TunRoadMap;
            result.Option0LeftPic = inspectMap.TunWallMap;

            TunMapRecord healthMap = TSMS_API.TunStatistic.QueryService.QueryTunLinerHealthMap(
                tunnelId, structureId, projectId, startSectorId, endSectorId, 100, false);
            // For the health map, the right picture is the wall map and the left picture is the
            // side bar.
            result.Option1RightPic = healthMap.TunWallMap;
            result.Option1LeftPic = healthMap.SideBar;

            RecordData judgeStatistics = TSMS_API.Inspect.QueryService.QueryTunSectorInjureJudgeCal(
                tunnelId, structureId, projectId, startSectorId, endSectorId);
            if (debug) { logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, projectId={4}, startSectorId={5}, endSectorId={6})",
                new[] { "_WebView7.Option2Records", "TSMS_API.Inspect.QueryService.QueryTunSectorInjureJudgeCal", tunnelId.ToString(),
                    structureId.ToString(), projectId.ToString(), startSectorId.ToString(), endSectorId.ToString() }); }

            if (!Information.IsNothing(judgeStatistics) && judgeStatistics.Checked)
            {
                result.Option2Records = Util.ToGenericTableView<RecordData.Inner2>(judgeStatistics.Master);
            }

            TunSectorEvaluationRecord evaluation = TSMS_API.Inspect.QueryService.QueryTunSectorEvaluationData(
                structureId, projectId, startSectorId, endSectorId, comparisonProjectId);
            if (debug) { logger.DebugFormat("\n{0}: {1}(structureId={2}, projectId={3}, startSectorId={4}, endSectorId={5}, comparisonProjectId={6})",
                new[] { "_WebView7.Option3Records", "TSMS_API.Inspect.QueryService.QueryTunSectorEvaluationData", structureId.ToString(),
                    projectId.ToString(), startSectorId.ToString(), endSectorId.ToString(), comparisonProjectId.ToString() }); }

            if (!Information.IsNothing(evaluation) && evaluation.Checked)
            {
                result.Option3Records = Util.ToGenericTableView<TunSectorEvaluationRecord.Inner2>(evaluation.Master);
            }

            InnerChart percentChart = TSMS_API.Inspect.QueryService.QueryTunInjurePercentCal(
                tunnelId, structureId, projectId, startSectorId, endSectorId);
            result.Option3Chart = percentChart.Chart1;


            RecordData sizeStatistics = TSMS_API.Inspect.QueryService.QueryTunInjureSizeCal(
                tunnelId, structureId, projectId, startSectorId, endSectorId);
            if (debug) { logger.DebugFormat("\n{0}: {1}(tunnelId={2}, structureId={3}, projectId={4}, startSectorId={5}, endSectorId={6})",
                new[] { "_WebView7.Option4Records", "TSMS_API.Inspect.QueryService.QueryTunInjureSizeCal", tunnelId.ToString(),
                    structureId.ToString(), projectId.ToString(), startSectorId.ToString(), endSectorId.ToString() }); }

            if (!Information.IsNothing(sizeStatistics) && sizeStatistics.Checked)
            {
                result.Option4Records = Util.ToGenericTableView<RecordData.Inner2>(sizeStatistics.Master);
            }

            return result;
        }

        /// <summary>
        /// Queries one view per index, reading the four lists in parallel. structureIds sets the
        /// count, so the other lists need at least as many entries or indexing throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static WebView7 QueryWebView7(int tunnelId, List<int> structureIds,  List<int> projectIds, List<int> startSectorIds, List<int> endSectorIds, bool debug = true)
        {
            WebView7 result = new WebView7();

            for (int i = 0, len = structureIds.Count; i < len ; i++)
            {
                int structureId = structureIds[i];
                int projectId = projectIds[i];
                int startSectorId = startSectorIds[i];
                int endSectorId = endSectorIds[i];

                _WebView7 projectView = _QueryWebView7(tunnelId, structureId, projectId, startSectorId, endSectorId, debug);

                // 拷貝一份到 ImageCache
                string[] parts0 = { Path.ChangeExtension(projectView.Option0LeftPic, null), Path.GetExtension(projectView.Option0LeftPic) };
                // Inserts "_" and the index before the extension; e.g. "C:\cache\map.png" at index
                // 1 becomes "C:\cache\map_1.png". Overwrite is set, so a repeated call replaces
                // the earlier copy, and the view then points at the copy.
                string imagePath0 = parts0[0] + "_" + Convert.ToString(i) + parts0[1];
                File.Copy(projectView.Option0LeftPic, imagePath0, true);
                projectView.Option0LeftPic = imagePath0;

                // 拷貝一份到 ImageCache
                string[] parts1 = { Path.ChangeExtension(projectView.Option1RightPic, null), Path.GetExtension(projectView.Option1RightPic) };
                // The health map's right picture gets the same per-index copy; the other pictures
                // keep the paths the queries returned.
                string imagePath1 = parts1[0] + "_" + Convert.ToString(i) + parts1[1];
                File.Copy(projectView.Option1RightPic, imagePath1, true);
                projectView.Option1RightPic = imagePath1;


                // Only indices 0 to 2 are stored; further indices are still queried and copied but
                // leave no trace in the result.
                switch (i)
                {
                    case 0:
                        result.project1 = projectView;
                        break;
                    case 1:
                        result.project2 = projectView;
                        break;
                    case 2:
                        result.project3 = projectView;
                        break;
                }

            }
            
            return result;
        }

#endregion

#region WebView8

        /// <summary>
        /// Result of QueryWebView8: the water auxiliary inspection records as a generic table.
        /// </summary>
        public class WebView8
        {
            public API.TableView<ExpandoObject> Records { get; set; }
        }

        /// <summary>
        /// Schema list of static map types; no ALL entry is added.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindSchemaListInfo()
        {
            return API.Service.FindSchemaListInfo("StaticMapType");
        }

        /// <summary>
        /// Records stays null when the record is missing or unchecked; no exception is thrown for
        /// either case.
        /// </summary>
        public static WebView8 QueryWebView8(int structureId, int projectId, DateTime startDate, DateTime endDate, bool debug = true)
        {
            WebView8 result = new WebView8();
            TunWaterAuxRecord waterAuxRecord = TSMS_API.Inspect.QueryService.QueryTunWaterAuxInsRecords(structureId, projectId, startDate, endDate);
            if (debug) { logger.DebugFormat("\n{0}: {1}(structureId={2}, projectId={3}, startDate={4}, endDate={5})",
                new[] { "WebView8.Records", "TSMS_API.Inspect.QueryService.QueryTunWaterAuxInsRecords", structureId.ToString(),
                    projectId.ToString(), startDate.ToString(), endDate.ToString() }); }

            if (!Information.IsNothing(waterAuxRecord) && waterAuxRecord.Checked)
            {
                result.Records = Util.ToGenericTableView<TunWaterAuxRecord.Inner2>(waterAuxRecord.Master);
            }
            return result;
        }

        /// <summary>
        /// Passes straight through to the API service; no ALL entry is added.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindWaterAuxProjectsByStructure(int tunnelId, int structureId)
        {
            return API.Service.FindWaterAuxProjectsByStructure(tunnelId, structureId);
        }

#endregion

        /// <summary>
        /// Shared by all the query methods for their debug output; created once for the Service
        /// type.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(Service));

    }
}
