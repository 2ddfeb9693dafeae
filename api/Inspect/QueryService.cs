using System;
using System.Collections.Generic;
using System.Linq;
using TSMS_API.API;

namespace TSMS_API.Inspect
{
    /// <summary>
    /// Inspection queries of a tunnel's structures. A sector range runs from the start of its first
    /// sector to the end of its last sector on the structure (@tsid, @s1, @s2); judgements run from
    /// 'A' (most severe) to 'C', and a sector's judgement is the most severe of its damage records.
    /// </summary>
    public static class QueryService
    {
        private const string InRange = "s.tsid = @tsid AND s.startstation >= (SELECT startstation FROM Sector WHERE id = @s1 AND tsid = @tsid)" +
            " AND s.endstation <= (SELECT endstation FROM Sector WHERE id = @s2 AND tsid = @tsid)";

        private static string PhotoFolder(object tunnelId) =>
            API.Service.GetFullDirName(Convert.ToInt32(tunnelId ?? 0), (int)API.QueryService.TunnelInfoType.PhotoFile);

        private static TableView<T> View<T>(string headers, string sql, params (string, object)[] args) where T : new() =>
            new TableView<T> { Headers = headers.Split(',').ToList(), Rows = Db.Rows<T>(sql, args) };

        /// <summary>Lining damage records of a project in a sector range; null where either sector is not on the structure.</summary>
        public static TunInjureRecord QueryTunInjureRecords(int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId) =>
            InjureRecords(tunnelId, structureId, projectId, startSectorId, endSectorId, false);

        /// <summary>The same for a gallery structure.</summary>
        public static TunInjureRecord QueryGalleryInsRecords(int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId) =>
            InjureRecords(tunnelId, structureId, projectId, startSectorId, endSectorId, true);

        private static TunInjureRecord InjureRecords(int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId, bool gallery)
        {
            var range = new (string, object)[] { ("tid", tunnelId), ("tsid", structureId), ("pid", projectId), ("s1", startSectorId), ("s2", endSectorId), ("g", gallery) };
            if (Convert.ToInt32(Db.Scalar("SELECT (SELECT COUNT(*) FROM Sector WHERE tsid = @tsid AND id = @s1) * (SELECT COUNT(*) FROM Sector WHERE tsid = @tsid AND id = @s2)", range)) == 0)
                return null;
            var record = new TunInjureRecord { PhotoPath = PhotoFolder(tunnelId) };
            record.Master = View<TunInjureRecord.Inner2>("里程,區段,損傷類型,裂縫寬度(mm),判定",
                "SELECT i.station AS _Data1, s.name AS _Data2, i.injuretype AS _Data3, i.size AS _Data4, i.judge AS _Data5, i.imagefile AS imageFileName " +
                "FROM TunInjure i JOIN Sector s ON s.id = i.sectorid JOIN TunStructure ts ON ts.id = i.tsid " +
                "WHERE i.tid = @tid AND i.projid = @pid AND ts.gallery = @g AND " + InRange + " ORDER BY i.station", range);
            return record;
        }

        /// <summary>The wall and road maps of a lining structure, drawn by the renderer stand-in.</summary>
        public static TunMapRecord QueryInspectMapDraw(int tunnelId, int structureId, int projectId, int comparisonProjectId, int startSectorId,
            int endSectorId, bool injureLable, int scale, bool repairPlotMode, bool comparePlotMode) =>
            MapRenderer.Maps("Inspect", tunnelId, structureId, projectId, comparisonProjectId, startSectorId, endSectorId, injureLable, scale, repairPlotMode, comparePlotMode);

        /// <summary>The wall and road maps of a gallery structure, drawn by the renderer stand-in.</summary>
        public static TunMapRecord QueryGalleryMapDraw(int tunnelId, int structureId, int projectId, int comparisonProjectId, int startSectorId,
            int endSectorId, bool injureLable, int scale, bool repairPlotMode, bool comparePlotMode) =>
            MapRenderer.Maps("Gallery", tunnelId, structureId, projectId, comparisonProjectId, startSectorId, endSectorId, injureLable, scale, repairPlotMode, comparePlotMode);

        /// <summary>
        /// NDT records of a project (kind 5) of the tunnel; 0 for the structure, structure type or
        /// method means all, and an end station of 0 all stations. Null for an unknown project.
        /// The last parameter is 0 from every caller and not read.
        /// </summary>
        public static NDTRecord QueryNDTRecords(int tunnelId, int structureId, int structureTypeId, int projectId, int NDTId, float start, float end, int unused)
        {
            if (Db.Scalar("SELECT id FROM Project WHERE id = @pid AND tid = @tid AND kind = 5", ("pid", projectId), ("tid", tunnelId)) == null) return null;
            var record = new NDTRecord { PhotoPath = PhotoFolder(tunnelId) };
            record.Master = View<NDTRecord.Inner2>("檢測方法,里程,位置,檢測日期,襯砌厚度(cm),混凝土強度(kgf/cm²),背後空洞深度(cm),鋼筋保護層(cm),判定,備註,檔案,照片1,照片2",
                "SELECT l.name AS _Data1, n.station AS _Data2, n.position AS _Data3, n.inspectdate AS _Data4, n.thickness AS _Data5, n.strength AS _Data6, " +
                "n.voiddepth AS _Data7, n.cover AS _Data8, n.judge AS _Data9, n.remark AS _Data10, n.datafile AS _Data11, n.photo1 AS _Data12, n.photo2 AS _Data13 " +
                "FROM NDTInspect n JOIN Project p ON p.id = n.projid LEFT JOIN SchemaList l ON l.listname = 'NDT' AND l.seriesid = n.ndtid " +
                "WHERE n.projid = @pid AND (@tsid = 0 OR p.tsid = @tsid) AND (@st = 0 OR p.structtype = @st) AND (@ndt = 0 OR n.ndtid = @ndt) " +
                "AND (@e = 0 OR n.station BETWEEN @s AND @e) ORDER BY n.ndtid, n.station",
                ("pid", projectId), ("tsid", structureId), ("st", structureTypeId), ("ndt", NDTId), ("s", start), ("e", end));
            var map = Db.Table("SELECT mapfile, legendfile FROM NDTMap WHERE projid = @pid AND ndtid = @ndt", ("pid", projectId), ("ndt", NDTId));
            if (map.Rows.Count > 0)
            {
                if (map.Rows[0][0] is string m && m != "") record.NDTMapName = record.PhotoPath + "\\" + m;
                if (map.Rows[0][1] is string l && l != "") record.NDTLegendName = record.PhotoPath + "\\" + l;
            }
            return record;
        }

        /// <summary>
        /// Each sector of the range with its damage count and judgement in the project ("" without
        /// damage) and, for a comparison project other than 0, its judgement there.
        /// </summary>
        public static TunSectorEvaluationRecord QueryTunSectorEvaluationData(int structureId, int projectId, int startSectorId, int endSectorId, int comparisonProjectId)
        {
            const string judge = "COALESCE((SELECT MIN(i.judge) FROM TunInjure i WHERE i.sectorid = s.id AND i.projid = {0}), '')";
            var record = new TunSectorEvaluationRecord();
            record.Master = View<TunSectorEvaluationRecord.Inner2>("區段,起點里程,終點里程,損傷數量,區段編號,判定,比較專案判定",
                "SELECT *, _Data5 AS _sectorid, _Data6 AS _Injurejudge FROM (SELECT s.name AS _Data1, s.startstation AS _Data2, s.endstation AS _Data3, " +
                "(SELECT COUNT(*) FROM TunInjure i WHERE i.sectorid = s.id AND i.projid = @pid) AS _Data4, s.id AS _Data5, " +
                string.Format(judge, "@pid") + " AS _Data6, CASE WHEN @cid = 0 THEN '' ELSE " + string.Format(judge, "@cid") + " END AS _Data7 " +
                "FROM Sector s WHERE " + InRange + ") ORDER BY _Data2",
                ("tsid", structureId), ("pid", projectId), ("s1", startSectorId), ("s2", endSectorId), ("cid", comparisonProjectId));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>The percentage of the range's sectors judged A, B, C and without damage, as one series.</summary>
        public static InnerChart QueryTunInjurePercentCal(int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId)
        {
            var sectors = QueryTunSectorEvaluationData(structureId, projectId, startSectorId, endSectorId, 0).Master.Rows;
            var chart = new ChartView { XAxisLabel = "判定", YAxisLabel = "百分比(%)" };
            chart.Names.Add("區段判定百分比");
            chart.Values.Add(new[] { ("A", "A"), ("B", "B"), ("C", "C"), ("無損傷", "") }.Select(j => new ChartValue(j.Item1,
                sectors.Count == 0 ? 0 : 100f * sectors.Count(s => s._Injurejudge == j.Item2) / sectors.Count)).ToList());
            return new InnerChart { Chart1 = chart };
        }

        // The structure's projects of the given project's kind, up to and including it, oldest first.
        private const string History = "FROM Project p LEFT JOIN ({0}) x ON x.projid = p.id WHERE p.tid = @tid AND p.tsid = @tsid " +
            "AND p.kind = (SELECT kind FROM Project WHERE id = @pid) AND p.id <= @pid GROUP BY p.id, p.name ORDER BY p.id";

        private static RecordData Statistics(string headers, string columns, string damage, int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId)
        {
            var record = new RecordData();
            record.Master = View<RecordData.Inner2>(headers, "SELECT p.name AS _Data1, " + columns + " " + string.Format(History, damage),
                ("tid", tunnelId), ("tsid", structureId), ("pid", projectId), ("s1", startSectorId), ("s2", endSectorId));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>Per project of the structure's history: the number of the range's sectors judged A, B and C.</summary>
        public static RecordData QueryTunSectorInjureJudgeCal(int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId) =>
            Statistics("檢測專案,A級區段數,B級區段數,C級區段數",
                "COALESCE(SUM(x.j = 'A'), 0) AS _Data2, COALESCE(SUM(x.j = 'B'), 0) AS _Data3, COALESCE(SUM(x.j = 'C'), 0) AS _Data4",
                "SELECT i.projid, MIN(i.judge) AS j FROM TunInjure i JOIN Sector s ON s.id = i.sectorid WHERE i.tid = @tid AND " + InRange + " GROUP BY i.projid, s.id",
                tunnelId, structureId, projectId, startSectorId, endSectorId);

        /// <summary>Per project of the structure's history: the number of cracks in the range by width class.</summary>
        public static RecordData QueryTunInjureSizeCal(int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId) =>
            Statistics("檢測專案,寬度<0.3mm,0.3mm≦寬度<1mm,1mm≦寬度<3mm,寬度≧3mm",
                "COALESCE(SUM(x.size > 0 AND x.size < 0.3), 0) AS _Data2, COALESCE(SUM(x.size >= 0.3 AND x.size < 1), 0) AS _Data3, " +
                "COALESCE(SUM(x.size >= 1 AND x.size < 3), 0) AS _Data4, COALESCE(SUM(x.size >= 3), 0) AS _Data5",
                "SELECT i.projid, i.size FROM TunInjure i JOIN Sector s ON s.id = i.sectorid WHERE i.tid = @tid AND " + InRange,
                tunnelId, structureId, projectId, startSectorId, endSectorId);

        /// <summary>An other structure of the tunnel: its name, start and end stations and reference photo paths.</summary>
        public static OtherStructureInfo QueryOtherStructures(int tunnelId, int otherStructureId)
        {
            var record = new OtherStructureInfo();
            record.Master = View<OtherStructureInfo.Inner2>("名稱,起點里程,終點里程",
                "SELECT o.name AS _Data1, i.startstation AS _Data2, i.endstation AS _Data3, i.image1, i.image2 FROM OtherStructure o " +
                "JOIN OtherStructureInfo i ON i.osid = o.id WHERE o.tid = @tid AND o.id = @osid", ("tid", tunnelId), ("osid", otherStructureId));
            string folder = PhotoFolder(tunnelId);
            foreach (var row in record.Master.Rows)
            {
                if (row.image1 != null) row.image1 = folder + "\\" + row.image1;
                if (row.image2 != null) row.image2 = folder + "\\" + row.image2;
            }
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>Inspection records of an other structure in a project. The last parameter is 0 from every caller and not read.</summary>
        public static OtherStructureRecord QueryOtherStructureRecords(int projectId, int otherStructureId, int unused)
        {
            var record = new OtherStructureRecord { PhotoPath = PhotoFolder(Db.Scalar("SELECT tid FROM OtherStructure WHERE id = @osid", ("osid", otherStructureId))) };
            record.Master = View<OtherStructureRecord.Inner2>("檢查日期,里程,位置,檢查項目,損傷類型,損傷尺寸,判定,備註,照片",
                "SELECT inspectdate AS _Data1, station AS _Data2, position AS _Data3, item AS _Data4, injuretype AS _Data5, size AS _Data6, judge AS _Data7, " +
                "remark AS _Data8, imagefile AS _Data9, imagefile AS _image FROM OtherStructureInspect WHERE projid = @pid AND osid = @osid ORDER BY inspectdate, id",
                ("pid", projectId), ("osid", otherStructureId));
            return record;
        }

        /// <summary>Water facility inspection records of a project on the structure, dated within the range (ends included).</summary>
        public static TunWaterAuxRecord QueryTunWaterAuxInsRecords(int structureId, int projectId, DateTime startDate, DateTime endDate)
        {
            var record = new TunWaterAuxRecord();
            record.Master = View<TunWaterAuxRecord.Inner2>("檢查日期,里程,設施,檢查狀況,判定,備註",
                "SELECT w.inspectdate AS _Data1, w.station AS _Data2, w.facility AS _Data3, w.condition AS _Data4, w.judge AS _Data5, w.remark AS _Data6 " +
                "FROM WaterAuxInspect w JOIN Project p ON p.id = w.projid WHERE w.projid = @pid AND p.tsid = @tsid AND w.inspectdate BETWEEN @d1 AND @d2 " +
                "ORDER BY w.inspectdate, w.id", ("pid", projectId), ("tsid", structureId), ("d1", startDate), ("d2", endDate));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }
    }
}
