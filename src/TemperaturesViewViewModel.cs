/*
 * Keeps the temperatures panel's mainboard, battery and mow motor readings, its State, which rows
 * are visible, its background image settings and its collapse height. The panel is refreshed from
 * events on the shared Publisher. Robot change events set the background image and which rows show
 * for each model. Telemetry events read the mainboard temperature for every model and the battery
 * and mow temperatures only for RS and RC, and raise State to Error when the raw mainboard value
 * goes over 100. Which readings are taken depends on Connected_robot_type, not on the event, and
 * Robot_in_charge replaces mow readings with "N/A". Double-clicking the panel toggles its height
 * between "Auto" and "40".
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using static Server.GlobalVariables;

namespace ZALVEFEN
{
    /// <summary>
    /// Objects come from Instance or from the public constructor, and every object built subscribes
    /// to the publisher on its own and rewrites the shared static background values.
    /// </summary>
    public class TemperaturesViewViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so every thread that reaches the creation step in Instance locks the same
        /// object.
        /// </summary>
        private static readonly object lockObj = new object();

        #region - Data -


        
        //TEMPERATURES VIEW
        private string temperatures_border_height;
        /// <summary>
        /// Backs the State property; the only values set in this class are Disable, Enable and
        /// Error.
        /// </summary>
        private GuiVariables.ComponentState temperatures_state;
        private string temperatures_left_mow;
        private string temperatures_right_mow;
        private string temperatures_battery; 
        private string temperatures_mainboard;
        /// <summary>
        /// The three visibility fields start at Visible, the enum's default value, so every row
        /// shows until the first robot change event.
        /// </summary>
        private Visibility mow_temperature_visibility;
        private Visibility battery_temperature_visibility;
        private Visibility mow_right_temperature_visibility;
        #endregion
 
        #region - Background -
        //BACKGROUND
        private string background_image_path;
        /// <summary>
        /// These background fields are static, so all objects of this class share them; the
        /// instance properties below read and write the shared values.
        /// </summary>
        private static AlignmentX grid_default_background_image_alignment_x;
        private static AlignmentY grid_default_background_image_alignment_y;
        private static Stretch grid_default_background_image_stretch;
        private static TileMode grid_default_background_tile_mode;
        private static double grid_default_background_opacity;
        #endregion

        #region - Focusable properties -

        /// <summary>
        /// Command when the border has been double clicked,
        /// which toggles the border height.
        /// </summary>
        public RelayCommand<object> Border_double_click_command { get; set; }

        public string Temperatures_border_height
        {
            get
            {
                // A null field reads as "Auto", so the view never gets a null height.
                if (temperatures_border_height == null) return "Auto";
                return temperatures_border_height;
            }
            set
            {
                temperatures_border_height = value;
                On_property_changed(nameof(Temperatures_border_height));
            }
        }
        #endregion




        #region //STRING DATA
        public GuiVariables.ComponentState State
        {
            get => temperatures_state;
            set { temperatures_state = value;
                On_property_changed(nameof(State));
            }
        }


        /// <summary>
        /// Left Mow temperature
        /// </summary>
        public string Temperatures_left_mow
        {
            get => temperatures_left_mow;
            set
            {
                temperatures_left_mow = value;
                // Null is stored but raises no notification, so the view keeps the previous text;
                // the other temperature setters follow the same rule.
                if (value != null) On_property_changed(nameof(Temperatures_left_mow));
            }
        }



        /// <summary>
        /// Right mow temperature
        /// </summary>
        public string Temperatures_right_mow
        {
            get => temperatures_right_mow;
            set
            {
                temperatures_right_mow = value;
                // Only RS telemetry writes this value, so on other models it keeps whatever was
                // last shown.
                if (value != null) On_property_changed(nameof(Temperatures_right_mow));
            }
        }

        
        
        /// <summary>
        /// Battery Temperature reading
        /// </summary>
        public string Temperatures_battery
        {
            get => temperatures_battery;
            set
            {
                temperatures_battery = value;
                if (value != null) On_property_changed(nameof(Temperatures_battery));
            }
        }

        /// <summary>
        /// Main board temperature
        /// </summary>
        public string Temperatures_mainboard
        {
            get => temperatures_mainboard;
            set
            {
                temperatures_mainboard = value;
                if (value != null) On_property_changed(nameof(Temperatures_mainboard));
            }
        }



        /// <summary>
        /// Covers the left, or single, mow row. It is collapsed on RX and RK, whose telemetry
        /// handling writes no mow values.
        /// </summary>
        public Visibility Mow_temperature_visibility
        {
            get => mow_temperature_visibility;
            set
            {
                mow_temperature_visibility = value;
                On_property_changed(nameof(Mow_temperature_visibility));
            }
        }
        public Visibility Battery_temperature_visibility
        {
            get => battery_temperature_visibility;
            set
            {
                battery_temperature_visibility = value;
                On_property_changed(nameof(Battery_temperature_visibility));
            }
        }
        /// <summary>
        /// Visible only on RS, the one model whose telemetry fills the right mow reading.
        /// </summary>
        public Visibility Mow_right_temperature_visibility
        {
            get => mow_right_temperature_visibility;
            set
            {
                mow_right_temperature_visibility = value;
                On_property_changed(nameof(Mow_right_temperature_visibility));
            }
        }

        #endregion



        #region -All things background-

        public string Background_image_path
        {
            get => background_image_path;
            set
            {
                background_image_path = value;
                // A null path is kept silently, so the view goes on showing the previous image.
                if (value != null) On_property_changed(nameof(Background_image_path));
            }
        }
        public AlignmentX Grid_default_background_image_alignment_x
        {
            get => grid_default_background_image_alignment_x;
            set
            {
                grid_default_background_image_alignment_x = value;
                On_property_changed(nameof(Grid_default_background_image_alignment_x));
            }
        }

        public AlignmentY Grid_default_background_image_alignment_y
        {
            get => grid_default_background_image_alignment_y;
            set
            {
                grid_default_background_image_alignment_y = value;
                On_property_changed(nameof(Grid_default_background_image_alignment_y));
            }
        }

        public Stretch Grid_default_background_image_stretch
        {
            get => grid_default_background_image_stretch;
            set
            {
                grid_default_background_image_stretch = value;
                On_property_changed(nameof(Grid_default_background_image_stretch));
            }
        }

        public TileMode Grid_default_background_image_tile_mode
        {
            get => grid_default_background_tile_mode;
            set
            {
                grid_default_background_tile_mode = value;
                On_property_changed(nameof(Grid_default_background_image_tile_mode));
            }
        }

        public double Grid_default_background_image_opacity
        {
            get => grid_default_background_opacity;
            set
            {
                grid_default_background_opacity = value;
                On_property_changed(nameof(Grid_default_background_image_opacity));
            }
        }
        #endregion


        /// <summary>
        /// Volatile, so a thread that sees a non-null reference in Instance does not act on a
        /// reordered write.
        /// </summary>
        private static volatile TemperaturesViewViewModel instance = null;
        public static TemperaturesViewViewModel Instance {
            get
            {
                // The outer check skips the lock once the object exists, and the inner check stops
                // a second object being made when two threads pass the outer check together.
                if (instance == null)
                        lock (lockObj){if (instance == null){instance = new TemperaturesViewViewModel();}}
                        return instance;
            }
        }

        public TemperaturesViewViewModel()
        {
            // Both telemetry and robot change events arrive through this one handler for as long
            // as the object lives.
            Publisher.Instance.Raise_custom_event += Process_event_core;

            //COMMANDS
            Border_double_click_command = new RelayCommand<object>(Border_resize, false);

            // RS image is the default until a robot change event picks another model.
            Background_image_path = "/SystemView Background/RS Temperature.png";
            Grid_default_background_image_alignment_x = AlignmentX.Left;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            // Opacity 0 leaves these background settings fully transparent in any view that binds
            // them.
            Grid_default_background_image_opacity = 0;

            // Disabled until the first telemetry event. After that, State is only ever Enable or
            // Error and never goes back to Disable.
            State = GuiVariables.ComponentState.Disable;

            // Setting "Auto" here puts a real value in the field, so the first double-click gives
            // "40".
            Temperatures_border_height = "Auto";
        }


        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            // Only one handler runs per event, and any other event type is ignored.
            if (event_to_process is TelemetryResponseEvent) Handle_telemetry_response_event(event_to_process as TelemetryResponseEvent);

            else if (event_to_process is ConnectedRobotChangeEvent) Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);

        }



        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            // There is no None case, so an unmatched type leaves the image and all three row
            // visibilities as they were.
            switch (selected_robot_change_event.Robot_type)
            {
                case RobotType.RS:
                    Background_image_path = "/SystemView Background/RS Temperature.png";
                    Mow_temperature_visibility = Visibility.Visible;
                    Battery_temperature_visibility = Visibility.Visible;
                    Mow_right_temperature_visibility = Visibility.Visible;
                    break;
                case RobotType.RC:
                    Background_image_path = "/SystemView Background/RC Temperature.png";
                    Mow_temperature_visibility = Visibility.Visible;
                    Battery_temperature_visibility = Visibility.Visible;
                    // RC reports one mow temperature, shown in the left row, so the right row is
                    // collapsed.
                    Mow_right_temperature_visibility = Visibility.Collapsed;
                    break;
                case RobotType.RX:
                    Background_image_path = "/SystemView Background/RX Temperature.png";
                    Mow_temperature_visibility = Visibility.Collapsed;
                    Battery_temperature_visibility = Visibility.Collapsed;
                    Mow_right_temperature_visibility = Visibility.Collapsed;
                    break;
                case RobotType.RK:
                    Background_image_path = "/SystemView Background/RK Temperature.png";
                    Mow_temperature_visibility = Visibility.Collapsed;
                    Battery_temperature_visibility = Visibility.Collapsed;
                    Mow_right_temperature_visibility = Visibility.Collapsed;
                    break;

            }
        }

        /// <summary>
        /// A missing dictionary key or an out-of-range index throws, and the catch hands it to
        /// Manager with this method's name. Values set before the throw keep their new values, and
        /// State is then left unchanged for that event.
        /// </summary>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            try
            {
                // The same message id picks the telemetry entry, and the dictionary maps a reading
                // name to that entry's parameter index.
                var response = new ObservableCollection<ResponseInfoType>(telemetry_response_event.Response_info);
                var message_id = Manager.Get_api_message_id("Telemetry");
                var dict = telemetry_response_event.Telemetry_data_dictionary;

                // Read for every model, and read before the model switch, so it updates even on RX
                // and RK.
                Temperatures_mainboard = GlobalFunctions.Convert_robot_temperature_to_string(response[message_id].api_parameters[dict["mainboard_temperature"]].parameter);

                // The model comes from Connected_robot_type, so a telemetry event handled before
                // that value changes is read with the old model's keys.
                switch (Connected_robot_type)
                {
                    case RobotType.RS:
                        Temperatures_battery = GlobalFunctions.Convert_robot_temperature_to_string(response[message_id].api_parameters[dict["battery_temperature"]].parameter);

                        // While charging, both mow rows show "N/A" and their telemetry keys are
                        // not read at all.
                        if (Robot_in_charge)
                        {
                            Temperatures_left_mow = "N/A";
                            Temperatures_right_mow = "N/A";
                        }
                        else
                        {
                            // RS uses separate left and right keys, while RC below reads a single
                            // "mow_temperature" key.
                            Temperatures_left_mow = GlobalFunctions.Convert_robot_temperature_to_string(response[message_id].api_parameters[dict["mow_left_temperature"]].parameter);
                            Temperatures_right_mow = GlobalFunctions.Convert_robot_temperature_to_string(response[message_id].api_parameters[dict["mow_right_temperature"]].parameter);
                        }
                        break;
                    case RobotType.RC:
                        Temperatures_battery = GlobalFunctions.Convert_robot_temperature_to_string(response[message_id].api_parameters[dict["battery_temperature"]].parameter);
                        
                        // While charging, only the left row gets "N/A"; the right row is not
                        // touched on RC.
                        if (Robot_in_charge)
                        {
                            Temperatures_left_mow = "N/A";
                        }
                        else
                        {
                            Temperatures_left_mow = GlobalFunctions.Convert_robot_temperature_to_string(response[message_id].api_parameters[dict["mow_temperature"]].parameter);
                        }
                        break;
                    case RobotType.RX: 
                    // RX and RK show only the mainboard reading, so nothing more is read here.
                    case RobotType.RK: break;

                }


                // Compares the raw parameter, not the converted text. A raw 101 gives Error and a
                // raw 100 gives Enable, whatever the model.
                if (response[message_id].api_parameters[dict["mainboard_temperature"]].parameter > 100)
                    State = GuiVariables.ComponentState.Error;
                else
                    State = GuiVariables.ComponentState.Enable;
            }
            catch (Exception ex) { Manager.Catch_exception(ex, MethodBase.GetCurrentMethod().Name); }
        }

        private void Border_resize(object name)
        {
            // Compares the field, not the getter. Starting from "Auto", a double-click gives "40"
            // and the next one gives "Auto" again; a null field also gives "Auto".
            Temperatures_border_height = temperatures_border_height == "Auto" ? "40" : "Auto";
        }
    }
}
