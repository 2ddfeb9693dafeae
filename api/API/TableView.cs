using System;
using System.Collections.Generic;

namespace TSMS_API.API
{
    /// <summary>
    /// A table handed to the pages: one caption per shown column and one object per row.
    /// </summary>
    public class TableView<T>
    {
        public List<string> Headers { get; set; } = new List<string>();
        public List<T> Rows { get; set; } = new List<T>();
    }

    /// <summary>A query's table and whether the query found rows.</summary>
    public class QueryRecord<T>
    {
        public TableView<T> Master { get; set; } = new TableView<T>();
        public bool Checked { get; set; }
    }

    public class ChartValue
    {
        public string Name { get; set; }
        public float Value { get; set; }

        public ChartValue(string name, float value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// What every chart has: one name per series and the axis captions.
    /// </summary>
    public class AbstractChartView
    {
        public List<string> Names { get; set; } = new List<string>();
        public bool FixInterval { get; set; }
        public string XAxisLabel { get; set; }
        public string YAxisLabel { get; set; }
    }

    /// <summary>
    /// Series of named points, e.g. a value per station or per category.
    /// </summary>
    public class ChartView : AbstractChartView
    {
        public List<List<ChartValue>> Values { get; set; } = new List<List<ChartValue>>();
    }

    /// <summary>
    /// Series of values over time.
    /// </summary>
    public class DateTimeChartView : AbstractChartView
    {
        public List<List<KeyValuePair<DateTime, float>>> Values { get; set; } = new List<List<KeyValuePair<DateTime, float>>>();
    }

    /// <summary>
    /// Series of (x, y) points, e.g. a value along the stations.
    /// </summary>
    public class XYChartView : AbstractChartView
    {
        public List<List<KeyValuePair<float, float>>> Values { get; set; } = new List<List<KeyValuePair<float, float>>>();
    }
}
