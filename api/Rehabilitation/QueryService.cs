/*
 * Looks up a section's repair projects, their repair records and other repair works, and the
 * damage patterns. Each query method builds a QueryRecord, adds the display headers to
 * Master.Headers in column order, fills Master.Rows through Db.Rows with SQL whose column aliases
 * equal the row class's field names, then sets Checked to whether any row came back. An id
 * argument of 0 switches its filter off through the pattern (@x = 0 OR column = @x). Only the
 * repair records also carry a photo folder, built from the settings' file root and the project's
 * folder.
 */
using System.Collections.Generic;
using TSMS_API.API;

namespace TSMS_API.Rehabilitation
{
    /// <summary>The repair projects of a section.</summary>
    public class RepairProjectInfo : QueryRecord<RepairProjectInfo.Inner2>
    {
        /// <summary>
        /// One project row: Repairid carries the id and has no header, so the single header 工程名稱
        /// belongs to _Data1, the name.
        /// </summary>
        public class Inner2
        {
            public int Repairid;
            public string _Data1;
            public string Data1 { get => _Data1; set => _Data1 = value; }
        }
    }

    /// <summary>Repair records; the before and after photos are file names in PhotoPath.</summary>
    public class RepairRecords : QueryRecord<RepairRecords.Inner2>
    {
        /// <summary>
        /// QueryRepairRecords fills this with the settings' FileRoot, a backslash and the project's
        /// folder column. The before and after image columns hold names only.
        /// </summary>
        public string PhotoPath { get; set; }

        public class Inner2
        {
            /// <summary>
            /// The fields follow header order: tunnel, structure type, structure name, station,
            /// damage type, repair method, quantity, work date and remarks, then the before and
            /// after photo names.
            /// </summary>
            public string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6, _Data7, _Data8, _Data9, _imageNameData10, _imageNameData11;
        }
    }

    /// <summary>Repair works other than on a structure's damage.</summary>
    public class RepairOtherRecords : QueryRecord<RepairOtherRecords.Inner2>
    {
        public class Inner2
        {
            /// <summary>
            /// The fields follow header order: tunnel, item, work content, quantity, unit, work
            /// date and remarks.
            /// </summary>
            public string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6, _Data7;
        }
    }

    /// <summary>Damage patterns: cause, loading direction, features, two images, source and provider.</summary>
    public class DamagePatternRecord : QueryRecord<DamagePatternRecord.Inner2>
    {
        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data7, _Data8;
            /// <summary>
            /// The perspective view and the expanded map are read as bytes; every other column is
            /// text.
            /// </summary>
            public byte[] _Data5, _Data6;
            /// <summary>
            /// There is no Data1 property, so the cause name is read only from the field _Data1.
            /// </summary>
            public string Data2 => _Data2;
            public string Data3 => _Data3;
            public string Data4 => _Data4;
            public byte[] PreViewPhotoData5 => _Data5;
            public byte[] ExpandMapData6 => _Data6;
            public string Data7 => _Data7;
            public string Data8 => _Data8;
        }
    }

    public static class QueryService
    {
        /// <summary>The section's repair projects (id and name), or only the one asked for; 0 means all.</summary>
        public static RepairProjectInfo QueryRepairProjectInfo(int sectionId, int repairId)
        {
            var record = new RepairProjectInfo();
            record.Master.Headers.Add("工程名稱");
            // For example, section 3 with repairId 0 lists all of that section's projects by id.
            // With repairId 7 it lists project 7 only if that project is in section 3, and nothing
            // otherwise.
            record.Master.Rows = Db.Rows<RepairProjectInfo.Inner2>(
                "SELECT id AS Repairid, name AS _Data1 FROM RepairProject WHERE sectionid = @sid AND (@id = 0 OR id = @id) ORDER BY id",
                ("sid", sectionId), ("id", repairId));
            // No rows is not an error here: the record comes back with empty Rows and Checked
            // false.
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>
        /// The repair records of the section's project, by tunnel, structure type and structure
        /// (0 for any of these means all), with the project's photo folder.
        /// </summary>
        public static RepairRecords QueryRepairRecords(int sectionId, int projectId, int tunnelId2, int structTypeId, int structId)
        {
            var record = new RepairRecords();
            // The folder is looked up with the same project and section pair that filters the rows
            // below.
            record.PhotoPath = Settings.Instance.FileRoot + "\\" +
                Db.Scalar("SELECT folder FROM RepairProject WHERE id = @pid AND sectionid = @sid", ("pid", projectId), ("sid", sectionId));
            record.Master.Headers.AddRange(new[] { "隧道", "結構種類", "結構名稱", "里程", "損傷種類", "補修工法", "數量", "施工日期", "備註", "寫真貼付欄(作業前)", "寫真貼付欄(作業後)" });
            // The structure name comes from a different table for each structure type: 1
            // TunStructure, 2 OtherStructure, 3 Shaft. Any other type has no CASE branch and
            // yields NULL. The type's display name comes through a LEFT JOIN on the structtype
            // list, so a type missing there leaves _Data2 NULL but keeps the row. The inner joins
            // drop records whose project or tunnel row is missing. Rows come out by tunnel,
            // station, then id.
            record.Master.Rows = Db.Rows<RepairRecords.Inner2>(
                "SELECT t.name AS _Data1, l.name AS _Data2, CASE r.structtype WHEN 1 THEN (SELECT name FROM TunStructure WHERE id = r.structid) " +
                "WHEN 2 THEN (SELECT name FROM OtherStructure WHERE id = r.structid) WHEN 3 THEN (SELECT name FROM Shaft WHERE id = r.structid) END AS _Data3, " +
                "r.station AS _Data4, r.injuretype AS _Data5, r.method AS _Data6, r.quantity AS _Data7, r.workdate AS _Data8, r.remarks AS _Data9, " +
                "r.beforeimage AS _imageNameData10, r.afterimage AS _imageNameData11 " +
                "FROM RepairRecord r JOIN RepairProject p ON p.id = r.repairid JOIN Tunnel t ON t.id = r.tid " +
                "LEFT JOIN SchemaList l ON l.listname = 'structtype' AND l.seriesid = r.structtype " +
                "WHERE p.sectionid = @sid AND r.repairid = @pid AND (@tid = 0 OR r.tid = @tid) AND (@st = 0 OR r.structtype = @st) " +
                "AND (@id = 0 OR r.structid = @id) ORDER BY r.tid, r.station, r.id",
                ("sid", sectionId), ("pid", projectId), ("tid", tunnelId2), ("st", structTypeId), ("id", structId));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>The other repair works of the section's project, by tunnel (0 means all).</summary>
        public static RepairOtherRecords QueryRepairOtherRecords(int sectionId, int projectId, int tunnelId2)
        {
            var record = new RepairOtherRecords();
            record.Master.Headers.AddRange(new[] { "隧道", "項目", "工作內容", "數量", "單位", "施工日期", "備註" });
            // The filters are the same as for the repair records, minus the structure filters. The
            // inner joins drop works whose project or tunnel row is missing, and rows are ordered
            // by tunnel, then id.
            record.Master.Rows = Db.Rows<RepairOtherRecords.Inner2>(
                "SELECT t.name AS _Data1, o.item AS _Data2, o.content AS _Data3, o.quantity AS _Data4, o.unit AS _Data5, o.workdate AS _Data6, o.remarks AS _Data7 " +
                "FROM RepairOtherRecord o JOIN RepairProject p ON p.id = o.repairid JOIN Tunnel t ON t.id = o.tid " +
                "WHERE p.sectionid = @sid AND o.repairid = @pid AND (@tid = 0 OR o.tid = @tid) ORDER BY o.tid, o.id",
                ("sid", sectionId), ("pid", projectId), ("tid", tunnelId2));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>The damage causes (劣化損傷要因).</summary>
        public static List<KeyValuePair<int, string>> FindDamageForce() =>
            Db.Pairs("SELECT id, name FROM DamageForce ORDER BY id");

        /// <summary>The damage patterns of a cause; 0 means all causes.</summary>
        public static DamagePatternRecord QueryDamagePatternInfo(int damageId)
        {
            var record = new DamagePatternRecord();
            record.Master.Headers.AddRange(new[] { "劣化損傷要因", "變狀原因", "載重方向", "變狀特徵", "透視圖", "展開圖", "資料來源", "提供者" });
            // The inner join on DamageForce drops patterns whose cause id has no cause row.
            // damageId 0 gives every pattern, ordered by cause, then id.
            record.Master.Rows = Db.Rows<DamagePatternRecord.Inner2>(
                "SELECT f.name AS _Data1, d.causes AS _Data2, d.loadingdir AS _Data3, d.feature AS _Data4, d.perspectiveview AS _Data5, " +
                "d.expandmap AS _Data6, d.source AS _Data7, d.provider AS _Data8 FROM DamagePattern d JOIN DamageForce f ON f.id = d.forceid " +
                "WHERE @fid = 0 OR d.forceid = @fid ORDER BY d.forceid, d.id", ("fid", damageId));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }
    }
}
