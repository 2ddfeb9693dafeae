/*
 * Turns monitoring readings and warning levels from QueryService into chart objects, bundled in an
 * Inner1 for each instrument kind. Each public query fetches its readings once. It passes them to
 * Time, which makes one series per point over the dates, or to Profile, which makes one series per
 * survey date over the stations. Warning variants then add one flat two-point series per level
 * through Lines. Because the builders append to a chart's parallel Names and Values lists, each
 * warning chart is built as a separate chart object, so the plain chart never receives level
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TSMS_API.API;

namespace TSMS_API.Monitor
{
    /// <summary>
    /// Charts computed from the same readings as QueryService's tables: time charts have one
    /// series per point (x the date), profiles one series per survey date (x the station); warning
    /// charts add one flat line per warning level.
    /// </summary>
    public static class ChartQueryClass
    {
        /// <summary>
        /// The result of one chart query; each query fills only the charts it draws and leaves the
        /// others null. Master starts as an empty table, so ChartLevelingQuery_Pos can set its
        /// headers and rows in place; other queries replace it with LevelTable or leave it empty.
        /// </summary>
        public class Inner1
        {
            public DateTimeChartView TimeChart1 { get; set; }
            public DateTimeChartView TimeChart2 { get; set; }
            public DateTimeChartView TimeChart3 { get; set; }
            public DateTimeChartView WarningChart { get; set; }
            public XYChartView XYChart1 { get; set; }
            public XYChartView XYWarningChart { get; set; }
            /// <summary>The warning levels (leveling: the readings that reach a level).</summary>
            public TableView<Reading> Master { get; set; } = new TableView<Reading>();
            /// <summary>
            /// Set only by ChartRainFallQuery, to the repair list of the rain gauge.
            /// </summary>
            public TableView<Reading> Annotation { get; set; }
        }

        /// <summary>
        /// Groups by point id. GroupBy keeps keys in first-seen order and keeps each group's rows
        /// in source order, so with the station, name, date ordering of QueryService.Readings the
        /// series come in station order and each runs by ascending date. The series name comes from
        /// the group's first row, its point name. Names and Values grow together, so index i of one
        /// matches index i of the other; values are narrowed from double to float.
        /// </summary>
        private static DateTimeChartView Time(IEnumerable<Reading> rows, Func<Reading, double> value, string label)
        {
            var chart = new DateTimeChartView { XAxisLabel = "日期", YAxisLabel = label };
            foreach (var point in rows.GroupBy(r => r.Point))
            {
                chart.Names.Add(point.First()._Data1);
                chart.Values.Add(point.Select(r => new KeyValuePair<DateTime, float>(r.Date, (float)value(r))).ToList());
            }
            return chart;
        }

        private static XYChartView Profile(IEnumerable<Reading> rows, Func<Reading, double> value, string xLabel, string yLabel)
        {
            var chart = new XYChartView { XAxisLabel = xLabel, YAxisLabel = yLabel };
            // Groups by the minute-precision date text and sorts the keys as strings; the
            // zero-padded, year-first form makes that order chronological. Within a series the
            // points keep the station order of Readings, so each line runs along the stations.
            foreach (var date in rows.GroupBy(r => r._Data2).OrderBy(g => g.Key))
            {
                chart.Names.Add(date.Key);
                chart.Values.Add(date.Select(r => new KeyValuePair<float, float>(r.Station, (float)value(r))).ToList());
            }
            return chart;
        }

        /// <summary>Adds a flat line from x0 to x1 for each warning level.</summary>
        private static C Lines<C, X>(C chart, List<List<KeyValuePair<X, float>>> values, List<Reading> levels, X x0, X x1) where C : AbstractChartView
        {
            // values must be the Values list of the same chart, so each appended name stays at the
            // same index as its series. Levels come lowest first from QueryService.Levels, so the
            // lines follow in rising value. Example: a level of 20 with x0 = start and x1 = end
            // becomes the series (start, 20), (end, 20).
            foreach (var level in levels)
            {
                chart.Names.Add(level._Data1);
                values.Add(new List<KeyValuePair<X, float>> { new KeyValuePair<X, float>(x0, (float)level._Data3), new KeyValuePair<X, float>(x1, (float)level._Data3) });
            }
            return chart;
        }

        /// <summary>
        /// Plots _Data3 of every point and then adds one line per level across the requested
        /// start..end window, so the lines cover the whole window even where readings are sparse.
        /// </summary>
        private static DateTimeChartView TimeWarning(IEnumerable<Reading> rows, string label, List<Reading> levels, DateTime start, DateTime end)
        {
            var chart = Time(rows, r => r._Data3, label);
            return Lines(chart, chart.Values, levels, start, end);
        }

        /// <summary>
        /// The table holds the levels list itself rather than a copy, with two captions for the
        /// level name and its value.
        /// </summary>
        private static TableView<Reading> LevelTable(List<Reading> levels) =>
            new TableView<Reading> { Headers = new List<string> { "警戒等級", "警戒值" }, Rows = levels };

        /// <summary>
        /// Readings and levels are fetched once; monitorId is passed on as the monitor type.
        /// TimeChart1 and WarningChart both plot _Data3, but as separate charts, since TimeWarning
        /// builds its own.
        /// </summary>
        public static Inner1 Chart3DQuery(int tunnelId, int installId, int monitorId, DateTime start, DateTime end)
        {
            var rows = QueryService.Readings(tunnelId, installId, monitorId, start, end);
            var levels = QueryService.Levels(tunnelId, installId, monitorId);
            return new Inner1
            {
                TimeChart1 = Time(rows, r => r._Data3, "水平變位(mm)"), TimeChart2 = Time(rows, r => r._Data4, "垂直變位(mm)"),
                WarningChart = TimeWarning(rows, "水平變位(mm)", levels, start, end), Master = LevelTable(levels)
            };
        }

        /// <summary>
        /// Only the width chart is built; no levels are read, and Master keeps its empty default.
        /// </summary>
        public static Inner1 ChartCrackQuery(int tunnelId, int installId, int monitorId, DateTime start, DateTime end) =>
            new Inner1 { TimeChart1 = Time(QueryService.Readings(tunnelId, installId, monitorId, start, end), r => r._Data3, "裂縫寬度(mm)") };

        /// <summary>chartNum 1 or 3: the viewed monitor's pressure and its warning chart; 2 or 3: single water (type 5).</summary>
        public static Inner1 ChartWPQuery(int tunnelId, int installId, int monitorId, DateTime start, DateTime end, int chartNum, int dataStep)
        {
            // Levels are read and tabulated whatever chartNum is, so a chartNum other than 1, 2 or
            // 3 returns only the level table.
            var levels = QueryService.Levels(tunnelId, installId, monitorId);
            var chart = new Inner1 { Master = LevelTable(levels) };
            if (chartNum == 1 || chartNum == 3)
            {
                // dataStep thins each point's readings: a step of 3 keeps the 1st, 4th, 7th and so
                // on.
                var rows = QueryService.Readings(tunnelId, installId, monitorId, start, end, dataStep);
                chart.TimeChart1 = Time(rows, r => r._Data3, "水壓(kPa)");
                chart.WarningChart = TimeWarning(rows, "水壓(kPa)", levels, start, end);
            }
            // The outflow chart always reads monitor type 5 of the same installation, whatever
            // monitorId is.
            if (chartNum == 2 || chartNum == 3)
                chart.TimeChart2 = Time(QueryService.Readings(tunnelId, installId, 5, start, end, dataStep), r => r._Data3, "出水量(L/min)");
            return chart;
        }

        /// <summary>
        /// Readings raises the default dataStep of 0 to 1, which keeps every reading; both charts
        /// reuse the one result.
        /// </summary>
        public static Inner1 ChartStackWaterQuery(int tunnelId, int installId, int monitorId, DateTime start, DateTime end, int dataStep = 0)
        {
            var rows = QueryService.Readings(tunnelId, installId, monitorId, start, end, dataStep);
            return new Inner1 { TimeChart1 = Time(rows, r => r._Data3, "流量(L/min)"), TimeChart2 = Time(rows, r => r._Data4, "累積流量(m³)") };
        }

        /// <summary>Displacement times multiplier along the positions, one series per date, with the warning lines.</summary>
        public static Inner1 ChartMicroDispQuery(int tunId, int installInfoId, int monitorId, DateTime[] dates, int multiplier) =>
            MicroChart(tunId, installInfoId, monitorId, dates, r => r._Data3 * multiplier, "位移量(mm)");

        /// <summary>Deformation times multiplier along the positions, one series per date, with the warning lines.</summary>
        public static Inner1 ChartMicroDefQuery(int tunId, int installInfoId, int monitorId, DateTime[] dates, int multiplier) =>
            MicroChart(tunId, installInfoId, monitorId, dates, r => r._Data4 * multiplier, "變形量(mm)");

        private static Inner1 MicroChart(int tunId, int installInfoId, int monitorId, DateTime[] dates, Func<Reading, double> value, string label)
        {
            // The MinValue..MaxValue window imposes no date range, so only the dates array limits
            // the readings; null dates keeps them all.
            var rows = QueryService.Readings(tunId, installInfoId, monitorId, DateTime.MinValue, DateTime.MaxValue, dates: dates);
            var levels = QueryService.Levels(tunId, installInfoId, monitorId);
            // A separate Profile is built for the warning chart, so the lines that Lines appends
            // do not reach XYChart1.
            var warning = Profile(rows, value, "位置(m)", label);
            // DefaultIfEmpty turns an empty result into a single station 0, so Min and Max return
            // 0 instead of throwing on an empty list, and the level lines collapse to x = 0. With
            // stations 12.5, 30 and 47 the lines run from 12.5 to 47.
            var stations = rows.Select(r => r.Station).DefaultIfEmpty().ToList();
            return new Inner1
            {
                XYChart1 = Profile(rows, value, "位置(m)", label), Master = LevelTable(levels),
                XYWarningChart = Lines(warning, warning.Values, levels, stations.Min(), stations.Max())
            };
        }

        /// <summary>
        /// Vertical (_Data3) and horizontal (_Data4) deformation over time, thinned by dataStep,
        /// with the same values as the ceiling deformation table.
        /// </summary>
        public static Inner1 ChartCeilingDefQuery(int tunnelId, int installInfoId, int monitorType, DateTime startDate, DateTime endDate, int dataStep)
        {
            var rows = QueryService.Readings(tunnelId, installInfoId, monitorType, startDate, endDate, dataStep);
            return new Inner1 { TimeChart1 = Time(rows, r => r._Data3, "垂直變形(mm)"), TimeChart2 = Time(rows, r => r._Data4, "水平變形(mm)") };
        }

        /// <summary>
        /// Settlement along the stations, one series per date, and the warning chart with a line per
        /// level. Master lists the readings whose settlement reaches a level, with the highest one reached.
        /// </summary>
        public static Inner1 ChartLevelingQuery_Pos(int tunnelId, int installInfoId, DateTime[] dates, float startStation, float endStation)
        {
            // Point id 0 takes every point and the monitor type is fixed to leveling; only the
            // dates and the station bounds filter the readings.
            var rows = QueryService.Readings(tunnelId, installInfoId, QueryService.Leveling, DateTime.MinValue, DateTime.MaxValue, 0, 0, dates, startStation, endStation);
            var levels = QueryService.Levels(tunnelId, installInfoId, QueryService.Leveling);
            var warning = Profile(rows, r => r._Data4, "里程(m)", "累積沉陷(mm)");
            // The level lines span the requested startStation..endStation rather than the stations
            // the data actually covers.
            var chart = new Inner1
            {
                XYChart1 = Profile(rows, r => r._Data4, "里程(m)", "累積沉陷(mm)"),
                XYWarningChart = Lines(warning, warning.Values, levels, startStation, endStation)
            };
            // In order, the captions describe the fields set below: _Name1 point, _Name2 station
            // as invariant text, _Data1 date text, _Data2 level name, _Data3 elevation, _Data4
            // settlement and _Data5 level value.
            chart.Master.Headers = new List<string> { "點號", "里程", "日期", "警戒等級", "高程(m)", "累積沉陷(mm)", "警戒值(mm)" };
            foreach (var r in rows)
            {
                // Levels are ascending, so LastOrDefault gives the highest level the settlement's
                // magnitude reaches. With levels 10, 20 and 30, a settlement of -25 gives 25,
                // which reaches 10 and 20, so the level is 20. A reading below the lowest level
                // gives null and is left out of Master.
                var level = levels.LastOrDefault(l => Math.Abs(r._Data4) >= l._Data3);
                if (level != null)
                    chart.Master.Rows.Add(new Reading
                    {
                        _Name1 = r._Data1, _Name2 = r.Station.ToString(CultureInfo.InvariantCulture), _Data1 = r._Data2, _Data2 = level._Data1,
                        _Data3 = r._Data3, _Data4 = r._Data4, _Data5 = level._Data3
                    });
            }
            return chart;
        }

        /// <summary>
        /// Elevation and cumulative settlement against date for the leveling readings of one point,
        /// or of every point when monitorPointId is 0, with one series each.
        /// </summary>
        public static Inner1 ChartLevelingQuery_Date(int tunnelId, int installInfoId, int monitorPointId, DateTime[] dates, float startStation, float endStation)
        {
            var rows = QueryService.Readings(tunnelId, installInfoId, QueryService.Leveling, DateTime.MinValue, DateTime.MaxValue, 0, monitorPointId, dates, startStation, endStation);
            return new Inner1 { TimeChart1 = Time(rows, r => r._Data3, "高程(m)"), TimeChart2 = Time(rows, r => r._Data4, "累積沉陷(mm)") };
        }

        /// <summary>The rainfall of QueryMonitorDataRainFall as one series, annotated with the gauge's repairs.</summary>
        public static Inner1 ChartRainFallQuery(int tunnelId, int installNo, int monitorType, DateTime startDate, DateTime endDate, int rainUnitIndex)
        {
            // QueryMonitorDataRainFall sums v1 per readdate prefix. It sets each row's Date to
            // that prefix padded with the rest of a zero timestamp, so a month prefix becomes the
            // first of the month at 00:00:00 and a day prefix becomes that day's midnight. Its
            // rows are Inner2, a subclass of Reading, so Time takes them directly.
            var rain = QueryService.QueryMonitorDataRainFall(tunnelId, installNo, monitorType, startDate, endDate, rainUnitIndex);
            // The y caption is the third header, the unit caption that Fill appends after the
            // station and time captions. Repairs are taken for every point of the gauge within the
            // same window.
            return new Inner1
            {
                TimeChart1 = Time(rain.Master.Rows, r => r._Data3, rain.Master.Headers[2]),
                Annotation = QueryService.QueryInstrumentRepairList(tunnelId, monitorType, installNo, 0, startDate, endDate).Master
            };
        }

        /// <summary>
        /// East, north and vertical displacement (_Data3 to _Data5) as three time charts from one
        /// query.
        /// </summary>
        public static Inner1 ChartGeoDefQuery(int tunnelId, int installId, int monitorType, DateTime startDate, DateTime endDate)
        {
            var rows = QueryService.Readings(tunnelId, installId, monitorType, startDate, endDate);
            return new Inner1
            {
                TimeChart1 = Time(rows, r => r._Data3, "東向位移(mm)"), TimeChart2 = Time(rows, r => r._Data4, "北向位移(mm)"),
                TimeChart3 = Time(rows, r => r._Data5, "垂直位移(mm)")
            };
        }
    }
}
