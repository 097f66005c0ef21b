/*
 * Holds the text and layout state for the boundary-wire panel and keeps it current from events
 * raised by the shared Publisher. One object is reached through Instance, and its constructor
 * subscribes Process_event_core, which sends telemetry, connected-robot and configuration events
 * to three handlers. The robot-change handler picks the background image and which groups of
 * fields are visible. The configuration handler decides, from the robot type and configuration
 * number, which gain keys apply. The telemetry handler reads each value by name from the message's
 * parameter list and turns it into a string, reading the flag set by the configuration handler, so
 * RS and RC gain follows the last configuration event received.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Server;
using Server.Events;


namespace ZALVEFEN
{
    /// <summary>
    /// Every bindable property raises On_property_changed with its own name written as a string, so
    /// renaming a property without changing that string stops the view from updating for it.
    /// </summary>
    public class WireViewViewModel : ViewModelBase
    {
        //************************************************************************************************************
        //**** Singleton code starts here *******
        private static readonly object lockObj = new object();
        /// <summary>
        /// volatile makes the reference written inside the lock visible to threads that read it
        /// outside the lock.
        /// </summary>
        private static volatile WireViewViewModel instance;
        /// <summary>
        /// Created lazily on first read; the two null checks around the lock mean only one object
        /// is built even when several threads read this at once.
        /// </summary>
        public static WireViewViewModel Instance
        {
            get
            {
                // This first check lets every call after creation return without locking.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        // This second check, inside the lock, stops a thread that waited on the
                        // lock from building another object after a different thread already did.
                        if (instance == null)
                        {
                            // Construction also subscribes the new object to Publisher events.
                            instance = new WireViewViewModel();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Bound to the wire border's double-click; it runs Border_resize, which ignores its
        /// argument and flips Wire_border_height.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand<Object> Border_double_click_command { get; set; }


        /// <summary>
        /// This backing field is static, unlike most of its neighbours, so its value is shared
        /// across instances rather than held per object.
        /// </summary>
        private static string wire_left_state;
        public string Wire_left_state
        {
            get { return wire_left_state; }
            set
            {
                wire_left_state = value;

                // A null value is still stored but raises no notification, so the view keeps the
                // previous text until a non-null string arrives; the other front-wire properties
                // follow the same rule.
                if (value != null) On_property_changed("Wire_left_state");
            }
        }

        private string wire_left_amlitude;
        public string Wire_left_amlitude
        {
            get { return wire_left_amlitude; }
            set
            {
                wire_left_amlitude = value;

                if (value != null) On_property_changed("Wire_left_amlitude");
            }
        }

        /// <summary>
        /// Filled only when the connected type is RS or RC; for other types it keeps its last
        /// value.
        /// </summary>
        private string wire_left_relative_amplitude;
        public string Wire_left_relative_amplitude
        {
            get { return wire_left_relative_amplitude; }
            set
            {
                wire_left_relative_amplitude = value;

                if (value != null) On_property_changed("Wire_left_relative_amplitude");
            }
        }

        private string wire_left_linear_amplitude;
        public string Wire_left_linear_amplitude
        {
            get { return wire_left_linear_amplitude; }
            set
            {
                wire_left_linear_amplitude = value;

                if (value != null) On_property_changed("Wire_left_linear_amplitude");
            }
        }

        /// <summary>
        /// Filled for RS, RC, RX and RK; for RS and RC the telemetry key it comes from depends on
        /// Is_robot_have_red_2_system.
        /// </summary>
        private string wire_left_gain;
        public string Wire_left_gain
        {
            get { return wire_left_gain; }
            set
            {
                wire_left_gain = value;

                if (value != null) On_property_changed("Wire_left_gain");
            }
        }

        /// <summary>
        /// Taken from the wire_left_in_out_count telemetry key.
        /// </summary>
        private string wire_left_count;
        public string Wire_left_count
        {
            get { return wire_left_count; }
            set
            {
                wire_left_count = value;

                if (value != null) On_property_changed("Wire_left_count");
            }
        }


        /// <summary>
        /// Right-side counterparts of the fields above, filled from the same telemetry message in
        /// the same pass.
        /// </summary>
        private string wire_right_state;
        public string Wire_right_state
        {
            get { return wire_right_state; }
            set
            {
                wire_right_state = value;

                if (value != null) On_property_changed("Wire_right_state");
            }
        }

        private string wire_right_amplitude;
        public string Wire_right_amplitude
        {
            get { return wire_right_amplitude; }
            set
            {
                wire_right_amplitude = value;

                if (value != null) On_property_changed("Wire_right_amplitude");
            }
        }

        private string wire_right_relative_amplitude;
        public string Wire_right_relative_amplitude
        {
            get { return wire_right_relative_amplitude; }
            set
            {
                wire_right_relative_amplitude = value;

                if (value != null) On_property_changed("Wire_right_relative_amplitude");
            }
        }

        private string wire_right_linear_amplitude;
        public string Wire_right_linear_amplitude
        {
            get { return wire_right_linear_amplitude; }
            set
            {
                wire_right_linear_amplitude = value;

                if (value != null) On_property_changed("Wire_right_linear_amplitude");
            }
        }

        private string wire_right_gain;
        public string Wire_right_gain
        {
            get { return wire_right_gain; }
            set
            {
                wire_right_gain = value;

                if (value != null) On_property_changed("Wire_right_gain");
            }
        }

        private string wire_right_count;
        public string Wire_right_count
        {
            get { return wire_right_count; }
            set
            {
                wire_right_count = value;

                if (value != null) On_property_changed("Wire_right_count");
            }
        }


        /// <summary>
        /// Read for every robot type, before the model switch in the telemetry handler.
        /// </summary>
        private string wire_left_frequency_magnitude;
        public string Wire_left_frequency_magnitude
        {
            get { return wire_left_frequency_magnitude; }
            set
            {
                wire_left_frequency_magnitude = value;

                if (value != null) On_property_changed("Wire_left_frequency_magnitude");
            }
        }


        private string wire_right_frequency_magnitude;
        public string Wire_right_frequency_magnitude
        {
            get { return wire_right_frequency_magnitude; }
            set
            {
                wire_right_frequency_magnitude = value;

                if (value != null) On_property_changed("Wire_right_frequency_magnitude");
            }
        }

        /// <summary>
        /// Double-frequency magnitudes are read for every robot type alongside the base frequency
        /// magnitudes.
        /// </summary>
        private string wire_left_double_frequency_magnitude;
        public string Wire_left_double_frequency_magnitude
        {
            get { return wire_left_double_frequency_magnitude; }
            set
            {
                wire_left_double_frequency_magnitude = value;

                if (value != null) On_property_changed("Wire_left_double_frequency_magnitude");
            }
        }

        private string wire_right_double_frequency_magnitude;
        public string Wire_right_double_frequency_magnitude
        {
            get { return wire_right_double_frequency_magnitude; }
            set
            {
                wire_right_double_frequency_magnitude = value;

                if (value != null) On_property_changed("Wire_right_double_frequency_magnitude");
            }
        }

        /// <summary>
        /// Read for every robot type and shown as the parameter's ToString text, with no scaling or
        /// unit.
        /// </summary>
        private string wire_left_phase_shift;
        public string Wire_left_phase_shift
        {
            get { return wire_left_phase_shift; }
            set
            {
                wire_left_phase_shift = value;

                if (value != null) On_property_changed("Wire_left_phase_shift");
            }
        }

        private string wire_right_phase_shift;
        public string Wire_right_phase_shift
        {
            get { return wire_right_phase_shift; }
            set
            {
                wire_right_phase_shift = value;

                if (value != null) On_property_changed("Wire_right_phase_shift");
            }
        }

        /// <summary>
        /// Filled only for RX and RK, while Wire_agc_volltage_visibility shows this group only for
        /// RX.
        /// </summary>
        private string wire_left_agc_voltage;
        public string Wire_left_agc_voltage
        {
            get { return wire_left_agc_voltage; }
            set
            {
                wire_left_agc_voltage = value;

                if (value != null) On_property_changed("Wire_left_agc_voltage");
            }
        }

        private string wire_right_agc_voltage;
        public string Wire_right_agc_voltage
        {
            get { return wire_right_agc_voltage; }
            set
            {
                wire_right_agc_voltage = value;

                if (value != null) On_property_changed("Wire_right_agc_voltage");
            }
        }



        /// <summary>
        /// Rear-wire fields are filled only when the connected type is RK, and this backing field
        /// is static. Unlike the front fields, these setters notify even when given null, with
        /// Rear_wire_left_count as the one exception.
        /// </summary>
        private static string rear_wire_left_state;
        public string Rear_wire_left_state
        {
            get { return rear_wire_left_state; }
            set
            {
                rear_wire_left_state = value;

                // Raises the notification unconditionally, so assigning null clears the bound
                // text.
                On_property_changed("Rear_wire_left_state");
            }
        }


        private string rear_wire_right_state;
        public string Rear_wire_right_state
        {
            get { return rear_wire_right_state; }
            set
            {
                rear_wire_right_state = value;

                On_property_changed("Rear_wire_right_state");
            }
        }


        private string rear_wire_left_amlitude;
        public string Rear_wire_left_amlitude
        {
            get { return rear_wire_left_amlitude; }
            set
            {
                rear_wire_left_amlitude = value;

                On_property_changed("Rear_wire_left_amlitude");
            }
        }

        private string rear_wire_right_amplitude;
        public string Rear_wire_right_amplitude
        {
            get { return rear_wire_right_amplitude; }
            set
            {
                rear_wire_right_amplitude = value;

                On_property_changed("Rear_wire_right_amplitude");
            }
        }


        private string rear_wire_left_linear_amplitude;
        public string Rear_wire_left_linear_amplitude
        {
            get { return rear_wire_left_linear_amplitude; }
            set
            {
                rear_wire_left_linear_amplitude = value;

                On_property_changed("Rear_wire_left_linear_amplitude");
            }
        }

        private string rear_wire_right_linear_amplitude;
        public string Rear_wire_right_linear_amplitude
        {
            get { return rear_wire_right_linear_amplitude; }
            set
            {
                rear_wire_right_linear_amplitude = value;

                On_property_changed("Rear_wire_right_linear_amplitude");
            }
        }


        private string rear_wire_left_gain;
        public string Rear_wire_left_gain
        {
            get { return rear_wire_left_gain; }
            set
            {
                rear_wire_left_gain = value;

                On_property_changed("Rear_wire_left_gain");
            }
        }

        private string rear_wire_right_gain;
        public string Rear_wire_right_gain
        {
            get { return rear_wire_right_gain; }
            set
            {
                rear_wire_right_gain = value;

                On_property_changed("Rear_wire_right_gain");
            }
        }


        private string rear_wire_left_count;
        public string Rear_wire_left_count
        {
            get { return rear_wire_left_count; }
            set
            {
                rear_wire_left_count = value;

                // The only rear setter that skips notification on null, matching the front-wire
                // rule.
                if (value != null) On_property_changed("Rear_wire_left_count");
            }
        }

        private string rear_wire_right_count;
        public string Rear_wire_right_count
        {
            get { return rear_wire_right_count; }
            set
            {
                rear_wire_right_count = value;

                On_property_changed("Rear_wire_right_count");
            }
        }


        private string rear_wire_left_frequency_magnitude;
        public string Rear_wire_left_frequency_magnitude
        {
            get { return rear_wire_left_frequency_magnitude; }
            set
            {
                rear_wire_left_frequency_magnitude = value;

                On_property_changed("Rear_wire_left_frequency_magnitude");
            }
        }


        private string rear_wire_right_frequency_magnitude;
        public string Rear_wire_right_frequency_magnitude
        {
            get { return rear_wire_right_frequency_magnitude; }
            set
            {
                rear_wire_right_frequency_magnitude = value;

                On_property_changed("Rear_wire_right_frequency_magnitude");
            }
        }

        private string rear_wire_left_double_frequency_magnitude;
        public string Rear_wire_left_double_frequency_magnitude
        {
            get { return rear_wire_left_double_frequency_magnitude; }
            set
            {
                rear_wire_left_double_frequency_magnitude = value;

                On_property_changed("Rear_wire_left_double_frequency_magnitude");
            }
        }

        private string rear_wire_right_double_frequency_magnitude;
        public string Rear_wire_right_double_frequency_magnitude
        {
            get { return rear_wire_right_double_frequency_magnitude; }
            set
            {
                rear_wire_right_double_frequency_magnitude = value;

                On_property_changed("Rear_wire_right_double_frequency_magnitude");
            }
        }

        private string rear_wire_left_phase_shift;
        public string Rear_wire_left_phase_shift
        {
            get { return rear_wire_left_phase_shift; }
            set
            {
                rear_wire_left_phase_shift = value;

                On_property_changed("Rear_wire_left_phase_shift");
            }
        }

        private string rear_wire_right_phase_shift;
        public string Rear_wire_right_phase_shift
        {
            get { return rear_wire_right_phase_shift; }
            set
            {
                rear_wire_right_phase_shift = value;

                On_property_changed("Rear_wire_right_phase_shift");
            }
        }

        /// <summary>
        /// Held as a string so it can carry either "Auto" or a pixel count; Border_resize switches
        /// it between "Auto" and "40".
        /// </summary>
        private string wire_border_height;
        public string Wire_border_height
        {
            get
            {
                // A null backing value reads as "Auto", so the view never receives null from this
                // getter.
                if (wire_border_height == null) return "Auto";
                return wire_border_height;
            }
            set
            {
                wire_border_height = value;

                On_property_changed("Wire_border_height");
            }
        }

        private int text_boxes_min_width;
        public int Text_boxes_min_width1
        {
            // The value is computed on every read as 60 plus Slider_size_added_value, e.g. 15
            // gives 75; text_boxes_min_width, written by the setter, is not read by this getter.
            get { return 60 + Slider_size_added_value; }
            set
            {
                text_boxes_min_width = value;

                On_property_changed("Text_boxes_min_width1");
            }
        }

        /// <summary>
        /// Starts at Disable in the constructor; each telemetry message then sets Enable when the
        /// front Wire_state parameter equals 3 and Work otherwise.
        /// </summary>
        private GuiVariables.ComponentState state;
        public GuiVariables.ComponentState State
        {
            get { return state; }

            set
            {
                state = value;

                On_property_changed("State");
            }
        }

        /// <summary>
        /// Visible only after an RX robot is selected.
        /// </summary>
        private Visibility wire_agc_volltage_visibility;
        public Visibility Wire_agc_volltage_visibility
        {
            get { return wire_agc_volltage_visibility; }
            set
            {
                wire_agc_volltage_visibility = value;

                On_property_changed("Wire_agc_volltage_visibility");
            }
        }

        /// <summary>
        /// Static bool kept in step with Wire_relative_amplitude_visibility by that property's
        /// setter.
        /// </summary>
        private static bool wire_relative_amplitude_is_visible = false;
        public bool Wire_relative_amplitude_is_visible
        {
            get { return wire_relative_amplitude_is_visible; }
            set
            {
                wire_relative_amplitude_is_visible = value;

                On_property_changed("Wire_relative_amplitude_is_visible");
            }
        }

        private Visibility wire_relative_amplitude_visibility;
        public Visibility Wire_relative_amplitude_visibility
        {
            get { return wire_relative_amplitude_visibility; }
            set
            {
                wire_relative_amplitude_visibility = value;
                // Updates the bool first, so its notification is raised before this property's
                // own.
                if (value == Visibility.Visible) Wire_relative_amplitude_is_visible = true;
                else Wire_relative_amplitude_is_visible = false;
                On_property_changed("Wire_relative_amplitude_visibility");
            }
        }


        /// <summary>
        /// Set by the configuration handler: Visible when Is_robot_have_red_2_system is true,
        /// Collapsed otherwise.
        /// </summary>
        private Visibility wire_red_2_parameters_visibility;
        public Visibility Wire_red_2_parameters_visibility
        {
            get { return wire_red_2_parameters_visibility; }
            set
            {
                wire_red_2_parameters_visibility = value;

                On_property_changed("Wire_red_2_parameters_visibility");
            }
        }

        /// <summary>
        /// Visible only for RK, the one type whose telemetry fills the rear-wire fields.
        /// </summary>
        private Visibility rear_wire_visibility;
        public Visibility Rear_wire_visibility
        {
            get { return rear_wire_visibility; }
            set
            {
                rear_wire_visibility = value;

                On_property_changed("Rear_wire_visibility");
            }
        }


        /// <summary>
        /// Relative path of the per-model background picture, starting at the RS image and replaced
        /// by the robot-change handler; null is stored without notification.
        /// </summary>
        private string background_image_path;
        public string Background_image_path
        {
            get { return background_image_path; }
            set
            {
                background_image_path = value;

                if (value != null) On_property_changed("Background_image_path");
            }
        }

        /// <summary>
        /// The image layout fields are static, so their values are shared by all instances; the
        /// constructor sets each of them.
        /// </summary>
        private static AlignmentX grid_default_background_image_alignment_x;
        public AlignmentX Grid_default_background_image_alignment_x
        {
            get { return grid_default_background_image_alignment_x; }
            set
            {
                grid_default_background_image_alignment_x = value;

                On_property_changed("Grid_default_background_image_alignment_x");
            }
        }


        private static AlignmentY grid_default_background_image_alignment_y;
        public AlignmentY Grid_default_background_image_alignment_y
        {
            get { return grid_default_background_image_alignment_y; }
            set
            {
                grid_default_background_image_alignment_y = value;

                On_property_changed("Grid_default_background_image_alignment_y");
            }
        }


        private static Stretch grid_default_background_image_stretch;
        public Stretch Grid_default_background_image_stretch
        {
            get { return grid_default_background_image_stretch; }
            set
            {
                grid_default_background_image_stretch = value;

                On_property_changed("Grid_default_background_image_stretch");
            }
        }


        private static TileMode grid_default_background_tile_mode;
        public TileMode Grid_default_background_image_tile_mode
        {
            get { return grid_default_background_tile_mode; }
            set
            {
                grid_default_background_tile_mode = value;

                On_property_changed("Grid_default_background_image_tile_mode");
            }
        }


        private static double grid_default_background_opacity;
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
        /// Last configuration number read from Manager.Get_robot_info(), or 0 when no robot info is
        /// available.
        /// </summary>
        private static int Robot_configuration = 0;
        /// <summary>
        /// Decides, for RS and RC only, which gain keys the telemetry handler reads; it stays false
        /// until a configuration event arrives.
        /// </summary>
        private static bool Is_robot_have_red_2_system = false;



        /// <summary>
        /// Sets an RS-like starting look: disabled state, AGC, rear and relative-amplitude groups
        /// collapsed and the RS background. It also resets the static Robot_configuration to 0.
        /// </summary>
        public WireViewViewModel()
        {
            // The handler is attached to the shared Publisher and never detached in this class, so
            // the object receives every custom event for as long as it exists.
            Publisher.Instance.Raise_custom_event += Process_event_core;

            State = GuiVariables.ComponentState.Disable;
            Border_double_click_command = new GalaSoft.MvvmLight.Command.RelayCommand<Object>(Border_resize, false);

            Wire_agc_volltage_visibility = Visibility.Collapsed;
            Rear_wire_visibility = Visibility.Collapsed;
            // Going through the property also sets Wire_relative_amplitude_is_visible to false.
            Wire_relative_amplitude_visibility = Visibility.Collapsed;

            // The RS picture stays until a robot-change event selects another model.
            Background_image_path = "/SystemView Background/RS Wire.png";
            Grid_default_background_image_alignment_x = AlignmentX.Left;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            Grid_default_background_image_opacity = 0.0;
            
            Robot_configuration = 0;
            // Starting at "Auto" means the first double-click sets the height to 40.
            Wire_border_height = "Auto";

        }

        /// <summary>
        /// Dispatches by runtime type; any other BaseEventArgs subtype is ignored.
        /// </summary>
        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is TelemetryResponseEvent) { Handle_telemetry_response_event(event_to_process as TelemetryResponseEvent); }
            else if (event_to_process is ConnectedRobotChangeEvent) { Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent); }
            else if (event_to_process is RobotConfigurationEvent) { Handle_robot_configuration_event(event_to_process as RobotConfigurationEvent); }
        }

        /// <summary>
        /// Refreshes every displayed wire value from one telemetry response. Each value is found in
        /// two steps: telemetry_id picks the telemetry message in Response_info, and
        /// Telemetry_data_dictionary maps a parameter name to its index in that message's
        /// api_parameters.
        /// </summary>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                // Works on a copy of Response_info, so the indexes below all apply to one
                // snapshot.
                ObservableCollection<GlobalVariables.ResponseInfoType> temp_response_info = new ObservableCollection<GlobalVariables.ResponseInfoType>(telemetry_response_event.Response_info);

                // Index of the telemetry message for GlobalVariables.DeviceType.Transiver; an
                // out-of-range index throws and is handled by the catch below.
                int telemetry_id = Manager.Get_api_message_id("Telemetry", GlobalVariables.DeviceType.Transiver);
                // A name missing from this dictionary throws KeyNotFoundException; values already
                // assigned in this pass keep their new text and the rest keep the old.
                var dict = telemetry_response_event.Telemetry_data_dictionary;

                Wire_left_linear_amplitude = temp_response_info[telemetry_id].api_parameters[dict["wire_left_linear_amplitude"]].parameter.ToString();
                Wire_right_linear_amplitude = temp_response_info[telemetry_id].api_parameters[dict["wire_right_linear_amplitude"]].parameter.ToString();

                // Both sides come from the same Wire_state parameter; the second argument is 0 for
                // the left and 1 for the right property, and the third is 0 here but 1 for the
                // rear wire.
                Wire_left_state = GlobalFunctions.Convert_robot_wire_state_to_string(temp_response_info[telemetry_id].api_parameters[dict["Wire_state"]].parameter, 0, 0);
                Wire_right_state = GlobalFunctions.Convert_robot_wire_state_to_string(temp_response_info[telemetry_id].api_parameters[dict["Wire_state"]].parameter, 1, 0);

                Wire_left_amlitude = temp_response_info[telemetry_id].api_parameters[dict["wire_left_amplitude"]].parameter.ToString();
                Wire_left_count = temp_response_info[telemetry_id].api_parameters[dict["wire_left_in_out_count"]].parameter.ToString();
                Wire_right_amplitude = temp_response_info[telemetry_id].api_parameters[dict["wire_right_amplitude"]].parameter.ToString();
                Wire_right_count = temp_response_info[telemetry_id].api_parameters[dict["wire_right_in_out_count"]].parameter.ToString();

                Wire_left_frequency_magnitude = temp_response_info[telemetry_id].api_parameters[dict["wire_left_frequency_magnitude"]].parameter.ToString();
                Wire_right_frequency_magnitude = temp_response_info[telemetry_id].api_parameters[dict["wire_right_frequency_magnitude"]].parameter.ToString();

                Wire_left_double_frequency_magnitude = temp_response_info[telemetry_id].api_parameters[dict["wire_left_double_frequency_magnitude"]].parameter.ToString();
                Wire_right_double_frequency_magnitude = temp_response_info[telemetry_id].api_parameters[dict["wire_right_double_frequency_magnitude"]].parameter.ToString();

                Wire_left_phase_shift = temp_response_info[telemetry_id].api_parameters[dict["wire_left_phase_shift"]].parameter.ToString();
                Wire_right_phase_shift = temp_response_info[telemetry_id].api_parameters[dict["wire_right_phase_shift"]].parameter.ToString();


                // Compares the raw Wire_state value, not the converted strings: exactly 3 gives
                // Enable, any other value gives Work.
                if (temp_response_info[telemetry_id].api_parameters[dict["Wire_state"]].parameter == 3) State = GuiVariables.ComponentState.Enable;
                else State = GuiVariables.ComponentState.Work;


                // Connected_robot_type chooses which model-specific values are read; for a type
                // not listed, only the common fields above are updated.
                switch (Connected_robot_type)
                {
                    case (GlobalVariables.RobotType.RS):
                    case (GlobalVariables.RobotType.RC):

                        Wire_left_relative_amplitude = temp_response_info[telemetry_id].api_parameters[dict["wire_left_relative_amplitude"]].parameter.ToString();
                        Wire_right_relative_amplitude = temp_response_info[telemetry_id].api_parameters[dict["wire_right_relative_amplitude"]].parameter.ToString();

                        // When the configuration handler flagged the robot, RS and RC read
                        // wire_gain_left and wire_gain_right, otherwise wire_left_gain and
                        // wire_right_gain.
                        if (Is_robot_have_red_2_system)
                        {
                            Wire_left_gain = temp_response_info[telemetry_id].api_parameters[dict["wire_gain_left"]].parameter.ToString();
                            Wire_right_gain = temp_response_info[telemetry_id].api_parameters[dict["wire_gain_right"]].parameter.ToString();
                        } 
                        else
                        {
                            Wire_left_gain = temp_response_info[telemetry_id].api_parameters[dict["wire_left_gain"]].parameter.ToString();
                            Wire_right_gain = temp_response_info[telemetry_id].api_parameters[dict["wire_right_gain"]].parameter.ToString();
                        }

                        break;

                    // RX reads the wire_left_gain and wire_right_gain keys without checking the
                    // flag, plus the AGC voltages.
                    case (GlobalVariables.RobotType.RX):

                        Wire_left_agc_voltage = temp_response_info[telemetry_id].api_parameters[dict["wire_left_agc_voltage"]].parameter.ToString();
                        Wire_right_agc_voltage = temp_response_info[telemetry_id].api_parameters[dict["wire_right_agc_voltage"]].parameter.ToString();

                        Wire_left_gain = temp_response_info[telemetry_id].api_parameters[dict["wire_left_gain"]].parameter.ToString();
                        Wire_right_gain = temp_response_info[telemetry_id].api_parameters[dict["wire_right_gain"]].parameter.ToString();

                        break;

                    // RK reads everything RX reads and then the full rear-wire set; rear state
                    // comes from rear_wire_state with the last argument set to 1.
                    case (GlobalVariables.RobotType.RK):

                        Wire_left_agc_voltage = temp_response_info[telemetry_id].api_parameters[dict["wire_left_agc_voltage"]].parameter.ToString();
                        Wire_right_agc_voltage = temp_response_info[telemetry_id].api_parameters[dict["wire_right_agc_voltage"]].parameter.ToString();

                        Wire_left_gain = temp_response_info[telemetry_id].api_parameters[dict["wire_left_gain"]].parameter.ToString();
                        Wire_right_gain = temp_response_info[telemetry_id].api_parameters[dict["wire_right_gain"]].parameter.ToString();
                                                
                        Rear_wire_left_state = GlobalFunctions.Convert_robot_wire_state_to_string(temp_response_info[telemetry_id].api_parameters[dict["rear_wire_state"]].parameter, 0, 1);
                        Rear_wire_right_state = GlobalFunctions.Convert_robot_wire_state_to_string(temp_response_info[telemetry_id].api_parameters[dict["rear_wire_state"]].parameter, 1, 1);

                        Rear_wire_left_amlitude = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_left_amplitude"]].parameter.ToString();
                        Rear_wire_right_amplitude = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_right_amplitude"]].parameter.ToString();

                        Rear_wire_left_linear_amplitude = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_left_linear_amplitude"]].parameter.ToString();
                        Rear_wire_right_linear_amplitude = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_right_linear_amplitude"]].parameter.ToString();

                        Rear_wire_left_gain = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_left_gain"]].parameter.ToString();
                        Rear_wire_right_gain = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_right_gain"]].parameter.ToString();

                        Rear_wire_left_count = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_left_count"]].parameter.ToString();
                        Rear_wire_right_count = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_right_count"]].parameter.ToString();

                        Rear_wire_left_frequency_magnitude = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_left_frequency_magnitude"]].parameter.ToString();
                        Rear_wire_right_frequency_magnitude = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_right_frequency_magnitude"]].parameter.ToString();

                        Rear_wire_left_double_frequency_magnitude = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_left_double_frequency_magnitude"]].parameter.ToString();
                        Rear_wire_right_double_frequency_magnitude = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_right_double_frequency_magnitude"]].parameter.ToString();

                        Rear_wire_left_phase_shift = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_left_phase_shift"]].parameter.ToString();
                        Rear_wire_right_phase_shift = temp_response_info[telemetry_id].api_parameters[dict["rear_wire_right_phase_shift"]].parameter.ToString();

                        break;
                }
            }

            catch (Exception e)
            {
                // Any failure in the pass goes to Manager.Catch_exception and is not rethrown, so
                // later telemetry events are still handled.
                Manager.Catch_exception(e);
            }
        }

        /// <summary>
        /// Sets the background image and group visibility from the newly connected type; for a type
        /// not listed every value stays as it was. Is_robot_have_red_2_system is left to the
        /// configuration handler.
        /// </summary>
        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            switch (selected_robot_change_event.Robot_type)
            {
                case (GlobalVariables.RobotType.RS):
                    Background_image_path = "/SystemView Background/RS Wire.png";
                    Wire_agc_volltage_visibility = Visibility.Collapsed;
                    Rear_wire_visibility = Visibility.Collapsed;
                    Wire_relative_amplitude_visibility = Visibility.Visible;
                    break;
                case (GlobalVariables.RobotType.RC):
                    Background_image_path = "/SystemView Background/RC Wire.png";
                    Wire_agc_volltage_visibility = Visibility.Collapsed;
                    Rear_wire_visibility = Visibility.Collapsed;
                    Wire_relative_amplitude_visibility = Visibility.Visible;
                    break;
                case (GlobalVariables.RobotType.RX):
                    Background_image_path = "/SystemView Background/RX Wire.png";
                    Wire_agc_volltage_visibility = Visibility.Visible;
                    Rear_wire_visibility = Visibility.Collapsed;
                    Wire_relative_amplitude_visibility = Visibility.Collapsed;
                    break;
                case (GlobalVariables.RobotType.RK):
                    Background_image_path = "/SystemView Background/RK Wire.png";
                    Wire_agc_volltage_visibility = Visibility.Collapsed;
                    Rear_wire_visibility = Visibility.Visible;
                    Wire_relative_amplitude_visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Recomputes Is_robot_have_red_2_system from the event's robot type and the configuration
        /// number, then shows or hides the related fields.
        /// </summary>
        private void Handle_robot_configuration_event(RobotConfigurationEvent robot_configuration_event)
        {
            // Manager.Get_robot_info() is called twice, once to test for null and once to read the
            // value; a null result gives configuration 0.
            Robot_configuration = Manager.Get_robot_info() != null ? Manager.Get_robot_info().Robot_configuration : 0;

            // Reset first so a flag set for an earlier robot does not carry over to a type that is
            // not listed below.
            Is_robot_have_red_2_system = false;

            switch (robot_configuration_event.Robot_type)
            {
                case (GlobalVariables.RobotType.RS):
                    // RS needs configuration 3 or higher: 2 leaves the flag false, 3 sets it.
                    if (Robot_configuration >= 3) Is_robot_have_red_2_system = true;
                    break;
                case (GlobalVariables.RobotType.RC):
                    // RC needs 4 or higher, so configuration 3 sets the flag for RS but not for
                    // RC.
                    if (Robot_configuration >= 4) Is_robot_have_red_2_system = true;
                    break;
                case (GlobalVariables.RobotType.RX):
                    // RX and RK are flagged whatever their configuration number.
                    Is_robot_have_red_2_system = true;
                    break;
                case (GlobalVariables.RobotType.RK):
                    Is_robot_have_red_2_system = true;
                    break;
            }

            if (Is_robot_have_red_2_system) Wire_red_2_parameters_visibility = Visibility.Visible;
            else Wire_red_2_parameters_visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// "Auto" becomes "40" and anything else, including a null field, becomes "Auto". The
        /// backing field is compared rather than the property, whose getter would turn null into
        /// "Auto".
        /// </summary>
        private void Border_resize(Object name)
        {
            if (wire_border_height == "Auto") Wire_border_height = "40";
            else Wire_border_height = "Auto";

        }
    }
}
