using System;
using System.Collections.Generic;
using System.Data;
using TSMS_API.API;

namespace TSMS_API.ControlMod
{
    /// <summary>Which tunnels to alert, from weather readings and from lining damage records.</summary>
    public static class Service
    {
        /// <summary>
        /// The tunnels whose threshold for this station (WeatherStation; DataType 1 earthquake
        /// intensity, 2 24-hour rainfall) the reading reaches, each with its alert message; null when none.
        /// </summary>
        public static List<KeyValuePair<int, string>> AlertTunByWeather(string StationName, string StationCode, int WeatherValue, DateTime AlertTime, string Content, int DataType)
        {
            string threshold = DataType == 1 ? "w.intensity" : "w.rainfall", unit = DataType == 1 ? "級" : "毫米";
            string reading = (DataType == 1 ? "震度" : "24小時累積雨量") + WeatherValue + unit;
            var alerts = new List<KeyValuePair<int, string>>();
            foreach (DataRow row in Db.Table("SELECT w.tid, t.name, " + threshold + " FROM WeatherStation w JOIN Tunnel t ON t.id = w.tid " +
                "WHERE w.code = @code AND " + threshold + " <= @value ORDER BY w.tid", ("code", StationCode), ("value", WeatherValue)).Rows)
                alerts.Add(new KeyValuePair<int, string>((int)row[0], string.Format("{0:yyyy/MM/dd HH:mm} {1}測站{2}，已達{3}警戒值{4}{5}{6}",
                    AlertTime, StationName, reading, row[1], row[2], unit, DataType == 1 ? "。" + Content : Content)));
            return alerts.Count > 0 ? alerts : null;
        }

        /// <summary>The tunnels with lining damage judged 'A' (most severe), each with its counts of damage per judgement.</summary>
        public static List<KeyValuePair<int, string>> AlertTunByInjureInfo()
        {
            var alerts = new List<KeyValuePair<int, string>>();
            foreach (DataRow row in Db.Table("SELECT i.tid, t.name, SUM(i.judge = 'A'), SUM(i.judge = 'B'), SUM(i.judge = 'C') FROM TunInjure i " +
                "JOIN Tunnel t ON t.id = i.tid GROUP BY i.tid, t.name HAVING SUM(i.judge = 'A') > 0 ORDER BY i.tid").Rows)
                alerts.Add(new KeyValuePair<int, string>((int)row[0], string.Format("{0}襯砌異狀統計：A級 {1} 處、B級 {2} 處、C級 {3} 處。", row[1], row[2], row[3], row[4])));
            return alerts;
        }
    }
}
