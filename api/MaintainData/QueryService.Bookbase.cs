/*
 * Reads a tunnel's basic records with one parameterised SQL query each: project info, structures,
 * report documents, built drawings, maintenance types and methods, price analyses and photos. Most
 * queries go through FillBookbaseRecord, which appends the column headers, loads the rows and sets
 * Checked. The row classes above take the columns through their _DataN aliases. A filter value of
 * 0 becomes a wildcard through "(@x = 0 OR col = @x)" clauses, as do an empty drawing number and
 * the string "0" for maintenance type and method. Some queries return null when nothing matches,
 * while structure info and price analysis always return a record whose Checked tells whether rows
 * came back.
 */
using System.Data;
using TSMS_API.API;

namespace TSMS_API.MaintainData
{
    /// <summary>Structure info of a tunnel: name, stations and sizes (0 = not given).</summary>
    public class StructureInfoRecord : QueryRecord<StructureInfoRecord.Inner2>
    {
        /// <summary>
        /// The floats take the start and end stations, length, width and height, and _Data7 takes
        /// the remarks.
        /// </summary>
        public class Inner2
        {
            public string _Data1, _Data7;
            public float _Data2, _Data3, _Data4, _Data5, _Data6;
        }
    }

    /// <summary>
    /// Report documents: type name, title, file name and remarks. Data3 also exposes the file name
    /// as a property.
    /// </summary>
    public class ReportDocRecord : QueryRecord<ReportDocRecord.Inner2>
    {
        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4;
            public string Data3 { get => _Data3; set => _Data3 = value; }
        }
    }

    /// <summary>
    /// Built drawings: number, title, drawing-type and structure-type names, file name and two
    /// stations. The last three are also exposed as properties.
    /// </summary>
    public class BuiltDrawingRecord : QueryRecord<BuiltDrawingRecord.Inner2>
    {
        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6, _Data7;
            public string Data5 { get => _Data5; set => _Data5 = value; }
            public string Data6 { get => _Data6; set => _Data6 = value; }
            public string Data7 { get => _Data7; set => _Data7 = value; }
        }
    }

    /// <summary>
    /// _Data5 is computed in SQL as quantity times unit price, for example 2.5 × 400 = 1000.
    /// </summary>
    public class PriceAnalysisRecord : QueryRecord<PriceAnalysisRecord.Inner2>
    {
        public class Inner2
        {
            public string _Data1, _Data2, _Data6;
            public float _Data3, _Data4, _Data5;
        }
    }

    /// <summary>
    /// Photos: type name, file name, description and date. Data2 also exposes the file name.
    /// </summary>
    public class TunRelatedPhotoRecord : QueryRecord<TunRelatedPhotoRecord.Inner2>
    {
        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4;
            public string Data2 { get => _Data2; set => _Data2 = value; }
        }
    }

    /// <summary>Tunnel basic data (Bookbase): project info, structures, documents, drawings, maintenance methods, photos.</summary>
    public static partial class QueryService
    {
        /// <summary>
        /// Headers are appended rather than replaced, so filling a record a second time would list
        /// them twice. The return value is the same Checked flag, which lets callers turn an empty
        /// result into null in one expression.
        /// </summary>
        private static bool FillBookbaseRecord<T>(QueryRecord<T> record, string[] headers, string sql, params (string, object)[] args) where T : new()
        {
            record.Master.Headers.AddRange(headers);
            record.Master.Rows = Db.Rows<T>(sql, args);
            return record.Checked = record.Master.Rows.Count > 0;
        }

        /// <summary>The tunnel's project info in one row; null when the tunnel has none.</summary>
        public static DataTable GetTunnelProjectInfoRecords(int tunnelId)
        {
            var table = Db.Table("SELECT startcity, endcity, startstation, endstation, tgrade, tdesigner, tsupervisor, tcontractor, " +
                "tcompletionyear, toperatingyear, toverburden FROM TunnelProjectInfo WHERE tid = @tid", ("tid", tunnelId));
            // An empty table becomes null, so callers must test for null rather than for zero
            // rows.
            return table.Rows.Count > 0 ? table : null;
        }

        /// <summary>The tunnel's structures of a "ttype" structure type.</summary>
        public static StructureInfoRecord QueryStructureInfoRecords(int tunnelId, int structureTypeId)
        {
            var record = new StructureInfoRecord();
            // The return value is ignored here, so an empty result still yields a record, with
            // Checked false.
            FillBookbaseRecord(record, new[] { "名稱", "起點里程", "終點里程", "長度(m)", "寬度(m)", "高度(m)", "備註" },
                "SELECT name AS _Data1, startstation AS _Data2, endstation AS _Data3, length AS _Data4, width AS _Data5, height AS _Data6, remarks AS _Data7 " +
                "FROM TunStructureInfo WHERE tid = @tid AND ttype = @type ORDER BY id", ("tid", tunnelId), ("type", structureTypeId));
            return record;
        }

        /// <summary>
        /// Report documents of a section; belonging 0 is the whole section, otherwise one of its
        /// tunnels; report type 0 is all. Null when none.
        /// </summary>
        public static ReportDocRecord QueryReportDocRecords(int sectionId, int mainReportBelongId, int reportTypeId)
        {
            var record = new ReportDocRecord();
            // The SchemaList join is LEFT, so a report whose type has no list entry still appears
            // with a null type name. A belonging or type of 0 drops that filter.
            return FillBookbaseRecord(record, new[] { "報告類型", "報告名稱", "檔案名稱", "備註" },
                "SELECT l.name AS _Data1, r.title AS _Data2, r.filename AS _Data3, r.remarks AS _Data4 FROM ReportDoc r " +
                "LEFT JOIN SchemaList l ON l.listname = 'report_type' AND l.seriesid = r.reporttype " +
                "WHERE r.sectionid = @sid AND (@belong = 0 OR r.tid = @belong) AND (@type = 0 OR r.reporttype = @type) ORDER BY r.id",
                ("sid", sectionId), ("belong", mainReportBelongId), ("type", reportTypeId)) ? record : null;
        }

        /// <summary>
        /// Built drawings of a tunnel; an empty drawing number and type ids of 0 mean all. Null when none.
        /// </summary>
        public static BuiltDrawingRecord QueryBuiltDrawingRecords(int tunnelId, string drawingNo, int drawingTypeId, int drawingStructureTypeId, int drawingFigureTypeId)
        {
            var record = new BuiltDrawingRecord();
            // Each filter is skipped at its neutral value, an empty drawing number or an id of 0.
            // For example, ("", 3, 0, 0) returns all of the tunnel's drawings of type 3.
            return FillBookbaseRecord(record, new[] { "圖號", "圖名", "圖說類別", "結構物類別", "檔案名稱", "起點里程", "終點里程" },
                "SELECT d.drawingno AS _Data1, d.title AS _Data2, t.name AS _Data3, s.name AS _Data4, d.filename AS _Data5, d.startstation AS _Data6, d.endstation AS _Data7 " +
                "FROM BuiltDrawing d LEFT JOIN SchemaList t ON t.listname = 'drawingtype' AND t.seriesid = d.drawingtype " +
                "LEFT JOIN SchemaList s ON s.listname = 'drawingstructtype' AND s.seriesid = d.structtype " +
                "WHERE d.tid = @tid AND (@no = '' OR d.drawingno = @no) AND (@type = 0 OR d.drawingtype = @type) " +
                "AND (@struct = 0 OR d.structtype = @struct) AND (@figure = 0 OR d.figuretype = @figure) ORDER BY d.id",
                ("tid", tunnelId), ("no", drawingNo), ("type", drawingTypeId), ("struct", drawingStructureTypeId), ("figure", drawingFigureTypeId)) ? record : null;
        }

        /// <summary>The maintenance types (type_id, type_name) of a section; type id "0" means all.</summary>
        public static DataTable GetMaintainTypeRecords(int sectionId, string typeId) =>
            Db.Table("SELECT type_id, type_name FROM MaintainType WHERE sectionid = @sid AND (@type = '0' OR type_id = @type) ORDER BY type_id",
                ("sid", sectionId), ("type", typeId));

        /// <summary>The maintenance methods of a section; method id "0" means all.</summary>
        public static DataTable GetMaintainMethodRecords(int sectionId, string methodId) =>
            Db.Table("SELECT method_id, method, unit, unit_price, figureName, remarks FROM MaintainMethod " +
                "WHERE sectionid = @sid AND (@method = '0' OR method_id = @method) ORDER BY method_id", ("sid", sectionId), ("method", methodId));

        /// <summary>The price analysis of a method: items with quantity, unit price and their product.</summary>
        public static PriceAnalysisRecord QueryPriceAnalysisRecords(int sectionId, string methodId)
        {
            var record = new PriceAnalysisRecord();
            // Both section and method must match, with no wildcard for the method here, unlike
            // GetMaintainMethodRecords. An empty result still returns the record.
            FillBookbaseRecord(record, new[] { "工料名稱", "單位", "數量", "單價", "複價", "備註" },
                "SELECT item AS _Data1, unit AS _Data2, quantity AS _Data3, unit_price AS _Data4, quantity * unit_price AS _Data5, remarks AS _Data6 " +
                "FROM PriceAnalysis WHERE sectionid = @sid AND method_id = @method ORDER BY id", ("sid", sectionId), ("method", methodId));
            return record;
        }

        /// <summary>Photos of a tunnel; photo type 0 means all. Null when none.</summary>
        public static TunRelatedPhotoRecord QueryTunRelatedPhotoRecords(int tunnelId, int photoTypeId)
        {
            var record = new TunRelatedPhotoRecord();
            // A photo type of 0 drops the type filter, and the LEFT JOIN keeps photos whose type
            // has no list name.
            return FillBookbaseRecord(record, new[] { "照片類型", "檔案名稱", "說明", "拍攝日期" },
                "SELECT l.name AS _Data1, p.filename AS _Data2, p.description AS _Data3, p.photodate AS _Data4 FROM TunPhoto p " +
                "LEFT JOIN SchemaList l ON l.listname = 'photo_type' AND l.seriesid = p.phototype " +
                "WHERE p.tid = @tid AND (@type = 0 OR p.phototype = @type) ORDER BY p.id", ("tid", tunnelId), ("type", photoTypeId)) ? record : null;
        }
    }
}
