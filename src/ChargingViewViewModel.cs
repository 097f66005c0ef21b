/*
 * Keeps the charging panel's displayed values in step with server events. The constructor hooks
 * Process_event_core to the publisher's custom event, which routes telemetry responses and
 * connected-robot changes to two handlers. The robot change handler picks the background image and
 * which optional fields are visible. The telemetry handler reads named parameters from the
 * response, converts them to display strings and sets State from the charge stage. Each setter
 * raises On_property_changed so bound controls refresh, and a double-click command toggles the
 * border height between "Auto" and "40".
 */
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using static ZALVEFEN.GuiVariables;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using static Server.GlobalFunctions;
using static Server.GlobalVariables;
using static ZALVEFEN.ConfigurationViewViewModel;

namespace ZALVEFEN
{
    /// <summary>
    /// View model of the charging view. A single shared instance is updated from the server's telemetry
    /// and connected robot events and exposes the charging data to the view through bindable properties.
    /// </summary>
    /// <remarks>
    /// Notes:
    ///  * Public properties of this class are accessible C# and thru WPF binding.
    ///  * On_property_changed() method will trigger a change on the property of the View that it is bound to.
    /// </remarks>
    public class ChargingViewViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first access to Instance. It is volatile so that a reader outside the
        /// lock sees it only after construction has completed.
        /// </summary>
        static volatile ChargingViewViewModel instance;
        private static readonly object lockObj = new object();

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists. The
        /// inner test, inside the lock, keeps two threads that both passed the outer test from each
        /// running the constructor, which also subscribes to the publisher.
        /// </summary>
        public static ChargingViewViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new ChargingViewViewModel();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Bound to the border's double-click and runs Border_resize with the command parameter,
        /// which Border_resize ignores.
        /// </summary>
        public RelayCommand<object> Border_double_click_command { get; set; }

        // Backing members
        private string charging_charge_voltage;
        private string charging_charge_current;
        private string charging_charge_pwm;
        private string charging_charge_stage;
        private string charging_charge_source;
        /// <summary>
        /// Stays null until the telemetry handler sets it, and that handler sets it only for RS and
        /// RC robots.
        /// </summary>
        private bool? charging_cell_volt_balance;
        private ComponentState charging_state;

        private Visibility charging_source_visibility;
        private Visibility charging_volt_balance_visibility;
        private string background_image_path;

        /// <summary>
        /// These backing fields are static, so every instance's Grid_default_background_*
        /// properties read and write the same values, while each setter notifies only its own
        /// instance's bindings.
        /// </summary>
        private static AlignmentX grid_default_background_image_alignment_x;
        private static AlignmentY grid_default_background_image_alignment_y;
        private static Stretch grid_default_background_image_stretch;
        private static TileMode grid_default_background_tile_mode;
        private static double grid_default_background_opacity;

        /// <summary>
        /// Sets the starting values through the public setters, so each one also raises a change
        /// notification. The two visibility fields are not set here and start at the enum default,
        /// Visible, until a robot change event sets them.
        /// </summary>
        public ChargingViewViewModel() : base()
        {
            Publisher.Instance.Raise_custom_event += this.Process_event_core;
            State = ComponentState.Disable;
            Border_double_click_command = new RelayCommand<object>(Border_resize, false);
            // Same image as the RS case of the robot change handler, so the view shows the RS
            // background before any robot is reported.
            Background_image_path = "/SystemView Background/RS Charging.png";
            Grid_default_background_image_alignment_x = AlignmentX.Left;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            Grid_default_background_image_opacity = 0;
            Charging_border_height = "Auto";
        }

        /// <summary>
        /// A null backing value reads as "Auto". Border_resize compares this backing field
        /// directly, so it depends on the constructor having stored "Auto".
        /// </summary>
        private string charging_border_height;
        public string Charging_border_height
        {
            get
            {
                if (charging_border_height == null) return "Auto"; else return charging_border_height;
            }
            set
            {
                charging_border_height = value;
                On_property_changed(nameof(Charging_border_height));
            }
        }


        public string Charging_charge_voltage
        {
            get
            {
                return charging_charge_voltage;
            }
            set
            {
                charging_charge_voltage = value;

                // A null assignment still stores null but raises no notification, so a bound
                // control keeps showing its previous text; the other string setters in this class
                // behave the same way.
                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Charging_charge_voltage));
            }
        }

        public string Charging_charge_current
        {
            get
            {
                return charging_charge_current;
            }
            set
            {
                charging_charge_current = value;

                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Charging_charge_current));
            }
        }

        public string Charging_charge_pwm
        {
            get
            {
                return charging_charge_pwm;
            }
            set
            {
                charging_charge_pwm = value;

                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Charging_charge_pwm));
            }
        }

        public string Charging_charge_stage
        {
            get
            {
                return charging_charge_stage;
            }
            set
            {
                charging_charge_stage = value;

                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Charging_charge_stage));
            }
        }

        public string Charging_charge_source
        {
            get
            {
                return charging_charge_source;
            }
            set
            {
                charging_charge_source = value;

                if (value != null) // Allow the UI designer to run
                    On_property_changed(nameof(Charging_charge_source));
            }
        }

        public bool? Charging_cell_volt_balance
        {
            get
            {
                return charging_cell_volt_balance;
            }
            set
            {
                charging_cell_volt_balance = value;
                On_property_changed(nameof(Charging_cell_volt_balance));
            }
        }

        /// <summary>
        /// Set from the charge stage on each telemetry response, and starts as Disable from the
        /// constructor.
        /// </summary>
        public ComponentState State
        {
            get
            {
                return charging_state;
            }
            set
            {
                charging_state = value;
                On_property_changed(nameof(State));
            }
        }

        public Visibility Charging_source_visibility
        {
            get
            {
                return charging_source_visibility;
            }
            set
            {
                charging_source_visibility = value;
                On_property_changed(nameof(Charging_source_visibility));
            }
        }

        public Visibility Charging_volt_balance_visibility
        {
            get
            {
                return charging_volt_balance_visibility;
            }
            set
            {
                charging_volt_balance_visibility = value;
                On_property_changed(nameof(Charging_volt_balance_visibility));
            }
        }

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

        #region Methods

        /// <summary>
        /// Receives every event the publisher raises and dispatches by runtime type. Only telemetry
        /// responses and connected-robot changes are handled; any other event type passes through
        /// with no effect.
        /// </summary>
        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is TelemetryResponseEvent)
            {
                Handle_telemetry_response_event(event_to_process as TelemetryResponseEvent);
            }
            else if (event_to_process is ConnectedRobotChangeEvent)
            {
                Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
            }
        }

        /// <summary>
        /// RS and RC show both the source and cell-balance fields, while RX and RK collapse both.
        /// The telemetry handler never updates those two values for RX or RK.
        /// </summary>
        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            switch (selected_robot_change_event.Robot_type)
            {
                case RobotType.RS:
                    Background_image_path = "/SystemView Background/RS Charging.png";
                    Charging_source_visibility = Visibility.Visible;
                    Charging_volt_balance_visibility = Visibility.Visible;

                    break;

                case RobotType.RC:
                    Background_image_path = "/SystemView Background/RC Charging.png";
                    Charging_source_visibility = Visibility.Visible;
                    Charging_volt_balance_visibility = Visibility.Visible;

                    break;

                case RobotType.RX:
                    Background_image_path = "/SystemView Background/RX Charging.png";
                    Charging_source_visibility = Visibility.Collapsed;
                    Charging_volt_balance_visibility = Visibility.Collapsed;
                    break;

                case RobotType.RK:
                    Background_image_path = "/SystemView Background/RK Charging.png";
                    Charging_source_visibility = Visibility.Collapsed;
                    Charging_volt_balance_visibility = Visibility.Collapsed;

                    break;

                // RI, None and any unlisted type leave the image and visibilities as they were, so
                // the last known robot's layout stays in place.
                case RobotType.ROBOT_TYPE_RI:
                case RobotType.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// Each value is found in two steps: telemetry_index selects the telemetry entry in the
        /// response list, and the event's dictionary maps a parameter name to its position in that
        /// entry's api_parameters. A missing name throws into the catch below; properties assigned
        /// before the throw keep their new values, and the rest keep their old ones.
        /// </summary>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                // Copies the response sequence into an indexable collection so that entries can be
                // read by position.
                ObservableCollection<ResponseInfoType> response_info = new ObservableCollection<ResponseInfoType>(telemetry_response_event.Response_info);

                int telemetry_index = Manager.Get_api_message_id("Telemetry", DeviceType.None);
                Dictionary<string, int> local_dictionary = telemetry_response_event.Telemetry_data_dictionary;

                // The raw stage is kept as a number so the UT suffix can show it beside the
                // converted text.
                long charge_stage = response_info[telemetry_index].api_parameters[local_dictionary["charge_stage"]].parameter;

                Charging_charge_voltage = Convert_robot_voltage_to_string(response_info[telemetry_index].api_parameters[local_dictionary["charge_voltage"]].parameter);

                Charging_charge_pwm = Convert_robot_pwm_to_string(response_info[telemetry_index].api_parameters[local_dictionary["charge_pwm"]].parameter);

                // For UT users the raw stage is appended in parentheses; for example, stage 4
                // shows as the converted text followed by " (4)".
                Charging_charge_stage = Convert_robot_charge_state_to_string(charge_stage);

                //UT Test
                if (User_type == UserType.USER_TYPE_UT) Charging_charge_stage = Charging_charge_stage + " (" + charge_stage.ToString() + ")";

                // Reset first, so it ends up true only in the above-3 branch and false for every
                // other stage.
                Robot_in_charge = false;

                // Stage ranges: below 3 gives Enable, exactly 3 gives Error, and above 3 marks the
                // robot as in charge and gives Work. For example, stage 2 gives Enable and stage 5
                // gives Work.
                if (response_info[telemetry_index].api_parameters[local_dictionary["charge_stage"]].parameter < 3)
                {
                    State = ComponentState.Enable;
                }
                else if (response_info[telemetry_index].api_parameters[local_dictionary["charge_stage"]].parameter == 3)
                {
                    // Error
                    State = ComponentState.Error;
                }
                else
                {
                    Robot_in_charge = true;
                    State = ComponentState.Work;
                }

                // Branches on the globally held connected robot type, not on data in this event.
                // RS and RC read source, cell balance and current, while RX and RK read only the
                // current; an unlisted type reads nothing more.
                switch (Connected_robot_type)
                {
                    case RobotType.RS:
                        Charging_charge_source = Convert_robot_charge_source_to_string(response_info[telemetry_index].api_parameters[local_dictionary["charge_source"]].parameter);
                        // Zero maps to false and any non-zero value to true.
                        Charging_cell_volt_balance = (response_info[telemetry_index].api_parameters[local_dictionary["charge_battery_cell_voltage_balance"]].parameter == 0) ? false : true;

                        Charging_charge_current = Convert_robot_current_to_string(response_info[telemetry_index].api_parameters[local_dictionary["charge_current"]].parameter);

                        break;

                    case RobotType.RC:
                        Charging_charge_source = Convert_robot_charge_source_to_string(response_info[telemetry_index].api_parameters[local_dictionary["charge_source"]].parameter);
                        Charging_cell_volt_balance = (response_info[telemetry_index].api_parameters[local_dictionary["charge_battery_cell_voltage_balance"]].parameter == 0) ? false : true;

                        Charging_charge_current = Convert_robot_current_to_string(response_info[telemetry_index].api_parameters[local_dictionary["charge_current"]].parameter);
                        break;

                    case RobotType.RX:
                        // A PWM value of zero shows the current as "Not Set" instead of converting
                        // the current parameter; any non-zero PWM converts it.
                        if (response_info[telemetry_index].api_parameters[local_dictionary["charge_pwm"]].parameter != 0)
                            Charging_charge_current = Convert_robot_current_to_string(response_info[telemetry_index].api_parameters[local_dictionary["charge_current"]].parameter);
                    else
                            Charging_charge_current = "Not Set";
                        break;

                    case RobotType.RK:
                        if (response_info[telemetry_index].api_parameters[local_dictionary["charge_pwm"]].parameter != 0)
                            Charging_charge_current = Convert_robot_current_to_string(response_info[telemetry_index].api_parameters[local_dictionary["charge_current"]].parameter);
                        else Charging_charge_current = "Not Set";
                        break;
                }
            }
            catch (Exception local_exeption)
            {
                Manager.Catch_exception(local_exeption, "Handle_telemetry_response_event", 494);
            }
        }

        /// <summary>
        /// "Auto" becomes "40", and any other stored value, including "40", becomes "Auto". The
        /// command parameter is not used.
        /// </summary>
        private void Border_resize(object name)
        {
            if (charging_border_height == "Auto")
                Charging_border_height = "40";
            else Charging_border_height = "Auto";
        }
        #endregion
    }
}
