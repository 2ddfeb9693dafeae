using System;
using TSMS_API.API;

namespace TSMS_API.MaintainData
{
    /// <summary>The event logs of a tunnel: structure, type, event and handled dates, event, description, handling.</summary>
    public class EventLogRecord
    {
        public TableView<Inner1> Master { get; set; } = new TableView<Inner1>();

        public class Inner1
        {
            public int event_id, stage, tid, tsid;
            /// <summary>The structure's name: set by the query, read by field name only.</summary>
            public string _Data1;
            private string _Data2, _Data5, _Data6, _Data7;
            private DateTime _Data3, _Data4;

            public string Data2 { get => _Data2; set => _Data2 = value; }
            public DateTime Data3 { get => _Data3; set => _Data3 = value; }
            public DateTime Data4 { get => _Data4; set => _Data4 = value; }
            public string Data5 { get => _Data5; set => _Data5 = value; }
            public string Data6 { get => _Data6; set => _Data6 = value; }
            public string Data7 { get => _Data7; set => _Data7 = value; }
        }
    }
}
