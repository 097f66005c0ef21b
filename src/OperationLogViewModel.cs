/*
 * Holds the state behind the operation-log screen as one lazily created shared instance. The
 * constructor subscribes to the publisher's custom events. It starts with the waiting-for-settings
 * panel shown and both log tables hidden. When an EEPROM parameter response reports that all
 * parameters came back, the log panel is shown and the log data is requested from Manager. The
 * OperationLogResponseEvent that follows fills and reveals each table it carries and sizes that
 * table's columns. The two erase commands call Manager only after the user confirms in a yes/no
 * dialog.
 */
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    /// <summary>
    /// The view binds to the properties below. Every setter raises a change notification under the
    /// property's own name, so the bindings refresh after each assignment.
    /// </summary>
    public class OperationLogViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();
        /// <summary>
        /// Marked volatile so that a thread reading the field outside the lock sees a fully
        /// assigned instance.
        /// </summary>
        private static volatile OperationLogViewModel instance;
        public static OperationLogViewModel Instance
        {

            // The outer null check skips the lock once the instance exists. The inner check,
            // inside the lock, stops two threads that both saw null from each building an
            // instance.
            get
            {
                if (instance == null)
                {
                    lock (OperationLogViewModel.lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new OperationLogViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        public RelayCommand Erase_events_data_command { get; set; }
        public RelayCommand Erase_battery_data_command { get; set; }

        private DataTable operation_events_log_table;
        private DataTable battery_run_time_log_table;

        public DataTable Operation_events_log_table
        {
            get { return operation_events_log_table; }
            // A null assignment is ignored: the table keeps its last data and no change is raised.
            // For this reason the response handler hides a missing table through its visibility
            // instead of clearing it.
            set
            {
                if (value != null)
                {
                    operation_events_log_table = value;
                    On_property_changed("Operation_events_log_table");
                }
            }
        }
        public DataTable Battery_run_time_log_table
        {
            get { return battery_run_time_log_table; }
            // Same null rule as the operations table: null leaves the previous table and raises
            // nothing.
            set
            {
                if (value != null)
                {
                    battery_run_time_log_table = value;
                    On_property_changed("Battery_run_time_log_table");
                }
            }
        }

        /// <summary>
        /// Total width shared evenly among a table's columns, using integer division. With 5
        /// columns each column gets 1125 / 5 = 225; with 4 columns each gets 281 and the remainder
        /// is dropped.
        /// </summary>
        public const int MAX_SCREEN_WIDTH = 1125;
        private Visibility operation_events_log_visibility;
        private Visibility battery_run_time_log_visibility;
        private Visibility table_visibility;
        public Visibility Operation_events_log_visibility
        {
            get { return operation_events_log_visibility; }
            set
            {
                operation_events_log_visibility = value;
                On_property_changed("Operation_events_log_visibility");
            }
        }
        public Visibility Battery_run_time_log_visibility
        {
            get { return battery_run_time_log_visibility; }
            set
            {
                battery_run_time_log_visibility = value;
                On_property_changed("Battery_run_time_log_visibility");
            }
        }
        public Visibility Table_visibility
        {
            get { return table_visibility; }
            set
            {
                table_visibility = value;
                On_property_changed("Table_visibility");
            }
        }

        private CultureInfo time_format;
        private int column_operations_max_width;
        private int column_battery_max_width;
        public CultureInfo Time_format
        {
            get { return time_format; }
            set
            {
                time_format = value;
                On_property_changed("Time_format");
            }
        }
        public int Column_operations_max_width
        {
            get { return column_operations_max_width; }
            set
            {
                column_operations_max_width = value;
                On_property_changed("Column_operations_max_width");
            }
        }
        public int Column_battery_max_width
        {
            get { return column_battery_max_width; }
            set
            {
                column_battery_max_width = value;
                On_property_changed("Column_battery_max_width");
            }
        }

        private Visibility waiting_for_settings_visibility;
        private Visibility operation_log_visibility;
        public Visibility Waiting_for_settings_visibility
        {
            get { return waiting_for_settings_visibility; }
            set
            {
                waiting_for_settings_visibility = value;
                On_property_changed("Waiting_for_settings_visibility");
            }
        }
        public Visibility Operation_log_visibility
        {
            get { return operation_log_visibility; }
            set
            {
                operation_log_visibility = value;
                On_property_changed("Operation_log_visibility");
            }
        }

        /// <summary>
        /// True when the last log response held at least one table. Once true, any later parameter
        /// response may refresh the screen, not only a response to a full parameter request.
        /// </summary>
        private bool Operation_log_data_exist;

        public OperationLogViewModel()
        {
            // Every published event reaches Process_event_core, which picks out the two types this
            // screen handles.
            Publisher.Instance.Raise_custom_event += Process_event_core;

            this.Battery_run_time_log_visibility = Visibility.Collapsed;
            this.Operation_events_log_visibility = Visibility.Collapsed;
            this.Waiting_for_settings_visibility = Visibility.Visible;
            this.Operation_log_visibility = Visibility.Collapsed;

            this.Operation_log_data_exist = false;

            Erase_events_data_command = new RelayCommand(Erase_events_data);
            Erase_battery_data_command = new RelayCommand(Erase_battery_data);
        }
        void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            // Dispatches on the runtime type; an event of any other type is ignored.
            if (event_to_process is OperationLogResponseEvent)
                Handle_operation_log_response_event(event_to_process as OperationLogResponseEvent);
            if (event_to_process is EepromParametersResponseEvent)
                Handle_eeprom_parameters_response_event(event_to_process as EepromParametersResponseEvent);
        }
        void Handle_eeprom_parameters_response_event(EepromParametersResponseEvent eeprom_parameter_response_event)
        {
            // This reduces to All_params_requested || Operation_log_data_exist. Before any table
            // has been shown, only a response to a full parameter request counts: a response with
            // All_params_requested false and no data leaves the screen untouched. After a table
            // exists, any parameter response is evaluated.
            if ((!Operation_log_data_exist && eeprom_parameter_response_event.All_params_requested) || Operation_log_data_exist)
            {
                // A null All_params_returned counts as not returned, so the waiting panel comes
                // back and the log panel hides.
                if (eeprom_parameter_response_event.All_params_returned.HasValue && eeprom_parameter_response_event.All_params_returned.Value)
                {
                    this.Operation_log_visibility  = Visibility.Visible;
                    this.Waiting_for_settings_visibility = Visibility.Collapsed;
                    // The reply to this request comes back as an OperationLogResponseEvent,
                    // through Process_event_core, to Handle_operation_log_response_event.
                    Manager.Get_operation_log_data();
                }
                else
                {
                    this.Waiting_for_settings_visibility = Visibility.Visible;
                    this.Operation_log_visibility = Visibility.Collapsed;
                }
            }
        }
        void Handle_operation_log_response_event(OperationLogResponseEvent operation_log_response_event)
        {
            // Reset first so the flag ends true only if this response carries at least one table.
            this.Operation_log_data_exist = false;

            if (operation_log_response_event.Operation_events_log_table != null)
            {
                this.Operation_events_log_table = operation_log_response_event.Operation_events_log_table;
                // The width is computed from the table just stored, so it always matches the
                // current column count.
                this.Column_operations_max_width = MAX_SCREEN_WIDTH / this.Operation_events_log_table.Columns.Count;
                this.Operation_events_log_visibility = Visibility.Visible;
                this.Operation_log_data_exist = true;
            }
            else
                this.Operation_events_log_visibility = Visibility.Collapsed;

            if (operation_log_response_event.Battery_run_time_log_table != null)
            {
                this.Operation_log_data_exist = true; 
                this.Battery_run_time_log_visibility = Visibility.Visible;
                this.Battery_run_time_log_table = operation_log_response_event.Battery_run_time_log_table;
                this.Column_battery_max_width = MAX_SCREEN_WIDTH / this.Battery_run_time_log_table.Columns.Count;
            }
            else
                this.Battery_run_time_log_visibility = Visibility.Collapsed;
        }

        async void Erase_events_data()
        {
           // Awaiting the dialog keeps the UI running while the user decides. Only the Yes value
           // starts the erase; any other answer does nothing.
           var dialog_result = await Open_message_dialog(GuiVariables.DialogType.Yes_no, "Erase operations events data", "Are you sure you want to erase Operations Events Log?");

            if(dialog_result == GlobalVariables.DialogsUserButton.Yes)
                Manager.Erase_operation_log_data();
        }
        async void Erase_battery_data()
        {
            // Same confirm-then-erase flow, applied to the battery run-time log.
            var dialog_result = await Open_message_dialog(GuiVariables.DialogType.Yes_no, "Erase battery run time data", "Are you sure you want to erase Battery Run Time Log?");

            if (dialog_result == GlobalVariables.DialogsUserButton.Yes)
                Manager.Erase_battery_run_time_log_data();
        }
    }
}
