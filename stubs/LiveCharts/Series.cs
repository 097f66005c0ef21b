// Stand-in for the LiveCharts library: the series and their values, which a chart draws and redraws
// when they change.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using LiveCharts.Definitions.Series;

namespace LiveCharts
{
    /// <summary>
    /// The values of a series: numbers (drawn at x = 0, 1, 2, ...) or DateTimePoints.
    /// </summary>
    public interface IChartValues : IList, INotifyCollectionChanged
    {
    }

    public class ChartValues<T> : ObservableCollection<T>, IChartValues
    {
    }

    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
    }
}

namespace LiveCharts.Definitions.Series
{
    public interface ISeriesView
    {
        IChartValues Values { get; set; }
        string Title { get; set; }
    }
}
