// Stand-in for the LiveCharts library: only the members the program calls.
namespace LiveCharts
{
    /// <summary>
    /// A point of a chart's series; Instance is the value the series was given.
    /// </summary>
    public class ChartPoint
    {
        public object Instance { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}

namespace LiveCharts.Defaults
{
    /// <summary>
    /// A value at a time.
    /// </summary>
    public class DateTimePoint
    {
        public System.DateTime DateTime { get; set; }
        public double Value { get; set; }

        public DateTimePoint()
        {
        }

        public DateTimePoint(System.DateTime date_time, double value)
        {
            DateTime = date_time;
            Value = value;
        }
    }
}
