/*
 * Builds view models for geology pages from TSMS_API.Geology queries: station ranges for a
 * structure, an RMR view with a record table and three charts, a geology record list with its
 * reference map, and a rock mass chart. The methods are static and keep no state apart from the
 * shared logger. Each query result is checked and reshaped into the nested view classes declared
 * alongside. A missing query result raises DataNotExistException, while an empty or unchecked
 * master leaves the table null or the list empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using TSMS_API.Web._VB;

namespace TSMS_API.Web.Geology
{
    public class Service
    {
        /// <summary>
        /// The query methods log here only when their debug argument is true, which is the default,
        /// and each log line comes after the call it names.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(Service));

        /// <summary>
        /// Returns Key = minimum and Value = maximum with no clipping; a null range result throws
        /// DataNotExistException, and either bound for which Information.IsNothing is true becomes
        /// 0.
        /// </summary>
        public static KeyValuePair<float, float> GetMaxMinStationRange(int structureId)
        {
            TSMS_API.Geology.StationRange stationRange = TSMS_API.Geology.QueryService.QueryRMCStationRange(structureId);
            if (Information.IsNothing(stationRange) || Information.IsDBNull(stationRange))
            {
                throw new TSMS_API.Geology.QueryService.DataNotExistException();
            }
            float minKM;
            if (!Information.IsNothing(stationRange.Min))
                minKM = stationRange.Min;
            else
                minKM = 0;

            float maxKM;
            if (!Information.IsNothing(stationRange.Max))
                maxKM = stationRange.Max;
            else
                maxKM = 0;

            return new KeyValuePair<float, float>(minKM, maxKM);
        }

        /// <summary>
        /// Same lookup and zero defaults as GetMaxMinStationRange, but the span is limited to three
        /// 50-unit sections: with min 1000 and max 1400 the span of 400 exceeds 150, so max becomes
        /// 1150; a span of exactly 150 is kept.
        /// </summary>
        public static KeyValuePair<float, float> GetStationRange(int structureId)
        {
            TSMS_API.Geology.StationRange stationRange = TSMS_API.Geology.QueryService.QueryRMCStationRange(structureId);
            if (Information.IsNothing(stationRange) || Information.IsDBNull(stationRange))
            {
                throw new TSMS_API.Geology.QueryService.DataNotExistException();
            }
            float minKM;
            if (!Information.IsNothing(stationRange.Min))
                minKM = stationRange.Min;
            else
                minKM = 0;

            float maxKM;
            if (!Information.IsNothing(stationRange.Max))
                maxKM = stationRange.Max;
            else
                maxKM = 0;

            float sectionLength = 50;
            if (maxKM - minKM > 150)
            {
                maxKM = minKM + sectionLength * 3;
            }
            return new KeyValuePair<float, float>(minKM, maxKM);
        }

        /// <summary>
        /// Response shape of QueryWebView1: displayed station bounds as strings, three
        /// single-series charts split from one RMR chart query, and the RMR record table.
        /// </summary>
        public class WebView1
        {
            public string OpStationStart { get; set; }
            public string OpStationEnd { get; set; }

            public API.ChartView RMRChart { get; set; }
            public API.ChartView RockStyleChart { get; set; }
            public API.ChartView SupportVChart { get; set; }

            public API.TableView<ExpandoObject> RMRRecord { get; set; }
        }

        public static WebView1 QueryWebView1(int tunnelId, int structureId, float startStation, float endStation, bool debug = true)
        {
            var webView = new WebView1();

            // This offset is added to both bounds only for display, so startStation 1200 with an
            // offset of 5.5 yields "1205.5"; the record and chart queries below still receive the
            // unadjusted stations.
            float stationAdjust = TSMS_API.API.Service.FindStationdiffByTsid(structureId);
            if(debug)
            {
                logger.Debug(string.Format("\n{0}: {1}(structureId={2})", "WebView1.OpStationStart, WebView1.OpStationEnd", "TSMS_API.API.Service.FindStationdiffByTsid", structureId));
            }            
            webView.OpStationStart = (startStation + stationAdjust).ToString();
            webView.OpStationEnd = (endStation + stationAdjust).ToString();

            var rmrRecord = TSMS_API.Geology.QueryService.QueryRMRRecords(structureId, startStation, endStation);
            if (debug)
            {
                logger.Debug(string.Format("\n{0}: {1}(structureId={2}, startStation={3}, endStation={4})", "WebView1.RMRRecord", "TSMS_API.Geology.QueryService.QueryRMRRecords", structureId, startStation, endStation));
            }
            if (Information.IsNothing(rmrRecord)) throw new TSMS_API.Geology.QueryService.DataNotExistException();
            // The table is built only when the master has rows and the result is flagged Checked;
            // otherwise RMRRecord stays null.
            if (rmrRecord.Master.Rows.Count > 0 & rmrRecord.Checked)
            {
                webView.RMRRecord = Util.ToGenericTableView(rmrRecord.Master, (i, row, newRow) =>
                {
                    dynamic item = newRow;
                    // Only column index 11 is special: it reads _Data12 and sets File to RMRPath,
                    // a backslash, the value and ".pdf", so RMRPath "root" with value "A01" gives
                    // "root\A01.pdf"; a null or empty value sets File to an empty string.
                    switch (i)
                    {
                        case 11:
                            string value = (string)Util.GetAttr(row, "_Data12");
                            if (!string.IsNullOrEmpty(value))
                                item.File = rmrRecord.RMRPath + @"\" + value + ".pdf";
                            else
                                item.File = "";
                            break;
                    }
                    return ++i;
                });
            }

            webView.RMRChart = new API.ChartView();
            webView.RockStyleChart = new API.ChartView();
            webView.SupportVChart = new API.ChartView();

            // The casts truncate toward zero, so a station of 1205.7 is queried as 1205.
            var chartRMR = TSMS_API.Geology.ChartQueryClass.ChartRMRQuery(structureId, (int)startStation, (int)endStation);
            if (debug)
            {
                logger.Debug(string.Format("\n{0}: {1}(structureId={2}, startStation={3}, endStation={4})", "WebView1.RMRChart, WebView1.RockStyleChart, WebView1.SupportVChart", "TSMS_API.Geology.ChartQueryClass.ChartRMRQuery", structureId, (int)startStation, (int)endStation));
            }

            // Series are routed by position: the first value goes to RMRChart, the second to
            // RockStyleChart, the third to SupportVChart, and any further values are ignored. Each
            // target takes the matching entry of Chart1.Names, so Names needs an entry for every
            // series copied, and all three charts share the source interval and axis labels.
            int index = 0;
            foreach (var value in chartRMR.Chart1.Values)
            {
                switch (index++)
                {
                    case 0:
                        webView.RMRChart.Values.Add(value);
                        webView.RMRChart.Names.Add(chartRMR.Chart1.Names[0]);
                        webView.RMRChart.FixInterval = chartRMR.Chart1.FixInterval;
                        webView.RMRChart.XAxisLabel = chartRMR.Chart1.XAxisLabel;
                        webView.RMRChart.YAxisLabel = chartRMR.Chart1.YAxisLabel;
                        break;
                    case 1:
                        webView.RockStyleChart.Values.Add(value);
                        webView.RockStyleChart.Names.Add(chartRMR.Chart1.Names[1]);
                        webView.RockStyleChart.FixInterval = chartRMR.Chart1.FixInterval;
                        webView.RockStyleChart.XAxisLabel = chartRMR.Chart1.XAxisLabel;
                        webView.RockStyleChart.YAxisLabel = chartRMR.Chart1.YAxisLabel;
                        break;
                    case 2:
                        webView.SupportVChart.Values.Add(value);
                        webView.SupportVChart.Names.Add(chartRMR.Chart1.Names[2]);
                        webView.SupportVChart.FixInterval = chartRMR.Chart1.FixInterval;
                        webView.SupportVChart.XAxisLabel = chartRMR.Chart1.XAxisLabel;
                        webView.SupportVChart.YAxisLabel = chartRMR.Chart1.YAxisLabel;
                        break;
                }
            }

            return webView;
        }

        public class WebView2
        {
            public string RefGeoMap { get; set; }
            public string RefGeoLegend { get; set; }
            public List<GeologyInfo> GeologyInfoList { get; set; }

            public struct GeologyInfo
            {
                public float ExcStartSta { get; set; }
                public float ExcEndSta { get; set; }
                public float NowStartSta { get; set; }
                public float NowEndSta { get; set; }
                public string GeoContent { get; set; }
                public string SpecialNotes { get; set; }
                public string GeoType { get; set; }
                public string GeoName { get; set; }
            }
        }

        /// <summary>
        /// Loads all geology records for a tunnel, with zeros for the remaining query arguments,
        /// and maps them to WebView2; a null result throws DataNotExistException.
        /// </summary>
        public static WebView2 QueryWebView2(int tunnelId, bool debug = true)
        {
            var webView = new WebView2();
            var geology = TSMS_API.Geology.QueryService.QueryGeologyRecords(tunnelId, 0, 0, 0);
            if (debug)
            {
                logger.Debug(string.Format("\n{0}: {1}(tunnelId={2}, 0f, 0f, 0)", "WebView2.RefGeoMap, WebView2.RefGeoLegend, WebView2.GeologyInfoList", "TSMS_API.Geology.QueryService.QueryGeologyRecords", tunnelId));
            }
            if (Information.IsNothing(geology)) 
            {
                throw new TSMS_API.Geology.QueryService.DataNotExistException();
            }
            // The map and legend are copied together only when a map is present, so a legend
            // without a map is dropped.
            if (!Information.IsNothing(geology.RefGeoMap)) 
            {
                webView.RefGeoMap = geology.RefGeoMap;
                webView.RefGeoLegend = geology.RefGeoLegend;
            }

            // The list is always created, so callers get an empty list rather than null when there
            // are no rows or the result is not Checked.
            webView.GeologyInfoList = new List<WebView2.GeologyInfo>();
            if (geology.Master.Rows.Count > 0 & geology.Checked)
            {
                foreach (var row in geology.Master.Rows)
                {
                    var newRow = new WebView2.GeologyInfo();					
                    // Because GeologyInfo is a struct, Add stores a copy of the filled value.
                    // Data1 and Data2 feed the Now stations, Data3 and Data4 the Exc stations,
                    // then Data5 to Data8 give type, name, content and notes.
                    newRow.NowStartSta = row.Data1;
                    newRow.NowEndSta = row.Data2;					
                    newRow.ExcStartSta = row.Data3;
                    newRow.ExcEndSta = row.Data4;				
                    newRow.GeoType = row.Data5;
                    newRow.GeoName = row.Data6;
                    newRow.GeoContent = row.Data7;
                    newRow.SpecialNotes = row.Data8;

                    webView.GeologyInfoList.Add(newRow);
                }
            }			
            return webView;
        }

        public class WebView2_2
        {
            public API.ChartView Chart1 { get; set; }
        }

        /// <summary>
        /// Passes 0 and 0 as the range arguments and puts the query's Chart1 object itself into the
        /// view.
        /// </summary>
        public static WebView2_2 QueryWebView2_2(int structureId)
        {
            var webView = new WebView2_2();
            var rockMass = TSMS_API.Geology.ChartQueryClass.ChartRockMassQuery(structureId, 0, 0);
            webView.Chart1 = rockMass.Chart1;
            return webView;
        }
    }
}
