// Stand-in for LiveCharts.Wpf: a chart that draws each line series plainly as a polyline, with the
// axes' labels, and runs DataClickCommand with the point clicked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LiveCharts.Defaults;
using LiveCharts.Definitions.Series;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// This stub draws a series as straight segments with no fill and no point markers, unlike
    /// LiveCharts, whose line series is smoothed, filled below and marked at each point by default.
    /// </summary>
    public class LineSeries : ISeriesView
    {
        public IChartValues Values { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// An axis of a chart: label i names the value i. It is the chart's logical child, so its
    /// bindings see the chart's DataContext.
    /// </summary>
    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty LabelsProperty = DependencyProperty.Register(nameof(Labels), typeof(IList<string>), typeof(Axis), new PropertyMetadata(null, (d, e) => (((Axis)d).Parent as CartesianChart)?.Redraw()));
        public IList<string> Labels { get => (IList<string>)GetValue(LabelsProperty); set => SetValue(LabelsProperty, value); }
    }

    public class AxesCollection : ObservableCollection<Axis>
    {
    }

    /// <summary>
    /// Draws its series again whenever Series, the series in it, their values or the axes' labels
    /// change; values may change on any thread.
    /// </summary>
    public class CartesianChart : FrameworkElement
    {
        private static readonly Brush[] colours = { Brushes.RoyalBlue, Brushes.OrangeRed, Brushes.SeaGreen, Brushes.DarkOrchid, Brushes.Goldenrod };
        private readonly List<INotifyCollectionChanged> watched = new List<INotifyCollectionChanged>();
        private readonly List<(Point at, ChartPoint point)> drawn = new List<(Point, ChartPoint)>();

        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(nameof(Series), typeof(SeriesCollection), typeof(CartesianChart), new PropertyMetadata(null, Series_changed));
        public SeriesCollection Series { get => (SeriesCollection)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }

        public AxesCollection AxisX { get; } = new AxesCollection();
        public AxesCollection AxisY { get; } = new AxesCollection();

        public static readonly DependencyProperty DataClickCommandProperty = DependencyProperty.Register(nameof(DataClickCommand), typeof(ICommand), typeof(CartesianChart));
        public ICommand DataClickCommand { get => (ICommand)GetValue(DataClickCommandProperty); set => SetValue(DataClickCommandProperty, value); }

        public CartesianChart()
        {
            AxisX.CollectionChanged += Axes_changed;
            AxisY.CollectionChanged += Axes_changed;
        }

        private static void Series_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (CartesianChart)d;
            if (e.OldValue is SeriesCollection old_series)
                old_series.CollectionChanged -= chart.Content_changed;
            if (e.NewValue is SeriesCollection new_series)
                new_series.CollectionChanged += chart.Content_changed;
            chart.Redraw();
        }

        private void Axes_changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (Axis axis in e.OldItems ?? new Axis[0])
                RemoveLogicalChild(axis);
            foreach (Axis axis in e.NewItems ?? new Axis[0])
                AddLogicalChild(axis);
            Redraw();
        }

        /// <summary>
        /// The axes, so that a DataContext set on the chart later still reaches their bindings.
        /// </summary>
        protected override IEnumerator LogicalChildren => AxisX.Concat(AxisY).GetEnumerator();

        private void Content_changed(object sender, NotifyCollectionChangedEventArgs e) => Redraw();

        internal void Redraw() => Dispatcher.BeginInvoke(new Action(InvalidateVisual));

        /// <summary>
        /// A copy of the values, or none while another thread is changing their count.
        /// </summary>
        private static object[] Snapshot(IList values)
        {
            try
            {
                var copy = new object[values.Count];
                values.CopyTo(copy, 0);
                return copy;
            }
            catch (ArgumentException)
            {
                return new object[0];
            }
        }

        private static string Label(AxesCollection axes, double value, bool is_time)
        {
            IList<string> labels = axes.FirstOrDefault()?.Labels;
            int index = (int)Math.Round(value);
            if (labels != null && index >= 0 && index < labels.Count && Math.Abs(value - index) < 0.01)
                return labels[index];
            return is_time ? new DateTime((long)value).ToString("HH:mm:ss") : value.ToString("G4", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Draws plainly, with no tooltip and no animation, unlike LiveCharts, which shows a
        /// tooltip on hover and animates changes by default.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            foreach (INotifyCollectionChanged values in watched)
                values.CollectionChanged -= Content_changed;
            watched.Clear();
            drawn.Clear();

            var lines = new List<(Brush colour, string title, List<ChartPoint> points)>();
            bool is_time = false;
            foreach (ISeriesView series in Series?.ToArray() ?? new ISeriesView[0])
            {
                var points = new List<ChartPoint>();
                if (series.Values != null)
                {
                    watched.Add(series.Values);
                    series.Values.CollectionChanged += Content_changed;
                    object[] values = Snapshot(series.Values);
                    for (int i = 0; i < values.Length; i++)
                    {
                        is_time |= values[i] is DateTimePoint;
                        points.Add(values[i] is DateTimePoint time_point
                            ? new ChartPoint { Instance = values[i], X = time_point.DateTime.Ticks, Y = time_point.Value }
                            : new ChartPoint { Instance = values[i], X = i, Y = Convert.ToDouble(values[i], CultureInfo.InvariantCulture) });
                    }
                }
                lines.Add((colours[lines.Count % colours.Length], series.Title, points));
            }

            var plot = new Rect(50, 20, Math.Max(0, ActualWidth - 60), Math.Max(0, ActualHeight - 45));
            var all = lines.SelectMany(line => line.points).ToList();
            if (all.Count == 0 || plot.Width == 0 || plot.Height == 0)
                return;
            double min_x = all.Min(p => p.X), max_x = Math.Max(all.Max(p => p.X), min_x + 1);
            double min_y = all.Min(p => p.Y), max_y = Math.Max(all.Max(p => p.Y), min_y + 1);
            Point To_screen(double x, double y) => new Point(plot.Left + (x - min_x) / (max_x - min_x) * plot.Width, plot.Bottom - (y - min_y) / (max_y - min_y) * plot.Height);

            double pixels_per_dip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            void Text(string text, Brush colour, Point at) => dc.DrawText(new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, colour, pixels_per_dip), at);

            var axis_pen = new Pen(Brushes.Gray, 1);
            dc.DrawLine(axis_pen, plot.BottomLeft, plot.TopLeft);
            dc.DrawLine(axis_pen, plot.BottomLeft, plot.BottomRight);
            Text(Label(AxisY, max_y, false), Brushes.Gray, new Point(0, plot.Top - 7));
            Text(Label(AxisY, min_y, false), Brushes.Gray, new Point(0, plot.Bottom - 7));
            for (int tick = 0; tick <= 4; tick++)
            {
                double x = min_x + tick * (max_x - min_x) / 4;
                Text(Label(AxisX, x, is_time), Brushes.Gray, new Point(To_screen(x, min_y).X - 20, plot.Bottom + 5));
            }

            double legend_x = plot.Left;
            foreach (var line in lines)
            {
                var geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    List<Point> at = line.points.Select(p => To_screen(p.X, p.Y)).ToList();
                    if (at.Count > 0)
                    {
                        context.BeginFigure(at[0], false, false);
                        context.PolyLineTo(at.Skip(1).ToList(), true, false);
                    }
                    drawn.AddRange(at.Zip(line.points, (a, p) => (a, p)));
                }
                dc.DrawGeometry(null, new Pen(line.colour, 1.5), geometry);
                // Every series title is written along the top here, unlike LiveCharts, which shows
                // no legend unless LegendLocation is set.
                Text(line.title, line.colour, new Point(legend_x, 0));
                legend_x += 10 + (line.title?.Length ?? 0) * 7;
            }
        }

        /// <summary>
        /// A click within 10 pixels of a drawn point runs DataClickCommand with the nearest one.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Point click = e.GetPosition(this);
            var nearest = drawn.OrderBy(d => (d.at - click).Length).FirstOrDefault();
            if (nearest.point != null && (nearest.at - click).Length <= 10)
                DataClickCommand?.Execute(nearest.point);
        }
    }
}
