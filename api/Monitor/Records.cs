using System;
using TSMS_API.API;

namespace TSMS_API.Monitor
{
    /// <summary>
    /// A row of readings or of values computed from them. For readings: _Data1 the point, _Data2 the
    /// date as text, _Data3.._Data5 the values v1..v3 (their meaning by monitor type, see db/schema.sql),
    /// Point (its id), Date and Station for the charts. Warning levels use _Data1 (name), _Data2 (value as text) and
    /// _Data3 (value); leveling warning rows also use _Name1 and _Name2.
    /// </summary>
    public class Reading
    {
        public string _Name1, _Name2, _Data1, _Data2;
        public double _Data3, _Data4, _Data5;
        public DateTime Date;
        public float Station;
        public int Point;
    }

    public class ControlPT : QueryRecord<Reading> { }

    public class Monitor3Ddata : QueryRecord<Reading> { }

    public class MonitorCrackdata : QueryRecord<Reading> { }

    public class MonitorSingleWaterdata : QueryRecord<Reading> { }

    public class MonitorStackWaterdata : QueryRecord<Reading> { }

    public class MonitorRainFallData : QueryRecord<MonitorRainFallData.Inner2>
    {
        public class Inner2 : Reading { }
    }

    public class MonitorDateRange
    {
        public bool @checked;
        public DateTime MinDate, MaxDate;
    }

    public class MonitorImage
    {
        public string RefImg1 { get; set; }
        public string RefImg2 { get; set; }
    }

    /// <summary>Installations: the columns of QueryService.QueryMonitorInstallInfo, with photo, report and coordinates.</summary>
    public class InstallSectionInfo : QueryRecord<InstallSectionInfo.Row>
    {
        public class Row
        {
            public int _Install_Id;
            public string _Data1, _Data3, _Data6, _Data7, _Data8, _Data9, _Data11, _Data13, _Report;
            public float _Data2;
            public double _Data4, _Data5, WGSX, WGSY;
            public DateTime _Data10;
            public byte[] _InstructmentPhoto;
            public float Data2 => _Data2;
            public string Data7 => _Data7;
            public string Data8 => _Data8;
            public string Geostr => _Data6;
        }
    }

    /// <summary>A monitoring point: name, station, description and photo.</summary>
    public class PointRow
    {
        public int _Point_Id;
        public string _Data1, _Data3;
        public float _Data2;
        public byte[] _InstructmentPhoto;
    }

    /// <summary>An instrument repair: installation, point, failure date and text, repair date (1900-01-01 when unset).</summary>
    public class RepairRow
    {
        public string _Data1, _Data2, _Data3, _Data4;
        public DateTime _Data5;
    }
}
