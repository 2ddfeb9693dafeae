using System.Globalization;
using System.Linq;
using TSMS_API.API;

namespace TSMS_API.Geology
{
    /// <summary>Charts computed from the rock mass ratings that QueryService.QueryRMRRecords reads.</summary>
    public static class ChartQueryClass
    {
        public class Inner1
        {
            public ChartView Chart1 { get; set; } = new ChartView();
        }

        private static readonly string[] RockClasses = { "I", "II", "III", "IV", "V" };

        /// <summary>Three series over station: the RMR, the rock class (1 to 5) and the support type.</summary>
        public static Inner1 ChartRMRQuery(int structureId, int startStation, int endStation)
        {
            var result = new Inner1();
            var rows = QueryService.RMRRows(structureId, startStation, endStation);
            result.Chart1.Names.AddRange(new[] { "RMR", "岩體分類", "支撐類型" });
            result.Chart1.XAxisLabel = "里程";
            result.Chart1.YAxisLabel = "評分／類別";
            foreach (var value in new System.Func<QueryService.RMRRecord.Inner2, int>[] { r => r._Data8, r => r._Data9, r => r._Data10 })
                result.Chart1.Values.Add(rows.ConvertAll(r => new ChartValue(r._Data1.ToString(CultureInfo.InvariantCulture), value(r))));
            return result;
        }

        /// <summary>The rock mass of a structure: how many ratings fall in each rock class, I to V.</summary>
        public static Inner1 ChartRockMassQuery(int structureId, int startStation, int endStation)
        {
            var result = new Inner1();
            var rows = QueryService.RMRRows(structureId, startStation, endStation);
            result.Chart1.Names.Add("岩體分類");
            result.Chart1.XAxisLabel = "岩體分類";
            result.Chart1.YAxisLabel = "筆數";
            result.Chart1.Values.Add(RockClasses.Select((name, i) => new ChartValue(name, rows.Count(r => r._Data9 == i + 1))).ToList());
            return result;
        }
    }
}
