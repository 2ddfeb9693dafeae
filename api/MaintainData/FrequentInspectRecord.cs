/*
 * Holds frequent inspection rows so they can be read and written back. Each row carries its own
 * key and tunnel id plus thirteen text values, exposed through the Data1 to Data13 properties. The
 * patrol query aliases its columns _Data1 to _Data13 to match the private fields. The update reads
 * the properties in the same order as FrequentInspectColumns.
 */
using TSMS_API.API;

namespace TSMS_API.MaintainData
{
    /// <summary>The frequent inspections of a tunnel, one row each, all values as the text the pages write.</summary>
    public class FrequentInspectRecord
    {
        public TableView<Inner1> Master { get; set; } = new TableView<Inner1>();

        public class Inner1
        {
            /// <summary>
            /// inspect_id is the key in the update's WHERE clause. tid is written back too, so
            /// changing it moves the inspection to another tunnel.
            /// </summary>
            public int inspect_id, tid;
            /// <summary>
            /// _DataN holds column N-1 of FrequentInspectColumns, so _Data1 is the inspection date
            /// and _Data13 the file.
            /// </summary>
            private string _Data1, _Data2, _Data3, _Data4, _Data5, _Data6, _Data7, _Data8, _Data9, _Data10, _Data11, _Data12, _Data13;

            public string Data1 { get => _Data1; set => _Data1 = value; }
            public string Data2 { get => _Data2; set => _Data2 = value; }
            public string Data3 { get => _Data3; set => _Data3 = value; }
            public string Data4 { get => _Data4; set => _Data4 = value; }
            public string Data5 { get => _Data5; set => _Data5 = value; }
            public string Data6 { get => _Data6; set => _Data6 = value; }
            public string Data7 { get => _Data7; set => _Data7 = value; }
            public string Data8 { get => _Data8; set => _Data8 = value; }
            public string Data9 { get => _Data9; set => _Data9 = value; }
            public string Data10 { get => _Data10; set => _Data10 = value; }
            public string Data11 { get => _Data11; set => _Data11 = value; }
            public string Data12 { get => _Data12; set => _Data12 = value; }
            public string Data13 { get => _Data13; set => _Data13 = value; }
        }
    }
}
