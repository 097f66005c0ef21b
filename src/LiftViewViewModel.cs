/*
 * Drives the lift panel, built on first read of Instance. The constructor subscribes to the
 * Publisher's custom event, sets the panel's defaults and binds the double-click command.
 * Process_event_core sends robot-change events to the handler that picks which reading block is
 * visible, and telemetry events to the handler that fills the lift texts and State. Which
 * telemetry fields are read depends on the globally connected robot type, not on the event. The
 * background image settings live in static fields shared by every instance of the class. Each
 * property setter raises On_property_changed with the property name so bindings refresh.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using static Server.GlobalVariables;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using static Server.GlobalFunctions;
using System.Collections.ObjectModel;

namespace ZALVEFEN
{
    class LiftViewViewModel : ViewModelBase
    {
        #region Declare instance
        /// <summary>
        /// Volatile, so the first null check outside the lock sees a fully built instance that
        /// another thread published.
        /// </summary>
        static volatile LiftViewViewModel instance;
        private static readonly object lockObj = new object();
        #endregion

        #region Property get and set

        /// <summary>
        /// Subscribing here means every instance built receives Publisher events from its
        /// construction on. Nothing in this class removes the handler, so the Publisher keeps a
        /// reference to the instance.
        /// </summary>
        public LiftViewViewModel()
        {
            Publisher.Instance.Raise_custom_event += Process_event_core;
            // Starts Disable; only RK telemetry later moves it to Work or Enable.
            State = GuiVariables.ComponentState.Disable;
            // The command parameter is passed to Border_resize, which ignores it.
            Border_double_click_command = new RelayCommand<Object>(Border_resize);
            Background_image_path = "/SystemView Background/RX Lift Sensor.png";
            Grid_default_background_image_alignment_x = AlignmentX.Left;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            // Opacity 0 leaves the background image invisible until something sets this higher.
            Grid_default_background_image_opacity = 0;
            // Starts expanded; Border_resize flips between "Auto" and "40".
            Lift_border_height = "Auto";
            // The single-reading block is shown by default, which matches the RK case of the
            // robot-change handler.
            Lift_reading_visibility = Visibility.Visible;
            Lift_reading_rk_visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The lock is taken only while the instance is still null. After the first build every
        /// read returns the stored object without locking.
        /// </summary>
        public static LiftViewViewModel Instance            //property name
        {
            get
            {
                if (instance == null)                       //check for null pointer
                {
                    lock (lockObj)
                    {
                        if (instance == null)               //double check for null pointer
                        {
                            instance = new LiftViewViewModel();                                                  //contruct the instance
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// Runs Border_resize on each invocation.
        /// </summary>
        public RelayCommand<Object> Border_double_click_command { get; set; }

        private string lift_border_height;
        public string Lift_border_height            //property name
        {
            get
            {
                // A null field reads as "Auto", so bindings never get null. Border_resize checks
                // the field, not this getter, and turns a null field into "Auto".
                if (lift_border_height == null)                       //check for null pointer
                    return "Auto";
                else
                    return lift_border_height;
            }
            set
            {
                lift_border_height = value;
                On_property_changed("Lift_border_height");
            }
        }

        private Visibility lift_reading_visibility;
        /// <summary>
        /// Shown for RK robots, and by default before any robot-change event arrives.
        /// </summary>
        public Visibility Lift_reading_visibility            //property name
        {
            get
            {
                return lift_reading_visibility;
            }
            set
            {
                lift_reading_visibility = value;
                On_property_changed("Lift_reading_visibility");
            }
        }

        private Visibility lift_reading_rk_visibility;
        /// <summary>
        /// Shown only for RK_LongLife, which reports front-left, front-right and rear readings
        /// instead of a single one.
        /// </summary>
        public Visibility Lift_reading_rk_visibility            //property name
        {
            get
            {
                return lift_reading_rk_visibility;
            }
            set
            {
                lift_reading_rk_visibility = value;
                On_property_changed("Lift_reading_rk_visibility");
            }
        }

        private string lift_state;
        public string Lift_state            //property name
        {
            get
            {
                return lift_state;
            }
            set
            {
                lift_state = value;
                // A null value still overwrites the field but raises no change notification.
                // Bindings then keep the old text while the getter returns null.
                if(value != null)
                On_property_changed("Lift_state");
            }
        }

        private string lift_reading;
        public string Lift_reading            //property name
        {
            get
            {
                return lift_reading;
            }
            set
            {
                lift_reading = value;
                // Same null rule as Lift_state: the field is cleared, but no notification is
                // raised.
                if (value != null)
                    On_property_changed("Lift_reading");
            }
        }

        private string lift_front_left_reading;
        /// <summary>
        /// Filled only from RK_LongLife telemetry. Lift_front_right_reading and Lift_rear_reading
        /// follow the same pattern.
        /// </summary>
        public string Lift_front_left_reading            //property name
        {
            get
            {
                return lift_front_left_reading;
            }
            set
            {
                lift_front_left_reading = value;
                On_property_changed("Lift_front_left_reading");
            }
        }
        private string lift_front_right_reading;
        public string Lift_front_right_reading            //property name
        {
            get
            {
                return lift_front_right_reading;
            }
            set
            {
                lift_front_right_reading = value;
                On_property_changed("Lift_front_right_reading");
            }
        }
        private string lift_rear_reading;
        public string Lift_rear_reading            //property name
        {
            get
            {
                return lift_rear_reading;
            }
            set
            {
                lift_rear_reading = value;
                On_property_changed("Lift_rear_reading");
            }
        }

        private GuiVariables.ComponentState state;
        /// <summary>
        /// Set from RK telemetry: a non-zero lift_state gives Work, zero gives Enable. RK_LongLife
        /// telemetry leaves it unchanged.
        /// </summary>
        public GuiVariables.ComponentState State            //property name
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                On_property_changed("State");
            }
        }

        string background_image_path;
        public string Background_image_path            //property name
        {
            get
            {
                return background_image_path;
            }
            set
            {
                background_image_path = value;
                if (value != null)
                    On_property_changed("Background_image_path");
            }
        }
        /// <summary>
        /// The backing field is static, so every instance returns whatever value was last set
        /// through any instance. Only the instance that was written raises the change notification.
        /// The other background fields below follow the same rule.
        /// </summary>
        static AlignmentX grid_default_background_image_alignment_x;
        public AlignmentX Grid_default_background_image_alignment_x            //property name
        {
            get
            {
                return grid_default_background_image_alignment_x;
            }
            set
            {
                grid_default_background_image_alignment_x = value;
                On_property_changed("Grid_default_background_image_alignment_x");
            }
        }

        static AlignmentY grid_default_background_image_alignment_y;
        public AlignmentY Grid_default_background_image_alignment_y            //property name
        {
            get
            {
                return grid_default_background_image_alignment_y;
            }
            set
            {
                grid_default_background_image_alignment_y = value;
                On_property_changed("Grid_default_background_image_alignment_y");
            }
        }

        static Stretch grid_default_background_image_stretch;
        public Stretch Grid_default_background_image_stretch            //property name
        {
            get
            {
                return grid_default_background_image_stretch;
            }
            set
            {
                grid_default_background_image_stretch = value;
                On_property_changed("Grid_default_background_image_stretch");
            }
        }

        static TileMode grid_default_background_tile_mode;
        public TileMode Grid_default_background_image_tile_mode            //property name
        {
            get
            {
                return grid_default_background_tile_mode;
            }
            set
            {
                grid_default_background_tile_mode = value;
                On_property_changed("Grid_default_background_image_tile_mode");
            }
        }

        static double grid_default_background_opacity;
        public double Grid_default_background_image_opacity            //property name
        {
            get
            {
                return grid_default_background_opacity;
            }
            set
            {
                grid_default_background_opacity = value;
                On_property_changed("Grid_default_background_image_opacity");
            }
        }
        #endregion

        #region Public methods
        #endregion

        #region Private methods
        /// <summary>
        /// Only telemetry responses and connected-robot changes are handled; any other event type
        /// is ignored.
        /// </summary>
        void Process_event_core(object sender, BaseEventArgs event_to_process)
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
        /// Exactly one of the two reading blocks is visible for RK and RK_LongLife, and neither for
        /// MARS or PHOBOS. A robot type with no case here leaves both visibilities as they were.
        /// </summary>
        void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            switch (selected_robot_change_event.Robot_type)
            {
                case RobotType.MARS:
                    Lift_reading_visibility = Visibility.Collapsed;
                    Lift_reading_rk_visibility = Visibility.Collapsed;
                    break;
                case RobotType.PHOBOS:
                    Lift_reading_visibility = Visibility.Collapsed;
                    Lift_reading_rk_visibility = Visibility.Collapsed;
                    break;
                case RobotType.RK:
                    Lift_reading_visibility = Visibility.Visible;
                    Lift_reading_rk_visibility = Visibility.Collapsed;
                    break;
                case RobotType.RK_LongLife:
                    Lift_reading_visibility = Visibility.Collapsed;
                    Lift_reading_rk_visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Copies the response list, then uses the Telemetry message id from Manager as the
        /// position of the telemetry entry in that list. The dictionary on the event maps field
        /// names such as "lift_state" to positions in that entry's api_parameters. A missing key or
        /// an out-of-range position throws. The exception goes to Manager.Catch_exception, and
        /// properties assigned before the throw keep their new values.
        /// </summary>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                // The ObservableCollection constructor copies the items into a new collection that
                // is indexed by message id below.
                ObservableCollection<ResponseInfoType> api_cmd_response_collection = new ObservableCollection<ResponseInfoType>(telemetry_response_event.Response_info);
                int telemetry_cmd = Manager.Get_api_message_id("Telemetry", DeviceType.None);
                Dictionary<string, int> telemetry_cmd_data_dictionary = telemetry_response_event.Telemetry_data_dictionary;
                // Chooses fields by the connected robot type from the global state, not by
                // anything in the event. Types without a case update nothing.
                switch(Connected_robot_type)
                {
                    case RobotType.RK:
                        Lift_state = Convert_robot_lift_state_to_string(api_cmd_response_collection[telemetry_cmd].api_parameters[telemetry_cmd_data_dictionary["lift_state"]].parameter);
                        Lift_reading = api_cmd_response_collection[telemetry_cmd].api_parameters[telemetry_cmd_data_dictionary["lift_reading"]].parameter.ToString();
                        // Reads the same lift_state parameter again. For example, 0 sets State to
                        // Enable, while 1 or any other non-zero value sets it to Work.
                        if (api_cmd_response_collection[telemetry_cmd].api_parameters[telemetry_cmd_data_dictionary["lift_state"]].parameter != 0)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;
                        break;
                    case RobotType.RK_LongLife:
                        // For RK_LongLife only the state text and the three corner readings
                        // change. Lift_reading and State are not touched.
                        Lift_state = Convert_robot_lift_state_to_string(api_cmd_response_collection[telemetry_cmd].api_parameters[telemetry_cmd_data_dictionary["lift_state"]].parameter);
                        Lift_front_left_reading = api_cmd_response_collection[telemetry_cmd].api_parameters[telemetry_cmd_data_dictionary["lift_reading_front_left"]].parameter.ToString();
                        Lift_front_right_reading = api_cmd_response_collection[telemetry_cmd].api_parameters[telemetry_cmd_data_dictionary["lift_reading_front_right"]].parameter.ToString();
                        Lift_rear_reading = api_cmd_response_collection[telemetry_cmd].api_parameters[telemetry_cmd_data_dictionary["lift_reading_rear"]].parameter.ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Reports the exception with this method's name instead of rethrowing, so the
                // Publisher's event dispatch continues.
                Manager.Catch_exception(ex, "Handle_telemetry_response_event", 418, "");
            }
        }

        /// <summary>
        /// Toggles the border height on each double-click: "Auto" becomes "40", and "40" becomes
        /// "Auto". Any other field value, null included, also becomes "Auto".
        /// </summary>
        void Border_resize(Object name)
        {
            if (lift_border_height == "Auto")
                Lift_border_height = "40";
            else
                Lift_border_height = "Auto"; 
        }
        #endregion
    }
}
