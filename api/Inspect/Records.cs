using TSMS_API.API;

namespace TSMS_API.Inspect
{
    /// <summary>Damage records of a lining or gallery structure; PhotoPath is the photo folder.</summary>
    public class TunInjureRecord
    {
        public TableView<Inner2> Master { get; set; } = new TableView<Inner2>();
        public string PhotoPath { get; set; }

        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data5;
            public string imageFileName;
        }
    }

    /// <summary>Paths of drawn map images.</summary>
    public class TunMapRecord
    {
        public string TunWallMap { get; set; }
        public string TunRoadMap { get; set; }
        public string SideBar { get; set; }
    }

    /// <summary>Non-destructive test records; _Data11 to _Data13 are the data file and two photos.</summary>
    public class NDTRecord
    {
        public TableView<Inner2> Master { get; set; } = new TableView<Inner2>();
        public string PhotoPath { get; set; }
        public string NDTMapName { get; set; }
        public string NDTLegendName { get; set; }

        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6, _Data7, _Data8, _Data9, _Data10, _Data11, _Data12, _Data13;
        }
    }

    /// <summary>Each sector's judgement in a project: the most severe of its damage records.</summary>
    public class TunSectorEvaluationRecord : QueryRecord<TunSectorEvaluationRecord.Inner2>
    {
        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6, _Data7;
            public int _sectorid;
            public string _Injurejudge;
        }
    }

    public class InnerChart
    {
        public ChartView Chart1 { get; set; }
    }

    /// <summary>Statistics per project: Data1 the project, Data2 onward the counts.</summary>
    public class RecordData : QueryRecord<RecordData.Inner2>
    {
        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data5;
            public string Data1 { get => _Data1; set => _Data1 = value; }
            public string Data2 { get => _Data2; set => _Data2 = value; }
            public string Data3 { get => _Data3; set => _Data3 = value; }
            public string Data4 { get => _Data4; set => _Data4 = value; }
        }
    }

    /// <summary>An other structure's stations (DBNull where unknown) and reference photos.</summary>
    public class OtherStructureInfo : QueryRecord<OtherStructureInfo.Inner2>
    {
        public class Inner2
        {
            public string _Data1;
            public object _Data2, _Data3;
            public string image1, image2;
            public object Data2 { get => _Data2; set => _Data2 = value; }
            public object Data3 { get => _Data3; set => _Data3 = value; }
        }
    }

    /// <summary>Inspection records of an other structure; _image is the photo file.</summary>
    public class OtherStructureRecord
    {
        public TableView<Inner2> Master { get; set; } = new TableView<Inner2>();
        public string PhotoPath { get; set; }

        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6, _Data7, _Data8, _Data9;
            public string _image;
        }
    }

    /// <summary>Water facility inspection records.</summary>
    public class TunWaterAuxRecord : QueryRecord<TunWaterAuxRecord.Inner2>
    {
        public class Inner2
        {
            public string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6;
        }
    }
}
