/*
 * Keeps the configuration panel's robot identity and version fields in step with server events.
 * The constructor hooks Process_event_core to the publisher, which routes four event types.
 * Telemetry fills model, software, hardware, coprocessor and robot clock values, and EEPROM string
 * responses fill the serial numbers and mainboard version. Connected-robot changes choose the
 * background image and show or hide the coprocessor and clock rows, while robot configuration
 * events show the wire signal type when the configuration number is high enough for the robot
 * type. Each setter raises On_property_changed, and a double-click command toggles the border
 * height.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Server;
using static ZALVEFEN.GuiVariables;
using Server.Events;
using static Server.GlobalVariables;
using static Server.GlobalFunctions;
using static Server.Manager;
using static Server.Publisher;

namespace ZALVEFEN
{
    /// <summary>
    /// View model of the configuration view. A single shared instance is updated from the server's telemetry,
    /// EEPROM string, connected robot and robot configuration events and exposes the robot identity and version data
    /// to the view through bindable properties.
    /// </summary>
    /// <remarks>
    /// Notes:
    ///  * Public properties of this class are accessible C# and thru WPF binding.
    ///  * On_property_changed() method will trigger a change on the property of the View that it is bound to.
    /// </remarks>
    public class ConfigurationViewViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first access to Instance. It is volatile so that a reader outside the
        /// lock sees it only after construction has completed.
        /// </summary>
        static volatile ConfigurationViewViewModel instance;
        private static readonly object lockObj = new object();

        /// <summary>
        /// Double-checked locking: the second null test inside the lock keeps two racing first
        /// callers from both running the constructor, which would subscribe two handlers to the
        /// publisher.
        /// </summary>
        public static ConfigurationViewViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new ConfigurationViewViewModel();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Runs Border_resize on a double-click of the border; the parameter passed in is ignored.
        /// </summary>
        public RelayCommand<object> Border_double_click_command { get; set; }

        private string configuration_border_height;
        /// <summary>
        /// A null backing value reads as "Auto". Border_resize compares this backing field, which
        /// the constructor sets to "Auto".
        /// </summary>
        public string Configuration_border_height
        {
            get
            {
                if (configuration_border_height == null) return "Auto"; else return configuration_border_height;
            }
            set
            {
                configuration_border_height = value;
                On_property_changed(nameof(Configuration_border_height));
            }
        }

        private ComponentState state;
        public ComponentState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                On_property_changed(nameof(State));
            }
        }


        private string robot_serial_number;
        /// <summary>
        /// String setters in this class store null but skip the change notification for it, so a
        /// bound control keeps its last text when null is assigned.
        /// </summary>
        public string Robot_serial_number
        {
            get
            {
                return robot_serial_number;
            }
            set
            {
                robot_serial_number = value;
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Robot_serial_number));
            }
        }

        private string mainboard_serial_number;
        public string Mainboard_serial_number
        {
            get
            {
                return mainboard_serial_number;
            }
            set
            {
                mainboard_serial_number = value;

                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Mainboard_serial_number));
            }
        }

        private string mainboard_version;
        public string Mainboard_version
        {
            get
            {
                return mainboard_version;
            }
            set
            {
                mainboard_version = value;
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Mainboard_version));
            }
        }

        private string model;
        public string Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Model));
            }
        }

        private string software_id;
        public string Software_id
        {
            get
            {
                return software_id;
            }
            set
            {
                software_id = value;

                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Software_id));
            }
        }

        private string software_test_version;
        public string Software_test_version
        {
            get
            {
                return software_test_version;
            }
            set
            {
                software_test_version = value;
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Software_test_version));
            }
        }

        private string hardware_version;
        public string Hardware_version
        {
            get
            {
                return hardware_version;
            }
            set
            {
                hardware_version = value;

                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Hardware_version));
            }
        }

        private string robot_date_time;
        public string Robot_date_time
        {
            get
            {
                return robot_date_time;
            }
            set
            {
                robot_date_time = value;
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Robot_date_time));
            }
        }

        private string robot_configuration;
        public string Robot_configuration
        {
            get
            {
                return robot_configuration;
            }
            set
            {
                robot_configuration = value;
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Robot_configuration));
            }
        }

        private string copro_Software_id;
        public string Copro_Software_id
        {
            get
            {
                return copro_Software_id;
            }
            set
            {
                copro_Software_id = value;
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Copro_Software_id));
            }
        }

        private string copro_Software_test_version;
        public string Copro_Software_test_version
        {
            get
            {
                return copro_Software_test_version;
            }
            set
            {
                copro_Software_test_version = value;
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Copro_Software_test_version));
            }
        }

        private string wire_signal_type;
        public string Wire_signal_type
        {
            get
            {
                return wire_signal_type;
            }
            set
            {
                wire_signal_type = value;
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Wire_signal_type));
            }
        }

        /// <summary>
        /// Starts Collapsed from the constructor and becomes Visible only in the robot
        /// configuration handler; nothing in this class sets it back to Collapsed.
        /// </summary>
        private Visibility wire_signal_type_visibility;
        public Visibility Wire_signal_type_visibility
        {
            get
            {
                return wire_signal_type_visibility;
            }
            set
            {
                wire_signal_type_visibility = value;
                On_property_changed(nameof(Wire_signal_type_visibility));
            }
        }

        private Visibility robot_date_time_visibility;
        public Visibility Robot_date_time_visibility
        {
            get
            {
                return robot_date_time_visibility;
            }
            set
            {
                robot_date_time_visibility = value;
                On_property_changed(nameof(Robot_date_time_visibility));
            }
        }

        /// <summary>
        /// This field and the robot date-time visibility are set together by the connected-robot
        /// handler: Visible for RX and RK, Collapsed for RS and RC.
        /// </summary>
        private Visibility copro_data_visibility;
        public Visibility Copro_data_visibility
        {
            get
            {
                return copro_data_visibility;
            }
            set
            {
                copro_data_visibility = value;
                On_property_changed(nameof(Copro_data_visibility));
            }
        }

        private string background_image_path;
        public string Background_image_path
        {
            get
            {
                return background_image_path;
            }
            set
            {
                background_image_path = value;

                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Background_image_path));
            }
        }


        /// <summary>
        /// These backing fields are static and shared by every instance's Grid_default_background_*
        /// properties. A setter on one instance changes the value that all instances see but
        /// notifies only that instance's bindings.
        /// </summary>
        private static AlignmentX grid_default_background_image_alignment_x;
        public AlignmentX Grid_default_background_image_alignment_x
        {
            get
            {
                return grid_default_background_image_alignment_x;
            }
            set
            {
                grid_default_background_image_alignment_x = value;
                On_property_changed(nameof(Grid_default_background_image_alignment_x));
            }
        }

        private static AlignmentY grid_default_background_image_alignment_y;
        public AlignmentY Grid_default_background_image_alignment_y
        {
            get
            {
                return grid_default_background_image_alignment_y;
            }
            set
            {
                grid_default_background_image_alignment_y = value;
                On_property_changed(nameof(Grid_default_background_image_alignment_y));
            }
        }

        private static Stretch grid_default_background_image_stretch;
        public Stretch Grid_default_background_image_stretch
        {
            get
            {
                return grid_default_background_image_stretch;
            }
            set
            {
                grid_default_background_image_stretch = value;
                On_property_changed(nameof(Grid_default_background_image_stretch));
            }
        }

        private static TileMode grid_default_background_tile_mode;
        public TileMode Grid_default_background_image_tile_mode
        {
            get
            {
                return grid_default_background_tile_mode;
            }
            set
            {
                grid_default_background_tile_mode = value;
                On_property_changed(nameof(Grid_default_background_image_tile_mode));
            }
        }

        private static double grid_default_background_opacity;
        public double Grid_default_background_image_opacity
        {
            get
            {
                return grid_default_background_opacity;
            }
            set
            {
                grid_default_background_opacity = value;
                On_property_changed(nameof(Grid_default_background_image_opacity));
            }
        }

        /// <summary>
        /// Sets the defaults through the setters, so each one raises a notification. The wire,
        /// clock and coprocessor rows start hidden, and the image matches the RS case of the robot
        /// change handler.
        /// </summary>
        public ConfigurationViewViewModel() : base()
        {
            // From this point, every event the publisher raises reaches Process_event_core on this
            // instance.
            Publisher.Instance.Raise_custom_event += this.Process_event_core;
            Border_double_click_command = new RelayCommand<object>(Border_resize, false);
            Background_image_path = "/SystemView Background/RS Configuration.png";
            State = ComponentState.Disable;

            Grid_default_background_image_alignment_x = AlignmentX.Left;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            Grid_default_background_image_opacity = 0;
            Configuration_border_height = "Auto";

            Wire_signal_type_visibility = Visibility.Collapsed;
            Robot_date_time_visibility = Visibility.Collapsed;
            Copro_data_visibility = Visibility.Collapsed;
        }

        #region Methods

        /// <summary>
        /// Dispatches by runtime type to one of four handlers and ignores events of other types.
        /// Only the telemetry handler catches its own exceptions.
        /// </summary>
        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is TelemetryResponseEvent)
            {
                Handle_telemetry_response_event(event_to_process as TelemetryResponseEvent);
            }
            else if (event_to_process is EepromStringResponseEvent)
            {
                Handle_eeprom_string_response_event(event_to_process as EepromStringResponseEvent);
            }
            else if (event_to_process is ConnectedRobotChangeEvent)
            {
                Handle_connected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
            }
            else if (event_to_process is RobotConfigurationEvent)
            {
                Handle_robot_configuration_event(event_to_process as RobotConfigurationEvent);
            }
        }

        /// <summary>
        /// RX and RK show the coprocessor and robot clock rows, which the telemetry handler fills
        /// only for those types, while RS and RC hide them. Any other type leaves the image and
        /// visibilities unchanged.
        /// </summary>
        public void Handle_connected_robot_change_event(ConnectedRobotChangeEvent connected_robot_change_event)
        {
            switch (connected_robot_change_event.Robot_type)
            {
                case RobotType.RS:
                    Copro_data_visibility = Visibility.Collapsed;
                    Robot_date_time_visibility = Visibility.Collapsed;
                    Background_image_path = "/SystemView Background/RS Configuration.png";
                    break;

                case RobotType.RC:
                    Copro_data_visibility = Visibility.Collapsed;
                    Robot_date_time_visibility = Visibility.Collapsed;
                    Background_image_path = "/SystemView Background/RC Configuration.png";
                    break;

                case RobotType.RX:
                    Copro_data_visibility = Visibility.Visible;
                    Robot_date_time_visibility = Visibility.Visible;
                    Background_image_path = "/SystemView Background/RX Configuration.png";
                    break;

                case RobotType.RK:
                    Copro_data_visibility = Visibility.Visible;
                    Robot_date_time_visibility = Visibility.Visible;
                    Background_image_path = "/SystemView Background/RK Configuration.png";
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The entry is selected by using the Eeprom_string_get message id as an index into the
        /// response list, and each string by the position the event's dictionary gives for its
        /// name. There is no try block, so a missing name or a null parameter_string throws back to
        /// the code that raised the event.
        /// </summary>
        public void Handle_eeprom_string_response_event(EepromStringResponseEvent eeprom_string_response_event)
        {
            // The enum value, cast to int, is used as the position of the EEPROM string entry in
            // Response_info.
            int local_process_index = (int)Server.RobotAPI.ApiMessageId.Eeprom_string_get;
            Dictionary<string, int> local_dictionary = eeprom_string_response_event.Eeprom_string_dictionary;
            ObservableCollection<ResponseInfoType> response_info = new ObservableCollection<ResponseInfoType>(eeprom_string_response_event.Response_info);
            // Values are read only when the response reports that every string was returned.
            if (eeprom_string_response_event.All_strings_returned)
            {
                Robot_serial_number = response_info[local_process_index].api_parameters[local_dictionary["API_EEPROM_STRING_ID_ROBOT_SERIAL_NUMBER"]].parameter_string.ToString();
                Mainboard_serial_number = response_info[local_process_index].api_parameters[local_dictionary["API_EEPROM_STRING_ID_MAINBOARD_SERIAL_NUMBER"]].parameter_string.ToString();
                // A serial number equal to this fixed run of repeated characters is shown as empty
                // instead.
                if (Mainboard_serial_number == "ÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿÿ") Mainboard_serial_number = "";
                Mainboard_version = response_info[local_process_index].api_parameters[local_dictionary["API_EEPROM_STRING_ID_MAINBOARD_VERSION_NAME"]].parameter_string.ToString();
            }
            else
            {
                // An incomplete response overwrites any earlier values with this placeholder text.
                Robot_serial_number = "*****";
                Mainboard_serial_number = "*****";
                Mainboard_version = "*****";
            }
        }

        /// <summary>
        /// Uses telemetry_index to pick the telemetry entry and the event's dictionary to map each
        /// parameter name to its position. A missing name in the common part stops the method there
        /// and goes to the outer catch, while a failure in the RX/RK part is handled by the inner
        /// catch.
        /// </summary>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                ObservableCollection<ResponseInfoType> response_info = new ObservableCollection<ResponseInfoType>(telemetry_response_event.Response_info);

                int telemetry_index = Get_api_message_id("Telemetry", DeviceType.None);
                // Software_test_version is blank when the raw test id is 0xFF and holds its
                // decimal text otherwise, and Software_id joins the version id, a dot and that
                // text. For example, version 12 with test id 255 gives "12.", and with test id 3
                // gives "12.3". Model comes from the software-version converter applied to the
                // model id.
                Dictionary<string, int> local_dictionary = telemetry_response_event.Telemetry_data_dictionary;

                //Internal Firmware Id
                Model = Convert_robot_software_version_to_string(response_info[telemetry_index].api_parameters[local_dictionary["model_id"]].parameter);

                //Internal Firmware ModelTest Id
                Software_test_version = (response_info[telemetry_index].api_parameters[local_dictionary["software_version_test_id"]].parameter == 0xFF) ? "" : response_info[telemetry_index].api_parameters[local_dictionary["software_version_test_id"]].parameter.ToString();

                //Internal Firmware Internal Version
                Software_id = response_info[telemetry_index].api_parameters[local_dictionary["software_version_id"]].parameter.ToString() + "." +
                                     Software_test_version;

                //Hardware Version
                Hardware_version = response_info[telemetry_index].api_parameters[local_dictionary["hardware_version_id"]].parameter.ToString();

                // Set only after the four common values have been read, so a failed lookup above
                // leaves State unchanged.
                State = ComponentState.Enable;

                // Branches on the globally held connected robot type. RS, RC and any unlisted type
                // read nothing more.
                switch (Connected_robot_type)
                {
                    case RobotType.RS:
                    case RobotType.RC:
                        break;

                    case RobotType.RX:
                    case RobotType.RK:
                        // Any failure in this block, including a missing parameter name or a day
                        // count outside DateTime's range, sets Robot_date_time to "Not Set".
                        // Coprocessor values assigned before the failure keep their new values.
                        try
                        {
                            Copro_Software_id = response_info[telemetry_index].api_parameters[local_dictionary["coprocessor_software_version"]].parameter.ToString();
                            Copro_Software_test_version = response_info[telemetry_index].api_parameters[local_dictionary["coprocessor_software_version_test_id"]].parameter.ToString();


                            // The date value is used as a day count added to a fixed base date,
                            // and the rtc value as seconds added on top. The date and weekday come
                            // from the day count alone, and the time from the day count plus the
                            // seconds.
                            double local_current_date = response_info[telemetry_index].api_parameters[local_dictionary["get_robot_current_date"]].parameter;
                            double local_rtc_time = response_info[telemetry_index].api_parameters[local_dictionary["get_robot_current_rtc_time"]].parameter;

                            // display the local robot time 
                            string local_date; string local_day; string local_time;

                            //Date
                            DateTime local_date_time = new DateTime(2000, 1, 1);
                            // AddDays accepts fractional counts. In "dd/MM/yy", the "/" is
                            // replaced by the current culture's date separator.
                            local_date_time = local_date_time.AddDays(local_current_date);
                            local_date = (local_date_time.ToString("dd/MM/yy"));

                            //Day
                            local_date_time = new DateTime(2000, 1, 1);
                            local_date_time = local_date_time.AddDays(local_current_date);
                            // Keeps the first three letters of the weekday name; for example,
                            // "Tuesday" becomes "Tue".
                            local_day = local_date_time.DayOfWeek.ToString().Remove(3);

                            //Time
                            local_date_time = new DateTime(2000, 1, 1);
                            local_date_time = local_date_time.AddDays(local_current_date);
                            // Only hours and minutes are printed, so leftover seconds are dropped.
                            // For example, 3600 seconds shows as 01:00 and 5430 seconds as 01:30.
                            local_date_time = local_date_time.AddSeconds(local_rtc_time);
                            local_time = local_date_time.ToString("HH:mm");

                            // The order is date, time, weekday. For example, a day count of 31
                            // with 3600 seconds gives the date 31 days past the base, "01:00" and
                            // "Tue".
                            Robot_date_time = local_date + " " + local_time + " " + local_day;

                        }
                        catch
                        {
                            Robot_date_time = "Not Set";
                        }
                        break;
                }
            }
            catch (Exception local_exeption)
            {
                // Reports the failure with the method name and a fixed number. Values set before
                // the failure stay as they are.
                Manager.Catch_exception(local_exeption, "Handle_telemetry_response_event", 633);
            }
        }

        /// <summary>
        /// Shows the configuration number as text, then decides per robot type whether to show and
        /// fill the wire signal type. That value is read with
        /// Get_robot_eeprom_parameter_value_by_index, using the index Get_index_of_enum_value
        /// returns for the active wire signal type name, cast to short.
        /// </summary>
        private void Handle_robot_configuration_event(RobotConfigurationEvent robot_configuration_event)
        {
            //UT Test
            Robot_configuration = robot_configuration_event.Robot_configuration.ToString();

            switch (robot_configuration_event.Robot_type)
            {
                case RobotType.RS:
                    // RS needs configuration 3 or higher. Below that, the wire signal row and
                    // value stay as they were.
                    if (robot_configuration_event.Robot_configuration >= 3)
                    {
                        Wire_signal_type_visibility = Visibility.Visible;
                        Wire_signal_type = Convert_robot_wire_signal_type_to_string(Get_robot_eeprom_parameter_value_by_index((short)Get_index_of_enum_value("EepromParameterId", "API_EEPROM_PARAM_ID_ACTIVE_WIRE_SIGNAL_TYPE_ID"), false));

                    }
                    break;

                case RobotType.RC:
                    // RC needs configuration 4 or higher; for example, RC with configuration 3
                    // leaves the row and value unchanged.
                    if (robot_configuration_event.Robot_configuration >= 4)
                    {
                        Wire_signal_type_visibility = Visibility.Visible;
                        Wire_signal_type = Convert_robot_wire_signal_type_to_string(Get_robot_eeprom_parameter_value_by_index((short)Get_index_of_enum_value("EepromParameterId", "API_EEPROM_PARAM_ID_ACTIVE_WIRE_SIGNAL_TYPE_ID"), false));
                    }
                    break;

                case RobotType.RX:
                case RobotType.RK:
                    // Both types show and fill the wire signal type whatever the configuration
                    // number is.
                    Wire_signal_type_visibility = Visibility.Visible;
                    Wire_signal_type = Convert_robot_wire_signal_type_to_string(Get_robot_eeprom_parameter_value_by_index((short)Get_index_of_enum_value("EepromParameterId", "API_EEPROM_PARAM_ID_ACTIVE_WIRE_SIGNAL_TYPE_ID"), false));
                    break;

                default:
                    break;
            }

            
        }


        /// <summary>
        /// "Auto" becomes "40", and any other stored value, including "40", becomes "Auto". The
        /// command parameter is not used.
        /// </summary>
        private void Border_resize(object name)
        {
            if (configuration_border_height == "Auto")
                Configuration_border_height = "40";
            else Configuration_border_height = "Auto";
        }
        #endregion
    }
}
