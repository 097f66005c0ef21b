using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ZALVEFEN.Models
{
    /// <summary>
    /// A calibration button's colour from its Indication_id (Tag[2]): green when the robot reported
    /// that calibration done (ViewModelBase.Calibrations_state), red otherwise. The buttons are
    /// rebuilt whenever the state is read, so a one-time conversion is enough.
    /// </summary>
    public class CalibrationStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool done;
            return ViewModelBase.Calibrations_state.TryGetValue((int)value, out done) && done ? Brushes.Green : Brushes.Red;
        }

        /// <summary>
        /// One-way only; nothing is ever converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
