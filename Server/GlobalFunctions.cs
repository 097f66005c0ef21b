using System;
using System.Collections.Generic;
using System.Globalization;

namespace Server
{
    /// <summary>
    /// Turns the robot's raw values into the texts the screens show. The screens decide the panel
    /// state from the raw value themselves; these texts follow the same codes.
    /// </summary>
    public static class GlobalFunctions
    {
        #region Units
        /// <summary>
        /// The robot sends millivolts; shown as volts.
        /// </summary>
        public static string Convert_robot_voltage_to_string(long millivolts)
        {
            return Format(millivolts / 1000.0, "0.00", "V");
        }

        /// <summary>
        /// The robot sends milliamperes; shown as amperes.
        /// </summary>
        public static string Convert_robot_current_to_string(long milliamperes)
        {
            return Format(milliamperes / 1000.0, "0.00", "A");
        }

        public static string Convert_robot_temperature_to_string(long celsius)
        {
            return Format(celsius, "0", "°C");
        }

        public static string Convert_robot_angle_to_string(long degrees)
        {
            return Format(degrees, "0", "°");
        }

        /// <summary>
        /// Each capacity comes in its own scale, so the caller gives the divider that brings it to mAh.
        /// </summary>
        public static string Convert_robot_capacity_to_string(long value, int divider)
        {
            return Format((double)value / divider, "0", "mAh");
        }

        public static string Convert_robot_speed_to_string(long rpm)
        {
            return Format(rpm, "0", "RPM");
        }

        public static string Convert_robot_pwm_to_string(long percent)
        {
            return Format(percent, "0", "%");
        }

        /// <summary>
        /// The robot counts the distance in centimetres; shown in metres.
        /// </summary>
        public static string Convert_robot_distance_to_string(long centimetres)
        {
            return Format(centimetres / 100.0, "0.00", "m");
        }

        private static string Format(double value, string format, string unit)
        {
            return value.ToString(format, CultureInfo.InvariantCulture) + " " + unit;
        }
        #endregion

        #region States
        /// <summary>
        /// Below 3 the charger is idle, 3 is a charge error, above 3 the robot charges.
        /// </summary>
        public static string Convert_robot_charge_state_to_string(long stage)
        {
            return stage < 3 ? "Idle" : stage == 3 ? "Error" : "Charging";
        }

        /// <summary>
        /// Above 2 the battery is good; the lower codes are its faults.
        /// </summary>
        public static string Convert_robot_batery_state_to_string(long state)
        {
            return state > 2 ? "OK" : "Error";
        }

        public static string Convert_robot_tilt_state_to_string(long state)
        {
            return state == 0 ? "Level" : "Tilted";
        }

        public static string Convert_robot_Handle_state_to_string(long state)
        {
            return state == 0 ? "Released" : "Pressed";
        }

        public static string Convert_robot_bumper_state_to_string(long state)
        {
            return state == 0 ? "Released" : "Pressed";
        }

        public static string Convert_robot_lift_state_to_string(long state)
        {
            return state == 0 ? "Down" : "Lifted";
        }

        /// <summary>
        /// A wire state packs one bit per side (0 left, 1 right), set while that side is inside the
        /// wire: 3 is both sides in. The front and rear wires (wire 0 and 1) come in values of their own.
        /// </summary>
        public static string Convert_robot_wire_state_to_string(long state, int side, int wire)
        {
            return (wire == 0 ? "" : "Rear ") + (((state >> side) & 1) == 1 ? "In" : "Out");
        }

        public static string Convert_robot_mow_direction_to_string(long direction)
        {
            return Code_name(direction, "Stop", "CW", "CCW");
        }

        public static string Convert_robot_drive_direction_to_string(long direction)
        {
            return Code_name(direction, "Stop", "Forward", "Backward");
        }

        public static string Convert_robot_charge_source_to_string(long source)
        {
            return Code_name(source, "None", "Base station", "Power supply");
        }

        public static string Convert_robot_wire_signal_type_to_string(long signal_type)
        {
            return Code_name(signal_type, "Standard", "Alternative");
        }

        private static string Code_name(long code, params string[] names)
        {
            return code >= 0 && code < names.Length ? names[code] : "Unknown (" + code + ")";
        }
        #endregion

        #region Versions and names
        /// <summary>
        /// The model id as the robot's firmware reports it.
        /// </summary>
        public static string Convert_robot_software_version_to_string(long model_id)
        {
            return "Model " + model_id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A release id as a version; the prefix is the only letter in it, so a caller may swap it.
        /// </summary>
        public static string Convert_robot_software_release_id_to_string(long id, string prefix)
        {
            return prefix + (id / 100).ToString(CultureInfo.InvariantCulture) + "." + (id % 100).ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A debug type as the screens show it ("Wire signal") to its enum member ("Wire_signal").
        /// </summary>
        public static string Convert_string_to_enum_item(string text)
        {
            return text.Trim().Replace(' ', '_');
        }

        /// <summary>
        /// Pairs two lists by position to the end of the longer one; the shorter is padded with defaults.
        /// </summary>
        public static IEnumerable<R> ZipAll<T1, T2, R>(this IEnumerable<T1> first, IEnumerable<T2> second, Func<T1, T2, R> result_selector)
        {
            using (IEnumerator<T1> first_enumerator = first.GetEnumerator())
            using (IEnumerator<T2> second_enumerator = second.GetEnumerator())
            {
                bool has_first = first_enumerator.MoveNext();
                bool has_second = second_enumerator.MoveNext();
                while (has_first || has_second)
                {
                    yield return result_selector(has_first ? first_enumerator.Current : default(T1), has_second ? second_enumerator.Current : default(T2));
                    has_first = has_first && first_enumerator.MoveNext();
                    has_second = has_second && second_enumerator.MoveNext();
                }
            }
        }
        #endregion
    }
}
