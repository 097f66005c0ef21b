/*
 * Drives the remote-access screen as one lazily created shared instance. The user fills in the
 * robot serial number and station name, and the start and stop commands pass them to Manager.
 * Remote-access events from the publisher either report settings-download progress or update the
 * session fields and the connection mode. On connect a waiting dialog opens; it closes once, in
 * remote mode, the EEPROM response to a full parameter request arrives. A separate command parses
 * the interval text fields and sends them to Manager as timer, telemetry and connection-check
 * settings.
 */
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using System.Windows;

namespace ZALVEFEN
{
    public class RemoteRobotoolViewModel : ViewModelBase
    {
        private static readonly object lockObj = new object();
        private static volatile RemoteRobotoolViewModel instance;
        public static RemoteRobotoolViewModel Instance
        {

            get
            {
                if (instance == null)
                {
                    // The same double-checked locking as the operation-log screen: lock only while
                    // the instance is missing, then check again inside.
                    lock (RemoteRobotoolViewModel.lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new RemoteRobotoolViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        public RelayCommand Remote_Access_start_command { get; set; }
        public RelayCommand Remote_Access_stop_command { get; set; }

        public RelayCommand Remote_access_change_param_command { get; set; }


        /// <summary>
        /// These backing fields are static, so every instance of this class reads and writes the
        /// same values.
        /// </summary>
        private static string robot_serial_number;
        private static string station_name;
        private static string session_id;
        private static string http_server_type;
        private static string get_configuration_waiting_time;
        private static string http_pull_data_interval;
        private static string telemetry_push_data_interval;
        private static string check_conecction_push_data_interval;
        private static string keep_Alive_push_data_interval;

        public string Robot_serial_number
        {
            get { return robot_serial_number; }
            set
            {
                robot_serial_number = value;
                On_property_changed("Robot_serial_number");
            }
        }
        public string Station_name
        {
            get { return station_name; }
            set
            {
                station_name = value;
                On_property_changed("Station_name");
            }
        }

        public string Session_id
        {
            get { return session_id; }
            set
            {
                session_id = value;
                On_property_changed("Session_id");
            }
        }

        public string Http_server_type
        {
            get { return http_server_type; }
            set
            {
                http_server_type = value;
                On_property_changed("Http_server_type");
            }
        }

        public string Get_configuration_waiting_time
        {
            get { return get_configuration_waiting_time; }
            set
            {
                get_configuration_waiting_time = value;
                On_property_changed("Get_configuration_waiting_time");
            }
        }

        public string Http_pull_data_interval
        {
            get { return http_pull_data_interval; }
            set
            {
                http_pull_data_interval = value;
                On_property_changed("Http_pull_data_interval");
            }
        }

        public string Telemetry_push_data_interval
        {
            get { return telemetry_push_data_interval; }
            set
            {
                telemetry_push_data_interval = value;
                On_property_changed("Telemetry_push_data_interval");
            }
        }
        
        public string Check_conecction_push_data_interval
        {
            get { return check_conecction_push_data_interval; }
            set
            {
                check_conecction_push_data_interval = value;
                On_property_changed("Check_conecction_push_data_interval");
            }
        }

        public string Keep_Alive_push_data_interval
        {
            get { return keep_Alive_push_data_interval; }
            set
            {
                keep_Alive_push_data_interval = value;
                On_property_changed("Keep_Alive_push_data_interval");
            }
        }

        public RemoteRobotoolViewModel()
        {
            Publisher.Instance.Raise_custom_event += Process_event_core;

            Remote_Access_start_command = new RelayCommand(Remote_Access_start);
            Remote_Access_stop_command = new RelayCommand(Remote_Access_stop);
            Remote_access_change_param_command = new RelayCommand(Remote_access_change_param);

            // The defaults are text so they bind to input fields; they are parsed only when
            // Remote_access_change_param runs.
            this.Robot_serial_number = "";
            this.Station_name = "";
            this.Http_server_type = "2";
            this.Get_configuration_waiting_time = "150";
            this.Http_pull_data_interval = "100";
            this.Telemetry_push_data_interval = "200";
            this.Check_conecction_push_data_interval = "3000";
            this.Keep_Alive_push_data_interval = "10000";
        }
        /// <summary>
        /// Dispatches on the runtime type; events of other types are ignored.
        /// </summary>
        void Process_event_core(object sender, BaseEventArgs event_to_process)
            {
            if (event_to_process is RemoteAccessEvent)
                Handle_remote_access_event(event_to_process as RemoteAccessEvent);
            if (event_to_process is EepromParametersResponseEvent)
                Handle_eeprom_parameters_response_event(event_to_process as EepromParametersResponseEvent);
        }
        async void Handle_remote_access_event(RemoteAccessEvent remote_access_event)
        {
            if (remote_access_event.Is_update_setting_process)
            {
                // Progress as a percentage: index 3 of count 12 gives (3 / 12) * 100 = 25. The cast
                // to double prevents integer division, which would give 0 for any index below the
                // count.
                double state = ((double)remote_access_event.Recived_eeprom_index / remote_access_event.Eeprom_count) * 100;
                Update_process_dialog(GlobalVariables.ProcesState.Processing, state, "Wait For robot setting", remote_access_event.User_message, false);
                // Progress events end here and leave the session fields and the mode unchanged.
                return;
            }

            Robot_serial_number = remote_access_event.Robot_serial_number;
            Station_name = remote_access_event.Station_name;
            // Concatenating with an empty string turns the id into text; a null id becomes an
            // empty string.
            Session_id = "" + remote_access_event.Session_id;

            if (remote_access_event.Is_connected)
            {
                Ftp_Connection_background = "#FF4D4D4D";
                Remote_access_mode = true;

                Update_message_dialog("Remote access connection", "Wait for robot setting");
                // Opens the progress dialog at 0; the progress events above then update it while
                // the settings arrive.
                Update_process_dialog(GlobalVariables.ProcesState.Processing, 0, "Wait For robot setting", null, true);
            }
            else
                Remote_access_mode = false;

        }
        void Handle_eeprom_parameters_response_event(EepromParametersResponseEvent eeprom_parameter_response_event)
        {
            // Closes the waiting dialogs only in remote mode, for a response to a full parameter
            // request with Get_settings_init false. Any other parameter response leaves them open.
            if (Remote_access_mode && eeprom_parameter_response_event.All_params_requested && (!eeprom_parameter_response_event.Get_settings_init))
            {
                Update_process_dialog(GlobalVariables.ProcesState.Finished);
                Close_message_dialog();
            }

        }
        private void Remote_Access_start()
        {
            Manager.Remote_access(true, this.Robot_serial_number, this.Station_name);
        }
        private void Remote_Access_stop()
        {
            Manager.Remote_access(false, this.Robot_serial_number, this.Station_name);
            // The mode is cleared right away, without waiting for a disconnect event.
            Remote_access_mode = false;
        }

        private async void Remote_access_change_param()
        {
            // Each field must hold integer text for int.Parse, so nothing is sent until all of
            // them do.
            if (!System.Array.TrueForAll(new[] { this.Http_server_type, this.Get_configuration_waiting_time, this.Http_pull_data_interval, this.Telemetry_push_data_interval, this.Check_conecction_push_data_interval }, value => int.TryParse(value, out int number)))
            {
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Remote access", "Enter a valid value");
                return;
            }
            Manager.Set_incoming_timer_interval(int.Parse(this.Http_server_type), int.Parse(this.Get_configuration_waiting_time), int.Parse(this.Http_pull_data_interval));
            // Telemetry and connection checking are always switched on here; only their intervals
            // come from the fields.
            Manager.Robot_enable_telemetry(true, int.Parse(this.Telemetry_push_data_interval));
            Manager.Robot_check_connection(true, int.Parse(this.Check_conecction_push_data_interval));
        }

    }
}
