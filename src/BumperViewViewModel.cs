/*
 * Holds the display state for one bumper telemetry panel and keeps it in step with events from
 * Server.Publisher. The shared Instance is built lazily, and its constructor subscribes
 * Process_event_core to the publisher and sets the default layout, background and height values.
 * Each incoming event goes either to the robot-change handler, which only swaps which of the two
 * layout groups is visible, or to the telemetry handler, which reads the bumper message out of the
 * response by index and writes the text and State properties. The double-click command toggles the
 * panel height string between its two values, separately from any events.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Linq;


using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace ZALVEFEN
{
    /// <summary>
    /// Every setter raises On_property_changed with its own property name so bound views refresh.
    /// The string setters skip that notification when given null.
    /// </summary>
    public class BumperViewViewModel: ViewModelBase
    {
        /// <summary>
        /// lockObj guards only the first creation of instance, and volatile makes the assigned
        /// reference visible to threads that read it outside the lock.
        /// </summary>
        static readonly object lockObj = new object();
        static volatile BumperViewViewModel instance;
        /// <summary>
        /// Double-checked creation: the outer null test avoids taking the lock once the instance
        /// exists, and the inner test stops two threads that both passed the outer test from each
        /// building an object. Only objects obtained through this property are shared.
        /// </summary>
        public static BumperViewViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new BumperViewViewModel();
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// Set once in the constructor. It runs Border_resize with the command parameter, which
        /// that method ignores.
        /// </summary>
        public RelayCommand<object> Border_double_click_command { get; set; }
        #region RS/RK Common
        /// <summary>
        /// A null field reads as "Auto" through the property, but Border_resize compares the field
        /// itself. The constructor's explicit "Auto" is what makes the first double-click switch to
        /// "40" rather than appear to do nothing.
        /// </summary>
        private string bumper_border_height;
        public string Bumper_border_height
        {
            get
            {
                if (bumper_border_height == null)
                    return "Auto";
                return bumper_border_height;
            }
            set
            {
                bumper_border_height = value;
                On_property_changed("Bumper_border_height");
            }
        }
        /// <summary>
        /// Text form of the raw bumper state, produced by Convert_robot_bumper_state_to_string.
        /// Assigning null stores it but raises no notification, so a bound view keeps showing the
        /// previous text.
        /// </summary>
        private string bumper_state;
        public string Bumper_state 
        {
            get 
            {
                return bumper_state;
            }
            set 
            {
                bumper_state = value;
                if( value != null )
                    On_property_changed("Bumper_state"); 
            } 
        } 
        /// <summary>
        /// Filled only when the connected robot is RS; other robot types leave the last value in
        /// place.
        /// </summary>
        private string bumper_left_reading;     
        public string Bumper_left_reading
        {
            get
            {
                return bumper_left_reading;
            }
            set
            {
                bumper_left_reading = value;
                if( value != null )
                    On_property_changed("Bumper_left_reading"); 
            }
        }

        private string bumper_right_reading;     
        public string Bumper_right_reading
        {
            get
            {
                return bumper_right_reading;
            }
            set
            {
                bumper_right_reading = value;
                if( value != null )
                    On_property_changed("Bumper_right_reading"); 
            }
        }

        #region Add new parameter for RK
        /// <summary>
        /// The X, Y and Z readings are filled only for RK robots, from the bumper_x_reading,
        /// bumper_y_reading and bumper_z_reading parameters.
        /// </summary>
        private string bumper_reading_x;     
        public string Bumper_reading_x
        {
            get
            {
                return bumper_reading_x;
            }
            set
            {
                bumper_reading_x = value;
                if( value != null )
                    On_property_changed("Bumper_reading_x"); 
            }
        }

        private string bumper_reading_y;     
        public string Bumper_reading_y
        {
            get
            {
                return bumper_reading_y;
            }
            set
            {
                bumper_reading_y = value;
                if( value != null )
                    On_property_changed("Bumper_reading_y"); 
            }
        }

        private string bumper_reading_z;     
        public string Bumper_reading_z
        {
            get
            {
                return bumper_reading_z;
            }
            set
            {
                bumper_reading_z = value;
                if( value != null )
                    On_property_changed("Bumper_reading_z"); 
            }
        }

        /// <summary>
        /// Starts as Disable. Telemetry sets Work when the raw bumper state is non-zero and Enable
        /// when it is zero, for RS, RMP200 and RK only; RMP400 and other types never change it
        /// here.
        /// </summary>
        private GuiVariables.ComponentState state;
        public GuiVariables.ComponentState State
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

        /// <summary>
        /// The robot-change handler always sets the RS and RK visibilities as a pair, one Visible
        /// and the other Collapsed.
        /// </summary>
        private Visibility bumper_rs_visibility;
        public Visibility Bumper_rs_visibility
        {
            get
            {
                return bumper_rs_visibility;
            }
            set
            {
                bumper_rs_visibility = value;
                On_property_changed("Bumper_rs_visibility");
            }
        }

        private Visibility bumper_rk_visibility;
        public Visibility Bumper_rk_visibility
        {
            get
            {
                return bumper_rk_visibility;
            }
            set
            {
                bumper_rk_visibility = value;
                On_property_changed("Bumper_rk_visibility");
            }
        }

        #endregion
        string background_image_path;
        public string Background_image_path
        {
            get
            {
                return background_image_path;
            }
            set
            {
                background_image_path = value;
                if( value != null )
                    On_property_changed("Background_image_path");
            }
        }
        /// <summary>
        /// The background settings live in static fields, so every instance reads and writes the
        /// same values, while each setter notifies only the instance it was called on.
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
                On_property_changed("Grid_default_background_image_alignment_x");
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
                On_property_changed("Grid_default_background_image_alignment_y");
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
                On_property_changed("Grid_default_background_image_stretch");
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
                On_property_changed("Grid_default_background_image_tile_mode");
            }
        }
        /// <summary>
        /// WPF opacity runs from 0.0 to 1.0, and the constructor's 0.0 makes the background image
        /// fully transparent.
        /// </summary>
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
                On_property_changed("Grid_default_background_image_opacity");
            }
        }
        #endregion

        #region Constructor
        public BumperViewViewModel()
        {
            // Each constructed instance attaches its own handler, so the publisher's event holds a
            // reference to it for as long as the handler stays attached.
            Server.Publisher.Instance.Raise_custom_event += Process_event_core;
            State = GuiVariables.ComponentState.Disable;

            // Passing false as keepTargetAlive makes the command hold its handler's target weakly
            // instead of keeping this instance alive by itself.
            this.Border_double_click_command = new RelayCommand<object>(Border_resize, false);

            this.Background_image_path = "/SystemView Background/RS Bumper.png";
            this.Grid_default_background_image_alignment_x = AlignmentX.Left;
            this.Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            this.Grid_default_background_image_stretch = Stretch.None;
            this.Grid_default_background_image_tile_mode = TileMode.Tile;
            this.Grid_default_background_image_opacity = 0.0;

            // These defaults match what the robot-change handler sets for RS, so the panel shows
            // the RS layout until a change event says otherwise.
            Bumper_border_height = "Auto";
            Bumper_rs_visibility = Visibility.Visible;
            Bumper_rk_visibility = Visibility.Collapsed;
        }
        #endregion

        #region First function called when receive data from server
        /// <summary>
        /// Runs synchronously on whichever thread raises the publisher event. Events of any other
        /// type are ignored.
        /// </summary>
        private void Process_event_core(object sender, Server.Events.BaseEventArgs event_to_process)
        {
            if (event_to_process is Server.Events.TelemetryResponseEvent)
            {
                Handle_telemetry_response_event(event_to_process as Server.Events.TelemetryResponseEvent);
            }
            else if (event_to_process is Server.Events.ConnectedRobotChangeEvent)
            {
                Handle_selected_robot_change_event(event_to_process as Server.Events.ConnectedRobotChangeEvent);
            }
        }
        #endregion

        #region Switch between RS / RK
        /// <summary>
        /// Only the visibilities change here; the readings and State are untouched. RMP200, RMP400
        /// and RCV reuse the RS layout, and a robot type not listed leaves both visibilities as
        /// they were.
        /// </summary>
        private void Handle_selected_robot_change_event(Server.Events.ConnectedRobotChangeEvent selected_robot_change_event)
        {
            switch (selected_robot_change_event.Robot_type)
            {
                case Server.GlobalVariables.RobotType.RS:
                    Bumper_rs_visibility = Visibility.Visible;
                    Bumper_rk_visibility = Visibility.Collapsed;
                    break;

                case Server.GlobalVariables.RobotType.RK:
                    Bumper_rs_visibility = Visibility.Collapsed;
                    Bumper_rk_visibility = Visibility.Visible;
                    break;

                case Server.GlobalVariables.RobotType.RMP200:
                case Server.GlobalVariables.RobotType.RMP400:
                case Server.GlobalVariables.RobotType.RCV:
                    Bumper_rs_visibility = Visibility.Visible;
                    Bumper_rk_visibility = Visibility.Collapsed;
                    break;

            }
        }
        #endregion

        /// <summary>
        /// Maps one telemetry response onto the properties for the robot type in
        /// Connected_robot_type. Response_info is indexed by API message id, and
        /// Telemetry_data_dictionary maps a parameter name to its position within that message's
        /// api_parameters. For example, if the bumper message id is 3 and "bumper_state" maps to 0,
        /// the raw state is Samples_collection[3].api_parameters[0].parameter.
        /// </summary>
        public void Handle_telemetry_response_event(Server.Events.TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                // Copied into a collection so entries can be taken by position. An entry's
                // position must equal its API message id.
                ObservableCollection<Server.GlobalVariables.ResponseInfoType> Samples_collection = new ObservableCollection<Server.GlobalVariables.ResponseInfoType>(telemetry_response_event.Response_info);
                // Position of the bumper message within Samples_collection, looked up by message
                // category and device type.
                int bumper_api_message_id = Server.Manager.Get_api_message_id("Telemetry", Server.GlobalVariables.DeviceType.BUMPER);
                Dictionary<string, int> telemetry_data_dictionary = telemetry_response_event.Telemetry_data_dictionary;

                switch (Connected_robot_type)
                {
                    case Server.GlobalVariables.RobotType.RS:
                        // The left and right readings are written after the state text. If a later
                        // lookup throws, the values assigned before it stay set.
                        Bumper_state = Server.GlobalFunctions.Convert_robot_bumper_state_to_string(Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_state"]].parameter);
                        Bumper_left_reading = Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_left_reading"]].parameter.ToString();
                        Bumper_right_reading = Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_right_reading"]].parameter.ToString();

                        // A raw state of 0 gives Enable; any other value, such as 1 or 2, gives
                        // Work.
                        if (Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_state"]].parameter != 0)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;

                        break;

                    case Server.GlobalVariables.RobotType.RMP200:
                        Bumper_state = Server.GlobalFunctions.Convert_robot_bumper_state_to_string(Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_state"]].parameter);

                        if (Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_state"]].parameter != 0)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;

                        break;

                    // Only the state text is updated for RMP400, so State keeps its previous
                    // value, which is Disable if no other branch ever ran.
                    case Server.GlobalVariables.RobotType.RMP400:
                        Bumper_state = Server.GlobalFunctions.Convert_robot_bumper_state_to_string(Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_state"]].parameter);

                        break;

                    case Server.GlobalVariables.RobotType.RK:
                        Bumper_state = Server.GlobalFunctions.Convert_robot_bumper_state_to_string(Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_state"]].parameter);

                        if (Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_state"]].parameter != 0)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;

                        Bumper_reading_x = Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_x_reading"]].parameter.ToString();
                        Bumper_reading_y = Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_y_reading"]].parameter.ToString();
                        Bumper_reading_z = Samples_collection[bumper_api_message_id].api_parameters[telemetry_data_dictionary["bumper_z_reading"]].parameter.ToString();
                        break;
                    // RCV and any other type update nothing, even though RCV has a layout in the
                    // robot-change handler.
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                // A missing dictionary key, an out-of-range index or a null response all end here.
                // The exception is passed to Server.Manager.Catch_exception and the method returns
                // without rethrowing.
                Server.Manager.Catch_exception(ex);
            }
        }

        /// <summary>
        /// Toggles the height: "Auto" becomes "40", and anything else, including a null field,
        /// becomes "Auto". The name argument is not used.
        /// </summary>
        private void Border_resize(object name)
        {
            if (bumper_border_height == "Auto") Bumper_border_height = "40"; else Bumper_border_height = "Auto";
        }
    }
}
