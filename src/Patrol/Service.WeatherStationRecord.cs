/*
 * Holds weather readings parsed by GetRecords. Record is one station's reading. Records is the
 * batch from one downloaded XML file, together with the tunnel and text sets that CheckClimateInfo
 * fills as tunnels are alerted.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using TSMS_API.Web.Notification;
using TSMS_API.ControlMod;

namespace TSMS_API.Web.Patrol
{
    public partial class Service
    {
        public class Record
        {
            public String StationName { get; set; }
            public String StationCode { get; set; }
            public int WeatherValue { get; set; }
            public DateTime AlertTime { get; set; }
            public String Content { get; set; }
            public int DataType { get; set; }
        }

        public class Records
        {
            public string Filename { get; set; }
            public string Summary { get; set; }
            public bool EnableInspection { get; set; }
            public DateTime Time { get; set; }
            public int DataType { get; set; }
            /// <summary>
            /// Filled by GetRecords; CheckClimateInfo passes each entry to the alert check.
            /// </summary>
            public List<Record> _Records { get; set; }
            public HashSet<int> NotifiedTunnels { get; set; }
            public HashSet<String> NotifiedEmails { get; set; }
        }
    }
}
