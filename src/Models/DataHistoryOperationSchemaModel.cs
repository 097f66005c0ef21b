/*
 * Holds a flat set of bindable display values: two Visibility values and many strings, which the
 * names group into charging, mowing and go-to-base sections. Each property has a private field and
 * a public property whose setter stores the value and then calls On_property_changed with the
 * property's own name. No member reads or changes another, so the values are independent and can
 * be set in any order. Every value arrives already formatted, because the class does no parsing,
 * conversion or validation.
 */
using System.Windows;

namespace ZALVEFEN.Models
{
    /// <summary>
    /// Derives from ViewModelBase for On_property_changed. Nothing here is computed, so a bound
    /// view gets exactly the strings a caller assigns.
    /// </summary>
    public class DataHistoryOperationSchemaModel : ViewModelBase
    {
        /// <summary>
        /// Visibility is a WPF enum whose default value is Visible, so the identifier counts as
        /// visible until a caller sets this field to Collapsed or Hidden.
        /// </summary>
        private Visibility operation_id_visibility;

        public Visibility Operation_id_visibility
        {
            get { return operation_id_visibility; }
            // The setter has no equality check, so assigning the same value again still calls
            // On_property_changed.
            set { operation_id_visibility = value; On_property_changed("Operation_id_visibility"); }
        }

        /// <summary>
        /// Like the identifier's visibility, this starts as Visible until a caller assigns another
        /// value.
        /// </summary>
        private Visibility top_icon_visibility;

        public Visibility Top_icon_visibility
        {
            get { return top_icon_visibility; }
            set { top_icon_visibility = value; On_property_changed("Top_icon_visibility"); }
        }

        /// <summary>
        /// Kept as a string, so any identifier format passes through untouched, and a null is
        /// stored as is.
        /// </summary>
        private string operation_id;

        public string Operation_id
        {
            get { return operation_id; }
            // The literal passed to On_property_changed is the property's own name, and no
            // compiler check links the two. Keep them identical when renaming this or any other
            // property here.
            set { operation_id = value; On_property_changed("Operation_id"); }
        }

        /// <summary>
        /// Holds a path or key string only. Nothing checks that it names an existing image.
        /// </summary>
        private string operation_status_icon;

        public string Operation_status_icon
        {
            get { return operation_status_icon; }
            set { operation_status_icon = value; On_property_changed("Operation_status_icon"); }
        }

        /// <summary>
        /// Start time, date and day are three separate strings that nothing keeps consistent, so a
        /// caller updating the charging start must set all three.
        /// </summary>
        private string charging_start_time;

        public string Charging_start_time
        {
            get { return charging_start_time; }
            set { charging_start_time = value; On_property_changed("Charging_start_time"); }
        }

        private string charging_start_date;

        public string Charging_start_date
        {
            get { return charging_start_date; }
            set { charging_start_date = value; On_property_changed("Charging_start_date"); }
        }

        private string charging_start_day;

        public string Charging_start_day
        {
            get { return charging_start_day; }
            set { charging_start_day = value; On_property_changed("Charging_start_day"); }
        }

        /// <summary>
        /// Each battery capacity has its own image-path property. Setting a capacity doesn't touch
        /// its image, so both must be assigned together.
        /// </summary>
        private string charging_start_battery_capacity;

        public string Charging_start_battery_capacity
        {
            get { return charging_start_battery_capacity; }
            set { charging_start_battery_capacity = value; On_property_changed("Charging_start_battery_capacity"); }
        }

        private string charging_start_battery_capacity_image_path;

        public string Charging_start_battery_capacity_image_path
        {
            get { return charging_start_battery_capacity_image_path; }
            set { charging_start_battery_capacity_image_path = value; On_property_changed("Charging_start_battery_capacity_image_path"); }
        }

        /// <summary>
        /// The arrow has an image path but no text value of its own.
        /// </summary>
        private string charging_arrow_image_path;

        public string Charging_arrow_image_path
        {
            get { return charging_arrow_image_path; }
            set { charging_arrow_image_path = value; On_property_changed("Charging_arrow_image_path"); }
        }

        private string charging_end_battery_capacity;

        public string Charging_end_battery_capacity
        {
            get { return charging_end_battery_capacity; }
            set { charging_end_battery_capacity = value; On_property_changed("Charging_end_battery_capacity"); }
        }

        private string charging_end_battery_capacity_image_path;

        public string Charging_end_battery_capacity_image_path
        {
            get { return charging_end_battery_capacity_image_path; }
            set { charging_end_battery_capacity_image_path = value; On_property_changed("Charging_end_battery_capacity_image_path"); }
        }

        /// <summary>
        /// The duration is stored, not derived from the start and end times, so it can disagree
        /// with them unless the caller computes it from the same data.
        /// </summary>
        private string charging_duration;

        public string Charging_duration
        {
            get { return charging_duration; }
            set { charging_duration = value; On_property_changed("Charging_duration"); }
        }

        private string charging_duration_image_path;

        public string Charging_duration_image_path
        {
            get { return charging_duration_image_path; }
            set { charging_duration_image_path = value; On_property_changed("Charging_duration_image_path"); }
        }

        /// <summary>
        /// As with the capacities, the current value and its image path are separate and must be
        /// set together.
        /// </summary>
        private string charging_current;

        public string Charging_current
        {
            get { return charging_current; }
            set { charging_current = value; On_property_changed("Charging_current"); }
        }

        private string charging_current_image_path;

        public string Charging_current_image_path
        {
            get { return charging_current_image_path; }
            set { charging_current_image_path = value; On_property_changed("Charging_current_image_path"); }
        }

        /// <summary>
        /// The end has a time and a date but, unlike the start, no day property.
        /// </summary>
        private string charging_end_time;

        public string Charging_end_time
        {
            get { return charging_end_time; }
            set { charging_end_time = value; On_property_changed("Charging_end_time"); }
        }

        private string charging_end_date;

        public string Charging_end_date
        {
            get { return charging_end_date; }
            set { charging_end_date = value; On_property_changed("Charging_end_date"); }
        }

        private string charging_end_image_path;

        public string Charging_end_image_path
        {
            get { return charging_end_image_path; }
            set { charging_end_image_path = value; On_property_changed("Charging_end_image_path"); }
        }

        /// <summary>
        /// The tooltip is a separate string from Charging_end_image_path, and setting one leaves
        /// the other as it was.
        /// </summary>
        private string charging_end_state_tooltip;

        public string Charging_end_state_tooltip
        {
            get { return charging_end_state_tooltip; }
            set { charging_end_state_tooltip = value; On_property_changed("Charging_end_state_tooltip"); }
        }

        /// <summary>
        /// No_depate_stop_image_path and No_depate_stop_reason are independent of
        /// Depate_image_path, Depate_icon_tooltip and No_depate_reason below, and each is set on
        /// its own.
        /// </summary>
        private string no_depate_stop_image_path;

        public string No_depate_stop_image_path
        {
            get { return no_depate_stop_image_path; }
            set { no_depate_stop_image_path = value; On_property_changed("No_depate_stop_image_path"); }
        }

        private string no_depate_stop_reason;

        public string No_depate_stop_reason
        {
            get { return no_depate_stop_reason; }
            set { no_depate_stop_reason = value; On_property_changed("No_depate_stop_reason"); }
        }

        private string depate_image_path;

        public string Depate_image_path
        {
            get { return depate_image_path; }
            set { depate_image_path = value; On_property_changed("Depate_image_path"); }
        }

        private string depate_icon_tooltip;

        public string Depate_icon_tooltip
        {
            get { return depate_icon_tooltip; }
            set { depate_icon_tooltip = value; On_property_changed("Depate_icon_tooltip"); }
        }

        private string no_depate_reason;

        public string No_depate_reason
        {
            get { return no_depate_reason; }
            set { no_depate_reason = value; On_property_changed("No_depate_reason"); }
        }

        /// <summary>
        /// The mowing start repeats the charging start's three strings for time, date and day,
        /// which again must be set together.
        /// </summary>
        private string mowing_start_time;

        public string Mowing_start_time
        {
            get { return mowing_start_time; }
            set { mowing_start_time = value; On_property_changed("Mowing_start_time"); }
        }

        private string mowing_start_date;

        public string Mowing_start_date
        {
            get { return mowing_start_date; }
            set { mowing_start_date = value; On_property_changed("Mowing_start_date"); }
        }

        private string mowing_start_day;

        public string Mowing_start_day
        {
            get { return mowing_start_day; }
            set { mowing_start_day = value; On_property_changed("Mowing_start_day"); }
        }

        /// <summary>
        /// Start mode, scan mode and start zone each have two path properties, one for the icon and
        /// one for its tooltip image, and each must be assigned separately.
        /// </summary>
        private string operation_start_mode_image_path;

        public string Operation_start_mode_image_path
        {
            get { return operation_start_mode_image_path; }
            set { operation_start_mode_image_path = value; On_property_changed("Operation_start_mode_image_path"); }
        }

        private string operation_start_mode_tooltip_image_path;

        public string Operation_start_mode_tooltip_image_path
        {
            get { return operation_start_mode_tooltip_image_path; }
            set { operation_start_mode_tooltip_image_path = value; On_property_changed("Operation_start_mode_tooltip_image_path"); }
        }

        private string operation_scan_mode_image_path;

        public string Operation_scan_mode_image_path
        {
            get { return operation_scan_mode_image_path; }
            set { operation_scan_mode_image_path = value; On_property_changed("Operation_scan_mode_image_path"); }
        }

        private string operation_scan_mode_tooltip_image_path;

        public string Operation_scan_mode_tooltip_image_path
        {
            get { return operation_scan_mode_tooltip_image_path; }
            set { operation_scan_mode_tooltip_image_path = value; On_property_changed("Operation_scan_mode_tooltip_image_path"); }
        }

        private string operation_start_zone_image_path;

        public string Operation_start_zone_image_path
        {
            get { return operation_start_zone_image_path; }
            set { operation_start_zone_image_path = value; On_property_changed("Operation_start_zone_image_path"); }
        }

        private string operation_start_zone_tooltip_image_path;

        public string Operation_start_zone_tooltip_image_path
        {
            get { return operation_start_zone_tooltip_image_path; }
            set { operation_start_zone_tooltip_image_path = value; On_property_changed("Operation_start_zone_tooltip_image_path"); }
        }

        /// <summary>
        /// Like Charging_duration, this value is stored and not computed from Mowing_start_time and
        /// Operation_end_time.
        /// </summary>
        private string operation_duration;

        public string Operation_duration
        {
            get { return operation_duration; }
            set { operation_duration = value; On_property_changed("Operation_duration"); }
        }

        private string operation_time_image_path;

        public string Operation_time_image_path
        {
            get { return operation_time_image_path; }
            set { operation_time_image_path = value; On_property_changed("Operation_time_image_path"); }
        }

        private string operation_current;

        public string Operation_current
        {
            get { return operation_current; }
            set { operation_current = value; On_property_changed("Operation_current"); }
        }

        private string operation_current_image_path;

        public string Operation_current_image_path
        {
            get { return operation_current_image_path; }
            set { operation_current_image_path = value; On_property_changed("Operation_current_image_path"); }
        }

        /// <summary>
        /// Bindings must use this property name exactly as spelled here.
        /// </summary>
        private string operation_stop_durring_mowing_image_path;

        public string Operation_stop_durring_mowing_image_path
        {
            get { return operation_stop_durring_mowing_image_path; }
            set { operation_stop_durring_mowing_image_path = value; On_property_changed("Operation_stop_durring_mowing_image_path"); }
        }

        /// <summary>
        /// Only a time is kept for the operation end, with no date or day.
        /// </summary>
        private string operation_end_time;

        public string Operation_end_time
        {
            get { return operation_end_time; }
            set { operation_end_time = value; On_property_changed("Operation_end_time"); }
        }

        /// <summary>
        /// Go_to_base_reason and Go_to_base_stop_reason are two unrelated fields, so setting one
        /// never fills the other.
        /// </summary>
        private string go_to_base_reason;

        public string Go_to_base_reason
        {
            get { return go_to_base_reason; }
            set { go_to_base_reason = value; On_property_changed("Go_to_base_reason"); }
        }

        /// <summary>
        /// The go-to-base start again uses three separate strings for time, date and day.
        /// </summary>
        private string go_to_base_start_time;

        public string Go_to_base_start_time
        {
            get { return go_to_base_start_time; }
            set { go_to_base_start_time = value; On_property_changed("Go_to_base_start_time"); }
        }

        private string go_to_base_start_date;

        public string Go_to_base_start_date
        {
            get { return go_to_base_start_date; }
            set { go_to_base_start_date = value; On_property_changed("Go_to_base_start_date"); }
        }

        private string go_to_base_start_day;

        public string Go_to_base_start_day
        {
            get { return go_to_base_start_day; }
            set { go_to_base_start_day = value; On_property_changed("Go_to_base_start_day"); }
        }

        /// <summary>
        /// Wire distance has only an image path and no text value in this class.
        /// </summary>
        private string go_to_base_wire_distance_image_path;

        public string Go_to_base_wire_distance_image_path
        {
            get { return go_to_base_wire_distance_image_path; }
            set { go_to_base_wire_distance_image_path = value; On_property_changed("Go_to_base_wire_distance_image_path"); }
        }

        /// <summary>
        /// The on/off state is a string, not a bool, and the image path beside it has to be set to
        /// match it by the caller.
        /// </summary>
        private string perimeter_islands_on_off_image_path;

        public string Perimeter_islands_on_off_image_path
        {
            get { return perimeter_islands_on_off_image_path; }
            set { perimeter_islands_on_off_image_path = value; On_property_changed("Perimeter_islands_on_off_image_path"); }
        }

        private string perimeter_islands_on_off;

        public string Perimeter_islands_on_off
        {
            get { return perimeter_islands_on_off; }
            set { perimeter_islands_on_off = value; On_property_changed("Perimeter_islands_on_off"); }
        }

        private string go_to_base_laps_image_path;

        public string Go_to_base_laps_image_path
        {
            get { return go_to_base_laps_image_path; }
            set { go_to_base_laps_image_path = value; On_property_changed("Go_to_base_laps_image_path"); }
        }

        /// <summary>
        /// Laps are a preformatted string, so no numeric range is enforced.
        /// </summary>
        private string go_to_base_laps;

        public string Go_to_base_laps
        {
            get { return go_to_base_laps; }
            set { go_to_base_laps = value; On_property_changed("Go_to_base_laps"); }
        }

        /// <summary>
        /// The go-to-base duration is stored as given, with no link to the start and end time
        /// fields.
        /// </summary>
        private string go_to_base_duration;

        public string Go_to_base_duration
        {
            get { return go_to_base_duration; }
            set { go_to_base_duration = value; On_property_changed("Go_to_base_duration"); }
        }

        private string go_to_base_duration_image_path;

        public string Go_to_base_duration_image_path
        {
            get { return go_to_base_duration_image_path; }
            set { go_to_base_duration_image_path = value; On_property_changed("Go_to_base_duration_image_path"); }
        }

        private string go_to_base_end_time;

        public string Go_to_base_end_time
        {
            get { return go_to_base_end_time; }
            set { go_to_base_end_time = value; On_property_changed("Go_to_base_end_time"); }
        }

        /// <summary>
        /// The end of the operation is shown by an image path only.
        /// </summary>
        private string end_operation_image_path;

        public string End_operation_image_path
        {
            get { return end_operation_image_path; }
            set { end_operation_image_path = value; On_property_changed("End_operation_image_path"); }
        }

        /// <summary>
        /// A stop reason for the go-to-base phase, kept apart from Go_to_base_reason.
        /// </summary>
        private string go_to_base_stop_reason;

        public string Go_to_base_stop_reason
        {
            get { return go_to_base_stop_reason; }
            set { go_to_base_stop_reason = value; On_property_changed("Go_to_base_stop_reason"); }
        }
    }
}
