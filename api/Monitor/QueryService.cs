/*
 * Builds the monitoring tables returned as QueryRecord objects and provides Readings and Levels,
 * which ChartQueryClass also draws on. Each public query runs parameterized SQL through Db.Rows or
 * Db.Table and hands the rows to Fill, which appends the captions, attaches the rows and sets
 * Checked when any row came back. Reading tables go through FillReadings, so their first two
 * captions name the point and date columns that Readings selects as _Data1 and _Data2. Readings
 * numbers each point's filtered readings by date and keeps every dataStep-th one, then orders the
 * result by station, point name and date. A zero id acts as a wildcard only where the SQL tests
 * "@x = 0".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TSMS_API.API;

namespace TSMS_API.Monitor
{
    /// <summary>
    /// Monitoring tables from MonitorInstall, MonitorPoint, MonitorReading, MonitorWarning and
    /// MonitorRepair. An installation id of 0 means all installations of the tunnel.
    /// </summary>
    public static class QueryService
    {
        public class DataNotExistException : Exception { }

        /// <summary>The leveling monitor type, whose readings alone the leveling queries read.</summary>
        internal const int Leveling = 9;

        /// <summary>
        /// Captions for the _Data1 point name and _Data2 date text that Readings selects ahead of
        /// the values.
        /// </summary>
        private static readonly string[] ReadingCaptions = { "點號", "日期" };
        /// <summary>
        /// Prefix lengths of the readdate text per rainUnitIndex: 16 keeps "yyyy-MM-dd HH:mm", 10
        /// keeps the day and 7 keeps the year and month. An index outside 0..2 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static readonly int[] RainPeriod = { 16, 10, 7 };
        /// <summary>
        /// Captions parallel to RainPeriod by index: the rainfall as read, summed per day, summed
        /// per month.
        /// </summary>
        private static readonly string[] RainCaption = { "雨量(mm)", "日雨量(mm)", "月雨量(mm)" };

        /// <summary>
        /// Headers are appended rather than replaced, so a record is meant to be filled once. Rows
        /// becomes the given list itself, and Checked is false exactly when that list is empty.
        /// </summary>
        private static T Fill<T, R>(T record, List<R> rows, params string[] headers) where T : QueryRecord<R>
        {
            record.Master.Headers.AddRange(headers);
            record.Master.Rows = rows;
            record.Checked = rows.Count > 0;
            return record;
        }

        /// <summary>Fills a readings table: point and date, then the captions of the values.</summary>
        private static T FillReadings<T>(T record, List<Reading> rows, params string[] values) where T : QueryRecord<Reading> =>
            Fill(record, rows, ReadingCaptions.Concat(values).ToArray());

        /// <summary>
        /// Readings by point and date. Type 0 takes every type; dataStep keeps every n-th reading of
        /// each point; dates (when given) keeps those dates only; stations bound the points.
        /// </summary>
        internal static List<Reading> Readings(int tunnelId, int installId, int monitorType, DateTime start, DateTime end, int dataStep = 0,
            int pointId = 0, DateTime[] dates = null, float fromStation = float.MinValue, float toStation = float.MaxValue) =>
            Db.Rows<Reading>("SELECT p.name AS _Data1, replace(substr(r.readdate, 1, 16), '-', '/') AS _Data2, r.v1 AS _Data3, r.v2 AS _Data4, r.v3 AS _Data5, " +
                "r.readdate AS Date, p.station AS Station, r.pointid AS Point FROM (SELECT r.*, ROW_NUMBER() OVER (PARTITION BY r.pointid ORDER BY r.readdate) AS n " +
                "FROM MonitorReading r JOIN MonitorInstall i ON i.id = r.installid WHERE i.tid = @tid AND (@type = 0 OR r.monitortype = @type) " +
                "AND (@iid = 0 OR r.installid = @iid) AND (@pid = 0 OR r.pointid = @pid) AND r.readdate BETWEEN @start AND @end " +
                "AND (@dates IS NULL OR instr(@dates, r.readdate) > 0)) r JOIN MonitorPoint p ON p.id = r.pointid " +
                "WHERE (r.n - 1) % @step = 0 AND p.station BETWEEN @from AND @to ORDER BY p.station, p.name, r.readdate",
                ("tid", tunnelId), ("type", monitorType), ("iid", installId), ("pid", pointId), ("start", start), ("end", end),
                ("dates", dates == null ? null : string.Join("|", dates.Select(d => d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)))),
                ("step", Math.Max(dataStep, 1)), ("from", fromStation), ("to", toStation));

        /// <summary>Warning levels, lowest first: name (_Data1), value as text (_Data2) and value (_Data3).</summary>
        internal static List<Reading> Levels(int tunnelId, int installId, int monitorType) =>
            Db.Rows<Reading>("SELECT DISTINCT w.name AS _Data1, w.value AS _Data2, w.value AS _Data3 FROM MonitorWarning w JOIN MonitorInstall i ON i.id = w.installid " +
                "WHERE i.tid = @tid AND (@type = 0 OR w.monitortype = @type) AND (@iid = 0 OR w.installid = @iid) ORDER BY w.value",
                ("tid", tunnelId), ("type", monitorType), ("iid", installId));

        public static MonitorDateRange QueryMonitorDateRangeCommon(int tunnelId, int installId, int monitorType)
        {
            var row = Db.Table("SELECT MIN(r.readdate), MAX(r.readdate) FROM MonitorReading r JOIN MonitorInstall i ON i.id = r.installid " +
                "WHERE i.tid = @tid AND r.monitortype = @type AND (@iid = 0 OR r.installid = @iid)",
                ("tid", tunnelId), ("type", monitorType), ("iid", installId)).Rows[0];
            // Testing only the minimum is enough, since both aggregates are NULL together.
            var range = new MonitorDateRange { @checked = !(row[0] is DBNull) };
            if (range.@checked)
            {
                range.MinDate = Convert.ToDateTime(row[0], CultureInfo.InvariantCulture);
                range.MaxDate = Convert.ToDateTime(row[1], CultureInfo.InvariantCulture);
            }
            return range;
        }

        /// <summary>
        /// monitorId serves as the monitor type. The LEFT JOIN keeps installations that have no
        /// SchemaList entry, with a null type name. The subqueries add the point count and the
        /// latest reading date as "yyyy/MM/dd HH:mm". The 14 captions follow the selected columns
        /// in order; _Install_Id, WGSX and WGSY have no caption.
        /// </summary>
        public static InstallSectionInfo QueryMonitorInstallInfo(int tunnelId, int monitorId, int installId) =>
            Fill(new InstallSectionInfo(), Db.Rows<InstallSectionInfo.Row>(
                "SELECT i.id AS _Install_Id, i.name AS _Data1, i.station AS _Data2, s.name AS _Data3, i.wgsx AS _Data4, i.wgsy AS _Data5, " +
                "i.wgsx AS WGSX, i.wgsy AS WGSY, i.geostr AS _Data6, i.geology AS _Data7, i.structname AS _Data8, " +
                "(SELECT COUNT(*) FROM MonitorPoint p WHERE p.installid = i.id) AS _Data9, i.installdate AS _Data10, " +
                "(SELECT replace(substr(MAX(r.readdate), 1, 16), '-', '/') FROM MonitorReading r WHERE r.installid = i.id) AS _Data11, " +
                "i.photo AS _InstructmentPhoto, i.report AS _Report, i.description AS _Data13 " +
                "FROM MonitorInstall i LEFT JOIN SchemaList s ON s.listname = 'Monitor' AND s.seriesid = i.monitortype " +
                "WHERE i.tid = @tid AND i.monitortype = @type AND (@iid = 0 OR i.id = @iid) ORDER BY i.station, i.id",
                ("tid", tunnelId), ("type", monitorId), ("iid", installId)),
                "名稱", "里程", "監測類型", "經度(WGS84)", "緯度(WGS84)", "地質分類", "地質", "隧道結構體名稱", "測點數",
                "安裝日期", "最新量測日期", "儀器照片", "報告", "說明");

        /// <summary>
        /// Both stored image names are prefixed with the configured file root and a backslash. A
        /// NULL name gives a NULL path, since || yields NULL. With no row for the tunnel and type,
        /// an empty MonitorImage with null paths is returned.
        /// </summary>
        public static MonitorImage QueryMonitorReferenceImage(int tunnelId, int monitorId) =>
            Db.Rows<MonitorImage>("SELECT @root || '\\' || refimg1 AS RefImg1, @root || '\\' || refimg2 AS RefImg2 FROM MonitorRefImage " +
                "WHERE tid = @tid AND monitortype = @type", ("root", Settings.Instance.FileRoot), ("tid", tunnelId), ("type", monitorId))
                .FirstOrDefault() ?? new MonitorImage();

        /// <summary>
        /// Each reading table like this one is every reading in the window, with no thinning, plus
        /// its value captions in _Data3 order; the monitor id argument is used as the monitor type.
        /// </summary>
        public static ControlPT QueryMonitorDataControlPT(int tunnelId, int installId, int monitorId, DateTime start, DateTime end) =>
            FillReadings(new ControlPT(), Readings(tunnelId, installId, monitorId, start, end), "N座標(m)", "E座標(m)", "高程(m)");

        public static Monitor3Ddata QueryMonitorData3D(int tunnelId, int installId, int monitorId, DateTime start, DateTime end) =>
            FillReadings(new Monitor3Ddata(), Readings(tunnelId, installId, monitorId, start, end), "水平變位(mm)", "垂直變位(mm)");

        public static MonitorCrackdata QueryMonitorDataCrack(int tunnelId, int installId, int monitorId, DateTime start, DateTime end) =>
            FillReadings(new MonitorCrackdata(), Readings(tunnelId, installId, monitorId, start, end), "裂縫寬度(mm)");

        /// <summary>
        /// Water pressure readings are returned in the crack record type; only the caption differs
        /// from QueryMonitorDataCrack.
        /// </summary>
        public static MonitorCrackdata QueryMonitorDataWP(int tunnelId, int installId, int monitorNo, DateTime start, DateTime end) =>
            FillReadings(new MonitorCrackdata(), Readings(tunnelId, installId, monitorNo, start, end), "水壓(kPa)");

        public static MonitorSingleWaterdata QueryMonitorDataSingleWA(int tunnelId, int installId, int monitorNo, DateTime start, DateTime end) =>
            FillReadings(new MonitorSingleWaterdata(), Readings(tunnelId, installId, monitorNo, start, end), "出水量(L/min)");

        /// <summary>
        /// dataStep as in Readings: 0 or 1 keeps every reading, and n keeps every n-th reading of
        /// each point.
        /// </summary>
        public static MonitorStackWaterdata QueryMonitorDataStackWater(int tunnelId, int installId, int monitorId, DateTime start, DateTime end, int dataStep = 0) =>
            FillReadings(new MonitorStackWaterdata(), Readings(tunnelId, installId, monitorId, start, end, dataStep), "流量(L/min)", "累積流量(m³)");

        /// <summary>The points of the tunnel's installations of a type (installId 0: all of them).</summary>
        public static QueryRecord<PointRow> QueryMonitorPointinfoByInstall(int tunnelId, int monitorTypeId, int installId) =>
            Fill(new QueryRecord<PointRow>(), Points(tunnelId, monitorTypeId, installId), "點號", "里程", "說明", "照片");

        /// <summary>
        /// Points ordered by station and then id. A specific monitor type is required; installId 0
        /// takes every installation of the tunnel.
        /// </summary>
        private static List<PointRow> Points(int tunnelId, int monitorType, int installId) =>
            Db.Rows<PointRow>("SELECT p.id AS _Point_Id, p.name AS _Data1, p.station AS _Data2, p.description AS _Data3, p.photo AS _InstructmentPhoto " +
                "FROM MonitorPoint p JOIN MonitorInstall i ON i.id = p.installid WHERE i.tid = @tid AND i.monitortype = @type AND (@iid = 0 OR p.installid = @iid) " +
                "ORDER BY p.station, p.id", ("tid", tunnelId), ("type", monitorType), ("iid", installId));

        /// <summary>
        /// The LEFT JOIN keeps repairs not tied to a point, whose point name becomes an empty
        /// string. The failure date is cut to the day as "yyyy/MM/dd", while fixdate is passed
        /// through as stored.
        /// </summary>
        public static QueryRecord<RepairRow> QueryMonitorRepairInfo(int tunnelId, int monitorTypeId) =>
            Fill(new QueryRecord<RepairRow>(), Db.Rows<RepairRow>(
                "SELECT i.name AS _Data1, IFNULL(p.name, '') AS _Data2, replace(substr(r.faildate, 1, 10), '-', '/') AS _Data3, r.description AS _Data4, " +
                "r.fixdate AS _Data5 FROM MonitorRepair r JOIN MonitorInstall i ON i.id = r.installid LEFT JOIN MonitorPoint p ON p.id = r.pointid " +
                "WHERE i.tid = @tid AND i.monitortype = @type ORDER BY r.faildate, r.id", ("tid", tunnelId), ("type", monitorTypeId)),
                "安裝名稱", "點號", "故障日期", "故障說明", "修復日期");

        /// <summary>The readings of the given survey dates; null when there are none.</summary>
        public static QueryRecord<Reading> QueryMonitorDataMicroDisp(int tunId, int installInfoId, int monitorId, DateTime[] dates)
        {
            // Only the dates array limits the readings. It reaches the SQL joined by "|", and a
            // reading matches when its readdate text occurs in that string, so readdate has to be
            // stored in the same "yyyy-MM-dd HH:mm:ss" form the dates are formatted in.
            var rows = Readings(tunId, installInfoId, monitorId, DateTime.MinValue, DateTime.MaxValue, dates: dates);
            // Unlike the other tables, which come back with Checked false, an empty result here is
            // null, so callers need a null check.
            return rows.Count == 0 ? null : FillReadings(new QueryRecord<Reading>(), rows, "位移量(mm)", "變形量(mm)");
        }

        public static QueryRecord<Reading> QueryMonitorDataCeilingDef(int tunnelId, int installInfoId, int monitorType, DateTime startDate, DateTime endDate, int dataStep) =>
            FillReadings(new QueryRecord<Reading>(), Readings(tunnelId, installInfoId, monitorType, startDate, endDate, dataStep), "垂直變形(mm)", "水平變形(mm)");

        /// <summary>Per point of the ceiling deformation readings (type 10): the reading of the largest vertical deformation (its date and value) and the largest horizontal one.</summary>
        public static QueryRecord<Reading> QueryMaxCeilingDefValue(int tunnelId, int installInfoId, DateTime startDate, DateTime endDate)
        {
            // Picks the reading with the largest magnitude and keeps its sign, so -5 beats 3.
            // OrderByDescending is stable, so on a tie the point's earliest reading wins; a group
            // is never empty, so First cannot throw.
            static Reading peak(IEnumerable<Reading> g, Func<Reading, double> v) => g.OrderByDescending(r => Math.Abs(v(r))).First();
            // Groups follow the station order of Readings. The vertical date and value come from
            // one reading, while the horizontal maximum may come from a different reading of the
            // same point.
            var rows = Readings(tunnelId, installInfoId, 10, startDate, endDate).GroupBy(r => r.Point).Select(g => new Reading
            {
                _Data1 = g.First()._Data1, _Data2 = peak(g, r => r._Data3)._Data2, _Data3 = peak(g, r => r._Data3)._Data3, _Data4 = peak(g, r => r._Data4)._Data4
            }).ToList();
            return Fill(new QueryRecord<Reading>(), rows, "點號", "最大垂直變形日期", "最大垂直變形(mm)", "最大水平變形(mm)");
        }

        /// <summary>
        /// The monitor type is fixed to leveling and the time window is fully open, so the dates
        /// array and the station bounds do the filtering; monitorPointId 0 takes every point.
        /// </summary>
        public static QueryRecord<Reading> QueryMonitorDataLeveling(int tunnelId, int installInfoId, int monitorPointId, DateTime[] dates, float startStation, float endStation) =>
            FillReadings(new QueryRecord<Reading>(), Readings(tunnelId, installInfoId, Leveling, DateTime.MinValue, DateTime.MaxValue, 0, monitorPointId, dates, startStation, endStation),
                "高程(m)", "累積沉陷(mm)");

        /// <summary>Rainfall of one gauge summed by rainUnitIndex: 0 as read, 1 a day, 2 a month.</summary>
        public static MonitorRainFallData QueryMonitorDataRainFall(int tunnelId, int installNo, int monitorType, DateTime startDate, DateTime endDate, int rainUnitIndex) =>
            Fill(new MonitorRainFallData(), Db.Rows<MonitorRainFallData.Inner2>(
                "SELECT MIN(i.name) AS _Data1, replace(substr(r.readdate, 1, @len), '-', '/') AS _Data2, SUM(r.v1) AS _Data3, " +
                "substr(r.readdate, 1, @len) || substr('0000-01-01 00:00:00', @len + 1) AS Date FROM MonitorReading r JOIN MonitorInstall i ON i.id = r.installid " +
                "WHERE i.tid = @tid AND r.installid = @iid AND r.monitortype = @type AND r.readdate BETWEEN @start AND @end GROUP BY substr(r.readdate, 1, @len) ORDER BY 2",
                ("len", RainPeriod[rainUnitIndex]), ("tid", tunnelId), ("iid", installNo), ("type", monitorType), ("start", startDate), ("end", endDate)),
                "測站", "時間", RainCaption[rainUnitIndex]);

        /// <summary>
        /// East, north and vertical displacement for every reading in the window.
        /// </summary>
        public static QueryRecord<Reading> QueryMonitorDataGeoDef(int tunnelId, int installId, int monitorType, DateTime startDate, DateTime endDate) =>
            FillReadings(new QueryRecord<Reading>(), Readings(tunnelId, installId, monitorType, startDate, endDate), "東向位移(mm)", "北向位移(mm)", "垂直位移(mm)");

        /// <summary>The marks (points) of the tunnel's geodetic installations (monitor type 11).</summary>
        public static QueryRecord<PointRow> QueryMonitorGeoDefMarksInfo(int tunnelId) =>
            Fill(new QueryRecord<PointRow>(), Points(tunnelId, 11, 0), "點號", "里程", "說明");

        /// <summary>Repairs as chart annotations: failure date (_Data1) and text (_Data2); pointId 0 takes every point.</summary>
        public static QueryRecord<Reading> QueryInstrumentRepairList(int tunnelId, int monitorType, int installId, int pointId, DateTime startDate, DateTime endDate) =>
            Fill(new QueryRecord<Reading>(), Db.Rows<Reading>(
                "SELECT replace(substr(r.faildate, 1, 16), '-', '/') AS _Data1, r.description AS _Data2 FROM MonitorRepair r JOIN MonitorInstall i ON i.id = r.installid " +
                "WHERE i.tid = @tid AND i.monitortype = @type AND (@iid = 0 OR r.installid = @iid) AND (@pid = 0 OR r.pointid = @pid) " +
                "AND r.faildate BETWEEN @start AND @end ORDER BY r.faildate, r.id",
                ("tid", tunnelId), ("type", monitorType), ("iid", installId), ("pid", pointId), ("start", startDate), ("end", endDate)),
                "日期", "說明");
    }
}
