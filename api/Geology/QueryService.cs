using System;
using System.Collections.Generic;
using System.Linq;
using TSMS_API.API;

namespace TSMS_API.Geology
{
    /// <summary>The lowest and highest station of a structure's rock mass ratings.</summary>
    public class StationRange
    {
        public float Min { get; set; }
        public float Max { get; set; }
    }

    /// <summary>
    /// Rock mass ratings (RMR, Bieniawski 1989) along a structure, and a tunnel's geology
    /// intervals with its reference geology map. Stations of 0 and 0 mean the whole length.
    /// </summary>
    public static class QueryService
    {
        public class DataNotExistException : Exception { }

        public class RMRRecord : QueryRecord<RMRRecord.Inner2>
        {
            /// <summary>The folder of the report pdfs: the tunnel's report documents.</summary>
            public string RMRPath { get; set; }

            /// <summary>Station, the six ratings, RMR, rock class (1 to 5), support type, survey date, report file name.</summary>
            public class Inner2
            {
                public float _Data1;
                public int _Data2, _Data3, _Data4, _Data5, _Data6, _Data7, _Data8, _Data9, _Data10;
                public string _Data11, _Data12;
            }
        }

        public class GeologyRecord : QueryRecord<GeologyRecord.Inner2>
        {
            public string RefGeoMap { get; set; }
            public string RefGeoLegend { get; set; }

            /// <summary>Current and excavation stations, then type, name, content and notes.</summary>
            public class Inner2
            {
                public float _Data1, _Data2, _Data3, _Data4;
                public string _Data5, _Data6, _Data7, _Data8;
                public float Data1 => _Data1;
                public float Data2 => _Data2;
                public float Data3 => _Data3;
                public float Data4 => _Data4;
                public string Data5 => _Data5;
                public string Data6 => _Data6;
                public string Data7 => _Data7;
                public string Data8 => _Data8;
            }
        }

        /// <summary>Null where the structure has no rock mass rating.</summary>
        public static StationRange QueryRMCStationRange(int structureId) =>
            Db.Rows<StationRange>("SELECT MIN(station) AS Min, MAX(station) AS Max FROM RockMassRating WHERE tsid = @tsid GROUP BY tsid",
                ("tsid", structureId)).FirstOrDefault();

        public static RMRRecord QueryRMRRecords(int structureId, float startStation, float endStation)
        {
            var record = new RMRRecord();
            record.RMRPath = API.Service.GetFullDirName(API.Service.GetTunidByTunStructure(structureId), (int)API.QueryService.TunnelInfoType.ReportDocFile);
            record.Master.Headers = new List<string> { "里程", "岩石強度", "RQD", "節理間距", "節理狀況", "地下水", "節理方位修正", "RMR", "岩體分類", "支撐類型", "調查日期", "報告" };
            record.Master.Rows = RMRRows(structureId, startStation, endStation);
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>The ratings in station order; RMR is the sum of the six, its class I above 80 down to V at 20 or less.</summary>
        internal static List<RMRRecord.Inner2> RMRRows(int structureId, float startStation, float endStation) =>
            Db.Rows<RMRRecord.Inner2>(
                "SELECT station AS _Data1, strength AS _Data2, rqd AS _Data3, jointspacing AS _Data4, jointcondition AS _Data5, groundwater AS _Data6, " +
                "orientadjust AS _Data7, rmr AS _Data8, CASE WHEN rmr > 80 THEN 1 WHEN rmr > 60 THEN 2 WHEN rmr > 40 THEN 3 WHEN rmr > 20 THEN 4 ELSE 5 END AS _Data9, " +
                "supporttype AS _Data10, surveydate AS _Data11, reportfile AS _Data12 " +
                "FROM (SELECT *, strength + rqd + jointspacing + jointcondition + groundwater + orientadjust AS rmr FROM RockMassRating " +
                "WHERE tsid = @tsid AND (@start = 0 AND @end = 0 OR station BETWEEN @start AND @end)) ORDER BY station",
                ("tsid", structureId), ("start", startStation), ("end", endStation));

        /// <summary>
        /// The tunnel's geology intervals (of one structure, or of all for 0) that overlap the
        /// current stations asked for, and its reference map and legend under the file root.
        /// Null where the tunnel has neither a map nor an interval.
        /// </summary>
        public static GeologyRecord QueryGeologyRecords(int tunnelId, float startStation, float endStation, int structureId)
        {
            var record = new GeologyRecord();
            record.Master.Headers = new List<string> { "現況起點里程", "現況終點里程", "開挖起點里程", "開挖終點里程", "地質類型", "地層名稱", "地質內容", "特殊說明" };
            record.Master.Rows = Db.Rows<GeologyRecord.Inner2>(
                "SELECT nowstart AS _Data1, nowend AS _Data2, excstart AS _Data3, excend AS _Data4, geotype AS _Data5, geoname AS _Data6, content AS _Data7, notes AS _Data8 " +
                "FROM GeologyInterval WHERE tid = @tid AND (@tsid = 0 OR tsid = @tsid) AND (@start = 0 AND @end = 0 OR nowend >= @start AND nowstart <= @end) ORDER BY nowstart",
                ("tid", tunnelId), ("tsid", structureId), ("start", startStation), ("end", endStation));
            record.Checked = record.Master.Rows.Count > 0;
            var map = Db.Table("SELECT mapfile, legendfile FROM GeologyMap WHERE tid = @tid", ("tid", tunnelId));
            if (map.Rows.Count == 0) return record.Checked ? record : null;
            record.RefGeoMap = Settings.Instance.FileRoot + "\\" + map.Rows[0][0];
            record.RefGeoLegend = Settings.Instance.FileRoot + "\\" + map.Rows[0][1];
            return record;
        }
    }
}
