/*
 * Reads and writes a tunnel's event logs and frequent inspections with parameterised SQL, and
 * imports frequent inspections from a CSV file. FrequentInspectColumns fixes one order shared by
 * the query's _DataN aliases, the UPDATE's @vN placeholders, the import's INSERT and
 * FrequentInspectValues, so all four must stay aligned. Each write method runs one statement per
 * row and returns the sum of rows affected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TSMS_API.API;

namespace TSMS_API.MaintainData
{
    /// <summary>Patrol's event logs and frequent inspections.</summary>
    public static partial class QueryService
    {
        /// <summary>The event logs of a tunnel at a stage (0 = all stages), oldest first.</summary>
        public static EventLogRecord QueryEventLogRecords(int stageId, int tunnelId)
        {
            var record = new EventLogRecord();
            record.Master.Headers.AddRange(new[] { "結構物", "事件類別", "發生日期", "處理完成日期", "事件", "事件說明", "處理情形" });
            // The LEFT JOIN keeps events whose tsid matches no structure, giving them a null
            // _Data1. Ordering by id after the start date keeps same-day events in entry order.
            record.Master.Rows = Db.Rows<EventLogRecord.Inner1>(
                "SELECT e.id AS event_id, e.stage, e.tid, e.tsid, ts.name AS _Data1, e.eventtype AS _Data2, e.startdate AS _Data3, e.enddate AS _Data4, " +
                "e.event AS _Data5, e.description AS _Data6, e.handling AS _Data7 FROM EventLog e LEFT JOIN TunStructure ts ON ts.id = e.tsid " +
                "WHERE e.tid = @tid AND (@stage = 0 OR e.stage = @stage) ORDER BY e.startdate, e.id", ("tid", tunnelId), ("stage", stageId));
            return record;
        }

        /// <summary>
        /// Returns how many rows were inserted, running one INSERT per row of the record's Master.
        /// </summary>
        public static int NewEventLogRecords(EventLogRecord row) => WriteEventLogs(row,
            "INSERT INTO EventLog (stage, tid, tsid, eventtype, startdate, enddate, event, description, handling) " +
            "VALUES (@stage, @tid, @tsid, @type, @start, @end, @event, @description, @handling)");

        public static int UpdateEventLogRecords(EventLogRecord row) => WriteEventLogs(row,
            "UPDATE EventLog SET stage = @stage, tid = @tid, tsid = @tsid, eventtype = @type, startdate = @start, enddate = @end, " +
            "event = @event, description = @description, handling = @handling WHERE id = @id");

        public static int DeleteEventLogRecords(int eventId) => Db.Execute("DELETE FROM EventLog WHERE id = @id", ("id", eventId));

        private static int WriteEventLogs(EventLogRecord row, string sql) => row.Master.Rows.Sum(r => Db.Execute(sql,
            ("id", r.event_id), ("stage", r.stage), ("tid", r.tid), ("tsid", r.tsid), ("type", r.Data2), ("start", r.Data3),
            ("end", r.Data4), ("event", r.Data5), ("description", r.Data6), ("handling", r.Data7)));

        private static readonly string[] FrequentInspectColumns = { "inspectdate", "weather", "violation", "description", "imageid",
            "lastinspectdate", "inspector", "inspectorcompany", "fixercompany", "fixcontent", "lastfixdate", "isnormal", "file" };

        /// <summary>The frequent inspections of a tunnel in the order they were entered; null when it has none.</summary>
        public static FrequentInspectRecord QueryFrequentInspectRecords(int tunnelId)
        {
            var record = new FrequentInspectRecord();
            record.Master.Headers.AddRange(new[] { "巡查日期", "天候", "違反維護標準", "違規情形", "違規照片編號", "前次巡查日期",
                "巡查人員", "巡查人員單位", "改善廠商", "改善內容", "前次改善日期", "是否正常", "附件" });
            record.Master.Rows = Db.Rows<FrequentInspectRecord.Inner1>("SELECT id AS inspect_id, tid, " +
                string.Join(", ", FrequentInspectColumns.Select((c, i) => c + " AS _Data" + (i + 1))) +
                " FROM FrequentInspect WHERE tid = @tid ORDER BY id", ("tid", tunnelId));
            // Unlike the event log query, an empty result here becomes null.
            return record.Master.Rows.Count > 0 ? record : null;
        }

        /// <summary>
        /// The parameters are tid and v0 to v12, followed by id for the WHERE clause. The total
        /// counts the updated rows across the whole record.
        /// </summary>
        public static int UpdateFrequentInspectRecords(FrequentInspectRecord row) => row.Master.Rows.Sum(r => Db.Execute(
            "UPDATE FrequentInspect SET tid = @tid, " + string.Join(", ", FrequentInspectColumns.Select((c, i) => c + " = @v" + i)) + " WHERE id = @id",
            FrequentInspectValues(r.tid, new[] { r.Data1, r.Data2, r.Data3, r.Data4, r.Data5, r.Data6, r.Data7, r.Data8, r.Data9,
                r.Data10, r.Data11, r.Data12, r.Data13 }).Append(("id", r.inspect_id)).ToArray()));

        public static int DeleteFrequentInspectRecords(int inspectId) => Db.Execute("DELETE FROM FrequentInspect WHERE id = @id", ("id", inspectId));

        /// <summary>
        /// Adds the frequent inspections of a UTF-8 CSV file, one a line: the tunnel id, then the 13
        /// values in the pages' order (the three dates are kept as "yyyy/M/d", as the pages write them).
        /// A line of an unknown tunnel is not added. Returns 1 when every line went in, else 0.
        /// </summary>
        public static int importFrequentInspect(string file)
        {
            // Blank lines are dropped, and every other line is split on each comma, so a value
            // containing a comma changes the field count.
            var lines = File.ReadAllLines(file, Encoding.UTF8).Where(l => l.Trim() != "").Select(l => l.Split(',')).ToList();
            // Any line without exactly 14 fields rejects the whole file before anything is
            // inserted.
            if (lines.Count == 0 || lines.Any(v => v.Length != 14)) return 0;
            int added = 0;
            foreach (string[] v in lines)
            {
                // After the tunnel id, indexes 0, 5 and 10 are the three date columns. A non-empty
                // date is parsed and rewritten with slashes and without leading zeros, and
                // Convert.ToDateTime throws on text it cannot parse.
                var values = v.Skip(1).Select((s, i) => (i == 0 || i == 5 || i == 10) && s != "" ? string.Format("{0:yyyy/M/d}", Convert.ToDateTime(s)) : s);
                // INSERT … SELECT with WHERE EXISTS inserts nothing for an unknown tunnel, so that
                // line adds 0. int.Parse throws on a non-numeric tunnel id, and lines already
                // inserted stay in the table.
                added += Db.Execute("INSERT INTO FrequentInspect (tid, " + string.Join(", ", FrequentInspectColumns) + ") SELECT @tid, " +
                    string.Join(", ", FrequentInspectColumns.Select((c, i) => "@v" + i)) + " WHERE EXISTS (SELECT 1 FROM Tunnel WHERE id = @tid)",
                    FrequentInspectValues(int.Parse(v[0]), values.ToArray()).ToArray());
            }
            // Returns 1 only when every line added a row. Lines inserted before a skipped one
            // remain in the table.
            return added == lines.Count ? 1 : 0;
        }

        private static IEnumerable<(string, object)> FrequentInspectValues(int tunnelId, string[] values) =>
            values.Select((v, i) => ("v" + i, (object)v)).Prepend(("tid", tunnelId));
    }
}
