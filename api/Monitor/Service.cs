/*
 * Supplies id-name, id-station and numbered survey-date lists for the monitoring installations and
 * points of a tunnel, each from a single SQL query through Db.Pairs or Db.Table. A zero
 * installation or point id means any, wherever the SQL tests "@x = 0". In the leveling helpers a
 * monitor type of 0 is mapped to QueryService.Leveling before the query, so SurveyDates' own "0
 * means any type" is reached only through GetMicroDispSurveyDate. Survey dates are numbered by
 * position from 1, so the numbers shift when earlier dates are added; they are not stored ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TSMS_API.API;

namespace TSMS_API.Monitor
{
    /// <summary>Monitoring lookups: installations, points, survey dates and point stations.</summary>
    public static class Service
    {
        /// <summary>
        /// Every installation of the given type in the tunnel, ordered by id; neither argument has
        /// a wildcard.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindMonitorInstallInfo(int tunnelId, int monitorType) =>
            Db.Pairs("SELECT id, name FROM MonitorInstall WHERE tid = @tid AND monitortype = @type ORDER BY id", ("tid", tunnelId), ("type", monitorType));

        /// <summary>
        /// An installation id of 0 lists the points of every installation of the type in the
        /// tunnel, ordered by station and then id.
        /// </summary>
        public static List<KeyValuePair<int, string>> FindMonitorPointNameByInstall(int tunnelId, int monitorType, int monitorInstallInfoId) =>
            Db.Pairs("SELECT p.id, p.name FROM MonitorPoint p JOIN MonitorInstall i ON i.id = p.installid " +
                "WHERE i.tid = @tid AND i.monitortype = @type AND (@iid = 0 OR p.installid = @iid) ORDER BY p.station, p.id",
                ("tid", tunnelId), ("type", monitorType), ("iid", monitorInstallInfoId));

        /// <summary>
        /// With point 0 and type 0 the dates cover every point and every monitor type of the
        /// installation, or of the whole tunnel when installId is 0.
        /// </summary>
        public static List<KeyValuePair<int, DateTime>> GetMicroDispSurveyDate(int tunnelId, int installId) =>
            SurveyDates(tunnelId, installId, 0, 0);

        /// <summary>The survey dates of an installation's point (0: any point) and monitor type (0: leveling).</summary>
        public static List<KeyValuePair<int, DateTime>> GetLevelingSurveyDateByPoint(int tunnelId, int monitorInstallInfoId, int monitorPointId, int monitorType) =>
            SurveyDates(tunnelId, monitorInstallInfoId, monitorPointId, monitorType == 0 ? QueryService.Leveling : monitorType);

        /// <summary>(point id, station) of an installation's points (point 0: all), of a monitor type (0: leveling).</summary>
        public static List<KeyValuePair<int, float>> GetLevelingStationByPoint(int tunnelId, int monitorInstallInfoId, int monitorPointId, int monitorType) =>
            Db.Table("SELECT p.id, p.station FROM MonitorPoint p JOIN MonitorInstall i ON i.id = p.installid WHERE i.tid = @tid " +
                "AND (@iid = 0 OR p.installid = @iid) AND (@pid = 0 OR p.id = @pid) AND i.monitortype = @type ORDER BY p.station, p.id",
                ("tid", tunnelId), ("iid", monitorInstallInfoId), ("pid", monitorPointId), ("type", monitorType == 0 ? QueryService.Leveling : monitorType))
                .Rows.Cast<DataRow>().Select(r => new KeyValuePair<int, float>((int)r[0], (float)r[1])).ToList();

        /// <summary>The distinct reading dates in order, numbered from 1.</summary>
        private static List<KeyValuePair<int, DateTime>> SurveyDates(int tunnelId, int installId, int pointId, int monitorType) =>
            Db.Table("SELECT DISTINCT r.readdate FROM MonitorReading r JOIN MonitorInstall i ON i.id = r.installid WHERE i.tid = @tid " +
                "AND (@iid = 0 OR r.installid = @iid) AND (@pid = 0 OR r.pointid = @pid) AND (@type = 0 OR r.monitortype = @type) ORDER BY r.readdate",
                ("tid", tunnelId), ("iid", installId), ("pid", pointId), ("type", monitorType))
                .Rows.Cast<DataRow>().Select((r, i) => new KeyValuePair<int, DateTime>(i + 1, Convert.ToDateTime(r[0], CultureInfo.InvariantCulture))).ToList();
    }
}
