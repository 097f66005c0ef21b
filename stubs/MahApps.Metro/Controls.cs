// Stand-in for MahApps.Metro's controls (MahApps.Metro.Controls): the window with its flyouts, the
// tab item, the time picker and the number box, as plain WPF controls; their looks are in
// Themes/Generic.xaml.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls.Dialogs")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window whose template lays its flyouts and its dialogs over its content.
    /// </summary>
    public class MetroWindow : Window
    {
        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public static readonly DependencyProperty FlyoutsProperty = DependencyProperty.Register(nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow));
        public FlyoutsControl Flyouts { get => (FlyoutsControl)GetValue(FlyoutsProperty); set => SetValue(FlyoutsProperty, value); }

        /// <summary>
        /// The template's layer over the content that holds the shown dialogs, the last one on top.
        /// </summary>
        internal Grid Dialog_layer
        {
            get
            {
                ApplyTemplate();
                return (Grid)GetTemplateChild("PART_Dialogs");
            }
        }
    }

    /// <summary>
    /// Holds the window's flyouts, one over the other.
    /// </summary>
    public class FlyoutsControl : ItemsControl
    {
        static FlyoutsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlyoutsControl), new FrameworkPropertyMetadata(typeof(FlyoutsControl)));
        }
    }

    public enum Position { Left, Right, Top, Bottom }

    /// <summary>
    /// A panel shown at one side of the window while IsOpen; its close button clears IsOpen.
    /// </summary>
    public class Flyout : HeaderedContentControl
    {
        static Flyout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(nameof(Position), typeof(Position), typeof(Flyout), new PropertyMetadata(Position.Left));
        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Close") is Button close)
                close.Click += (s, e) => SetCurrentValue(IsOpenProperty, false);
        }
    }

    public class MetroTabItem : TabItem
    {
    }

    /// <summary>
    /// The time is typed as text.
    /// </summary>
    public class TimePicker : TextBox
    {
    }

    /// <summary>
    /// A number typed as text, or stepped by one with the Up and Down keys and the mouse wheel,
    /// kept between Minimum and Maximum.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumericUpDown), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericUpDown)d).Show_value(), (d, v) => ((NumericUpDown)d).Clamp((double?)v)));
        public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue));
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue));
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        private object Clamp(double? value) => value == null ? null : (object)Math.Max(Minimum, Math.Min(Maximum, value.Value));

        /// <summary>
        /// True while the typed text is being read, so that "1." is not rewritten to "1" under the typist.
        /// </summary>
        private bool reading_text;

        private void Show_value()
        {
            if (reading_text)
                return;
            string text = Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
            if (Text != text)
                Text = text;
        }

        private void Step(int steps) => SetCurrentValue(ValueProperty, (Value ?? 0) + steps);

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            reading_text = true;
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double value))
                SetCurrentValue(ValueProperty, value);
            reading_text = false;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            Show_value();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Step(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Step(Math.Sign(e.Delta));
            e.Handled = true;
        }
    }
}
