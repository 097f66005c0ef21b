/*
 * Carries the current height and width of eleven tabs as one command parameter.
 * LayoutUpdatedCommandParametersConvertor fills it from a multi-binding, taking a height and then
 * a width for each tab.
 */
namespace ZALVEFEN
{
    public class LayoutUpdatedCommandParameters
    {
        /// <summary>
        /// Each property keeps its default of 0 when the converter received null for that slot, so
        /// 0 can mean either a zero size or a missing value.
        /// </summary>
        public double Tab_information_actual_height { get; set; }
        public double Tab_information_actual_width { get; set; }       
        public double Tab_setting_actual_height { get; set; }
        public double Tab_setting_actual_width { get; set; }
        public double Tab_service_procedure_actual_height { get; set; }
        public double Tab_service_procedure_actual_width { get; set; }
        public double Tab_test_actual_height { get; set; }
        public double Tab_test_actual_width { get; set; }
        public double Tab_system_view_actual_height { get; set; }
        public double Tab_system_view_actual_width { get; set; }
        public double Tab_last_robot_operation_actual_height { get; set; }
        public double Tab_last_robot_operation_actual_width { get; set; }
        public double Tab_operation_log_actual_height { get; set; }
        public double Tab_operation_log_actual_width { get; set; }
        public double Tab_analog_reading_actual_height { get; set; }
        public double Tab_analog_reading_actual_width { get; set; }       
        public double Tab_special_information_actual_height { get; set; }
        public double Tab_special_information_actual_width { get; set; }
        public double Tab_debug_actual_height { get; set; }
        public double Tab_debug_actual_width { get; set; }
        public double Tab_data_history_actual_height { get; set; }
        public double Tab_data_history_actual_width { get; set; }
    }
}
