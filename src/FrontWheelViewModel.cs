/*
 * Shows the front wheel dropoff state, dropoff reading and odometer ticks of the connected robot,
 * taken from telemetry that arrives on the Publisher event bus. The constructor subscribes and
 * sets defaults; a TelemetryResponseEvent fills the values according to Connected_robot_type, and
 * a ConnectedRobotChangeEvent swaps the background image and the reading's visibility. A
 * double-click command toggles the data border between "Auto" and "40". The background layout
 * settings are static, so all instances of this class share them.
 */
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using System;

namespace ZALVEFEN
{
    /// <summary>
    /// Extracts Telemetry front_wheel information and shows it to the user.
    /// </summary>
    /// <seealso cref="ZALVEFEN.ViewModelBase" />
    public class FrontWheelViewModel : ViewModelBase
    {
        #region Singelton
        private static readonly object lockObj = new object();
        private static volatile FrontWheelViewModel instance;
        /// <summary>
        /// Same double-checked lazy creation as the other view models, giving one shared instance
        /// through this property.
        /// </summary>
        public static FrontWheelViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new FrontWheelViewModel();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion
        #region Private Fields

        /// <summary>
        /// Holds "Auto" or "40" once the constructor has run; a null value reads as "Auto" through
        /// the property.
        /// </summary>
        private string front_wheel_border_height;

        #endregion
        #region RelayCommand
        public RelayCommand<object> Border_double_click_command { get; set; }
        #endregion
        #region Binding Properties


        /// <summary>
        /// Gets or sets the height of the front wheel border.
        /// </summary>
        /// <value>The height of the front wheel border.</value>
        public string Front_wheel_border_height
        {
            get
            {
                // Falling back to "Auto" means the bound height is never null.
                if (front_wheel_border_height == null)
                {
                    return "Auto";
                }
                return front_wheel_border_height;
            }
            set
            {
                front_wheel_border_height = value;
                On_property_changed("Front_wheel_border_height");
            }
        }


        private System.Windows.Visibility front_wheel_reading_visibility;

        /// <summary>
        /// Gets or sets the visibility of the front wheel reading binding channel.
        /// </summary>
        /// <value>The front wheel reading binding channel visibility.</value>
        public System.Windows.Visibility Front_wheel_reading_visibility
        {
            get { return front_wheel_reading_visibility; }
            set
            {
                front_wheel_reading_visibility = value;
                On_property_changed("Front_wheel_reading_visibility");
            }
        }



        private string front_wheel_reading;

        /// <summary>
        /// Gets or sets the current displayed value of the front wheel reading.
        /// </summary>
        /// <value>The front wheel reading.</value>
        public string Front_wheel_reading
        {
            get { return front_wheel_reading; }
            set
            {
                front_wheel_reading = value;
                // A null value is still stored but raises no notification, so the view keeps
                // showing the last non-null text.
                if (value != null)
                {
                    On_property_changed("Front_wheel_reading");
                }
            }
        }

        private string front_wheel_odometer;

        /// <summary>
        /// Gets or sets the current displayed value of the front wheel odometer.
        /// </summary>
        /// <value>The front wheel odometer.</value>
        public string Front_wheel_odometer
        {
            get { return front_wheel_odometer; }
            set
            {
                front_wheel_odometer = value;
                if (value != null)
                {
                    On_property_changed("Front_wheel_odometer");
                }
            }
        }

        /// <summary>
        /// Unlike the string properties, the State setter notifies on every assignment.
        /// </summary>
        private GuiVariables.ComponentState front_wheel_dropoff_state;

        /// <summary>
        /// Gets or sets the state of the front wheel dropoff.
        /// taken from telemetry data and converted to Work or Enable in accordance with <see cref="GuiVariables.ComponentState"/>.
        /// </summary>
        /// <value>The state.</value>
        public GuiVariables.ComponentState State
        {
            get { return front_wheel_dropoff_state; }
            set
            {
                front_wheel_dropoff_state = value;
                On_property_changed("State");
            }
        }



        private string background_image_path;

        /// <summary>
        /// Gets or sets the background image path.
        /// </summary>
        /// <value>The background image path.</value>
        public string Background_image_path
        {
            get { return background_image_path; }
            set
            {
                background_image_path = value;
                if (value != null)
                {
                    On_property_changed("Background_image_path");
                }
            }
        }

        #region Background image settings

        /// <summary>
        /// Static, so every FrontWheelViewModel shares this value and each constructor run
        /// overwrites it; HandleViewViewModel has its own separate statics.
        /// </summary>
        private static System.Windows.Media.AlignmentX grid_default_background_image_alignment_x;

        /// <summary>
        /// Gets or sets the grid default background image alignment x.
        /// </summary>
        /// <value>The Grid default background image alignment x.</value>
        public System.Windows.Media.AlignmentX Grid_default_background_image_alignment_x
        {
            get { return grid_default_background_image_alignment_x; }
            set
            {
                grid_default_background_image_alignment_x = value;
                On_property_changed("Grid_default_background_image_alignment_x");
            }
        }

        private static System.Windows.Media.AlignmentY grid_default_background_image_alignment_y;

        /// <summary>
        /// Gets or sets the grid default background image alignment y.
        /// </summary>
        /// <value>The Grid default background image alignment y.</value>
        public System.Windows.Media.AlignmentY Grid_default_background_image_alignment_y
        {
            get { return grid_default_background_image_alignment_y; }
            set
            {
                grid_default_background_image_alignment_y = value;
                On_property_changed("Grid_default_background_image_alignment_y");
            }
        }

        private static System.Windows.Media.Stretch grid_default_background_image_stretch;

        /// <summary>
        /// Gets or sets the grid default background image stretch.
        /// </summary>
        /// <value>The grid default background image stretch.</value>
        public System.Windows.Media.Stretch Grid_default_background_image_stretch
        {
            get { return grid_default_background_image_stretch; }
            set
            {
                grid_default_background_image_stretch = value;
                On_property_changed("Grid_default_background_image_stretch");
            }
        }

        private static System.Windows.Media.TileMode grid_default_background_tile_mode;

        /// <summary>
        /// Gets or sets the grid default background image tile mode.
        /// </summary>
        /// <value>The grid default background image tile mode.</value>
        public System.Windows.Media.TileMode Grid_default_background_image_tile_mode
        {
            get { return grid_default_background_tile_mode; }
            set
            {
                grid_default_background_tile_mode = value;
                On_property_changed("Grid_default_background_image_tile_mode");
            }
        }

        private static double grid_default_background_opacity;

        /// <summary>
        /// Gets or sets the grid default background image opacity.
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

        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="FrontWheelViewModel"/> class.
        /// </summary>
        public FrontWheelViewModel()
        {
            // Every published event reaches Process_event_core, which acts on two event types
            // only.
            Publisher.Instance.Raise_custom_event += Process_event_core;

            // Starts as Disable until telemetry for a handled robot type sets Enable or Work.
            State = GuiVariables.ComponentState.Disable;

            Border_double_click_command = new RelayCommand<object>(Border_resize);

            // This is the same image Handle_selected_robot_change_event picks for RS, so it shows
            // before any robot change event.
            Background_image_path = "/SystemView Background/RS Front Wheel.png";
            Grid_default_background_image_alignment_x = System.Windows.Media.AlignmentX.Left;
            Grid_default_background_image_alignment_y = System.Windows.Media.AlignmentY.Bottom;
            Grid_default_background_image_stretch = System.Windows.Media.Stretch.None;
            Grid_default_background_image_tile_mode = System.Windows.Media.TileMode.Tile;
            // Opacity 0 makes the background image fully transparent.
            Grid_default_background_image_opacity = 0;

            Front_wheel_border_height = "Auto";
            Front_wheel_reading_visibility = System.Windows.Visibility.Visible;
        }


        /// <summary>
        /// Event types other than these two are ignored.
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
        /// Copies Response_info, gets the telemetry message index from Manager by name, and uses
        /// the event's dictionary to map a field name to its parameter position. Any exception,
        /// such as a missing key or an index out of range, goes to Manager.Catch_exception; values
        /// assigned before the failure stay updated and the rest keep their old values.
        /// </summary>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                // The list is indexed by the id from Get_api_message_id, so a message's position
                // in the list must equal that id.
                System.Collections.ObjectModel.ObservableCollection<GlobalVariables.ResponseInfoType> response = new System.Collections.ObjectModel.ObservableCollection<GlobalVariables.ResponseInfoType>(telemetry_response_event.Response_info);
                int api_telemetry_id = Manager.Get_api_message_id("Telemetry");
                System.Collections.Generic.Dictionary<string, int> telemetry_data_dictionary = telemetry_response_event.Telemetry_data_dictionary;

                // Connected_robot_type is read when the event arrives; a type not listed here
                // leaves every value unchanged.
                switch (Connected_robot_type)
                {
                    case GlobalVariables.RobotType.RS:
                    case GlobalVariables.RobotType.RC:
                        // A nonzero dropoff state gives Work and zero gives Enable; for example,
                        // parameter 3 shows Work.
                        if (response[api_telemetry_id].api_parameters[telemetry_data_dictionary["front_wheel_dropoff_state"]].parameter != 0)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;
                        Front_wheel_reading = response[api_telemetry_id].api_parameters[telemetry_data_dictionary["front_wheel_dropoff_reading"]].parameter.ToString();
                        Front_wheel_odometer = response[api_telemetry_id].api_parameters[telemetry_data_dictionary["front_wheel_odometer_ticks"]].parameter.ToString();
                        break;
                    // RX telemetry changes nothing, so State keeps its last value, which is
                    // Disable before any other type has been handled.
                    case GlobalVariables.RobotType.RX:
                        break;
                    // For RK only the odometer updates, and State is set to Enable regardless of
                    // telemetry.
                    case GlobalVariables.RobotType.RK:
                        Front_wheel_odometer = response[api_telemetry_id].api_parameters[telemetry_data_dictionary["front_wheel_odometer_ticks"]].parameter.ToString();
                        State = GuiVariables.ComponentState.Enable;
                        break;
                }
            }
            catch (Exception ex)
            {
                Manager.Catch_exception(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Chooses the background image per robot type and collapses the reading channel only for
        /// RK; an unlisted type keeps the previous image and visibility.
        /// </summary>
        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            switch (selected_robot_change_event.Robot_type)
            {
                case GlobalVariables.RobotType.RS:
                    Background_image_path = "/SystemView Background/RS Front Wheel.png";
                    Front_wheel_reading_visibility = System.Windows.Visibility.Visible;
                    break;
                case GlobalVariables.RobotType.RC:
                    Background_image_path = "/SystemView Background/RC Front Wheel.png";
                    Front_wheel_reading_visibility = System.Windows.Visibility.Visible;
                    break;
                case GlobalVariables.RobotType.RX:
                    Background_image_path = "/SystemView Background/RX Front Wheel.png";
                    Front_wheel_reading_visibility = System.Windows.Visibility.Visible;
                    break;
                case GlobalVariables.RobotType.RK:
                    Background_image_path = "/SystemView Background/RK Front Wheel.png";
                    Front_wheel_reading_visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
        }

        #region Command Functions

        /// <summary>
        /// Resizes the front wheel data border if double clicked.
        /// </summary>
        /// <param name="name">The name.</param>
        private void Border_resize(object name)
        {
            // Reads the backing field: after construction it holds "Auto", so the first
            // double-click gives "40" and the next returns to "Auto"; a null or any other value
            // also becomes "Auto".
            if (front_wheel_border_height == "Auto")
                Front_wheel_border_height = "40";
            else
                Front_wheel_border_height = "Auto";
        }
        #endregion
    }
}
