/*
 * Two one-way multi-value converters pack bound values into small objects. One builds a
 * DebugRawParamFilter from an integer-like id and a bool. The other builds a
 * DebugCommandParameters from a debug type name and an int, looking up a shift index through
 * Manager and an id through DebugWindowViewModel.Instance. Both read values[0] and values[1] by
 * position, so the binding must supply at least two values.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Server;

namespace ZALVEFEN.Models
{
    public class DebugRawParamFilterConverter : IMultiValueConverter
    {
        /// <summary>
        /// This overload is not part of IMultiValueConverter. It returns a shallow copy of the
        /// array, so elements are shared, but later changes to the input array's slots don't show
        /// in the copy.
        /// </summary>
        public object Convert(Object[] values)
        {
            return values.Clone();
        }

        public object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // A null slot leaves its member at its default, so Param_id stays 0 and Is_checked
            // stays false.
            DebugRawParamFilter currentFilter = new DebugRawParamFilter();
            if (values[0] != null)//Param_id
            {
                // Parses the text of values[0]. A non-integer such as "abc" throws
                // FormatException, which is not caught here.
                currentFilter.Param_id = int.Parse(values[0].ToString());
            }
            if (values[1] != null)//Is_checked
            {
                // Unboxes values[1] as bool, so a value of any other type throws
                // InvalidCastException.
                currentFilter.Is_checked = (bool)values[1];
            }
            return currentFilter;
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            // The binding can only flow to the target, because converting back always throws.
            throw new NotSupportedException();
        }
    }

    public class DebugRawParamFilter
    {
        public int Param_id { get; set; }
        public bool Is_checked { get; set; }
    }



    public class DebugCommandParametersConverter : IMultiValueConverter
    {
        public object Convert(Object[] values)
        {
            // The same shallow array copy as the filter converter's overload.
            return values.Clone();
        }

        public object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // If values[0] is null, shifting and debug_id stay 0 and debug_name stays null.
            DebugCommandParameters dParams = new DebugCommandParameters();
            if (values[0] != null)//debug_type
            {
                // shifting is the index reported for the converted item within "MiscDebugType",
                // minus one, so a reported index of 3 gives a shifting of 2.
                dParams.shifting = Manager.Get_index_of_enum_value("MiscDebugType",
                    GlobalFunctions.Convert_string_to_enum_item(values[0].ToString())) - 1;
                dParams.debug_name = values[0].ToString();
                // debug_id is looked up from the same converted item, built again from the name
                // stored on the line above.
                dParams.debug_id = DebugWindowViewModel.Instance.Get_debug_id(GlobalFunctions.Convert_string_to_enum_item(dParams.debug_name));
            }
            if (values[1] != null)//TextBox content
                dParams.is_checked = (int)values[1];
            return dParams;
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class DebugCommandParameters
    {
        public int shifting { get; set; }
        public int is_checked { get; set; }
        public string debug_name { get; set; }
        public int debug_id { get; set; }
    }
}
