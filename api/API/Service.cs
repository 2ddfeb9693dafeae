using System;
using System.Collections.Generic;
using System.Globalization;

namespace TSMS_API.API
{
    /// <summary>
    /// Lookups of the tunnel hierarchy (office, section, tunnel, structure, sector) and of the
    /// projects and lists hung on it. Lists are (id, name) pairs; an id of 0 means "all".
    /// </summary>
    public static class Service
    {
        public class TunnelHierarcy
        {
            public int OfficeId { get; set; }
            public string OfficeName { get; set; }
            public int SectionId { get; set; }
            public string SectionName { get; set; }
            public int TunnelId { get; set; }
            public string TunnelName { get; set; }
        }

        public static List<KeyValuePair<int, string>> FindALLEngineeringOffice() =>
            Db.Pairs("SELECT id, name FROM EngineeringOffice ORDER BY id");

        /// <summary>The sections of an office, or the one section asked for; 0 for either means all.</summary>
        public static List<KeyValuePair<int, string>> FindSectionName(int engineeringOfficeId = 0, int sectionId = 0) =>
            Db.Pairs("SELECT id, name FROM Section WHERE (@oid = 0 OR officeid = @oid) AND (@sid = 0 OR id = @sid) ORDER BY id",
                ("oid", engineeringOfficeId), ("sid", sectionId));

        public static List<KeyValuePair<int, string>> FindTunnelsByEnginerringOffice(int engineeringOfficeId = 0) =>
            Db.Pairs("SELECT t.id, t.name FROM Tunnel t JOIN Section s ON s.id = t.sectionid WHERE @oid = 0 OR s.officeid = @oid ORDER BY t.id",
                ("oid", engineeringOfficeId));

        public static List<KeyValuePair<int, string>> FindTunnelsBySection(int sectionId) =>
            Db.Pairs("SELECT id, name FROM Tunnel WHERE @sid = 0 OR sectionid = @sid ORDER BY id", ("sid", sectionId));

        /// <summary>The office, section and tunnel of a tunnel; null for an unknown tunnel.</summary>
        public static TunnelHierarcy GetTunnelHierarcy(int tunnelId)
        {
            var rows = Db.Rows<TunnelHierarcy>(
                "SELECT o.id AS OfficeId, o.name AS OfficeName, s.id AS SectionId, s.name AS SectionName, t.id AS TunnelId, t.name AS TunnelName " +
                "FROM Tunnel t JOIN Section s ON s.id = t.sectionid JOIN EngineeringOffice o ON o.id = s.officeid WHERE t.id = @tid", ("tid", tunnelId));
            return rows.Count > 0 ? rows[0] : null;
        }

        public static string GetTunNameByTunid(int tunnelId) =>
            (string)Db.Scalar("SELECT name FROM Tunnel WHERE id = @tid", ("tid", tunnelId)) ?? "";

        public static int FindSectionidByTunid(int tunnelId) =>
            Convert.ToInt32(Db.Scalar("SELECT sectionid FROM Tunnel WHERE id = @tid", ("tid", tunnelId)) ?? 0);

        /// <summary>The tunnel's station offset: operational station = design station + offset.</summary>
        public static float FindStationdiff(int tunnelId) =>
            Convert.ToSingle(Db.Scalar("SELECT stationdiff FROM Tunnel WHERE id = @tid", ("tid", tunnelId)) ?? 0f);

        public static float FindStationdiffByTsid(int structureId) =>
            Convert.ToSingle(Db.Scalar("SELECT t.stationdiff FROM TunStructure ts JOIN Tunnel t ON t.id = ts.tid WHERE ts.id = @tsid", ("tsid", structureId)) ?? 0f);

        /// <summary>The lining (not gallery) structures of a tunnel, or only the one asked for.</summary>
        public static List<KeyValuePair<int, string>> FindStructuresName(int tunnelId, int structureId = 0) =>
            Db.Pairs("SELECT id, name FROM TunStructure WHERE tid = @tid AND gallery = 0 AND (@tsid = 0 OR id = @tsid) ORDER BY id",
                ("tid", tunnelId), ("tsid", structureId));

        public static List<KeyValuePair<int, string>> FindGalleryStructName(int tunnelId, int structureId = 0) =>
            Db.Pairs("SELECT id, name FROM TunStructure WHERE tid = @tid AND gallery = 1 AND (@tsid = 0 OR id = @tsid) ORDER BY id",
                ("tid", tunnelId), ("tsid", structureId));

        public static int GetTunidByTunStructure(int structureId) =>
            Convert.ToInt32(Db.Scalar("SELECT tid FROM TunStructure WHERE id = @tsid", ("tsid", structureId)) ?? 0);

        /// <summary>("min", lowest sector start) and ("max", highest sector end); null without sectors.</summary>
        public static List<KeyValuePair<string, float>> FindMaxMinStationInfo(int structureId)
        {
            var row = Db.Table("SELECT MIN(startstation), MAX(endstation) FROM Sector WHERE tsid = @tsid", ("tsid", structureId)).Rows[0];
            if (row[0] is DBNull) return null;
            return new List<KeyValuePair<string, float>> {
                new KeyValuePair<string, float>("min", Convert.ToSingle(row[0])),
                new KeyValuePair<string, float>("max", Convert.ToSingle(row[1])) };
        }

        public static List<KeyValuePair<int, string>> FindSectorName(int structureId) =>
            Db.Pairs("SELECT id, name FROM Sector WHERE tsid = @tsid ORDER BY startstation", ("tsid", structureId));

        /// <summary>("start", station) and ("end", station) of a sector of the structure.</summary>
        public static List<KeyValuePair<string, float>> FindStationBySectorid(int structure, int sectorId)
        {
            var list = new List<KeyValuePair<string, float>>();
            foreach (System.Data.DataRow row in Db.Table("SELECT startstation, endstation FROM Sector WHERE tsid = @tsid AND id = @id",
                ("tsid", structure), ("id", sectorId)).Rows)
            {
                list.Add(new KeyValuePair<string, float>("start", Convert.ToSingle(row[0])));
                list.Add(new KeyValuePair<string, float>("end", Convert.ToSingle(row[1])));
            }
            return list;
        }

        /// <summary>The name of the tunnel's sector whose range holds the station, or "".</summary>
        public static string GetSectorNameByStation(int tunnelId, float station) =>
            (string)Db.Scalar("SELECT s.name FROM Sector s JOIN TunStructure ts ON ts.id = s.tsid WHERE ts.tid = @tid AND @sta >= s.startstation AND @sta <= s.endstation ORDER BY s.startstation LIMIT 1",
                ("tid", tunnelId), ("sta", station)) ?? "";

        /// <summary>A structure's station range in "12K+345 ~ 13K+100" form, or "" without sectors.</summary>
        public static string GetTunStationRange(int structureId)
        {
            var info = FindMaxMinStationInfo(structureId);
            if (info == null) return "";
            Func<float, string> format = s => Math.Floor(s / 1000).ToString(CultureInfo.InvariantCulture) + "K+" +
                (s - Math.Floor(s / 1000) * 1000).ToString("000.##", CultureInfo.InvariantCulture);
            return format(info[0].Value) + " ~ " + format(info[1].Value);
        }

        private static List<KeyValuePair<int, string>> Projects(int kind, int tunnelId, int structureId, int structureTypeId = 0) =>
            Db.Pairs("SELECT id, name FROM Project WHERE kind = @kind AND tid = @tid AND (@tsid = 0 OR tsid = @tsid) AND (@st = 0 OR structtype = @st) ORDER BY id",
                ("kind", kind), ("tid", tunnelId), ("tsid", structureId), ("st", structureTypeId));

        public static List<KeyValuePair<int, string>> FindProjectsByStructure(int tunnelId, int structureId) => Projects(1, tunnelId, structureId);
        public static List<KeyValuePair<int, string>> FindProjectsByGallery(int tunnelId, int structureId) => Projects(2, tunnelId, structureId);
        public static List<KeyValuePair<int, string>> FindProjectsByOtherStruct(int tunnelId, int otherStructureId) => Projects(3, tunnelId, otherStructureId);
        public static List<KeyValuePair<int, string>> FindProjectsByShaft(int tunnelId, int shaftId) => Projects(4, tunnelId, shaftId);
        public static List<KeyValuePair<int, string>> FindNDTProjsByStructure(int tunnelId, int structureId, int structureTypeId) =>
            Projects(5, tunnelId, structureId, structureTypeId);
        public static List<KeyValuePair<int, string>> FindWaterAuxProjectsByStructure(int tunnelId, int structureId) => Projects(6, tunnelId, structureId);

        /// <summary>The (seriesid, name) entries of a named list.</summary>
        public static List<KeyValuePair<int, string>> FindSchemaListInfo(string schemaName) =>
            Db.Pairs("SELECT seriesid, name FROM SchemaList WHERE listname = @list ORDER BY seriesid", ("list", schemaName));

        /// <summary>
        /// The folder of a kind of file: for a tunnel's files (QueryService.TunnelInfoType) the
        /// file root, the tunnel's folder and the kind's folder; for the system's own files
        /// (QueryService.SystemBaseInfoType) the file root and the folder of that kind and id.
        /// </summary>
        public static string GetFullDirName(int id, int infoType)
        {
            if (Enum.IsDefined(typeof(QueryService.TunnelInfoType), infoType))
                return Settings.Instance.FileRoot + "\\" +
                    Db.Scalar("SELECT t.folder || '\\' || f.folder FROM Tunnel t, InfoFolder f WHERE t.id = @id AND f.infotype = @type AND f.id = 0",
                        ("id", id), ("type", infoType));
            return Settings.Instance.FileRoot + "\\" +
                Db.Scalar("SELECT folder FROM InfoFolder WHERE infotype = @type AND id = @id", ("id", id), ("type", infoType));
        }
    }
}
