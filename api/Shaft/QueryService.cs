using TSMS_API.API;

namespace TSMS_API.Shaft
{
    /// <summary>A shaft project's inspection records; the photos are file names in PhotoPath.</summary>
    public class ShaftRecords : QueryRecord<ShaftRecords.Inner2>
    {
        public string PhotoPath { get; set; }

        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6, _Data7, _Data8, _Data9, _Data10, _image;
        }
    }

    /// <summary>A shaft's structure: its name, then one value per further header.</summary>
    public class ShaftStructureInfo : QueryRecord<ShaftStructureInfo.Inner2>
    {
        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6;
        }
    }

    /// <summary>The videos of a project's structure.</summary>
    public class MediaRecords : QueryRecord<MediaRecords.Inner2>
    {
        public class Inner2
        {
            public string _Videoname, _Remarks;
        }
    }

    public static class QueryService
    {
        /// <summary>
        /// The shaft's records in the project, or only the one asked for (0 means all), with the
        /// photo folder of the shaft's tunnel.
        /// </summary>
        public static ShaftRecords QueryShaftRecords(int projectId, int shaftId, int recordId)
        {
            var record = new ShaftRecords();
            int tunnelId = System.Convert.ToInt32(Db.Scalar("SELECT tid FROM Shaft WHERE id = @id", ("id", shaftId)) ?? 0);
            record.PhotoPath = API.Service.GetFullDirName(tunnelId, (int)API.QueryService.TunnelInfoType.PhotoFile);
            record.Master.Headers.AddRange(new[] { "深度(m)", "方位", "部位", "損傷種類", "尺寸(mm)", "判定", "檢測日期", "檢測人員", "處置建議", "備註", "照片" });
            record.Master.Rows = Db.Rows<ShaftRecords.Inner2>(
                "SELECT depth AS _Data1, direction AS _Data2, part AS _Data3, injuretype AS _Data4, size AS _Data5, judge AS _Data6, inspdate AS _Data7, " +
                "inspector AS _Data8, suggestion AS _Data9, remarks AS _Data10, imagefile AS _image FROM ShaftRecord " +
                "WHERE projid = @pid AND shaftid = @sid AND (@id = 0 OR id = @id) ORDER BY depth, id",
                ("pid", projectId), ("sid", shaftId), ("id", recordId));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>The path of the tunnel's shaft reference image under the file root, or "" without one.</summary>
        public static string QueryShaftReferenceImage(int tunnelId)
        {
            var file = Db.Scalar("SELECT t.folder || '\\' || r.filename FROM ShaftRefImage r JOIN Tunnel t ON t.id = r.tid WHERE r.tid = @tid", ("tid", tunnelId));
            return file == null ? "" : Settings.Instance.FileRoot + "\\" + file;
        }

        /// <summary>The structure of the tunnel's shaft.</summary>
        public static ShaftStructureInfo QueryShaftStructureInfo(int tunnelId, int shaftId)
        {
            var record = new ShaftStructureInfo();
            record.Master.Headers.AddRange(new[] { "名稱", "深度(m)", "內徑(m)", "結構型式", "完工年", "用途" });
            record.Master.Rows = Db.Rows<ShaftStructureInfo.Inner2>(
                "SELECT s.name AS _Data1, i.depth AS _Data2, i.diameter AS _Data3, i.form AS _Data4, i.builtyear AS _Data5, i.purpose AS _Data6 " +
                "FROM ShaftInfo i JOIN Shaft s ON s.id = i.shaftid WHERE s.tid = @tid AND s.id = @sid", ("tid", tunnelId), ("sid", shaftId));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>The videos of the project's structure of that type, or only the one asked for (0 means all).</summary>
        public static MediaRecords QueryMediaRecords(int projectId, int structId, int structType, int mediaId)
        {
            var record = new MediaRecords();
            record.Master.Headers.AddRange(new[] { "影片", "備註" });
            record.Master.Rows = Db.Rows<MediaRecords.Inner2>(
                "SELECT videoname AS _Videoname, remarks AS _Remarks FROM Media WHERE projid = @pid AND structtype = @st AND structid = @sid " +
                "AND (@id = 0 OR id = @id) ORDER BY id", ("pid", projectId), ("st", structType), ("sid", structId), ("id", mediaId));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }
    }
}
