using GalaSoft.MvvmLight.Command;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using Server;
using Server.Events;
using System.Windows;
using static Server.GlobalVariables;

namespace ZALVEFEN
{
    /// <summary>
    /// One chart of the log analyzer; each chart control makes its own. Series are added by
    /// dropping a GraphType from the analyzer's lists, and a picked point is published so that the
    /// analyzer can show the log line nearest to it.
    /// </summary>
    public class LineChartViewModel : ViewModelBase
    {
        #region Variables
        private SeriesCollection series;
        private double chart_height = 300;
        #endregion

        #region Properties
        public SeriesCollection Series
        {
            get { return series; }
            set { series = value; On_property_changed(); }
        }

        /// <summary>
        /// Set by the height control under the chart.
        /// </summary>
        public double Chart_height
        {
            get { return chart_height; }
            set { chart_height = value; On_property_changed(); }
        }

        public RelayCommand<DragEventArgs> Drop_command { get; set; }
        public RelayCommand<ChartPoint> Data_click_command { get; set; }
        #endregion

        public LineChartViewModel()
        {
            Series = new SeriesCollection();
            Drop_command = new RelayCommand<DragEventArgs>(Drop);
            Data_click_command = new RelayCommand<ChartPoint>(Data_click);
        }

        /// <summary>
        /// Each graph of the dropped GraphType becomes one series, titled with the GraphType's name;
        /// its points carry their time, which the analyzer matches against the log.
        /// </summary>
        private void Drop(DragEventArgs drag_event_args)
        {
            GraphType graph_type = drag_event_args.Data.GetData(typeof(GraphType)) as GraphType;
            if (graph_type == null)
                return;
            foreach (GraphType.Graph graph in graph_type.Graphs)
            {
                ChartValues<DateTimePoint> values = new ChartValues<DateTimePoint>();
                foreach (GraphType.Parameter parameter in graph.Parameters)
                    values.Add(new DateTimePoint(parameter.Timestamp, parameter.Value));
                Series.Add(new LineSeries { Title = graph_type.Name, Values = values });
            }
        }

        private void Data_click(ChartPoint chart_point)
        {
            Publisher.Instance.Publish_event(new ChartSelectedPointEvent { Point = chart_point });
        }
    }
}
