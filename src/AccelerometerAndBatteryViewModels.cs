/*
 * Two singleton view models turn server events into bound text, visibility and state for a tilt
 * panel and a battery panel. Each constructor subscribes Process_event_core to
 * Server.Publisher.Instance.Raise_custom_event. That dispatcher sends telemetry responses to a
 * handler and robot change events to another handler. The telemetry handler finds the "Telemetry"
 * entry in the response list, looks up each named parameter's position through the event's
 * dictionary, and formats the value into a property. The robot change handler swaps the background
 * image and, in the battery panel, the visibility of fields. A double-click command toggles each
 * panel's border height between "Auto" and "40".
 */
namespace ZALVEFEN
{
    /// <summary>
    /// Keeps the latest tilt and accelerometer readings as display strings, plus a ComponentState
    /// that telemetry sets to Enable or Work. Callers normally reach it through Instance, but the
    /// constructor is public, and every instance it creates subscribes to the publisher on its own.
    /// </summary>
    public class AccelerometerViewViewModel : ViewModelBase
    {
        /// <summary>
        /// Guards only the creation of the single instance in Instance. Property setters and event
        /// handlers take no lock.
        /// </summary>
        private static readonly object lockObj = new object();            // Verrouille le multithreading
        /// <summary>
        /// Volatile, so that a thread reading a non-null reference outside the lock sees a fully
        /// constructed object. It stays null until Instance is first read.
        /// </summary>
        private static volatile AccelerometerViewViewModel instance = null;

        #region AccelerometerView variables

        /// <summary>
        /// Border height as text for the view. A null field reads as "Auto" through
        /// Tilt_border_height.
        /// </summary>
        private string tilt_border_height;

        /// <summary>
        /// The readings below hold null from construction until the first telemetry message is
        /// handled, because the constructor does not set them.
        /// </summary>
        private string tilt_and_accelerometer_x;
        private string tilt_and_accelerometer_y;
        private string tilt_and_accelerometer_z;
        private string tilt_and_accelerometer_state;
        private string tilt_and_accelerometer_vertical_angle;
        private string tilt_and_accelerometer_horizontal_angle;
        private string tilt_and_accelerometer_slope_state;
        /// <summary>
        /// Set to Disable by the constructor and then on every telemetry message to Enable or Work.
        /// </summary>
        private GuiVariables.ComponentState accelerometer_state;

        // GUI
        private string background_image_path;
        /// <summary>
        /// These five layout settings are static, so every instance of this class shares the same
        /// values. The battery class keeps its own separate set.
        /// </summary>
        private static System.Windows.Media.AlignmentX grid_default_background_image_alignment_x;
        private static System.Windows.Media.AlignmentY grid_default_background_image_alignment_y;
        private static System.Windows.Media.Stretch grid_default_background_image_stretch;
        private static System.Windows.Media.TileMode grid_default_background_tile_mode;
        private static double grid_default_background_opacity;

        #endregion

        #region AccelerometerView accessors

        /// <summary>
        /// Lazy singleton with double-checked locking. The first read builds the instance, which
        /// also subscribes it to the publisher, and later reads return that same object.
        /// </summary>
        public static AccelerometerViewViewModel Instance
        {
            get
            {
                // This first check skips the lock once the instance exists, so later reads cost
                // only a volatile read.
                if (instance == null)
                {
                    // Only one thread at a time can reach the creation step below.
                    lock (lockObj)
                    {
                        // Checked again because another thread may have created the instance while
                        // this one waited for the lock. Without this check, two instances would be
                        // built and both would subscribe to the publisher.
                        if (instance == null)
                            instance = new AccelerometerViewViewModel();
                    }
                }

                return instance;
            }
        }

        // GUI logic
        public GalaSoft.MvvmLight.Command.RelayCommand<object> Border_double_click_command { get; set; }


        #endregion
     
        #region AccelerometerView getters & setters

        /// <summary>
        /// Never returns null: a null field reads as "Auto". Border_resize relies on that text.
        /// </summary>
        public string Tilt_border_height
        {
            get
            {
                // Covers the time before the constructor sets the height, and any later null
                // assignment.
                if (this.tilt_border_height == null)
                    return "Auto";
                else return this.tilt_border_height;
            }
            set
            {
                // Unlike the reading setters below, this one raises a notification even for null,
                // and the view then reads "Auto" back through the getter.
                this.tilt_border_height = value;
                On_property_changed("Tilt_border_height");
            }
        }

        /// <summary>
        /// The setter stores null too, but it raises a notification only for non-null values. After
        /// a null assignment, a bound view keeps its old text until the next notification. The
        /// other reading setters below follow the same rule.
        /// </summary>
        public string Tilt_and_accelerometer_x
        {
            get => this.tilt_and_accelerometer_x;
            set
            {
                this.tilt_and_accelerometer_x = value;
                if (value != null) On_property_changed("Tilt_and_accelerometer_x");
            }
        }

        public string Tilt_and_accelerometer_y
        {
            get => this.tilt_and_accelerometer_y;
            set
            {
                this.tilt_and_accelerometer_y = value;
                if (value != null) On_property_changed("Tilt_and_accelerometer_y");
            }
        }

        public string Tilt_and_accelerometer_z
        {
            get => this.tilt_and_accelerometer_z;
            set
            {
                this.tilt_and_accelerometer_z = value;
                if (value != null) On_property_changed("Tilt_and_accelerometer_z");
            }
        }

        /// <summary>
        /// Text form of tilt_state from the telemetry handler. The raw number, not this text,
        /// decides State.
        /// </summary>
        public string Tilt_and_accelerometer_state
        {
            get => this.tilt_and_accelerometer_state;
            set
            {
                this.tilt_and_accelerometer_state = value;
                if (value != null) On_property_changed("Tilt_and_accelerometer_state");
            }
        }

        public string Tilt_and_accelerometer_vertical_angle
        {
            get => this.tilt_and_accelerometer_vertical_angle;
            set
            {
                this.tilt_and_accelerometer_vertical_angle = value;
                if (value != null) On_property_changed("Tilt_and_accelerometer_vertical_angle");
            }
        }

        public string Tilt_and_accelerometer_horizontal_angle
        {
            get => this.tilt_and_accelerometer_horizontal_angle;
            set
            {
                this.tilt_and_accelerometer_horizontal_angle = value;
                if (value != null) On_property_changed("Tilt_and_accelerometer_horizontal_angle");
            }
        }

        public string Tilt_and_accelerometer_slope_state
        {
            get => this.tilt_and_accelerometer_slope_state;
            set
            {
                this.tilt_and_accelerometer_slope_state = value;
                if (value != null) On_property_changed("Tilt_and_accelerometer_slope_state");
            }
        }

        /// <summary>
        /// Raises a notification on every assignment, including a repeat of the same value.
        /// Telemetry therefore triggers one refresh per message.
        /// </summary>
        public GuiVariables.ComponentState State
        {
            get { return this.accelerometer_state; }
            set
            {
                this.accelerometer_state = value;
                On_property_changed("State");
            }
        }


        // GUI
        public string Background_image_path
        {
            get => this.background_image_path;
            set
            {
                this.background_image_path = value;
                if (value != null) On_property_changed("Background_image_path");
            }
        }

        // Set all backgrounds
        public System.Windows.Media.AlignmentX Grid_default_background_image_alignment_x
        {
            // The instance property reads and writes the shared static field, so a change made
            // through one instance changes what every instance returns.
            get { return grid_default_background_image_alignment_x; }
            set
            {
                grid_default_background_image_alignment_x = value;
                On_property_changed("Grid_default_background_image_alignment_x");
            }
        }

        public System.Windows.Media.AlignmentY Grid_default_background_image_alignment_y
        {
            get { return grid_default_background_image_alignment_y; }
            set
            {
                grid_default_background_image_alignment_y = value;
                On_property_changed("Grid_default_background_image_alignment_y");
            }
        }

        public System.Windows.Media.Stretch Grid_default_background_image_stretch
        {
            get { return grid_default_background_image_stretch; }
            set
            {
                grid_default_background_image_stretch = value;
                On_property_changed("Grid_default_background_image_stretch");
            }
        }

        public System.Windows.Media.TileMode Grid_default_background_image_tile_mode
        {
            get { return grid_default_background_tile_mode; }
            set
            {
                grid_default_background_tile_mode = value;
                On_property_changed("Grid_default_background_image_tile_mode");
            }
        }

        /// <summary>
        /// The constructor sets this to 0.
        /// </summary>
        public double Grid_default_background_image_opacity
        {
            get { return grid_default_background_opacity; }
            set
            {
                grid_default_background_opacity = value;
                On_property_changed("Grid_default_background_image_opacity");
            }
        }
        #endregion
        /// <summary>
        /// Subscribes first and then sets the initial properties. A telemetry event raised during
        /// construction could therefore reach a partly initialised object.
        /// </summary>
        public AccelerometerViewViewModel()
        {
            // Event_aggregator 
            Server.Publisher.Instance.Raise_custom_event += Process_event_core;
            // Disable until the first telemetry message sets Enable or Work. The image set below
            // is the one also chosen for RobotType.RS, and it stays until a robot change event
            // arrives.
            State = GuiVariables.ComponentState.Disable;

            // GUI logic
            Border_double_click_command = new GalaSoft.MvvmLight.Command.RelayCommand<object>(Border_resize);

            // GUI
            Background_image_path = "/SystemView Background/" + "RS Tilt.png";
            // The five grid layout values below go into the shared static fields, so each new
            // instance resets them for all instances.
            Grid_default_background_image_alignment_x = System.Windows.Media.AlignmentX.Left;
            Grid_default_background_image_alignment_y = System.Windows.Media.AlignmentY.Bottom;
            Grid_default_background_image_stretch = System.Windows.Media.Stretch.None;
            Grid_default_background_image_tile_mode = System.Windows.Media.TileMode.Tile;
            Grid_default_background_image_opacity = 0;
            // Initial values            
            Tilt_border_height = "Auto";
        }


        #region AccelerometerView methods

        /// <summary>
        /// Called by the publisher for every custom event. Events of any other type are ignored.
        /// </summary>
        private void Process_event_core(object sender, Server.Events.BaseEventArgs event_to_process)
        {
            if (event_to_process is Server.Events.TelemetryResponseEvent)
            {
                // The cast cannot give null here because the type check above matched.
                Handle_telemetry_response_event(event_to_process as Server.Events.TelemetryResponseEvent);
            }
            else if (event_to_process is Server.Events.ConnectedRobotChangeEvent)
            {
                Handle_selected_robot_change_event(event_to_process as Server.Events.ConnectedRobotChangeEvent);
            }
        }

        /// <summary>
        /// All parameters come from a single entry in the response list, picked by the "Telemetry"
        /// message id. Each property then takes the parameter whose position the event's
        /// name-to-index dictionary gives. State is set last, so it changes only when every earlier
        /// lookup has succeeded.
        /// </summary>
        public void Handle_telemetry_response_event(Server.Events.TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                // Copies the response entries into a new collection. Indexing then works on this
                // copy, not on the event's own list.
                System.Collections.ObjectModel.ObservableCollection<Server.GlobalVariables.ResponseInfoType> Temp_info = new System.Collections.ObjectModel.ObservableCollection<Server.GlobalVariables.ResponseInfoType>(telemetry_response_event.Response_info);
                // Used as an index into Temp_info, so it must fall inside the response list, or
                // the catch below handles the failure.
                int message_id = Server.Manager.Get_api_message_id("Telemetry", Server.GlobalVariables.DeviceType.Robot);
                // Maps a parameter name to its position in api_parameters. A missing name throws
                // KeyNotFoundException, which the catch below handles.
                System.Collections.Generic.Dictionary<string, int> Temp_telemetry_dictionary = telemetry_response_event.Telemetry_data_dictionary;

                // For example, if the dictionary maps "accelerometer_x_reading" to 5, this reads
                // api_parameters[5] of the telemetry entry and shows its ToString() text
                // unchanged. Y, Z and slope_state follow the same path.
                Tilt_and_accelerometer_x = Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["accelerometer_x_reading"]].parameter.ToString();
                Tilt_and_accelerometer_y = Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["accelerometer_y_reading"]].parameter.ToString();
                Tilt_and_accelerometer_z = Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["accelerometer_z_reading"]].parameter.ToString();
                // The state and the two angles go through GlobalFunctions converters instead of
                // plain ToString.
                Tilt_and_accelerometer_state = Server.GlobalFunctions.Convert_robot_tilt_state_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["tilt_state"]].parameter);
                Tilt_and_accelerometer_vertical_angle = Server.GlobalFunctions.Convert_robot_angle_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["tilt_angle_vertical"]].parameter);
                Tilt_and_accelerometer_horizontal_angle = Server.GlobalFunctions.Convert_robot_angle_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["tilt_angle_horizontal"]].parameter);
                Tilt_and_accelerometer_slope_state = Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["slope_state"]].parameter.ToString();

                // tilt_state is read again as a number: 0 gives Enable and any other value gives
                // Work. For example, a tilt_state of 2 shows Work.
                if (Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["tilt_state"]].parameter == 0) State = GuiVariables.ComponentState.Enable;
                else State = GuiVariables.ComponentState.Work;
            }
            catch (System.Exception error)
            {
                // Any lookup failure ends processing here. Properties assigned earlier in this
                // message keep their new text, later ones keep their old text, and State stays
                // unchanged.
                Server.Manager.Catch_exception(error);
            }
        }

        /// <summary>
        /// Switches only the background image. A robot type not listed here leaves the previous
        /// image in place, because the switch has no default case.
        /// </summary>
        private void Handle_selected_robot_change_event(Server.Events.ConnectedRobotChangeEvent selected_robot_change_event)
        {
            switch (selected_robot_change_event.Robot_type)
            {
                case Server.GlobalVariables.RobotType.RS:
                    Background_image_path = "/SystemView Background/" + "RS Tilt.png";
                    break;

                case Server.GlobalVariables.RobotType.RC:
                    Background_image_path = "/SystemView Background/" + "RC Tilt.png";
                    break;

                case Server.GlobalVariables.RobotType.RX:
                    Background_image_path = "/SystemView Background/" + "RX Tilt.png";
                    break;
                case Server.GlobalVariables.RobotType.RK:
                    Background_image_path = "/SystemView Background/" + "RK Tilt.png";
                    break;
            }
        }

        /// <summary>
        /// Reads the field, not the getter, so a null field goes to the else branch. Trace: "Auto"
        /// becomes "40" on the first double-click, then "Auto" on the next; null becomes "Auto".
        /// </summary>
        private void Border_resize(object name)
        {

            if (this.tilt_border_height == "Auto") Tilt_border_height = "40";
            else Tilt_border_height = "Auto";
        }       
       
        #endregion
    }
}





namespace ZALVEFEN
{
    /// <summary>
    /// Keeps battery voltage, state, capacity, current and eight cell voltages as display strings,
    /// plus visibility flags that the robot type chooses. Telemetry fills all of these fields only
    /// for RS and RC, and fills just voltage and state for the other types.
    /// </summary>
    class BatteryViewViewModel : ViewModelBase
    {
        /// <summary>
        /// Guards only the creation of the single instance in Instance.
        /// </summary>
        private static readonly object lockObj = new object();            // Verrouille le multithreading
        /// <summary>
        /// Volatile for the same reason as in the accelerometer class. It stays null until Instance
        /// is first read.
        /// </summary>
        private static volatile BatteryViewViewModel instance = null;

        #region BatteryView variables

        // GUI
        private string background_image_path;
        private string background_image_path2;

        /// <summary>
        /// A null field reads as "Auto" through Battery_border_height.
        /// </summary>
        private string battery_border_height;

        /// <summary>
        /// Static, so every instance shares it. The telemetry handler reads it on each message to
        /// choose between absolute and plain cell voltage keys.
        /// </summary>
        private static bool battery_cells_absolute_voltage_checkbox;
        /// <summary>
        /// Static like the checkbox. The constructor sets it to Visible, and robot change events
        /// set it from the robot type and configuration.
        /// </summary>
        private static System.Windows.Visibility battery_cells_absolute_voltage_visibility;
        private string battery_max_capacity;
        private string battery_actual_capacity;
        /// <summary>
        /// The value texts below stay null until telemetry fills them. For RX and RK, only voltage
        /// and state ever get filled.
        /// </summary>
        private string battery_voltage;
        private string battery_current;
        private string battery_state;
        private string battery_returend;
        private string battery_cell1_volltage;
        private string battery_cell2_volltage;
        private string battery_cell3_volltage;
        private string battery_cell4_volltage;
        private string battery_cell5_volltage;
        private string battery_cell6_volltage;
        private string battery_cell7_volltage;
        private string battery_cell8_volltage;
        /// <summary>
        /// Set to Disable in the constructor, then to Enable or Error on each telemetry message.
        /// </summary>
        private GuiVariables.ComponentState state;


        /// <summary>
        /// These start at the default Visibility value, Visible, so every field shows until the
        /// first robot change event collapses some of them.
        /// </summary>
        private System.Windows.Visibility max_battery_capacity_visibility;
        private System.Windows.Visibility actual_battery_capacity_visibility;
        private System.Windows.Visibility battery_current_visibility;
        private System.Windows.Visibility battery_capacity_returend_visibility;
        private System.Windows.Visibility battery_cells_visibility;

        /// <summary>
        /// Static layout settings shared by every instance of this class, separate from the
        /// accelerometer class's copies.
        /// </summary>
        private static System.Windows.Media.AlignmentX grid_default_background_image_alignment_x;
        private static System.Windows.Media.AlignmentY grid_default_background_image_alignment_y;
        private static System.Windows.Media.Stretch grid_default_background_image_stretch;
        private static System.Windows.Media.TileMode grid_default_background_tile_mode;
        private static double grid_default_background_opacity;
        private static string down_arrow_background;


        #endregion

        #region BatteryView accessors

        /// <summary>
        /// Lazy singleton with double-checked locking, like the accelerometer one. The first read
        /// builds the instance and subscribes it to the publisher.
        /// </summary>
        public static BatteryViewViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        // Checked again inside the lock so that a second waiting thread does not
                        // build and subscribe a second instance.
                        if (instance == null)
                            instance = new BatteryViewViewModel();
                    }
                }

                return instance;
            }
        }


        // GUI logic
        public GalaSoft.MvvmLight.Command.RelayCommand<object> Border_double_click_command { get; set; }
        #endregion


        #region BatteryView getters & setters

        

        // GUI
        public string Background_image_path
        {
            get => this.background_image_path;
            set
            {
                this.background_image_path = value;
                if (value != null) On_property_changed("Background_image_path");
            }
        }

        public string Background_image_path2
        {
            get => this.background_image_path2;
            set
            {
                this.background_image_path2 = value;
                if (value != null) On_property_changed("Background_image_path2");
            }
        }

        /// <summary>
        /// Never returns null: a null field reads as "Auto".
        /// </summary>
        public string Battery_border_height
        {
            get
            {
                if (this.battery_border_height == null)
                    return "Auto";
                else return this.battery_border_height;
            }
            set
            {
                this.battery_border_height = value;
                On_property_changed("Battery_border_height");
            }
        }

        /// <summary>
        /// The instance property reads and writes the static field. A change takes effect on the
        /// next telemetry message, and until then the cell texts keep the kind of voltage they last
        /// showed.
        /// </summary>
        public bool Battery_cells_absolute_voltage_checkbox
        {
            get => BatteryViewViewModel.battery_cells_absolute_voltage_checkbox;
            set
            {
                BatteryViewViewModel.battery_cells_absolute_voltage_checkbox = value;
                On_property_changed("Battery_cells_absolute_voltage_checkbox");
            }
        }

        public System.Windows.Visibility Battery_cells_absolute_voltage_visibility
        {
            get => BatteryViewViewModel.battery_cells_absolute_voltage_visibility;
            set
            {
                BatteryViewViewModel.battery_cells_absolute_voltage_visibility = value;
                On_property_changed("Battery_cells_absolute_voltage_visibility");
            }
        }


        // GUI

        public string Battery_max_capacity
        {
            // The string setters below store null but raise a notification only for non-null
            // values. A bound view then keeps its previous text.
            get => this.battery_max_capacity;
            set
            {
                this.battery_max_capacity = value;
                if (value != null) On_property_changed("Battery_max_capacity");
            }
        }

        public string Battery_actual_capacity
        {
            get => this.battery_actual_capacity;
            set
            {
                this.battery_actual_capacity = value;
                if (value != null) On_property_changed("Battery_actual_capacity");
            }
        }

        public string Battery_voltage
        {
            get => this.battery_voltage;
            set
            {
                this.battery_voltage = value;
                if (value != null) On_property_changed("Battery_voltage");
            }
        }

        public string Battery_current
        {
            get => this.battery_current;
            set
            {
                this.battery_current = value;
                if (value != null) On_property_changed("Battery_current");
            }
        }

        public string Battery_state
        {
            get => this.battery_state;
            set
            {
                this.battery_state = value;
                if (value != null) On_property_changed("Battery_state");
            }
        }

        public string Battery_returend
        {
            get => this.battery_returend;
            set
            {
                this.battery_returend = value;
                if (value != null) On_property_changed("Battery_returend");
            }
        }


        /// <summary>
        /// Cells 1 to 8 are filled together by the telemetry handler, from either the absolute or
        /// the plain keys.
        /// </summary>
        public string Battery_cell1_volltage
        {
            get => this.battery_cell1_volltage;
            set
            {
                this.battery_cell1_volltage = value;
                if (value != null) On_property_changed("Battery_cell1_volltage");
            }
        }

        public string Battery_cell2_volltage
        {
            get => this.battery_cell2_volltage;
            set
            {
                this.battery_cell2_volltage = value;
                if (value != null) On_property_changed("Battery_cell2_volltage");
            }
        }

        public string Battery_cell3_volltage
        {
            get => this.battery_cell3_volltage;
            set
            {
                this.battery_cell3_volltage = value;
                if (value != null) On_property_changed("Battery_cell3_volltage");
            }
        }

        public string Battery_cell4_volltage
        {
            get => this.battery_cell4_volltage;
            set
            {
                this.battery_cell4_volltage = value;
                if (value != null) On_property_changed("Battery_cell4_volltage");
            }
        }

        public string Battery_cell5_volltage
        {
            get => this.battery_cell5_volltage;
            set
            {
                this.battery_cell5_volltage = value;
                if (value != null) On_property_changed("Battery_cell5_volltage");
            }
        }

        public string Battery_cell6_volltage
        {
            get => this.battery_cell6_volltage;
            set
            {
                this.battery_cell6_volltage = value;
                if (value != null) On_property_changed("Battery_cell6_volltage");
            }
        }

        public string Battery_cell7_volltage
        {
            get => this.battery_cell7_volltage;
            set
            {
                this.battery_cell7_volltage = value;
                if (value != null) On_property_changed("Battery_cell7_volltage");
            }
        }

        public string Battery_cell8_volltage
        {
            get => this.battery_cell8_volltage;
            set
            {
                this.battery_cell8_volltage = value;
                if (value != null) On_property_changed("Battery_cell8_volltage");
            }
        }

        /// <summary>
        /// Raises a notification on every assignment, so each telemetry message refreshes bound
        /// state visuals.
        /// </summary>
        public GuiVariables.ComponentState State
        {
            get { return this.state; }
            set
            {
                this.state = value;
                On_property_changed("State");
            }
        }
        #endregion

        #region BatteryView visibility getters & setters

        /// <summary>
        /// The visibility setters always raise a notification. The robot change handler sets all
        /// six flags for each type it lists.
        /// </summary>
        public System.Windows.Visibility Max_battery_capacity_visibility
        {
            get => this.max_battery_capacity_visibility;
            set
            {
                this.max_battery_capacity_visibility = value;
                On_property_changed("Max_battery_capacity_visibility");
            }
        }

        public System.Windows.Visibility Actual_battery_capacity_visibility
        {
            get => this.actual_battery_capacity_visibility;
            set
            {
                this.actual_battery_capacity_visibility = value;
                On_property_changed("Actual_battery_capacity_visibility");
            }
        }

        public System.Windows.Visibility Battery_current_visibility
        {
            get => this.battery_current_visibility;
            set
            {
                this.battery_current_visibility = value;
                On_property_changed("Battery_current_visibility");
            }
        }

        public System.Windows.Visibility Battery_capacity_returend_visibility
        {
            get => this.battery_capacity_returend_visibility;
            set
            {
                this.battery_capacity_returend_visibility = value;
                On_property_changed("Battery_capacity_returend_visibility");
            }
        }

        public System.Windows.Visibility Battery_cells_visibility
        {
            get => this.battery_cells_visibility;
            set
            {
                this.battery_cells_visibility = value;
                On_property_changed("Battery_cells_visibility");
            }
        }

        // Set all backgrounds
        public System.Windows.Media.AlignmentX Grid_default_background_image_alignment_x
        {
            // Reads and writes the shared static field.
            get { return grid_default_background_image_alignment_x; }
            set
            {
                grid_default_background_image_alignment_x = value;
                On_property_changed("Grid_default_background_image_alignment_x");
            }
        }

        public System.Windows.Media.AlignmentY Grid_default_background_image_alignment_y
        {
            get { return grid_default_background_image_alignment_y; }
            set
            {
                grid_default_background_image_alignment_y = value;
                On_property_changed("Grid_default_background_image_alignment_y");
            }
        }

        public System.Windows.Media.Stretch Grid_default_background_image_stretch
        {
            get { return grid_default_background_image_stretch; }
            set
            {
                grid_default_background_image_stretch = value;
                On_property_changed("Grid_default_background_image_stretch");
            }
        }

        public System.Windows.Media.TileMode Grid_default_background_image_tile_mode
        {
            get { return grid_default_background_tile_mode; }
            set
            {
                grid_default_background_tile_mode = value;
                On_property_changed("Grid_default_background_image_tile_mode");
            }
        }

        public double Grid_default_background_image_opacity
        {
            get { return grid_default_background_opacity; }
            set
            {
                grid_default_background_opacity = value;
                On_property_changed("Grid_default_background_image_opacity");
            }
        }

        /// <summary>
        /// Static like the grid layout settings.
        /// </summary>
        public string Down_arrow_background
        {
            get { return down_arrow_background; }
            set
            {
                down_arrow_background = value;
                On_property_changed("Down_arrow_background");
            }
        }
        #endregion

        /// <summary>
        /// Subscribes before setting initial values. Visibility fields other than the
        /// absolute-voltage one are not set here and keep the default Visible.
        /// </summary>
        public BatteryViewViewModel()
        {
            // Event_aggregator 
            Server.Publisher.Instance.Raise_custom_event += Process_event_core;

            // GUI logic
            Border_double_click_command = new GalaSoft.MvvmLight.Command.RelayCommand<object>(Border_resize);

            // GUI
            Background_image_path = "/SystemView Background/" + "RS Battery.png";
            // Disable until the first telemetry message sets Enable or Error. The RS image set
            // above stays until a robot change event arrives.
            State = GuiVariables.ComponentState.Disable;
            

            // Writes the shared static layout fields, so each new instance resets them for all
            // instances.
            Grid_default_background_image_alignment_x = System.Windows.Media.AlignmentX.Left;
            Grid_default_background_image_alignment_y = System.Windows.Media.AlignmentY.Bottom;
            Grid_default_background_image_stretch = System.Windows.Media.Stretch.None;
            Grid_default_background_image_tile_mode = System.Windows.Media.TileMode.Tile;
            Grid_default_background_image_opacity = 0;

            // Initial values            
			Battery_cells_absolute_voltage_visibility = System.Windows.Visibility.Visible;
            // Gives Border_resize an explicit "Auto" to compare against.
            Battery_border_height = "Auto";
        }


        #region BatteryView methods

        /// <summary>
        /// Uses two separate type checks instead of else-if. Any event type other than these two is
        /// ignored.
        /// </summary>
        private void Process_event_core(object sender, Server.Events.BaseEventArgs event_to_process)
        {
            if (event_to_process is Server.Events.TelemetryResponseEvent)
            {
                Handle_telemetry_response_event(event_to_process as Server.Events.TelemetryResponseEvent);
            }

            if (event_to_process is Server.Events.ConnectedRobotChangeEvent)
            {
                Handle_selected_robot_change_event(event_to_process as Server.Events.ConnectedRobotChangeEvent);
            }
        }

        /// <summary>
        /// Sets the background image and the six visibility flags from the robot type. For RS and
        /// RC, the absolute-voltage option also depends on the robot configuration. Robot types not
        /// listed leave all previous values in place.
        /// </summary>
        private void Handle_selected_robot_change_event(Server.Events.ConnectedRobotChangeEvent selected_robot_change_event)
        {
            switch (selected_robot_change_event.Robot_type)
            {
                // RX and RK collapse the current, capacity and cell fields. This matches
                // the telemetry handler, which fills only voltage and state for these two types.
                case Server.GlobalVariables.RobotType.RX:
                    Background_image_path = "/SystemView Background/" + "RX Battery.png";
                    Battery_current_visibility = System.Windows.Visibility.Collapsed;
                    Max_battery_capacity_visibility = System.Windows.Visibility.Collapsed;
                    Actual_battery_capacity_visibility = System.Windows.Visibility.Collapsed;
                    Battery_capacity_returend_visibility = System.Windows.Visibility.Collapsed;
                    Battery_cells_visibility = System.Windows.Visibility.Collapsed;
                    Battery_cells_absolute_voltage_visibility = System.Windows.Visibility.Collapsed;
                    break;

                case Server.GlobalVariables.RobotType.RS:
                    Background_image_path = "/SystemView Background/" + "RS Battery.png";
                    Battery_current_visibility = System.Windows.Visibility.Visible;
                    Max_battery_capacity_visibility = System.Windows.Visibility.Visible;
                    Actual_battery_capacity_visibility = System.Windows.Visibility.Visible;
                    Battery_capacity_returend_visibility = System.Windows.Visibility.Visible;
                    Battery_cells_visibility = System.Windows.Visibility.Visible;
                    // RS offers absolute cell voltages only from configuration 3 upward;
                    // RC below needs 4. For example, configuration 3 shows the option on a
                    // RS but collapses it on an RC.
                    Battery_cells_absolute_voltage_visibility = Server.Manager.Get_robot_configuration() >= 3 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    break;

                case Server.GlobalVariables.RobotType.RC:
                    Background_image_path = "/SystemView Background/" + "RC Battery.png";
                    Battery_current_visibility = System.Windows.Visibility.Visible;
                    Max_battery_capacity_visibility = System.Windows.Visibility.Visible;
                    Actual_battery_capacity_visibility = System.Windows.Visibility.Visible;
                    Battery_capacity_returend_visibility = System.Windows.Visibility.Visible;
                    Battery_cells_visibility = System.Windows.Visibility.Visible;
                    // The configuration is read only when this event is handled. A later
                    // configuration change does not update this flag until another robot change
                    // event arrives.
                    Battery_cells_absolute_voltage_visibility = Server.Manager.Get_robot_configuration() >= 4 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    break;

                case Server.GlobalVariables.RobotType.RK:
                    Background_image_path = "/SystemView Background/" + "RK Battery.png";
                    Battery_current_visibility = System.Windows.Visibility.Collapsed;
                    Max_battery_capacity_visibility = System.Windows.Visibility.Collapsed;
                    Actual_battery_capacity_visibility = System.Windows.Visibility.Collapsed;
                    Battery_capacity_returend_visibility = System.Windows.Visibility.Collapsed;
                    Battery_cells_visibility = System.Windows.Visibility.Collapsed;
                    Battery_cells_absolute_voltage_visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }

        // If API function has changed, update method
        public void Handle_telemetry_response_event(Server.Events.TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                // Read once, so a whole message is handled for a single robot type even if the
                // connected type changes midway.
                Server.GlobalVariables.RobotType robot_to_work = Connected_robot_type;
                System.Collections.ObjectModel.ObservableCollection<Server.GlobalVariables.ResponseInfoType> Temp_info = new System.Collections.ObjectModel.ObservableCollection<Server.GlobalVariables.ResponseInfoType>(telemetry_response_event.Response_info);
                // Index of the telemetry entry inside the copied response list. If it falls
                // outside the list, the catch below handles the failure.
                int message_id = Server.Manager.Get_api_message_id("Telemetry", Server.GlobalVariables.DeviceType.Robot);
                System.Collections.Generic.Dictionary<string, int> Temp_telemetry_dictionary = telemetry_response_event.Telemetry_data_dictionary;


                // The raw battery_voltage parameter is converted to double, rounded to two
                // decimals and cast to long before the converter formats it.
                Battery_voltage = Server.GlobalFunctions.Convert_robot_voltage_to_string((long)(System.Math.Round((double)(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_voltage"]].parameter)/*[mV]*/,2)));
                Battery_state = Server.GlobalFunctions.Convert_robot_batery_state_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_state"]].parameter);

                // A battery_state above 2 gives Enable, and 2 or below gives Error. For example, 3
                // shows Enable, while 2 and 0 both show Error. State is set before the type
                // switch, so it still updates when a later lookup fails.
                if (Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_state"]].parameter > 2) State = GuiVariables.ComponentState.Enable;
                else State = GuiVariables.ComponentState.Error;

                // Only RS and RC read the capacity, current and cell parameters. The other cases
                // leave those texts as they were.
                switch (robot_to_work)
                {
                    // RX and RK refresh only voltage and state. Their capacity, current
                    // and cell texts keep whatever they last held.
                    case Server.GlobalVariables.RobotType.RX:
                        break;

                    case Server.GlobalVariables.RobotType.RS:
                    case Server.GlobalVariables.RobotType.RC:
                        // Max capacity and charged capacity pass 10 to the converter, while actual
                        // capacity passes 1000.
                        Battery_max_capacity = Server.GlobalFunctions.Convert_robot_capacity_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_capacity_max"]].parameter, 10);
                        Battery_actual_capacity = Server.GlobalFunctions.Convert_robot_capacity_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_capacity"]].parameter, 1000);
                        Battery_current = Server.GlobalFunctions.Convert_robot_current_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_current"]].parameter);
                        // The shared checkbox picks the key set: "battery_cell_N_absolute_voltage"
                        // when checked, "battery_cell_N_voltage" otherwise. Both sets go through
                        // the same converter.
                        if (Battery_cells_absolute_voltage_checkbox)
                        {
                            Battery_cell1_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_1_absolute_voltage"]].parameter);
                            Battery_cell2_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_2_absolute_voltage"]].parameter);
                            Battery_cell3_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_3_absolute_voltage"]].parameter);
                            Battery_cell4_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_4_absolute_voltage"]].parameter);
                            Battery_cell5_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_5_absolute_voltage"]].parameter);
                            Battery_cell6_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_6_absolute_voltage"]].parameter);
                            Battery_cell7_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_7_absolute_voltage"]].parameter);
                            Battery_cell8_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_8_absolute_voltage"]].parameter);
                        }
                        else
                        {
                            Battery_cell1_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_1_voltage"]].parameter);
                            Battery_cell2_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_2_voltage"]].parameter);
                            Battery_cell3_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_3_voltage"]].parameter);
                            Battery_cell4_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_4_voltage"]].parameter);
                            Battery_cell5_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_5_voltage"]].parameter);
                            Battery_cell6_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_6_voltage"]].parameter);
                            Battery_cell7_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_7_voltage"]].parameter);
                            Battery_cell8_volltage = Server.GlobalFunctions.Convert_robot_voltage_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_cell_8_voltage"]].parameter);
                        }
                        // Set only after all eight cells, so a missing cell key leaves this text
                        // unchanged.
                        Battery_returend = Server.GlobalFunctions.Convert_robot_capacity_to_string(Temp_info[message_id].api_parameters[Temp_telemetry_dictionary["battery_capacity_charge"]].parameter, 10);

                        break;

                    case Server.GlobalVariables.RobotType.RK:
                        break;

                    // Any robot type not listed gets only voltage and state, like RX and RK.
                    default:
                        break;
                }
            }
            catch (System.Exception error)
            {
                // A missing key or a bad index stops processing here. Fields assigned before the
                // failure keep their new values, and the rest keep the previous ones.
                Server.Manager.Catch_exception(error);
            }
        }

        /// <summary>
        /// Compares the field, not the getter: "Auto" becomes "40", and "40" or null becomes
        /// "Auto".
        /// </summary>
        private void Border_resize(object name)
        {
            if (battery_border_height == "Auto") Battery_border_height = "40";
            else Battery_border_height = "Auto";
        }

        #endregion
    }
}
