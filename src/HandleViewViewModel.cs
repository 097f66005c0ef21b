/*
 * Shows the handle state text, raw handle reading and component state of ER robots, taken from
 * telemetry that arrives on the Publisher event bus. The constructor subscribes, sets State to
 * Disable and applies the background defaults. Each TelemetryResponseEvent is unpacked using the
 * message index from Manager and field positions from the event's dictionary, and telemetry for
 * other robot types leaves the values untouched. A double-click command toggles the border between
 * "Auto" and "40". The background layout settings are static and shared by all instances of this
 * class.
 */
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using System;

namespace ZALVEFEN
{
    /// <summary>
    /// Extracts Telemetry handle_state and handle_reading from telemetry data and shows them to the user.
    /// </summary>
    /// <seealso cref="ZALVEFEN.ViewModelBase" />
    public class HandleViewViewModel : ViewModelBase
    {
        #region Singelton
        private static readonly object lockObj = new object();
        private static volatile HandleViewViewModel instance;
        /// <summary>
        /// Double-checked lazy creation gives one shared instance through this property.
        /// </summary>
        public static HandleViewViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new HandleViewViewModel();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion
        #region Private Fields

        /// <summary>
        /// Holds "Auto" or "40" after construction; a null value reads as "Auto" through the
        /// property.
        /// </summary>
        private string handle_border_height;

        #endregion
        #region RelayCommand
        public RelayCommand<object> Border_double_click_command { get; set; }
        #endregion
        #region Binding Properties

        /// <summary>
        /// Gets or sets the height of the handle border.
        /// </summary>
        /// <value>The height of the handle border.</value>
        public string Handle_border_height
        {
            get
            {
                // Falling back to "Auto" means the bound height is never null.
                if (handle_border_height == null)
                {
                    return "Auto";
                }
                return handle_border_height;
            }
            set
            {
                handle_border_height = value;
                On_property_changed("Handle_border_height");
            }
        }

        /// <summary>
        /// Text produced by GlobalFunctions.Convert_robot_Handle_state_to_string from the raw
        /// numeric handle state.
        /// </summary>
        private string handle_state;

        /// <summary>
        /// Gets or sets the handle state.
        /// </summary>
        /// <value>The handle state.</value>
        public string Handle_state
        {
            get { return handle_state; }
            set
            {
                handle_state = value;
                // A null value is stored without a notification, so the view keeps the previous
                // text.
                if (value != null)
                {
                    On_property_changed("Handle_state");
                }
            }
        }

        private string handle_reading;

        /// <summary>
        /// Gets or sets the handle reading.
        /// </summary>
        /// <value>The handle reading.</value>
        public string Handle_reading
        {
            get { return handle_reading; }
            set
            {
                // Same rule as Handle_state: a null value is stored but raises no change
                // notification.
                handle_reading = value;
                if (value != null)
                {
                    On_property_changed("Handle_reading");
                }
            }
        }

        /// <summary>
        /// Disable at start, then Work or Enable from the same raw value that feeds Handle_state.
        /// </summary>
        private GuiVariables.ComponentState state;

        /// <summary>
        /// Gets or sets the state of the handle.
        /// Changes it to Work or Enable in accordance with <see cref="GuiVariables.ComponentState"/>
        /// </summary>
        /// <value>The state.</value>
        public GuiVariables.ComponentState State
        {
            get { return state; }
            set
            {
                state = value;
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
        /// Static, so each constructor run resets the value for every HandleViewViewModel;
        /// FrontWheelViewModel keeps its own copies.
        /// </summary>
        private static System.Windows.Media.AlignmentX grid_default_background_image_alignment_x;

        /// <summary>
        /// Gets or sets the grid default background image alignment X.
        /// </summary>
        /// <value>The Grid default background image alignment X.</value>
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
        /// Gets or sets the grid default background image alignment Y.
        /// </summary>
        /// <value>The Grid default background image alignment Y.</value>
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
        /// Gets the grid default background image stretch.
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
        /// <value>The grid default background image opacity.</value>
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
        /// Initializes a new instance of the <see cref="HandleViewViewModel"/> class.
        /// </summary>
        public HandleViewViewModel()
        {
            // Only TelemetryResponseEvent is acted on; this class has no robot change handling, so
            // the constructor's image stays in place.
            Publisher.Instance.Raise_custom_event += Process_event_core;

            State = GuiVariables.ComponentState.Disable;

            Border_double_click_command = new RelayCommand<object>(Border_resize);

            // This image is assigned only here in this class.
            Background_image_path = "/SystemView Background/RS Stop Handle Icon.png";
            Grid_default_background_image_alignment_x = System.Windows.Media.AlignmentX.Left;
            Grid_default_background_image_alignment_y = System.Windows.Media.AlignmentY.Bottom;
            Grid_default_background_image_stretch = System.Windows.Media.Stretch.None;
            Grid_default_background_image_tile_mode = System.Windows.Media.TileMode.Tile;
            // Opacity 0 makes the background image fully transparent.
            Grid_default_background_image_opacity = 0;

            Handle_border_height = "Auto";
        }

        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is TelemetryResponseEvent)
            {
                Handle_telemetry_response_event(event_to_process as TelemetryResponseEvent);
            }
        }

        /// <summary>
        /// The telemetry list is indexed by the id from Get_api_message_id, and the event's
        /// dictionary maps "handle_state" and "handle_reading" to parameter positions. A missing
        /// key or an index out of range is passed to Manager.Catch_exception with this method's
        /// name, and values assigned before the failure stay updated.
        /// </summary>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                System.Collections.ObjectModel.ObservableCollection<GlobalVariables.ResponseInfoType> response = new System.Collections.ObjectModel.ObservableCollection<GlobalVariables.ResponseInfoType>(telemetry_response_event.Response_info);
                int api_telemetry_id = Manager.Get_api_message_id("Telemetry");
                System.Collections.Generic.Dictionary<string, int> telemetry_data_dictionary = telemetry_response_event.Telemetry_data_dictionary;
                // Only RS telemetry updates this view; for other types State stays Disable until
                // RS telemetry arrives.
                if (Connected_robot_type == GlobalVariables.RobotType.RS)
                {
                    // Exactly one raw handle_state value drives both this text and the State
                    // choice below.
                    Handle_state = GlobalFunctions.Convert_robot_Handle_state_to_string(response[api_telemetry_id].api_parameters[telemetry_data_dictionary["handle_state"]].parameter);
                    Handle_reading = response[api_telemetry_id].api_parameters[telemetry_data_dictionary["handle_reading"]].parameter.ToString();
                    // A nonzero state, for example 1, gives Work; zero gives Enable.
                    if (response[api_telemetry_id].api_parameters[telemetry_data_dictionary["handle_state"]].parameter != 0)
                        State = GuiVariables.ComponentState.Work;
                    else
                        State = GuiVariables.ComponentState.Enable;
                }
            }
            catch (Exception ex)
            {
                Manager.Catch_exception(ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        #region Command Functions

        /// <summary>
        /// Border size chanes if double clicked.
        /// </summary>
        /// <param name="name">The name.</param>
        private void Border_resize(object name)
        {
            // Reads the backing field: after construction it holds "Auto", so the first
            // double-click gives "40" and the second returns to "Auto"; null or any other value
            // becomes "Auto".
            if (handle_border_height == "Auto")
                Handle_border_height = "40";
            else
                Handle_border_height = "Auto";
        }
        #endregion

    }
}
