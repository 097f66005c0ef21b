/*
 * Drives the rain sensor panel. It listens to the server's publisher, swaps the background picture
 * when the connected mower model changes, and from each telemetry response shows the humidity
 * reading and sets the panel state. Only RS and RC telemetry is read; for other models the reading
 * and State stay as they were, which for a fresh instance means no reading and Disable. A border
 * double click toggles the panel height between "Auto" and a fixed value.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Server;
using System;
using System.Windows;
using System.Windows.Media;

namespace ZALVEFEN
{
    /// <summary>
    /// One shared instance is reached through Instance, while every instance that gets built
    /// subscribes to the publisher on its own.
    /// </summary>
    public class RainSensorViewModel : ViewModelBase
    {
        #region Attributes

        private static volatile RainSensorViewModel instance;
        private static readonly object lockObj = new Object();

        #endregion
        #region Properties

        public static RainSensorViewModel Instance
        {
            get
            {
                // Checked once without the lock so later reads are cheap, and again inside it so
                // that two threads arriving together build only one instance.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null) { instance = new RainSensorViewModel(); }
                    }
                }
                return instance;
            }
        }

        public RelayCommand<object> Border_double_click_command { get; set; }

        private string rain_sensor_border_height;
        /// <summary>
        /// Held as text so the view's binding can take either a number or "Auto". A null field
        /// reads as "Auto", and Border_resize toggles the value with "40".
        /// </summary>
        public string Rain_sensor_border_height
        {
            get
            {
                if (rain_sensor_border_height == null)
                {
                    return "Auto";
                }
                else { return rain_sensor_border_height; }
            }
            set { rain_sensor_border_height = value; On_property_changed("Rain_sensor_border_height"); }
        }

        private string rain_sensor_reading;
        public string Rain_sensor_reading
        {
            get { return rain_sensor_reading; }
            // A null reading is stored without a change notice, so the view keeps showing the last
            // text.
            set { rain_sensor_reading = value; if (value != null) On_property_changed("Rain_sensor_reading"); }
        }

        private GuiVariables.ComponentState state;
        /// <summary>
        /// Disable until the first RS or RC telemetry arrives, then Work or Enable; nothing in this
        /// class sets Error.
        /// </summary>
        public GuiVariables.ComponentState State
        {
            get { return state; }
            set { state = value; On_property_changed("State"); }
        }

        private string background_image_path;
        public string Background_image_path
        {
            get { return background_image_path; }
            set { background_image_path = value; if (value != null) On_property_changed("Background_image_path"); }
        }

        /// <summary>
        /// These background fields are static, so their values are shared by every instance of this
        /// class.
        /// </summary>
        private static AlignmentX grid_default_background_image_alignment_x;
        public AlignmentX Grid_default_background_image_alignment_x
        {
            get { return grid_default_background_image_alignment_x; }
            set { grid_default_background_image_alignment_x = value; On_property_changed("Grid_default_background_image_alignment_x"); }
        }

        private static AlignmentY grid_default_background_image_alignment_y;
        public AlignmentY Grid_default_background_image_alignment_y
        {
            get { return grid_default_background_image_alignment_y; }
            set { grid_default_background_image_alignment_y = value; On_property_changed("Grid_default_background_image_alignment_y"); }
        }

        private static Stretch grid_default_background_image_stretch;
        public Stretch Grid_default_background_image_stretch
        {
            get { return grid_default_background_image_stretch; }
            set { grid_default_background_image_stretch = value; On_property_changed("Grid_default_background_image_stretch"); }
        }

        private static TileMode grid_default_background_tile_mode;
        public TileMode Grid_default_background_image_tile_mode
        {
            get { return grid_default_background_tile_mode; }
            set { grid_default_background_tile_mode = value; On_property_changed("Grid_default_background_image_tile_mode"); }
        }

        private static double grid_default_background_opacity;
        public double Grid_default_background_image_opacity
        {
            get { return grid_default_background_opacity; }
            set { grid_default_background_opacity = value; On_property_changed("Grid_default_background_image_opacity"); }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Subscribes to the publisher at construction. It starts with the RS rain picture,
        /// centered at the bottom, at opacity 0, which this class does not change later.
        /// </summary>
        public RainSensorViewModel()
        {
            Server.Publisher.Instance.Raise_custom_event += Process_event_core;
            
            Border_double_click_command = new RelayCommand<object>(Border_resize);

            State = GuiVariables.ComponentState.Disable;

            Background_image_path = "/SystemView Background/RS Rain.png";
            Grid_default_background_image_alignment_x = AlignmentX.Center;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            Grid_default_background_image_opacity = 0;

            Rain_sensor_border_height = "Auto";
        }

        #endregion
        #region Core Functions

        #region Process Event

        /// <summary>
        /// Dispatches by runtime type and ignores any other event. Each as cast follows a matching
        /// is test, so it cannot give null.
        /// </summary>
        private void Process_event_core(object sender, Server.Events.BaseEventArgs event_to_process)
        {
            // If event is Live Event for Robot discretionary output
            if (event_to_process is Server.Events.TelemetryResponseEvent)
            {
                Handle_telemetry_response_event(event_to_process as Server.Events.TelemetryResponseEvent);
            }
            // If event is Inline Selected Robot Change Event
            else if (event_to_process is Server.Events.ConnectedRobotChangeEvent)
            {
                Handle_selected_robot_change_event(event_to_process as Server.Events.ConnectedRobotChangeEvent);
            }
        }

        #endregion
        #region Handle Received Server Event 

        /// <summary>
        /// Update class variables with 
        /// robot data for display in view
        /// </summary>
        /// <param name="telemetry_response_event">telemetry response event object</param>
        public void Handle_telemetry_response_event(Server.Events.TelemetryResponseEvent telemetry_response_event)
        {
            // A missing "humidity_reading" key or a bad position throws. The catch passes the
            // exception to Manager.Catch_exception and leaves the reading and State as they were.
            try
            {
                System.Collections.ObjectModel.ObservableCollection<GlobalVariables.ResponseInfoType> response_info_copy =
                    new System.Collections.ObjectModel.ObservableCollection<GlobalVariables.ResponseInfoType>(telemetry_response_event.Response_info);

                // Picks the telemetry message's entry; the dictionary maps "humidity_reading" to
                // its position in that entry's api_parameters.
                int api_message_id = Manager.Get_api_message_id("Telemetry", GlobalVariables.DeviceType.Robot);
                System.Collections.Generic.Dictionary<string, int> telemetry_data_dictionary = telemetry_response_event.Telemetry_data_dictionary;

                // The branch follows Connected_robot_type rather than the event. RX and RK have no
                // case, so their panels keep their last values.
                switch (Connected_robot_type)
                {
                    case GlobalVariables.RobotType.RS:
                    case GlobalVariables.RobotType.RC:
                        Rain_sensor_reading = response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["humidity_reading"]].parameter.ToString();
                        // A raw reading below 10 sets Work, and 10 or more sets Enable: 7 gives
                        // Work, 10 gives Enable. The shown text and this test read the same
                        // parameter.
                        if (response_info_copy[api_message_id].api_parameters[telemetry_data_dictionary["humidity_reading"]].parameter < 10)
                            State = GuiVariables.ComponentState.Work;
                        else
                            State = GuiVariables.ComponentState.Enable;
                        break;
                }
            }
            catch (Exception ex)
            {
                Server.Manager.Catch_exception(ex, "Handle_telemetry_response_event");
            }
        }

        /// <summary>
        /// Set the background image for the connected Robot type
        /// </summary>
        /// <param name="selected_robot_change_event">selected robot change event object</param>
        private void Handle_selected_robot_change_event(Server.Events.ConnectedRobotChangeEvent selected_robot_change_event)
        {
            // Only the picture changes; alignment, stretch, tiling and opacity keep their
            // constructor values.
            switch (selected_robot_change_event.Robot_type)
            {
                case GlobalVariables.RobotType.RS:
                    Background_image_path = "/SystemView Background/RS Rain.png";
                    break;

                case GlobalVariables.RobotType.RC:
                    Background_image_path = "/SystemView Background/RC Rain.png";
                    break;

                // RX keeps whatever picture was set before, which on a fresh instance is the RS
                // one.
                case GlobalVariables.RobotType.RX:
                    break;

                case GlobalVariables.RobotType.RK:
                    Background_image_path = "/SystemView Background/RK Rain.png";
                    break;

                // Default case (never!)
                default:
                    break;
            }
        }

        #endregion
        #region Inline Functions
        /// <summary>
        /// Compares the raw field and flips the value: "Auto" becomes "40", and anything else, null
        /// included, becomes "Auto".
        /// </summary>
        private void Border_resize(object name)
        {
            if (rain_sensor_border_height == "Auto")
                Rain_sensor_border_height = "40";
            else
                Rain_sensor_border_height = "Auto";
        }

        #endregion
        #endregion
    }
}
