/*
 * Turns the 22 values of a WPF multi-binding into one LayoutUpdatedCommandParameters object,
 * reading them as fixed height and width pairs per tab. The binding is one-way only, because
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZALVEFEN
{
    public class LayoutUpdatedCommandParametersConvertor : IMultiValueConverter
    {
        /// <summary>
        /// Not part of IMultiValueConverter. It returns a shallow copy of the array, so the
        /// elements are shared with the input.
        /// </summary>
        public object Convert(object[] values)
        {
            return values.Clone();
        }

        /// <summary>
        /// values must have at least 22 entries, or the indexing throws. Each non-null entry must
        /// be a boxed double; any other type, such as an unset binding marker, makes the cast
        /// throw.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = new LayoutUpdatedCommandParameters();
            // Subtracted from every size. At 0 each value passes through as is; a margin of 5
            // would turn a width of 350 into 345.
            double margin = 0;

            // Even indexes are heights and odd indexes are widths, in tab order: 0 and 1 are the
            // information tab, and 20 and 21 are data history.
            if (values[0] != null) result.Tab_information_actual_height = (double)values[0] - margin;
            if (values[1] != null) result.Tab_information_actual_width = (double)values[1] - margin;
            if (values[2] != null) result.Tab_setting_actual_height = (double)values[2] - margin;
            if (values[3] != null) result.Tab_setting_actual_width = (double)values[3] - margin;
            if (values[4] != null) result.Tab_service_procedure_actual_height = (double)values[4] - margin;
            if (values[5] != null) result.Tab_service_procedure_actual_width = (double)values[5] - margin;
            if (values[6] != null) result.Tab_test_actual_height = (double)values[6] - margin;
            if (values[7] != null) result.Tab_test_actual_width = (double)values[7] - margin;
            if (values[8] != null) result.Tab_system_view_actual_height = (double)values[8] - margin;
            if (values[9] != null) result.Tab_system_view_actual_width = (double)values[9] - margin;
            if (values[10] != null) result.Tab_last_robot_operation_actual_height = (double)values[10] - margin;
            if (values[11] != null) result.Tab_last_robot_operation_actual_width = (double)values[11] - margin;
            if (values[12] != null) result.Tab_operation_log_actual_height = (double)values[12] - margin;
            if (values[13] != null) result.Tab_operation_log_actual_width = (double)values[13] - margin;
            if (values[14] != null) result.Tab_analog_reading_actual_height = (double)values[14] - margin;
            if (values[15] != null) result.Tab_analog_reading_actual_width = (double)values[15] - margin;
            if (values[16] != null) result.Tab_special_information_actual_height = (double)values[16] - margin;
            if (values[17] != null) result.Tab_special_information_actual_width = (double)values[17] - margin;
            if (values[18] != null) result.Tab_debug_actual_height = (double)values[18] - margin;
            if (values[19] != null) result.Tab_debug_actual_width = (double)values[19] - margin;
            if (values[20] != null) result.Tab_data_history_actual_height = (double)values[20] - margin;
            if (values[21] != null) result.Tab_data_history_actual_width = (double)values[21] - margin;
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
