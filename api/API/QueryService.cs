using System.Collections.Generic;
using System.Data;

namespace TSMS_API.API
{
    public static class QueryService
    {
        /// <summary>The kinds of a tunnel's own files, each with its folder (InfoFolder).</summary>
        public enum TunnelInfoType { ReportDocFile = 1, BuildDrawingFile = 2, PhotoFile = 3 }

        /// <summary>The kinds of the system's own files, each with its folder (InfoFolder).</summary>
        public enum SystemBaseInfoType { MaintainMethodFigure = 101 }

        public class TunnelsInfoRecord : QueryRecord<TunnelsInfoRecord.Inner2>
        {
            public class Inner2
            {
                public int tunid;
                public string _Data1;
                public string Data1 { get => _Data1; set => _Data1 = value; }
            }
        }

        /// <summary>The tunnels of a section: id and name (column 名稱).</summary>
        public static TunnelsInfoRecord QueryTunnelsInfoBySection(int sectionId)
        {
            var record = new TunnelsInfoRecord();
            record.Master.Headers = new List<string> { "名稱" };
            record.Master.Rows = Db.Rows<TunnelsInfoRecord.Inner2>("SELECT id AS tunid, name AS _Data1 FROM Tunnel WHERE sectionid = @sid ORDER BY id", ("sid", sectionId));
            record.Checked = record.Master.Rows.Count > 0;
            return record;
        }

        /// <summary>A named list as a table of seriesid and name; a seriesid other than 0 picks that entry.</summary>
        public static DataTable GetSchemaData(string schemaName, int seriesId) =>
            Db.Table("SELECT seriesid, name FROM SchemaList WHERE listname = @list AND (@id = 0 OR seriesid = @id) ORDER BY seriesid",
                ("list", schemaName), ("id", seriesId));

        /// <summary>(project type, project name) of the tunnel's project.</summary>
        public static List<KeyValuePair<int, string>> GetProjType(int tunnelId, int projectId) =>
            Db.Pairs("SELECT projtype, name FROM Project WHERE tid = @tid AND id = @id", ("tid", tunnelId), ("id", projectId));

        /// <summary>The path of a hint figure under the file root.</summary>
        public static string GetHintFigure(int figureNo)
        {
            var file = Db.Scalar("SELECT filename FROM HintFigure WHERE id = @id", ("id", figureNo));
            return file == null ? "" : Settings.Instance.FileRoot + "\\" + file;
        }
    }
}
