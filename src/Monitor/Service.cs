/*
 * Assembles the data objects behind the tunnel monitoring web pages. Each QueryWebViewN method
 * calls query and chart functions of the monitoring API for one tunnel, monitor type, installation
 * and time range, and packs the results into the matching WebViewN class. Row tables become
 * string-valued ExpandoObject rows through ToGenericTableView, and optional per-field callbacks
 * reformat stations, dates and photos. Several views also attach repair annotations through
 * QueryInstrumentRepairList, and the water views can add rainfall data through
 * _QueryWebViewRainFall. The class keeps no state beyond the logger, which records each API call
 * when debug is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using TSMS_API.API;
using TSMS_API.Monitor;
using TSMS_API.Web._Misc;
using TSMS_API.Web._VB;
using ApiClass = TSMS_API.Monitor.Service;

namespace TSMS_API.Web.Monitor
{
	using QueryService = TSMS_API.Monitor.QueryService;
	/// <summary>
	/// Every method and field here is static. The nested WebView classes are the return shapes of
	/// the matching QueryWebView methods, and a member left null means its query gave no usable
	/// result.
	/// </summary>
	public class Service
	{
		/// <summary>
		/// Returned by QueryWebView1. Its two members are set together, or both stay null.
		/// </summary>
		public class WebView1
		{
			/// <summary>
			/// A public field rather than a property, so it stays null until QueryWebView1 assigns
			/// a new list. It then holds one (WGSX, WGSY) pair per installation row.
			/// </summary>
			public List<KeyValuePair<double, double>> Coordinate;

			public TableView<ExpandoObject> ControlPts { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView2. TimeChart1, TimeChart2, WarningChart and WarningData all come
		/// from one Chart3DQuery result.
		/// </summary>
		public class WebView2
		{
			public string RefImg { get; set; }

			public string InstallInfo { get; set; }

			public TableView<ExpandoObject> Monitor3DData { get; set; }

			public DateTimeChartView TimeChart1 { get; set; }

			public DateTimeChartView TimeChart2 { get; set; }

			public DateTimeChartView WarningChart { get; set; }

			public TableView<ExpandoObject> WarningData { get; set; }

			public TableView<ExpandoObject> AnnotationRecords { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView3. TimeChart1 comes from the crack chart query, and
		/// MonitorCrackData stays null unless the crack table result is checked.
		/// </summary>
		public class WebView3
		{
			public string RefImg { get; set; }

			public string InstallInfo { get; set; }

			public TableView<ExpandoObject> MonitorCrackData { get; set; }

			public DateTimeChartView TimeChart1 { get; set; }

			public TableView<ExpandoObject> AnnotationRecords { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView4. Which pressure and single-water members are filled depends on
		/// chartNum, and the rainfall members are filled only for a positive rainInstallId.
		/// </summary>
		public class WebView4
		{
			public string RefImg { get; set; }

			public string InstallInfo { get; set; }

			public DateTimeChartView TimeChart1 { get; set; }

			public DateTimeChartView TimeChart2 { get; set; }

			public TableView<ExpandoObject> MonitorWaterData { get; set; }

			public TableView<ExpandoObject> MonitorSingleWaterData { get; set; }

			public DateTimeChartView WarningChart { get; set; }

			public TableView<ExpandoObject> WarningData { get; set; }

			public TableView<ExpandoObject> RainFallRecords { get; set; }

			public DateTimeChartView RainFallChart { get; set; }

			public TableView<ExpandoObject> AnnotationRecords { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView5. RefImg2 is set only when the reference image result carries a
		/// second image.
		/// </summary>
		public class WebView5
		{
			public string RefImg1 { get; set; }

			public string RefImg2 { get; set; }

			public string InstallInfo { get; set; }

			public DateTimeChartView TimeChart1 { get; set; }

			public DateTimeChartView TimeChart2 { get; set; }

			public TableView<ExpandoObject> MonitorStackWaterData { get; set; }

			public TableView<ExpandoObject> RainFallRecords { get; set; }

			public DateTimeChartView RainFallChart { get; set; }

			public TableView<ExpandoObject> AnnotationRecords { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView6. HintPic is a public field holding what GetHintFigure(1)
		/// returns.
		/// </summary>
		public class WebView6
		{
			public TableView<ExpandoObject> InstallSectionInfoRecords { get; set; }

			public string HintPic;
		}

		/// <summary>
		/// Returned by QueryWebView6_2, with one row per monitoring point of a single installation.
		/// </summary>
		public class WebView6_2
		{
			public TableView<ExpandoObject> InstallPointInfoRecords { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView7. The table stays null when the repair query yields no checked
		/// rows.
		/// </summary>
		public class WebView7
		{
			public TableView<ExpandoObject> MonitorRepairInfoRecords { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView8. Unlike the other views, it keeps whole ChartQueryClass.Inner1
		/// results rather than single chart objects.
		/// </summary>
		public class WebView8
		{
			public string InstallInfo { get; set; }

			public TableView<ExpandoObject> microDispRecords { get; set; }

			public ChartQueryClass.Inner1 WarningChart { get; set; }

			public ChartQueryClass.Inner1 DispChart { get; set; }

			public ChartQueryClass.Inner1 DefChart { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView9. CeilingInstallDiagram is always the same relative image path.
		/// </summary>
		public class WebView9
		{
			public string InstallInfo { get; set; }

			public string CeilingInstallDiagram { get; set; }

			public DateTimeChartView TimeChart1 { get; set; }

			public DateTimeChartView TimeChart2 { get; set; }

			public TableView<ExpandoObject> CeilingDefRecords { get; set; }

			public TableView<ExpandoObject> CeilingDefMaxValuesRecords { get; set; }

			public TableView<ExpandoObject> AnnotationRecords { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView10. The leveling and warning charts are XY charts from
		/// ChartLevelingQuery_Pos. The two DateLeveling charts are time charts from
		/// ChartLevelingQuery_Date.
		/// </summary>
		public class WebView10
		{
			public string InstallInfo { get; set; }

			public TableView<ExpandoObject> LevelingRecords { get; set; }

			public XYChartView WarningChart { get; set; }

			public TableView<ExpandoObject> WarningRecords { get; set; }

			public XYChartView LevelingChart { get; set; }

			public DateTimeChartView DateLevelingChart1 { get; set; }

			public DateTimeChartView DateLevelingChart2 { get; set; }

			public TableView<ExpandoObject> AnnotationRecords { get; set; }

		}

		/// <summary>
		/// Built by _QueryWebViewRainFall. QueryWebView4 and QueryWebView5 copy only
		/// RainFallRecords and RainFallChart out of it.
		/// </summary>
		public class WebViewRainFall
		{
			public TableView<ExpandoObject> RainFallRecords { get; set; }

			public DateTimeChartView RainFallChart { get; set; }

			public TableView<ExpandoObject> AnnotationRecords { get; set; }

		}

		/// <summary>
		/// Returned by QueryWebView11. The East, North and Up charts are TimeChart1, TimeChart2 and
		/// TimeChart3 of one GeoDef chart result.
		/// </summary>
		public class WebView11
		{
			public string InstallInfo { get; set; }

			public TableView<ExpandoObject> GeoDefRecords { get; set; }

			public TableView<ExpandoObject> GeoDefMarksRecords { get; set; }

			public DateTimeChartView TimeChartEast { get; set; }

			public DateTimeChartView TimeChartNorth { get; set; }

			public DateTimeChartView TimeChartUp { get; set; }

			public TableView<ExpandoObject> AnnotationRecords { get; set; }

		}


		/// <summary>
		/// Shared by every query method. When a method's debug flag is true, it logs each API call
		/// and its arguments at Debug level, naming the view members that call fills.
		/// </summary>
		private static readonly ILog logger = LogManager.GetLogger(typeof(Service));

		/// <summary>
		/// Returns a fixed list of five monitor ids with display labels, built anew on each call.
		/// The ids run 1, 2, 3, 4 and 6; there is no 5.
		/// </summary>
		public static List<KeyValuePair<int, string>> FindMonitors()
		{
			List<KeyValuePair<int, string>> records = new List<KeyValuePair<int, string>>(){
					   new KeyValuePair<int, string>(1,"控制點測量"),
					   new KeyValuePair<int, string>(2,"內空變位監測"),
					   new KeyValuePair<int, string>(3,"裂縫擴展測量"),
					   new KeyValuePair<int, string>(4,"水壓力量測"),
					   new KeyValuePair<int, string>(6,"累積流量量測")            };
			return records;
		}

		/// <summary>
		/// Wraps ApiClass.FindMonitorInstallInfo so that callers never get null: a null result
		/// becomes an empty list. With all set, a (0, ALL) pair is put first. For example, [(12,
		/// A)] becomes [(0, ALL), (12, A)].
		/// </summary>
		public static List<KeyValuePair<int, string>> FindInstallInfos(int tunnelId, int monitorId, bool all = false)
		{
			// finds installation names of specific tunnel
			List<KeyValuePair<int, string>> records = ApiClass.FindMonitorInstallInfo(tunnelId, monitorId);
			if (records == null)
			{
				records = new List<KeyValuePair<int, string>>();
			}
			if (all)
			{
				records.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
			}
			return records;
		}

		/// <summary>
		/// Throws QueryService.DataNotExistException when the range query reports its result
		/// unchecked. Otherwise it returns the pair (MinDate, MaxDate).
		/// </summary>
		public static KeyValuePair<DateTime, DateTime> GetDateRange(int tunnelId, int monitorId, int installId)
		{
			// finds top/bottom dates of specific tunnel,installation,monitor
			MonitorDateRange monitorDateRange = QueryService.QueryMonitorDateRangeCommon(tunnelId, installId, monitorId);
			if (!monitorDateRange.@checked)
			{
				throw new QueryService.DataNotExistException();
			}
			return new KeyValuePair<DateTime, DateTime>(monitorDateRange.MinDate, monitorDateRange.MaxDate);
		}

		/// <summary>
		/// Builds a KeyValue array from FindInstallInfos, which is called without all, so the ALL
		/// entry is added here. When all is set, index0 starts at 1, slot 0 gets id 0 and ALL, and
		/// the records follow. For example, three records give an array of four with ALL first.
		/// </summary>
		private static TSMS_API.Web._Misc.TSMS_Mod.KeyValue[] GetInstrument(int tunnelId, int monitorId, bool all = false)
		{
			// finds installation record of specific tunnel
			int index0 = (all ? 1 : 0);
			List<KeyValuePair<int, string>> records = FindInstallInfos(tunnelId, monitorId);
			TSMS_API.Web._Misc.TSMS_Mod.KeyValue[] ret = new TSMS_API.Web._Misc.TSMS_Mod.KeyValue[records.Count + index0];

			if (all)
			{
				ret[0].id = 0;
				ret[0].value = "ALL";
			}
			foreach (KeyValuePair<int, string> record in records)
			{
				ret[index0].id = record.Key;
				ret[index0].value = record.Value;
				index0++;
			}
			return ret;
		}

		/// <summary>
		/// Passes the API result straight through, with no filtering or defaulting here.
		/// </summary>
		public static List<KeyValuePair<int, DateTime>> GetMicroDispSurveyDate(int tunnelId, int installId)
		{
			// finds measurement records of specific tunnel,installation
			var dates = ApiClass.GetMicroDispSurveyDate(tunnelId, installId);
			return dates;
		}

		/// <summary>
		/// Control-point view. The table and the coordinate list are filled only when the
		/// control-point query returns a non-null, checked result. Otherwise both members stay
		/// null, even though the installation query has already run.
		/// </summary>
		public static WebView1 QueryWebView1(int tunnelId, int monitorId, int installId, DateTime start, DateTime end, bool debug = true)
		{
			WebView1 view1 = new WebView1();

			ControlPT monitor = QueryService.QueryMonitorDataControlPT(tunnelId, installId, monitorId, start, end);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6})",
				"WebView1.ControlPts",
				"TSMS_API.Monitor.QueryService.QueryMonitorDataControlPT",
				tunnelId, installId, monitorId,
				start, end));

			// Queried whatever the control-point outcome; its rows supply the coordinates below.
			InstallSectionInfo installSections = QueryService.QueryMonitorInstallInfo(tunnelId, monitorId, installId);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorId={3}, installId={4})",
				"WebView1.Coordinate",
				"TSMS_API.Monitor.QueryService.QueryMonitorInstallInfo",
				tunnelId, monitorId, installId));
			// IsNothing guards the null case before Checked is read.
			if (!_VB.Information.IsNothing(monitor) && monitor.Checked)
			{
				view1.ControlPts = Util.ToGenericTableView(monitor.Master);
				view1.Coordinate = new List<KeyValuePair<double, double>>();
				// Adds one coordinate per installation row, in row order, with WGSX first and WGSY
				// second.
				foreach (var installSection in installSections.Master.Rows)
				{
					view1.Coordinate.Add(new KeyValuePair<double, double>(installSection.WGSX, installSection.WGSY));
				}
			}

			return view1;
		}

		/// <summary>
		/// Formats one installation as alternating label and value lines: the structure name from
		/// Data8, the station string from Data2, and the geology text. The return sits inside the
		/// loop, so only the first row is used. An empty string comes back when the result is null,
		/// unchecked or has no rows.
		/// </summary>
		private static string GetInstallInfo(int tunnelId, int monitorId, int installID, bool debug = true)
		{
			var install = QueryService.QueryMonitorInstallInfo(tunnelId, monitorId, installID);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorId={3}, installID={4})",
				"*.InstallInfo",
				"TSMS_API.Monitor.QueryService.QueryMonitorInstallInfo",
				tunnelId, monitorId, installID));
			if (!_VB.Information.IsNothing(install) && install.Checked)
			{
				StringBuilder sb = new StringBuilder("");
				foreach (var rec in install.Master.Rows)
				{
					sb.AppendLine("隧道結構體名稱");
					sb.AppendLine(rec.Data8);
					sb.AppendLine("里程");
					sb.AppendLine(TSMS_Mod.GetStaStr(rec.Data2));
					sb.AppendLine("地質");
					// A Geostr of exactly ALL is left out, so only Data7 is shown. Any other
					// Geostr is joined to Data7 with a semicolon; for example, G1 and x give G1;x.
					if (!String.Equals(rec.Geostr, "ALL"))
						sb.AppendLine(rec.Geostr + ";" + rec.Data7);
					else
						sb.AppendLine(rec.Data7);
					return sb.ToString();
				}
			}
			return "";
		}




		/// <summary>
		/// Same flow as the other views, plus an optional trace file. When logFile is non-empty, a
		/// timestamped line is appended before and after each API call, and the file is opened and
		/// closed each time, so its last line shows which step was reached. The steps run in order:
		/// reference image, installation text, 3D table, 3D charts, then annotations.
		/// </summary>
		public static WebView2 QueryWebView2(int tunnelId, int monitorId, int installId, DateTime start, DateTime end, string logFile = "", bool debug = true)
		{
			WebView2 view2;

			// An empty logFile, the default, turns all these file writes off. The debug flag
			// controls only the log4net output.
			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - QueryWebView2 entered.", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
				}
			}
			view2 = new WebView2();

			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - TSMS_API.Monitor.QueryService.QueryMonitorReferenceImage({1}, {2})", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), tunnelId.ToString(), monitorId.ToString()));
				}
			}
			MonitorImage monitorImage = QueryService.QueryMonitorReferenceImage(tunnelId, monitorId);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorId={3})",
				"WebView2.RefImg",
				"TSMS_API.Monitor.QueryService.QueryMonitorReferenceImage",
				tunnelId, monitorId));

			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - TSMS_API.Monitor.QueryService.QueryMonitorReferenceImage called.", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
				}
			}
			// monitorImage is read directly, so QueryMonitorReferenceImage has to return an object
			// here.
			view2.RefImg = monitorImage.RefImg1;

			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - GetInstallInfo(({1}, {2}, {3})", 
						System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), tunnelId.ToString(), monitorId.ToString(), installId.ToString()));
				}
			}
			view2.InstallInfo = GetInstallInfo(tunnelId, monitorId, installId, true);

			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - GetInstallInfo called.", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
				}
			}
			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - TSMS_API.Monitor.QueryService.QueryMonitorData3D(({1}, {2}, {3}, {4}, {5})", 
						System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), tunnelId.ToString(), installId.ToString(), monitorId.ToString(), 
						start.ToString(), end.ToString()));
				}
			}
			Monitor3Ddata monitor3DData = QueryService.QueryMonitorData3D(tunnelId, installId, monitorId, start, end);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6})", 
				"WebView2.Monitor3DData",
				"TSMS_API.Monitor.QueryService.QueryMonitorData3D",
				tunnelId, installId, monitorId, start, end));

			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - TSMS_API.Monitor.QueryService.QueryMonitorData3D called.", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
				}
			}
			// Monitor3DData stays null unless the 3D query returns a non-null, checked result.
			if (!_VB.Information.IsNothing(monitor3DData) && monitor3DData.Checked)
				view2.Monitor3DData = Util.ToGenericTableView(monitor3DData.Master);

			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - TSMS_API.Monitor.ChartQueryClass.Chart3DQuery(({1}, {2}, {3}, {4}, {5})", 
						System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), tunnelId.ToString(), installId.ToString(), monitorId.ToString(), 
						start.ToString(), end.ToString()));
				}
			}
			var split3DChart = ChartQueryClass.Chart3DQuery(tunnelId, installId, monitorId, start, end);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6})", 
				"WebView2.TimeChart1, WebView2.TimeChart2, WebView2.WarningChart, WebView2.WarningData",
				"TSMS_API.Monitor.ChartQueryClass.Chart3DQuery",
				tunnelId, installId, monitorId, start, end));

			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - TSMS_API.Monitor.ChartQueryClass.Chart3DQuery called.", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
				}
			}
			// All four members come from the single Chart3DQuery result. WarningData converts its
			// Master table with no Checked test.
			view2.TimeChart1 = split3DChart.TimeChart1;
			view2.TimeChart2 = split3DChart.TimeChart2;
			view2.WarningChart = split3DChart.WarningChart;
			view2.WarningData = Util.ToGenericTableView(split3DChart.Master);

			if (logFile.Length > 0)
			{
				using (System.IO.StreamWriter file = System.IO.File.AppendText(logFile))
				{
					file.WriteLine(String.Format("{0} - QueryWebView2 called.", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
				}
			}
			// Annotations are fetched after the final trace line, so this query leaves no entry in
			// the trace file.
			view2.AnnotationRecords = QueryInstrumentRepairList(tunnelId, monitorId, installId, start, end);
			return view2;
		}

		/// <summary>
		/// Crack view. It follows the same pattern as QueryWebView2 without the trace file, taking
		/// only TimeChart1 from the crack chart query.
		/// </summary>
		public static WebView3 QueryWebView3(int tunnelId, int monitorId, int installId, DateTime start, DateTime end, bool debug = true)
		{
			WebView3 view3 = new WebView3();

			MonitorImage monitorImage = QueryService.QueryMonitorReferenceImage(tunnelId, monitorId);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorId={3})",
				"WebView3.RefImg",
				"TSMS_API.Monitor.QueryService.QueryMonitorReferenceImage",
				tunnelId, monitorId));
			view3.RefImg = monitorImage.RefImg1;

			view3.InstallInfo = GetInstallInfo(tunnelId, monitorId, installId, true);

			// The crack table stays null unless this result is non-null and checked.
			MonitorCrackdata monitorCrackData = QueryService.QueryMonitorDataCrack(tunnelId, installId, monitorId, start, end);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6})",
				"WebView3.MonitorCrackData",
				"TSMS_API.Monitor.QueryService.QueryMonitorDataCrack",
				tunnelId, installId, monitorId, start, end));
			if (!_VB.Information.IsNothing(monitorCrackData) && monitorCrackData.Checked)
				view3.MonitorCrackData = Util.ToGenericTableView(monitorCrackData.Master);

			var crackChart = ChartQueryClass.ChartCrackQuery(tunnelId, installId, monitorId, start, end);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6})",
				"WebView3.TimeChart1",
				"TSMS_API.Monitor.ChartQueryClass.ChartCrackQuery",
				tunnelId, installId, monitorId, start, end));
			view3.TimeChart1 = crackChart.TimeChart1;

			view3.AnnotationRecords = QueryInstrumentRepairList(tunnelId, monitorId, installId, start, end);
			return view3;
		}

		/// <summary>
		/// Water view, where one ChartWPQuery call serves both sub-views. chartNum 1 fills the
		/// pressure members, 2 the single-water members, and 3 both. Any other value fills neither,
		/// though warning data, rainfall and annotations are still set. dataStep reaches only the
		/// chart query, not the table queries.
		/// </summary>
		public static WebView4 QueryWebView4(int tunnelId, int monitorId, int installId, int rainInstallId, int rainUnitIndex, DateTime start, DateTime end, int chartNum, int dataStep = 0, bool debug = true)
		{
			WebView4 view4 = new WebView4();
			MonitorImage monitorImage = QueryService.QueryMonitorReferenceImage(tunnelId, monitorId);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorId={3})",
				"WebView4.RefImg",
				"TSMS_API.Monitor.QueryService.QueryMonitorReferenceImage",
				tunnelId, monitorId));

			view4.RefImg = monitorImage.RefImg1;

			view4.InstallInfo = GetInstallInfo(tunnelId, monitorId, installId, true);

			// waterChart is dereferenced below without a null check.
			ChartQueryClass.Inner1 waterChart = ChartQueryClass.ChartWPQuery(tunnelId, installId, monitorId, start, end, chartNum, dataStep);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6}, chartNum={7}, dataStep={8})",
				"WebView4.TimeChart1, WebView4.TimeChart2, WebView4.WarningChart, WebView4.WarningData",
				"TSMS_API.Monitor.ChartQueryClass.ChartWPQuery",
				tunnelId, installId, monitorId, start, end, chartNum, dataStep));

			if (chartNum == 1 || chartNum == 3)
			{ // Pressure
				view4.TimeChart1 = waterChart.TimeChart1;
				view4.WarningChart = waterChart.WarningChart;

				// The table query gets this fixed number instead of the monitorId argument.
				int monitorNo = 4; // Pressure
				MonitorCrackdata waterData = QueryService.QueryMonitorDataWP(tunnelId, installId, monitorNo, start, end);
				if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorNo={4}, start={5}, end={6})",
					"WebView4.MonitorWaterData",
					"TSMS_API.Monitor.QueryService.QueryMonitorDataWP",
					tunnelId, installId, monitorNo, start, end));

				if (!_VB.Information.IsNothing(waterData) && waterData.Checked)
					view4.MonitorWaterData = Util.ToGenericTableView(waterData.Master);

			}
			if (chartNum == 2 || chartNum == 3)
			{ // Single Water 
				view4.TimeChart2 = waterChart.TimeChart2;
				// As with pressure, a fixed number replaces monitorId for the table query.
				int monitorNo = 5; // SingleWater
				MonitorSingleWaterdata singleWaterData = QueryService.QueryMonitorDataSingleWA(tunnelId, installId, monitorNo, start, end);
				if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorNo={4}, start={5}, end={6})",
					"WebView4.MonitorSingleWaterData",
					"TSMS_API.Monitor.QueryService.QueryMonitorDataSingleWA",
					tunnelId, installId, monitorNo, start, end));

				if (!_VB.Information.IsNothing(singleWaterData) && singleWaterData.Checked)
					view4.MonitorSingleWaterData = Util.ToGenericTableView(singleWaterData.Master);
			}
			// WarningData is set only when the chart result has rows, whatever chartNum is.
			if (waterChart.Master.Rows.Count > 0)
				view4.WarningData = Util.ToGenericTableView(waterChart.Master);

			// A rainInstallId of 0 or less skips the rainfall query and leaves both rainfall
			// members null. rainUnitIndex is handed on unchanged.
			if (rainInstallId > 0)
			{
				WebViewRainFall rainFall = _QueryWebViewRainFall(tunnelId, rainInstallId, start, end, rainUnitIndex);
				view4.RainFallRecords = rainFall.RainFallRecords;
				view4.RainFallChart = rainFall.RainFallChart;
			}
			view4.AnnotationRecords = QueryInstrumentRepairList(tunnelId, monitorId, installId, start, end);
			return view4;

		}

		/// <summary>
		/// Stacked-water view. When dataStep is 0, the chart and table queries are called without a
		/// step argument; any other value is passed on. Rainfall and annotations follow the same
		/// rules as QueryWebView4.
		/// </summary>
		public static WebView5 QueryWebView5(int tunnelId, int monitorId, int installId, int rainInstallId, int rainUnitIndex, DateTime start, DateTime end, int dataStep = 0, bool debug = true)
		{
			WebView5 view5 = new WebView5();

			MonitorImage monitorImage = QueryService.QueryMonitorReferenceImage(tunnelId, monitorId);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorId={3})",
				"WebView5.RefImg1, WebView5.RefImg2",
				"TSMS_API.Monitor.QueryService.QueryMonitorReferenceImage",
				tunnelId, monitorId));

			view5.RefImg1 = monitorImage.RefImg1;
			// RefImg2 is copied only when the image result carries a second image.
			if (!_VB.Information.IsNothing(monitorImage.RefImg2))
				view5.RefImg2 = monitorImage.RefImg2;
			view5.InstallInfo = GetInstallInfo(tunnelId, monitorId, installId, true);

			ChartQueryClass.Inner1 stackWaterChart = null;
			if (dataStep == 0)
			{
				stackWaterChart = ChartQueryClass.ChartStackWaterQuery(tunnelId, installId, monitorId, start, end);
				if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6})",
					"WebView5.TimeChart1, WebView5.TimeChart2",
					"TSMS_API.Monitor.ChartQueryClass.ChartStackWaterQuery",
					tunnelId, installId, monitorId, start, end));
			}
			else
			{
				stackWaterChart = ChartQueryClass.ChartStackWaterQuery(tunnelId, installId, monitorId, start, end, dataStep);
				if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6}, dataStep={7})",
					"WebView5.TimeChart1, WebView5.TimeChart2",
					"TSMS_API.Monitor.ChartQueryClass.ChartStackWaterQuery",
					tunnelId, installId, monitorId, start, end, dataStep));
			}
			view5.TimeChart1 = stackWaterChart.TimeChart1;
			view5.TimeChart2 = stackWaterChart.TimeChart2;
			MonitorStackWaterdata stackWaterData = null;
			// Same dataStep split as the chart query above, so the table and the charts are
			// queried with the same step.
			if (dataStep == 0)
			{
				stackWaterData = QueryService.QueryMonitorDataStackWater(tunnelId, installId, monitorId, start, end);
				if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6})",
					"WebView5.MonitorStackWaterData",
					"TSMS_API.Monitor.QueryService.QueryMonitorDataStackWater",
					tunnelId, installId, monitorId, start, end));
			}
			else
			{
				stackWaterData = QueryService.QueryMonitorDataStackWater(tunnelId, installId, monitorId, start, end, dataStep);
				if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorId={4}, start={5}, end={6}, dataStep={7})",
					"WebView5.MonitorStackWaterData",
					"TSMS_API.Monitor.QueryService.QueryMonitorDataStackWater",
					tunnelId, installId, monitorId, start, end, dataStep));
			}
			if (!_VB.Information.IsNothing(stackWaterData) && stackWaterData.Checked)
				view5.MonitorStackWaterData = Util.ToGenericTableView(stackWaterData.Master);

			if (rainInstallId > 0)
			{
				WebViewRainFall rainFall = _QueryWebViewRainFall(tunnelId, rainInstallId, start, end, rainUnitIndex);
				view5.RainFallRecords = rainFall.RainFallRecords;
				view5.RainFallChart = rainFall.RainFallChart;
			}
			view5.AnnotationRecords = QueryInstrumentRepairList(tunnelId, monitorId, installId, start, end);
			return view5;
		}

		/// <summary>
		/// Reads the Monitor schema table and returns (seriesid, name) pairs in the order Select
		/// yields them. An empty table gives an empty list. seriesid goes through Convert.ToInt32,
		/// so any numeric column type works, while name is cast and has to hold a string.
		/// </summary>
		public static List<KeyValuePair<int, string>> FindMonitorTypes()
		{
			List<KeyValuePair<int, string>> records = new List<KeyValuePair<int, string>>();
			DataTable schema = API.QueryService.GetSchemaData("Monitor", 0);
			if (schema.Rows.Count > 0)
			{
				foreach (System.Data.DataRow row in schema.Select())
					records.Add(new KeyValuePair<int, string>(Convert.ToInt32(row["seriesid"]), (string)row["name"]));
			}
			return records;
		}

		/// <summary>
		/// Installation list for one monitor type, with installation id 0 passed to the install
		/// query. The callback reformats selected fields of each row; the other fields return i +
		/// 1, the value the plain overload's callback always returns.
		/// </summary>
		public static WebView6 QueryWebView6(int tunnelId, int monitorTypeId, bool debug = true)
		{
			WebView6 view6 = new WebView6();

			view6.HintPic = API.QueryService.GetHintFigure(1);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(1)",
						"WebView6.HintPic",
						"TSMS_API.API.QueryService.GetHintFigure"
			));

			var installInfo = QueryService.QueryMonitorInstallInfo(tunnelId, monitorTypeId, 0);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorTypeId={3}, 0)",
				"WebView6.InstallSectionInfoRecords",
				"TSMS_API.Monitor.QueryService.QueryMonitorInstallInfo", tunnelId, monitorTypeId));

			// installInfo is used without a null check, so the query must return an object. An empty
			// result leaves the field null.
			if (installInfo.Checked && installInfo.Master.Rows.Count > 0)
			{
				// Cases that return 0 write their own member onto the target row. Cases 2 to 8 and
				// 10 break and return i + 1 like the default. Member names follow the source field
				// number; for example, index 9 reads _Data10 and writes Data10.
				view6.InstallSectionInfoRecords = Util.ToGenericTableView(installInfo.Master, delegate(int i, object row, ExpandoObject target)
				{
					dynamic newRow = target;
					switch (i)
					{
						case 0:
							// Case 0 sets InstallId and then breaks to return i + 1, so this index
							// is also handled as a default field.
							newRow.InstallId = (int)Util.GetAttr(row, "_Install_Id");
							break;
						case 1:
							object obj = Util.GetAttr(row, "_Data2");
							string sta = "";
							// Stations are stored as Single. A positive value becomes a station
							// string, zero or a negative value gets a fixed label, and a null or
							// non-Single value shows -. So 0 yields the label, not a station.
							if (!_VB.Information.IsNothing(obj) && obj.GetType().IsAssignableFrom(typeof(Single)))
							{
								Single sta_val = (Single)obj;
								if (sta_val > 0) sta = TSMS_Mod.GetStaStr(sta_val);
								else sta = "隧道外";
							}
							else
							{
								sta = "-";
							}
							newRow.Data2 = sta;
							return 0;
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
						case 7:
						case 8:
						case 10:
							break;
						case 9:
							// The cast assumes _Data10 holds a DateTime. The value 1900-01-01 is
							// treated as no date and shown as -.
							DateTime dt = (DateTime)Util.GetAttr(row, "_Data10");
							string date = "";
							if (_VB.Information.IsDate(dt) && DateTime.Compare(dt, new DateTime(1900, 1, 1)) != 0)
								date = _VB.Conversions.ToString(dt);
							else
								date = "-";
							newRow.Data10 = date;
							return 0;
						case 11:
							string hasPhoto = "";
							// Photo bytes give three outcomes. Null leaves Data12 empty and Photo
							// null; zero length gives false and Photo null; any bytes give true,
							// with Photo set to what Util.OutputImage returns.
							byte[] ba = (byte[])Util.GetAttr(row, "_InstructmentPhoto");
							if (!_VB.Information.IsNothing(ba))
							{
								if (ba.Length != 0)
								{
									hasPhoto = "true";
									// The output image is keyed by tunnel, monitor type and the
									// row's installation id.
									newRow.Photo = Util.OutputImage(ba, "Monitor_QueryWebView6", new int[] { tunnelId, monitorTypeId, (int)Util.GetAttr(row, "_Install_Id") });
								}
								else
								{
									hasPhoto = "false";
									newRow.Photo = null;
								}
							}
							else
							{
								newRow.Photo = null;
							}
							newRow.Data12 = hasPhoto;
							return 0;
						case 12:
							// Indexes 12 and 13 shift by one: _Report goes to Data13, and _Data13
							// goes to Data14.
							string file = (string)Util.GetAttr(row, "_Report");
							newRow.Data13 = file;
							return 0;
						case 13:
							string desc = (string)Util.GetAttr(row, "_Data13");
							newRow.Data14 = desc;
							return 0;
						default: break;

					}
					return i + 1;
				});
			}

			return view6;
		}


		/// <summary>
		/// Point list for one installation. Only index 3 is handled by the callback, which turns
		/// the point's photo bytes into the Photo member and a true, false or empty flag in Data4.
		/// Every other index returns i + 1.
		/// </summary>
		public static WebView6_2 QueryWebView6_2(int tunnelId, int monitorTypeId, int installId, bool debug = true)
		{
			WebView6_2 view6 = new WebView6_2();
			var pointInfo = QueryService.QueryMonitorPointinfoByInstall(tunnelId, monitorTypeId, installId);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorTypeId={3}, installId={4})",
				"WebView6_2.InstallPointInfoRecords",
				"TSMS_API.Monitor.QueryService.QueryMonitorPointinfoByInstall",
				tunnelId, monitorTypeId, installId));
			if (pointInfo.Checked && pointInfo.Master.Rows.Count > 0)
			{
				view6.InstallPointInfoRecords = Util.ToGenericTableView(pointInfo.Master, delegate(int i, object row, ExpandoObject target)
				{
					dynamic newRow = target;
					switch (i)
					{
						case 3:
							string hasPhoto = "";
							byte[] ba = (byte[])Util.GetAttr(row, "_InstructmentPhoto");
							if (!_VB.Information.IsNothing(ba))
							{
								if (ba.Length != 0)
								{
									hasPhoto = "true";
									// The image key here also includes installId and the row's
									// point id, so each point's photo gets its own name.
									newRow.Photo = Util.OutputImage(ba, "Monitor_QueryWebView6_2", new int[] { tunnelId, monitorTypeId, installId, (int)Util.GetAttr(row, "_Point_Id") });
								}
								else
								{
									hasPhoto = "false";
									newRow.Photo = null;
								}
							}
							else
							{
								newRow.Photo = null;
							}
							newRow.Data4 = hasPhoto;
							return 0;
						default:
							return i + 1;
					}
				});
			}
			return view6;
		}

		/// <summary>
		/// Repair records for one monitor type. The only reformatted field is index 4, the date
		/// held in _Data5.
		/// </summary>
		public static WebView7 QueryWebView7(int tunnelId, int monitorTypeId, bool debug = true)
		{
			WebView7 view7 = new WebView7();
			var monitorRepair = QueryService.QueryMonitorRepairInfo(tunnelId, monitorTypeId);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorTypeId={3})",
				"WebView7.MonitorRepairInfoRecords",
				"TSMS_API.Monitor.QueryService.QueryMonitorRepairInfo",
				tunnelId, monitorTypeId));
			// The negated condition proceeds only when the result is not null, is checked and has
			// at least one row. Otherwise the table stays null.
			if (!(_VB.Information.IsNothing(monitorRepair) || !monitorRepair.Checked || monitorRepair.Master.Rows.Count <= 0))
			{
				// Parsed from the literal once per call, outside the row callback. A row whose
				// date equals it shows -.
				DateTime defaultDate = _VB.Conversions.ToDate("#1900/01/01 上午 12:00:00#");
				view7.MonitorRepairInfoRecords = Util.ToGenericTableView(monitorRepair.Master, delegate(int i, object row, ExpandoObject target)
				{
					dynamic newRow = target;
					switch (i)
					{
						case 4:
							DateTime dt = (DateTime)Util.GetAttr(row, "_Data5");
							string date = "";
							if (_VB.Information.IsDate(dt))
							{
								if (DateTime.Compare(defaultDate, dt) != 0)
									date = _VB.Conversions.ToString(dt);
								else
									date = "-";
							}
							else
							{
								date = "-";
							}
							newRow.Data5 = date;
							return 0;
						default:
							return i + 1;
					}
				});
			}
			return view7;
		}

		/// <summary>
		/// Micro-displacement view for a set of survey dates. A null table result throws
		/// DataNotExistException before anything else is filled, and Checked is not consulted. The
		/// warning chart is always built with multiplier 1, while DispChart and DefChart use the
		/// caller's mutiplier.
		/// </summary>
		public static WebView8 QueryWebView8(int tunId, int monitorId, int installInfoId, DateTime[] dates, int mutiplier, bool debug = true)
		{
			WebView8 view8 = new WebView8();

			var dispDefData = QueryService.QueryMonitorDataMicroDisp(tunId, installInfoId, monitorId, dates);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunId={2}, installInfoId={3}, monitorId={4}, dates={5})",
				"WebView8.microDispRecords",
				"TSMS_API.Monitor.QueryService.QueryMonitorDataMicroDisp",
				tunId, installInfoId, monitorId, dates));

			if (_VB.Information.IsNothing(dispDefData))
				throw new QueryService.DataNotExistException();
			view8.microDispRecords = Util.ToGenericTableView(dispDefData.Master);
			// Fetched after the table, so it is never queried when the table query throws or
			// returns null.
			view8.InstallInfo = GetInstallInfo(tunId, monitorId, installInfoId);

			ChartQueryClass.Inner1 warningChart;

			warningChart = ChartQueryClass.ChartMicroDispQuery(tunId, installInfoId, monitorId, dates, 1);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunId={2}, installInfoId={3}, monitorId={4}, dates={5}, 1)",
				"WebView8.WarningChart",
				"TSMS_API.Monitor.ChartQueryClass.ChartMicroDispQuery",
				tunId, installInfoId, monitorId, dates));
			view8.WarningChart = warningChart;

			var microDispChart = ChartQueryClass.ChartMicroDispQuery(tunId, installInfoId, monitorId, dates, mutiplier);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunId={2}, installInfoId={3}, monitorId={4}, dates={5}, mutiplier={6})",
				"WebView8.DispChart",
				"TSMS_API.Monitor.ChartQueryClass.ChartMicroDispQuery",
				tunId, installInfoId, monitorId, dates, mutiplier));
			view8.DispChart = microDispChart;

			var microDefChart = ChartQueryClass.ChartMicroDefQuery(tunId, installInfoId, monitorId, dates, mutiplier);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunId={2}, installInfoId={3}, monitorId={4}, dates={5}, mutiplier={6})",
				"WebView8.DefChart",
				"TSMS_API.Monitor.ChartQueryClass.ChartMicroDefQuery",
				tunId, installInfoId, monitorId, dates, mutiplier));
			view8.DefChart = microDefChart;
			return view8;
		}

		public static List<DateTime> QueryMonitorDateRangeCommon(int tunnelId, int installId, int monitorType)
		{
			MonitorDateRange dates = QueryService.QueryMonitorDateRangeCommon(tunnelId, installId, monitorType);
			return new List<DateTime>() { dates.MinDate, dates.MaxDate };
		}

		/// <summary>
		/// Ceiling deformation view. The charts and the table take dataStep, while the max-value
		/// query takes only the date range. Annotations use a fixed monitor type of 10 in place of
		/// the monitorType argument.
		/// </summary>
		public static WebView9 QueryWebView9(int tunnelId, int installInfoId, int monitorType, DateTime startDate, DateTime endDate, int dataStep, bool debug = true)
		{
			WebView9 view9 = new WebView9();

			view9.InstallInfo = GetInstallInfo(tunnelId, monitorType, installInfoId);
			// A fixed relative path, not looked up from the data.
			view9.CeilingInstallDiagram = "Data_BELTAVAN\\CeilingDef.png";

			var chartData = ChartQueryClass.ChartCeilingDefQuery(tunnelId, installInfoId, monitorType,
				startDate, endDate, dataStep);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installInfoId={3}, monitorType={4}, startDate={5}, endDate={6}, dataStep={7})",
				"WebView9.TimeChart1, WebView9.TimeChart2",
				"TSMS_API.Monitor.ChartQueryClass.ChartCeilingDefQuery",
				tunnelId, installInfoId, monitorType, startDate, endDate, dataStep));

			view9.TimeChart1 = chartData.TimeChart1;
			view9.TimeChart2 = chartData.TimeChart2;

			var ceilingDefData = QueryService.QueryMonitorDataCeilingDef(tunnelId, installInfoId,
				monitorType, startDate, endDate, dataStep);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installInfoId={3}, monitorType={4}, startDate={5}, endDate={6}, dataStep={7})",
				"WebView9.CeilingDefRecords",
				"TSMS_API.Monitor.QueryService.QueryMonitorDataCeilingDef",
				tunnelId, installInfoId, monitorType, startDate, endDate, dataStep));
			if (!_VB.Information.IsNothing(ceilingDefData) && ceilingDefData.Checked)
				view9.CeilingDefRecords = Util.ToGenericTableView(ceilingDefData.Master);

			var ceilingMax = QueryService.QueryMaxCeilingDefValue(tunnelId, installInfoId, startDate, endDate);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installInfoId={3}, startDate={4}, endDate={5})",
				"WebView9.CeilingDefMaxValuesRecords",
				"TSMS_API.Monitor.QueryService.QueryMaxCeilingDefValue",
				tunnelId, installInfoId, startDate, endDate));
			if (!_VB.Information.IsNothing(ceilingMax) && ceilingMax.Checked)
				view9.CeilingDefMaxValuesRecords = Util.ToGenericTableView(ceilingMax.Master);

			view9.AnnotationRecords = QueryInstrumentRepairList(tunnelId, 10,
				installInfoId, startDate, endDate);
			return view9;
		}

		// For microDisplay only
		public static List<KeyValuePair<int, string>> FindMonitorInstallInfo(int tunnelId, int monitorType)
		{
			// Unlike FindInstallInfos, this adds no null check and no ALL entry.
			return ApiClass.FindMonitorInstallInfo(tunnelId, monitorType);
		}

		// For microDisplay only
		public static List<KeyValuePair<int, string>> FindMonitorPoint(int tunnelId, int monitorType, int monitorInstallInfoId)
		{
			return ApiClass.FindMonitorPointNameByInstall(tunnelId, monitorType, monitorInstallInfoId);
		}

		// For leveling only
		public static List<KeyValuePair<int, DateTime>> GetLevelingSurveyDate(int tunnelId, int monitorInstallInfoId, int monitorPointId)
		{
			// Both leveling lookups pass a fixed trailing 0 to the API.
			return ApiClass.GetLevelingSurveyDateByPoint(tunnelId, monitorInstallInfoId, monitorPointId, 0);
		}

		// For leveling only
		public static List<KeyValuePair<int, Single>> GetLevelingStation(int tunnelId, int monitorInstallInfoId, int monitorPointId)
		{
			return ApiClass.GetLevelingStationByPoint(tunnelId, monitorInstallInfoId, monitorPointId, 0);
		}

		/// <summary>
		/// Reads an instance field, public or not, by exact name from the runtime type of t;
		/// properties are not found. t has to be non-null and the field has to exist, or the
		/// GetType or GetValue call throws.
		/// </summary>
		public static Object GetAttr<T>(T t, String name)
		{
			System.Type type = t.GetType();
			FieldInfo fi = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			return fi.GetValue(t);
		}

		/// <summary>
		/// Default conversion. The callback always returns i + 1 and never 0, so every mapped field
		/// is copied.
		/// </summary>
		public static TableView<ExpandoObject> ToGenericTableView<T>(TableView<T> src)
		{
			return ToGenericTableView<T>(src, (i, row, newRow) => i + 1);
		}

		/// <summary>
		/// Builds a table of string-valued expando rows that share the source headers. handleRow
		/// gets each field's index, the source row and the new row, and returns 0 to skip the field.
		/// </summary>
		public static TableView<ExpandoObject> ToGenericTableView<T>(TableView<T> src, Func<int, object, ExpandoObject, int> handleRow)
		{
			TableView<ExpandoObject> dst = new TableView<ExpandoObject>();
			// The header list is shared, not copied. Callers that replace Headers on the source
			// before converting, as QueryInstrumentRepairList does, set the output's headers that
			// way.
			dst.Headers = src.Headers;
			foreach (var row in src.Rows)
			{
				dynamic newRow = new ExpandoObject();
				IDictionary<string, Object> newRowMap = newRow as IDictionary<string, Object>;

				// Source fields are renamed by position: _Name1 and _Name2 become Data1 and Data2,
				// and _Data1 to _Data5 become Data3 to Data7. For example, _Name1 = A and _Data1 =
				// 2.5 give Data1 = A and Data3 = 2.5, both as strings.
				var fieldNames = new string[] { "Name1", "Name2", "Data1", "Data2", "Data3", "Data4", "Data5" };
				var newFieldNames = new string[] { "Data1", "Data2", "Data3", "Data4", "Data5", "Data6", "Data7" };
				for (int i = 0; i < fieldNames.Length; i++)
				{
					dynamic o;
					// The callback runs first and may write its own member; a return of 0 skips
					// the copy for that index. Only indexes 0 to 6 are offered here.
					if (handleRow(i, row, newRow) == 0) continue;
					// A null value is stored as an empty string, so every copied member is
					// present. The source type has to declare each underscore field that is not
					// skipped, since GetAttr throws on a missing field.
					if ((o = GetAttr(row, "_" + fieldNames[i])) != null)
						newRowMap[newFieldNames[i]] = o.ToString();
					else
						newRowMap[newFieldNames[i]] = "";
				}
				dst.Rows.Add(newRow);
			}
			return dst;
		}

		/// <summary>
		/// Leveling view for selected dates and a station window. The table, the position charts
		/// and the date charts come from three separate queries. The two chart blocks are wrapped
		/// in braces so each has its own chartData variable.
		/// </summary>
		public static WebView10 QueryWebView10(int tunnelId, int monitorType, int installInfoId, int monitorPointId,
			DateTime[] dates, Single startStation, Single endStation, bool debug = true)
		{
			WebView10 view10 = new WebView10();
			view10.InstallInfo = GetInstallInfo(tunnelId, monitorType, installInfoId);

			var leveling = QueryService.QueryMonitorDataLeveling(tunnelId, installInfoId, monitorPointId, dates,
				startStation, endStation);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installInfoId={3}, monitorPointId={4}, dates={5}, startStation={6}, endStation={7})",
				"WebView10.LevelingRecords",
				"TSMS_API.Monitor.QueryService.QueryMonitorDataLeveling",
				tunnelId, installInfoId, monitorPointId, dates, startStation, endStation));
			if (!_VB.Information.IsNothing(leveling) && leveling.Checked)
				view10.LevelingRecords = Util.ToGenericTableView(leveling.Master);

			{
				var chartData = ChartQueryClass.ChartLevelingQuery_Pos(tunnelId, installInfoId,
					dates, startStation, endStation);
				if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installInfoId={3}, dates={4}, startStation={5}, endStation={6})",
					"WebView10.LevelingChart, WebView10.WarningChart, WebView10.WarningRecords",
					"TSMS_API.Monitor.ChartQueryClass.ChartLevelingQuery_Pos",
					tunnelId, installInfoId, dates, startStation, endStation));
				view10.LevelingChart = chartData.XYChart1;
				view10.WarningChart = chartData.XYWarningChart;
				// Uses this class's own converter rather than Util's, with every field copied.
				view10.WarningRecords = ToGenericTableView(chartData.Master);
			}

			{
				var chartData = ChartQueryClass.ChartLevelingQuery_Date(tunnelId, installInfoId, monitorPointId,
					dates, startStation, endStation);
				if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installInfoId={3}, monitorPointId={4}, dates={5}, startStation={6}, endStation={7})",
					"WebView10.DateLevelingChart1, WebView10.DateLevelingChart2",
					"TSMS_API.Monitor.ChartQueryClass.ChartLevelingQuery_Date",
					tunnelId, installInfoId, monitorPointId, dates, startStation, endStation));
				view10.DateLevelingChart1 = chartData.TimeChart1;
				view10.DateLevelingChart2 = chartData.TimeChart2;
			}

			// Annotations are attached only for more than two dates, spanning the first and last
			// array entries. With two or fewer dates, AnnotationRecords stays null.
			if (dates.Count() > 2)
			{
				view10.AnnotationRecords = QueryInstrumentRepairList(tunnelId, monitorType, installInfoId,
					dates[0], dates[(dates.Count() - 1)]);
			}
			return view10;

		}


		/// <summary>
		/// Shared rainfall part of the water views. Both the table query and the chart query take
		/// the fixed monitor type 7, with installNo as the installation. The chart's Annotation
		/// table gets the headers x and text before conversion.
		/// </summary>
		private static WebViewRainFall _QueryWebViewRainFall(int tunnelId, int installNo, DateTime startDate, DateTime endDate, int rainUnitIndex, bool debug = true)
		{
			WebViewRainFall rainView = new WebViewRainFall();

			var rainData = QueryService.QueryMonitorDataRainFall(tunnelId, installNo, 7, startDate, endDate, rainUnitIndex);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installNo={3}, 7, startDate={4}, endDate={5}, rainUnitIndex={6})",
				"*.RainFallRecords",
				"TSMS_API.Monitor.QueryService.QueryMonitorDataRainFall",
				tunnelId, installNo, startDate, endDate, rainUnitIndex));
			// The explicit type argument names the row type of rainData.Master. No Checked test is
			// made before conversion.
			rainView.RainFallRecords = Util.ToGenericTableView<MonitorRainFallData.Inner2>(rainData.Master);

			var rainAnnotation = ChartQueryClass.ChartRainFallQuery(tunnelId, installNo, 7, startDate, endDate, rainUnitIndex);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installNo={3}, 7, startDate={4}, endDate={5}, rainUnitIndex={6})",
				"*.RainFallChart",
				"TSMS_API.Monitor.ChartQueryClass.ChartRainFallQuery",
				tunnelId, installNo, startDate, endDate, rainUnitIndex));

			rainView.RainFallChart = rainAnnotation.TimeChart1;
			// Replaced before conversion because the converter shares the header list with its
			// source.
			rainAnnotation.Annotation.Headers =
				new List<string>() { "x", "text" };
			rainView.AnnotationRecords = Util.ToGenericTableView(rainAnnotation.Annotation);
			return rainView;
		}


		/// <summary>
		/// GeoDef view. monitorType is fixed at 11 inside the method, so callers cannot choose it;
		/// it feeds the install text, data table, chart and annotation queries alike.
		/// </summary>
		public static WebView11 QueryWebView11(int tunnelId, int installId, DateTime startDate,
		   DateTime endDate, bool debug = true)
		{
			WebView11 view11 = new WebView11();

			int monitorType = 11;
			view11.InstallInfo = GetInstallInfo(tunnelId, monitorType, installId);

			var geoDef = QueryService.QueryMonitorDataGeoDef(tunnelId, installId, monitorType, startDate, endDate);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorType={4}, startDate={5}, endDate={6})",
				"WebView11.GeoDefRecords",
				"TSMS_API.Monitor.QueryService.QueryMonitorDataGeoDef",
				tunnelId, installId, monitorType, startDate, endDate));
			if (!_VB.Information.IsNothing(geoDef) && geoDef.Checked)
				view11.GeoDefRecords = Util.ToGenericTableView(geoDef.Master);

			// The marks query takes only tunnelId, not the installation or dates.
			var geoMarks = QueryService.QueryMonitorGeoDefMarksInfo(tunnelId);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2})",
				"WebView11.GeoDefMarksRecords",
				"TSMS_API.Monitor.QueryService.QueryMonitorGeoDefMarksInfo",
				tunnelId));
			if (!_VB.Information.IsNothing(geoMarks) && geoMarks.Checked)
				view11.GeoDefMarksRecords = Util.ToGenericTableView(geoMarks.Master);

			var geoChart = ChartQueryClass.ChartGeoDefQuery(tunnelId, installId, monitorType, startDate, endDate);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, installId={3}, monitorType={4}, startDate={5}, endDate={6})",
				"WebView11.TimeChartEast, WebView11.TimeChartNorth, WebView11.TimeChartUp",
				"TSMS_API.Monitor.ChartQueryClass.ChartGeoDefQuery",
				tunnelId, installId, monitorType, startDate, endDate));
			view11.TimeChartEast = geoChart.TimeChart1;
			view11.TimeChartNorth = geoChart.TimeChart2;
			view11.TimeChartUp = geoChart.TimeChart3;
			view11.AnnotationRecords = QueryInstrumentRepairList(tunnelId, monitorType, installId,
				startDate, endDate);

			return view11;

		}

		/// <summary>
		/// Repair annotations for an installation over a date range, with point id 0 passed to the
		/// shared query. The headers are replaced by x and text before conversion. Because
		/// ToGenericTableView shares the header list, the returned table carries these two headers.
		/// </summary>
		public static TSMS_API.API.TableView<ExpandoObject> QueryInstrumentRepairList(int tunnelId, int monitorType, int installId,
			DateTime startDate, DateTime endDate, bool debug = true)
		{
			var repair = QueryService.QueryInstrumentRepairList(tunnelId, monitorType, installId, 0, startDate, endDate);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorType={3}, installId={4}, 0, startDate={5}, endDate={6})",
				"*.AnnotationRecords",
				"TSMS_API.Monitor.QueryService.QueryInstrumentRepairList",
				tunnelId, monitorType, installId, startDate, endDate));
			repair.Master.Headers = new List<string>() { "x", "text" };
			return Util.ToGenericTableView(repair.Master);
		}

		/// <summary>
		/// Same as QueryInstrumentRepairList, but passes the caller's pointId in place of 0.
		/// </summary>
		public static TSMS_API.API.TableView<ExpandoObject> QueryInstrumentRepairListWithPointId(int tunnelId, int monitorType, int installId,
			DateTime startDate, DateTime endDate, int pointId, bool debug = true)
		{
			var repair = QueryService.QueryInstrumentRepairList(tunnelId, monitorType, installId, pointId, startDate, endDate);
			if (debug) logger.Debug(String.Format("\n{0}: {1}(tunnelId={2}, monitorType={3}, installId={4}, pointId={5}, startDate={6}, endDate={7})",
				"*.AnnotationRecords",
				"TSMS_API.Monitor.QueryService.QueryInstrumentRepairList",
				tunnelId, monitorType, installId, pointId, startDate, endDate));
			repair.Master.Headers = new List<string>() { "x", "text" };
			return Util.ToGenericTableView(repair.Master);
		}
	}
}
