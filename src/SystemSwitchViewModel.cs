/*
 * Keeps the system switch panel's on/off text, voltage text, enabled State, background image
 * settings and collapse height, and refreshes them from events on the shared Publisher. The
 * constructor subscribes to the publisher and sets the defaults. After that, telemetry events
 * update the switch text, the voltage and State. Connected-robot change events swap the background
 * image and show or hide the voltage. The panel's double-click command toggles its height between
 * "Auto" and "40", and every setter raises a change notification so bound views redraw.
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
    class SystemSwitchViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so every thread that reaches the creation step in Instance locks the same
        /// object.
        /// </summary>
        private static readonly object lockObj = new object();

        #region - Data -
        //SYSTEM SWITCH
        private string system_switch_border_height;
        /// <summary>
        /// Starts Visible, so the voltage shows until a robot change event collapses it.
        /// </summary>
        private Visibility system_switch_reading_visibility = Visibility.Visible;
        private string system_switch_state;
        private string system_switch_reading;
        /// <summary>
        /// Enable only while the last telemetry read the switch as on; Disable at start and
        /// whenever it reads off.
        /// </summary>
        private GuiVariables.ComponentState state;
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

        public string System_switch_border_height
        {
            get
            {
                // A null field reads as "Auto", so the view never gets a null height.
                if (system_switch_border_height == null) return "Auto";
                return system_switch_border_height;
            }
            set
            {
                system_switch_border_height = value;
                On_property_changed(nameof(System_switch_border_height));
            }
        }
        #endregion




        #region //STRING DATA

        /// <summary>
        /// Visibility of the system switch reading (the voltage)
        /// </summary>
        public Visibility System_switch_reading_visibility
        {
            get => system_switch_reading_visibility;
            set
            {
                system_switch_reading_visibility = value;
                On_property_changed(nameof(System_switch_reading_visibility));
            }
        }

        /// <summary>
        /// System switch state (on/off)
        /// </summary>
        public string System_switch_state
        {
            get => system_switch_state;
            set
            {
                system_switch_state = value;
                // Null is stored but raises no notification, so a bound view keeps showing the
                // previous text until a non-null value arrives.
                if (value != null) On_property_changed(nameof(System_switch_state));
            }
        }

        /// <summary>
        /// System switch reading
        /// </summary>
        public string System_switch_reading
        {
            get => system_switch_reading;
            set
            {
                system_switch_reading = value;
                // Same null rule as the switch state: the last non-null voltage text stays on
                // screen.
                if (value != null) On_property_changed(nameof(System_switch_reading));
            }
        }
        #endregion
 
        public GuiVariables.ComponentState State
        {
            get => state;
            set { state = value;
                On_property_changed(nameof(State));
            }
        }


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
        private static volatile SystemSwitchViewModel instance = null;
        public static SystemSwitchViewModel Instance {
            get
            {
                // The outer check skips the lock once the object exists, and the inner check stops
                // a second object being made when two threads pass the outer check together.
                if (instance == null)
                        lock (lockObj){if (instance == null){instance = new SystemSwitchViewModel();}}
                        return instance;
            }
        }

        public SystemSwitchViewModel()
        {
            // Both telemetry and robot change events arrive through this one handler for as long
            // as the object lives.
            Publisher.Instance.Raise_custom_event += Process_event_core;

            // The panel shows disabled until the first telemetry reports the switch on.
            State = GuiVariables.ComponentState.Disable;

            //COMMANDS
            Border_double_click_command = new RelayCommand<object>(Border_resize, false);

            // RS image and voltage reading are the defaults until a robot change event picks
            // another model.
            Background_image_path = "/SystemView Background/RS System Switch.png";
            Grid_default_background_image_alignment_x = AlignmentX.Center;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            // Opacity 0 leaves these background settings fully transparent in any view that binds
            // them.
            Grid_default_background_image_opacity = 0;

            // Setting "Auto" here, not just relying on the getter, puts a real value in the field,
            // so the first double-click gives "40".
            System_switch_border_height = "Auto";
            System_switch_reading_visibility = Visibility.Visible;
        }


        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            // Each event type is checked separately, and any other event type is ignored.
            if (event_to_process is TelemetryResponseEvent) Handle_telemetry_response_event(event_to_process as TelemetryResponseEvent);

            if (event_to_process is ConnectedRobotChangeEvent) Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
        }



        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            // Only the RS and RC models show the voltage reading.
            switch (selected_robot_change_event.Robot_type)
            {
                case RobotType.RS:
                    Background_image_path = "/SystemView Background/RS System Switch.png";
                    System_switch_reading_visibility = Visibility.Visible;
                    break;
                case RobotType.RC:
                    Background_image_path = "/SystemView Background/RC System Switch.png";
                    System_switch_reading_visibility = Visibility.Visible;
                    break;
                // RX hides the voltage but sets no image, so the background from the previously
                // connected model stays.
                case RobotType.RX:
                    System_switch_reading_visibility = Visibility.Collapsed;
                    break;
                case RobotType.RK:
                    Background_image_path = "/SystemView Background/RK System Switch.png";
                    System_switch_reading_visibility = Visibility.Collapsed;
                    break;
                // None changes nothing, so image and visibility stay as the last known model
                // left them.
                case RobotType.None:
                    break;
                
            }
        }

        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event)
        {
            // A missing dictionary key or an out-of-range index throws, and the catch hands it to
            // Manager with this method's name. Values set before the throw keep their new values,
            // and the rest keep their old ones.
            try
            {
                // The same message id picks the telemetry entry, and the dictionary maps a reading
                // name to that entry's parameter index.
                var response = new ObservableCollection<ResponseInfoType>(telemetry_response_event.Response_info);
                var message_id = Manager.Get_api_message_id("Telemetry");
                var dict = telemetry_response_event.Telemetry_data_dictionary;

                // Only a raw value of exactly 1 gives "ON"; 0, 2 or any other value gives "OFF".
                System_switch_state = response[message_id].api_parameters[dict["system_switch_on_off"]].parameter == 1 ? "ON" : "OFF";
                // The raw voltage is formatted by GlobalFunctions; this class only passes it on as
                // text.
                System_switch_reading = GlobalFunctions.Convert_robot_voltage_to_string(response[message_id].api_parameters[dict["system_switch_voltage"]].parameter);

                // Uses the same on/off test as the text above, so "ON" always comes with Enable
                // and "OFF" with Disable.
                if (response[message_id].api_parameters[dict["system_switch_on_off"]].parameter == 1)
                    State = GuiVariables.ComponentState.Enable;
                else
                    State = GuiVariables.ComponentState.Disable;
            }
            catch (Exception ex) { Manager.Catch_exception(ex, MethodBase.GetCurrentMethod().Name); }
        }

        private void Border_resize(object name)
        {
            // Compares the field, not the getter. Starting from "Auto", a double-click gives "40"
            // and the next one gives "Auto" again; a null field also gives "Auto".
            System_switch_border_height = system_switch_border_height == "Auto" ? "40" : "Auto";
        }
    }
}
