/*
 * Drives the view of the connected robot's control panel through bindable image paths, highlight
 * colour strings and visibility flags, each of which raises a change notification for data
 * binding. Events from the shared publisher arrive at one dispatcher. A connected-robot change
 * picks which of the three layouts (RS, RC or RX) is shown. Each telemetry response decodes a
 * button bit mask and highlights the pressed buttons of the current layout. A super user can send
 * a simulated press through a command; it highlights the matching buttons at once and sets a
 * shared flag that makes telemetry leave the buttons alone for one second. Most backing fields are
 * static, so every instance reads and writes the same panel state.
 */
using GalaSoft.MvvmLight.Command;
using ZALVEFEN.Models;
using Server;
using Server.Events;
using static Server.GlobalVariables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZALVEFEN {
    /// <summary>
    /// Commands and bindable properties for the panel view. Almost every setter stores its value
    /// and then calls On_property_changed with the property's own name, so bound controls refresh.
    /// </summary>
    public class ButtonsViewViewModel : ViewModelBase {
        #region Publics

        #region Commands

        /// <summary>
        /// Bound to a double click on the panel border. The object parameter is ignored, and
        /// Border_resize switches the height between "Auto" and "40".
        /// </summary>
        public RelayCommand<object> Border_double_click_command {
            get;
            set;
        }

        /// <summary>
        /// Takes the button index as a byte parameter and hands it to Fake_button, which does
        /// nothing unless the user type is Super_user.
        /// </summary>
        public RelayCommand<byte> Fake_button_command {
            get;
            set;
        }
		 
        #endregion Commands

        #region Properties

        /// <summary>
        /// Only one of the three layouts is visible at a time. The constructor shows RS, and each
        /// connected-robot change makes one layout Visible and collapses the other two.
        /// </summary>
        public Visibility Rs_buttons_visibility {
            get { return rs_buttons_visibility; }
            set {
                rs_buttons_visibility = value;
                On_property_changed(nameof(Rs_buttons_visibility));
            }
        }

        public Visibility Rc_buttons_visibility {
            get { return rc_buttons_visibility; }
            set {
                rc_buttons_visibility = value;
                On_property_changed(nameof(Rc_buttons_visibility));
            }
        }

        public Visibility Rx_buttons_visibility {
            get { return rx_buttons_visibility; }
            set {
                rx_buttons_visibility = value;
                On_property_changed(nameof(Rx_buttons_visibility));
            }
        }

        /// <summary>
        /// Kept as a string so the view can receive either "Auto" or a number such as "40". The
        /// getter reports a null backing field as "Auto".
        /// </summary>
        public string Buttons_border_height {
            get { return ((this.buttons_border_height == null) ? "Auto" : this.buttons_border_height); }
            set {
                this.buttons_border_height = value;
                On_property_changed(nameof(this.Buttons_border_height));
            }
        }

        /// <summary>
        /// A null assignment is stored but raises no notification, so bound controls keep the
        /// previous image until a non-null path is set.
        /// </summary>
        public string Background_image_path {
            get { return this.background_image_path; }
            set {
                this.background_image_path = value;
                if (value != null) { On_property_changed(nameof(this.Background_image_path)); }
            }
        }

        /// <summary>
        /// Each RS button image switches between the "black" variant when released and the plain
        /// variant when telemetry reports the button pressed. The constructor starts all four on
        /// the black variants.
        /// </summary>
        public string Rs_down_button_image_path {
            get { return rs_down_button_image_path; }
            set {
                rs_down_button_image_path = value;
                On_property_changed(nameof(Rs_down_button_image_path));
            }
        }

        public string Rs_up_button_image_path {
            get { return rs_up_button_image_path; }
            set {
                rs_up_button_image_path = value;
                On_property_changed(nameof(Rs_up_button_image_path));
            }
        }

        public string Rs_return_button_image_path {
            get { return rs_return_button_image_path; }
            set {
                rs_return_button_image_path = value;
                On_property_changed(nameof(Rs_return_button_image_path));
            }
        }

        public string Rs_go_button_image_path {
            get { return rs_go_button_image_path; }
            set {
                rs_go_button_image_path = value;
                On_property_changed(nameof(Rs_go_button_image_path));
            }
        }

        /// <summary>
        /// RC and RX button images get the same constant whether or not the button is pressed. For
        /// these layouts, only the matching background property shows a press.
        /// </summary>
        public string Rc_home_button_image_path {
            get { return rc_home_button_image_path; }
            set {
                rc_home_button_image_path = value;
                On_property_changed(nameof(Rc_home_button_image_path));
            }
        }

        public string Rc_left_arrow_button_image_path {
            get { return rc_left_arrow_button_image_path; }
            set {
                rc_left_arrow_button_image_path = value;
                On_property_changed(nameof(Rc_left_arrow_button_image_path));
            }
        }

        public string Rc_ok_button_image_path {
            get { return rc_ok_button_image_path; }
            set {
                rc_ok_button_image_path = value;
                On_property_changed(nameof(Rc_ok_button_image_path));
            }
        }

        public string Rc_right_arrow_button_image_path {
            get { return rc_right_arrow_button_image_path; }
            set {
                rc_right_arrow_button_image_path = value;
                On_property_changed(nameof(Rc_right_arrow_button_image_path));
            }
        }

        public string Rc_settings_button_image_path {
            get { return rc_settings_button_image_path; }
            set {
                rc_settings_button_image_path = value;
                On_property_changed(nameof(Rc_settings_button_image_path));
            }
        }

        public string Rc_stop_button_image_path {
            get { return rc_stop_button_image_path; }
            set {
                rc_stop_button_image_path = value;
                On_property_changed(nameof(Rc_stop_button_image_path));
            }
        }

        public string Rx_go_button_image_path {
            get { return rx_go_button_image_path; }
            set {
                rx_go_button_image_path = value;
                On_property_changed(nameof(Rx_go_button_image_path));
            }
        }

        public string Rx_stop_button_image_path {
            get { return rx_stop_button_image_path; }
            set {
                rx_stop_button_image_path = value;
                On_property_changed(nameof(Rx_stop_button_image_path));
            }
        }

        /// <summary>
        /// Separate from Displayed_image_path, which is the property the robot-change handler sets
        /// to the panel picture.
        /// </summary>
        public string Panel_image_path {
            get { return panel_image_path; }
            set {
                panel_image_path = value;
                On_property_changed(nameof(Panel_image_path));
            }
        }

        /// <summary>
        /// Set to Enable at the start of every telemetry response and to Work when any button of
        /// the current layout is found pressed. After a response it therefore reads Work only if at
        /// least one bit matched. While a simulated press is active it stays Enable, because the
        /// button checks are skipped.
        /// </summary>
        public GuiVariables.ComponentState State {
            get { return state; }
            set {
                state = value;
                On_property_changed(nameof(State));
            }
        }

        public AlignmentX Grid_default_background_image_alignment_x {
            get { return grid_default_background_image_alignment_x; }
            set {
                grid_default_background_image_alignment_x = value;
                On_property_changed(nameof(Grid_default_background_image_alignment_x));
            }
        }

        public AlignmentY Grid_default_background_image_alignment_y {
            get { return grid_default_background_image_alignment_y; }
            set {
                grid_default_background_image_alignment_y = value;
                On_property_changed(nameof(Grid_default_background_image_alignment_y));
            }
        }

        public Stretch Grid_default_background_image_stretch {
            get { return grid_default_background_image_stretch; }
            set {
                grid_default_background_image_stretch = value;
                On_property_changed(nameof(Grid_default_background_image_stretch));
            }
        }

        public TileMode Grid_default_background_image_tile_mode {
            get { return grid_default_background_tile_mode; }
            set {
                grid_default_background_tile_mode = value;
                On_property_changed(nameof(Grid_default_background_image_tile_mode));
            }
        }

        public double Grid_default_background_image_opacity {
            get { return grid_default_background_opacity; }
            set {
                grid_default_background_opacity = value;
                On_property_changed(nameof(Grid_default_background_image_opacity));
            }
        }

        /// <summary>
        /// The panel picture chosen by robot type. As with Background_image_path, a null assignment
        /// is stored without a notification.
        /// </summary>
        public string Displayed_image_path {
            get { return this.displayed_image_path; }
            set {
                this.displayed_image_path = value;
                if (value != null) { On_property_changed(nameof(Displayed_image_path)); }
            }
        }

        /// <summary>
        /// Background strings for each button. The ARGB string "#FF008F4A" marks a press reported
        /// by telemetry or a simulated press, and an empty string clears the highlight. Telemetry
        /// handling and Fake_button are the writers.
        /// </summary>
        public string Rs_down_arrow_background {
            get { return rs_down_arrow_background; }
            set {
                rs_down_arrow_background = value;
                On_property_changed(nameof(Rs_down_arrow_background));
            }
        }

        public string Rs_go_arrow_background {
            get { return rs_go_arrow_background; }
            set {
                rs_go_arrow_background = value;
                On_property_changed(nameof(Rs_go_arrow_background));
            }
        }

        public string Rs_return_arrow_background {
            get { return rs_return_arrow_background; }
            set {
                rs_return_arrow_background = value;
                On_property_changed(nameof(Rs_return_arrow_background));
            }
        }

        public string Rs_up_arrow_background {
            get { return rs_up_arrow_background; }
            set {
                rs_up_arrow_background = value;
                On_property_changed(nameof(Rs_up_arrow_background));
            }
        }

        public string Rc_home_button_background {
            get { return rc_home_button_background; }
            set {
                rc_home_button_background = value;
                On_property_changed(nameof(Rc_home_button_background));
            }
        }

        public string Rc_right_arrow_button_background {
            get { return rc_right_arrow_button_background; }
            set {
                rc_right_arrow_button_background = value;
                On_property_changed(nameof(Rc_right_arrow_button_background));
            }
        }

        public string Rc_ok_button_background {
            get { return rc_ok_button_background; }
            set {
                rc_ok_button_background = value;
                On_property_changed(nameof(Rc_ok_button_background));
            }
        }

        public string Rc_left_arrow_button_background {
            get { return rc_left_arrow_button_background; }
            set {
                rc_left_arrow_button_background = value;
                On_property_changed(nameof(Rc_left_arrow_button_background));
            }
        }

        public string Rc_settings_button_background {
            get { return rc_settings_button_background; }
            set {
                rc_settings_button_background = value;
                On_property_changed(nameof(Rc_settings_button_background));
            }
        }

        public string Rc_stop_button_background {
            get { return rc_stop_button_background; }
            set {
                rc_stop_button_background = value;
                On_property_changed(nameof(Rc_stop_button_background));
            }
        }

        public string Rx_go_button_background {
            get { return rx_go_button_background; }
            set {
                rx_go_button_background = value;
                On_property_changed(nameof(Rx_go_button_background));
            }
        }

        public string Rx_stop_button_background {
            get { return rx_stop_button_background; }
            set {
                rx_stop_button_background = value;
                On_property_changed(nameof(Rx_stop_button_background));
            }
        }

        #endregion Properties

        #endregion Publics

        #region Privates
        #region Sigleton

        /// <summary>
        /// Lock object guarding the first creation of the shared instance.
        /// </summary>
        private static readonly object lockObj = new object();
        /// <summary>
        /// Declared volatile so a thread that reads a non-null reference in the double-checked test
        /// below also sees the fully constructed object.
        /// </summary>
        private static volatile ButtonsViewViewModel instance;

        /// <summary>
        /// Creates the instance on first access. The outer null test skips the lock once the
        /// instance exists. The inner test stops two threads that both passed the outer test from
        /// each building an instance.
        /// </summary>
        public static ButtonsViewViewModel Instance {
            get { if (instance == null) { lock(lockObj) { if (instance == null) { instance = new ButtonsViewViewModel(); } } }; return instance; }
        }

        #endregion Sigleton

        #region Constructor
        /// <summary>
        /// Subscribes to the publisher before setting any defaults, so the instance receives
        /// robot-change and telemetry events from here on. The event subscription keeps the
        /// instance reachable for as long as the publisher lives.
        /// </summary>
        public ButtonsViewViewModel() {
            Publisher.Instance.Raise_custom_event += Process_event_core;

            // Commands are created here so the view can bind to them as soon as the instance
            // exists.
            Border_double_click_command = new RelayCommand<object>(this.Border_resize);
            Fake_button_command = new RelayCommand<byte>(Fake_button);

            // Fixed presentation defaults for the grid background: left and bottom alignment, no
            // stretch, tiling, and an opacity of 0.
            Grid_default_background_image_alignment_x = AlignmentX.Left;
            Grid_default_background_image_alignment_y = AlignmentY.Bottom;
            Grid_default_background_image_stretch = Stretch.None;
            Grid_default_background_image_tile_mode = TileMode.Tile;
            Grid_default_background_image_opacity = 0;
            // Starts with no simulated press active, so the first telemetry response updates the
            // buttons.
            User_pressed = false;

            // Starting state matches the RS layout: black button images, the RS panel picture, RS
            // buttons visible and the other two layouts collapsed. This holds until the first
            // connected-robot change.
            Buttons_border_height = "Auto";
            Rs_go_button_image_path = RS_GO_BUTTON_IMAGE_PATH_BLACK;
            Rs_return_button_image_path = RS_RETURN_BUTTON_IMAGE_PATH_BLACK;
            Rs_up_button_image_path = RS_UP_BUTTON_IMAGE_PATH_BLACK;
            Rs_down_button_image_path = RS_DOWN_BUTTON_IMAGE_PATH_BLACK;
            Displayed_image_path = RS_PANEL_IMAGE_PATH;

            Rs_buttons_visibility = Visibility.Visible;
            Rc_buttons_visibility = Visibility.Collapsed;
            Rx_buttons_visibility = Visibility.Collapsed;
        }
        #endregion Constructor
        #region Constants

        /// <summary>
        /// Static, so these values are shared by all instances. Each property still raises its
        /// notification only on the instance whose setter ran.
        /// </summary>
        private static Visibility rs_buttons_visibility;
        private static Visibility rc_buttons_visibility;
        private static Visibility rx_buttons_visibility;

        /// <summary>
        /// Per-instance field, unlike most of the fields around it.
        /// </summary>
        private string buttons_border_height;
        private string background_image_path;
        private static string rs_down_button_image_path;
        private static string rs_up_button_image_path;
        private static string rs_return_button_image_path;
        private static string rs_go_button_image_path;
        private static string rc_home_button_image_path;
        private static string rc_left_arrow_button_image_path;
        private static string rc_ok_button_image_path;
        private static string rc_right_arrow_button_image_path;
        private static string rc_settings_button_image_path;
        private static string rc_stop_button_image_path;
        private static string rx_go_button_image_path;
        private static string rx_stop_button_image_path;
        private static string panel_image_path;

        private GuiVariables.ComponentState state;

        private static AlignmentX grid_default_background_image_alignment_x;
        private static AlignmentY grid_default_background_image_alignment_y;
        private static Stretch grid_default_background_image_stretch;
        private static TileMode grid_default_background_tile_mode;
        private static double grid_default_background_opacity;
        private string displayed_image_path;

        private static string rs_down_arrow_background;
        private static string rs_go_arrow_background;
        private static string rs_return_arrow_background;
        private static string rs_up_arrow_background;
        private static string rc_home_button_background;
        private static string rc_right_arrow_button_background;
        private static string rc_ok_button_background;
        private static string rc_left_arrow_button_background;
        private static string rc_settings_button_background;
        private static string rc_stop_button_background;
        private static string rx_go_button_background;
        private static string rx_stop_button_background;

        /// <summary>
        /// Set by Fake_button for one second. While it is true, telemetry responses skip every
        /// button check, so the simulated highlights are not overwritten. Being static, it is
        /// shared by all instances.
        /// </summary>
        private static bool User_pressed;
        /// <summary>
        /// Presses still inside their second, so only the last one to end clears User_pressed.
        /// </summary>
        private static int user_presses;

        /// <summary>
        /// Panel pictures chosen per robot type. RX and RX evo share one picture.
        /// </summary>
        private const string RS_PANEL_IMAGE_PATH = @"/Icons/Panels/RS Panel_No Buttons.png";
        private const string RC_PANEL_IMAGE_PATH = @"/Icons/Panels/Rc panel no buttons.png";
        private const string RX_PANEL_IMAGE_PATH = @"/Icons/Panels/Rx panel no buttons.png";

        /// <summary>
        /// Released-state RS images, used by the constructor and whenever telemetry reports the
        /// button up.
        /// </summary>
        private const string RS_DOWN_BUTTON_IMAGE_PATH_BLACK = @"/Icons/Panels/Rs Down button black.png";
        private const string RS_UP_BUTTON_IMAGE_PATH_BLACK = @"/Icons/Panels/Rs Up button black.png";
        private const string RS_GO_BUTTON_IMAGE_PATH_BLACK = @"/Icons/Panels/Rs Go button black.png";
        private const string RS_RETURN_BUTTON_IMAGE_PATH_BLACK = @"/Icons/Panels/Rs Return button black.png";

        /// <summary>
        /// Pressed-state RS images, shown when the matching telemetry bit is set.
        /// </summary>
        private const string RS_DOWN_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rs Down button.png";
        private const string RS_UP_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rs Up button.png";
        private const string RS_GO_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rs Go button.png";
        private const string RS_RETURN_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rs Return button.png";

        /// <summary>
        /// RC and RX have one image per button, used for both the pressed and released states.
        /// </summary>
        private const string RC_HOME_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rc home button.png";
        private const string RC_LEFT_ARROW_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rc left arrow button.png";
        private const string RC_OK_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rc ok button.png";
        private const string RC_RIGHT_ARROW_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rc right arrow button.png";
        private const string RC_SETTINGS_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rc settings button.png";
        private const string RC_STOP_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rc stop button.png";
        private const string RX_GO_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rx go button.png";
        private const string RX_STOP_BUTTON_IMAGE_PATH = @"/Icons/Panels/Rx stop button.png";
        #endregion Constants
        #region Methods

        /// <summary>
        /// Dispatches each published event by its runtime type. Telemetry responses and
        /// connected-robot changes are handled; every other event type is ignored.
        /// </summary>
        private void Process_event_core(object sender, BaseEventArgs event_to_process) {
            if (event_to_process is TelemetryResponseEvent) {
                Handle_telemetry_response_event(event_to_process as TelemetryResponseEvent);
            } else if (event_to_process is ConnectedRobotChangeEvent) {
                Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
            }
        }

        /// <summary>
        /// Switches the visible layout and panel picture for the new robot type. RX and RX evo
        /// share the RX layout, and any other type leaves the current layout unchanged. Button
        /// images and highlights are not reset here, so they keep their previous values until a
        /// telemetry response rewrites them.
        /// </summary>
        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event) {
            switch (selected_robot_change_event.Robot_type) {
                case RobotType.RS:
                    Displayed_image_path = RS_PANEL_IMAGE_PATH;
                    Rs_buttons_visibility = Visibility.Visible;
                    Rc_buttons_visibility = Visibility.Collapsed;
                    Rx_buttons_visibility = Visibility.Collapsed;
                    break;
                case RobotType.RC:
                    Displayed_image_path = RC_PANEL_IMAGE_PATH;
                    Rs_buttons_visibility = Visibility.Collapsed;
                    Rc_buttons_visibility = Visibility.Visible;
                    Rx_buttons_visibility = Visibility.Collapsed;
                    break;
                case RobotType.RX:
                    Displayed_image_path = RX_PANEL_IMAGE_PATH;
                    Rs_buttons_visibility = Visibility.Collapsed;
                    Rc_buttons_visibility = Visibility.Collapsed;
                    Rx_buttons_visibility = Visibility.Visible;
                    break;
                case RobotType.Rx_typeC_evo:
                    Displayed_image_path = RX_PANEL_IMAGE_PATH;
                    Rs_buttons_visibility = Visibility.Collapsed;
                    Rc_buttons_visibility = Visibility.Collapsed;
                    Rx_buttons_visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Decodes one telemetry response into button highlights for the layout of
        /// Connected_robot_type. The row of the response table is found from the message id for
        /// "Telemetry". The parameter is found from the "robot_buttons" entry of the event's
        /// dictionary, and it holds the button bit mask as a double. Each button is tested with
        /// Check_button_pressed and given its pressed or released look. A missing key, an index
        /// outside the table, or any other failure goes to Manager.Catch_exception. Properties
        /// already set during this call stay as they are.
        /// </summary>
        public void Handle_telemetry_response_event(TelemetryResponseEvent telemetry_response_event) {
            try {
                // Copies the response rows into a new collection; only indexed reads follow.
                ObservableCollection<ResponseInfoType> response_info = new ObservableCollection<ResponseInfoType>(telemetry_response_event.Response_info);
                int telemetry_api_table_index = Manager.Get_api_message_id("Telemetry");
                Dictionary<string, int> telemetry_api_parameter_index = telemetry_response_event.Telemetry_data_dictionary;
                // Resets State to Enable first; each pressed button found below moves it to Work.
                State = GuiVariables.ComponentState.Enable;
                switch (Connected_robot_type) {
                    case RobotType.RS:
                        // Skipped while a simulated press is active, so its highlights survive
                        // until Fake_button clears the flag.
                        if (!User_pressed) {
                            // Worked example: a mask of 6.0 becomes 6. Down is 2, and 2 & 6 = 2,
                            // so Down shows as pressed. Go is 1, and 1 & 6 = 0, so Go shows as
                            // released.
                            if (Check_button_pressed(RS_robot_buttons_index.button_down.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rs_down_button_image_path = RS_DOWN_BUTTON_IMAGE_PATH;
                                Rs_down_arrow_background = "#FF008F4A";
                            } else {
                                Rs_down_button_image_path = RS_DOWN_BUTTON_IMAGE_PATH_BLACK;
                                Rs_down_arrow_background = "";
                            }
                            if (Check_button_pressed(RS_robot_buttons_index.button_go.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rs_go_button_image_path = RS_GO_BUTTON_IMAGE_PATH;
                                Rs_go_arrow_background = "#FF008F4A";
                            } else {
                                Rs_go_button_image_path = RS_GO_BUTTON_IMAGE_PATH_BLACK;
                                Rs_go_arrow_background = "";
                            }
                            if (Check_button_pressed(RS_robot_buttons_index.button_cancel.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rs_return_button_image_path = RS_RETURN_BUTTON_IMAGE_PATH;
                                Rs_return_arrow_background = "#FF008F4A";
                            } else {
                                Rs_return_button_image_path = RS_RETURN_BUTTON_IMAGE_PATH_BLACK;
                                Rs_return_arrow_background = "";
                            }
                            if (Check_button_pressed(RS_robot_buttons_index.button_up.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rs_up_button_image_path = RS_UP_BUTTON_IMAGE_PATH;
                                Rs_up_arrow_background = "#FF008F4A";
                            } else {
                                Rs_up_button_image_path = RS_UP_BUTTON_IMAGE_PATH_BLACK;
                                Rs_up_arrow_background = "";
                            }
                        }
                        break;
                    case RobotType.RC:
                        if (!User_pressed) {
                            // RC mask bits are OK 1, left arrow 2, right arrow 4, Stop 8, Settings
                            // 16 and Home 32. For example, a mask of 40 lights Stop and Home.
                            if (Check_button_pressed(RC_robot_buttons_index.button_home.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rc_home_button_image_path = RC_HOME_BUTTON_IMAGE_PATH;
                                Rc_home_button_background = "#FF008F4A";
                            } else {
                                Rc_home_button_image_path = RC_HOME_BUTTON_IMAGE_PATH;
                                Rc_home_button_background = "";
                            }
                            if (Check_button_pressed(RC_robot_buttons_index.button_left_arrow.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rc_left_arrow_button_image_path = RC_LEFT_ARROW_BUTTON_IMAGE_PATH;
                                Rc_left_arrow_button_background = "#FF008F4A";
                            } else {
                                Rc_left_arrow_button_image_path = RC_LEFT_ARROW_BUTTON_IMAGE_PATH;
                                Rc_left_arrow_button_background = "";
                            }
                            if (Check_button_pressed(RC_robot_buttons_index.button_ok.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rc_ok_button_image_path = RC_OK_BUTTON_IMAGE_PATH;
                                Rc_ok_button_background = "#FF008F4A";
                            } else {
                                Rc_ok_button_image_path = RC_OK_BUTTON_IMAGE_PATH;
                                Rc_ok_button_background = "";
                            }
                            if (Check_button_pressed(RC_robot_buttons_index.button_right_arrow.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rc_right_arrow_button_image_path = RC_RIGHT_ARROW_BUTTON_IMAGE_PATH;
                                Rc_right_arrow_button_background = "#FF008F4A";
                            } else {
                                Rc_right_arrow_button_image_path = RC_RIGHT_ARROW_BUTTON_IMAGE_PATH;
                                Rc_right_arrow_button_background = "";
                            }
                            if (Check_button_pressed(RC_robot_buttons_index.button_settings.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rc_settings_button_image_path = RC_SETTINGS_BUTTON_IMAGE_PATH;
                                Rc_settings_button_background = "#FF008F4A";
                            } else {
                                Rc_settings_button_image_path = RC_SETTINGS_BUTTON_IMAGE_PATH;
                                Rc_settings_button_background = "";
                            }
                            if (Check_button_pressed(RC_robot_buttons_index.button_stop.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rc_stop_button_image_path = RC_STOP_BUTTON_IMAGE_PATH;
                                Rc_stop_button_background = "#FF008F4A";
                            } else {
                                Rc_stop_button_image_path = RC_STOP_BUTTON_IMAGE_PATH;
                                Rc_stop_button_background = "";
                            }
                        }
                        break;
                    case RobotType.RX:
                        if (!User_pressed) {

                            // RX mask bits are Go 1 and Stop 2, so a mask of 3 lights both.
                            if (Check_button_pressed(RX_robot_buttons_index.button_go.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rx_go_button_image_path = RX_GO_BUTTON_IMAGE_PATH;
                                Rx_go_button_background = "#FF008F4A";
                            } else {
                                Rx_go_button_image_path = RX_GO_BUTTON_IMAGE_PATH;
                                Rx_go_button_background = "";
                            }
                            if (Check_button_pressed(RX_robot_buttons_index.button_stop.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rx_stop_button_image_path = RX_STOP_BUTTON_IMAGE_PATH;
                                Rx_stop_button_background = "#FF008F4A";
                            } else {
                                Rx_stop_button_image_path = RX_STOP_BUTTON_IMAGE_PATH;
                                Rx_stop_button_background = "";
                            }
                        }
                        break;
                    case RobotType.Rx_typeC_evo:
                        if (!User_pressed) {

                            // Same checks as RX, since both types use the RX layout and
                            // buttons.
                            if (Check_button_pressed(RX_robot_buttons_index.button_go.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rx_go_button_image_path = RX_GO_BUTTON_IMAGE_PATH;
                                Rx_go_button_background = "#FF008F4A";
                            } else {
                                Rx_go_button_image_path = RX_GO_BUTTON_IMAGE_PATH;
                                Rx_go_button_background = "";
                            }
                            if (Check_button_pressed(RX_robot_buttons_index.button_stop.GetHashCode(), response_info[telemetry_api_table_index].api_parameters[telemetry_api_parameter_index["robot_buttons"]].parameter)) {
                                State = GuiVariables.ComponentState.Work;
                                Rx_stop_button_image_path = RX_STOP_BUTTON_IMAGE_PATH;
                                Rx_stop_button_background = "#FF008F4A";
                            } else {
                                Rx_stop_button_image_path = RX_STOP_BUTTON_IMAGE_PATH;
                                Rx_stop_button_background = "";
                            }
                        }
                        // A robot type outside these four cases leaves the switch without changes,
                        // so the only effect of the call is State set to Enable.
                        break;


                }


            } catch (Exception new_exception) {
                // Reports the failure with this method's name, so the exception does not propagate
                // back to the caller.
                Manager.Catch_exception(new_exception, "Handle_telemetry_response_event");
            };
        }
        /// <summary>
        /// Truncates the telemetry value to an int and tests the button's bit with a bitwise AND;
        /// any shared bit counts as pressed. For example, 5.9 truncates to 5, so masks 1 and 4 test
        /// true and mask 2 tests false.
        /// </summary>
        private bool Check_button_pressed(int checked_button, double buttons) {
            if ((checked_button & (int)buttons) != 0) return true; else return false;
        }
        #region Shorcuts methods

        /// <summary>
        /// Decides from the backing field, not the getter. "Auto" becomes "40", and any other
        /// value, including null, becomes "Auto".
        /// </summary>
        private void Border_resize(object name) {
            if (this.buttons_border_height == "Auto") { Buttons_border_height = "40"; } else { Buttons_border_height = "Auto"; }
        }

        /// <summary>
        /// Runs only for Super_user; for other users the command does nothing. The shared flag is
        /// raised before the press is sent and the highlights are set, and telemetry handling skips
        /// all button checks while the flag is true. Because the method is async void, the command
        /// returns at the first await and does not wait for the delay.
        /// </summary>
        private async void Fake_button(byte button_index) {
            if (User_type == UserType.Super_user) {
                User_pressed = true;
                user_presses++;
                // One second of telemetry suppression. The highlights are not cleared here; the
                // first telemetry response after the flag drops rewrites them.
                int wait = 1000;
                Manager.Robot_fake_button_press(button_index);
                // One index lights the matching button on every layout, whichever is visible. Go
                // lights RS Go, RC OK and RX Go. Cancel lights RS Return, RC left arrow and RX
                // Stop. Up and down have no RX button. Settings and home exist only on RC. An
                // index outside these cases still sends the press but lights nothing.
                switch (button_index) {
                    case (byte)ConnectedRobotButtons.Robot_go_button:
                        Rs_go_arrow_background = "#FF008F4A";
                        Rc_ok_button_background = "#FF008F4A";
                        Rx_go_button_background = "#FF008F4A";
                        break;
                    case (byte)ConnectedRobotButtons.Robot_cancel_button:
                        Rs_return_arrow_background = "#FF008F4A";
                        Rc_left_arrow_button_background = "#FF008F4A";
                        Rx_stop_button_background = "#FF008F4A";
                        break;
                    case (byte)ConnectedRobotButtons.Robot_up_button:
                        Rs_up_arrow_background = "#FF008F4A";
                        Rc_right_arrow_button_background = "#FF008F4A";
                        break;
                    case (byte)ConnectedRobotButtons.Robot_down_button:
                        Rs_down_arrow_background = "#FF008F4A";
                        Rc_stop_button_background = "#FF008F4A";
                        break;
                    case (byte)ConnectedRobotButtons.Robot_settings_button:
                        Rc_settings_button_background = "#FF008F4A";
                        break;
                    case (byte)ConnectedRobotButtons.Robot_home_button:
                        Rc_home_button_background = "#FF008F4A";
                        break;
                }
                // Presses that overlap within the delay share the one static flag, so it is cleared
                // only when no later press is still inside its own second.
                await Task.Delay(wait);
                if (--user_presses == 0)
                    User_pressed = false;
            }
        }

        #endregion Shorcuts methods

        #region Extension methods

        /// <summary>
        /// Returns the mask for a bit position: bit 0 gives 1, bit 3 gives 8 and bit 5 gives 32. C#
        /// uses only the low five bits of an int shift count, so bit 32 gives 1 again.
        /// </summary>
        private int Bit_bitmap(int bit) { return (1 << bit); }

        /// <summary>
        /// Bit masks for the RS telemetry value, read through GetHashCode, which for these
        /// int-based enums returns the underlying value. button_stop is 9, the union of the go and
        /// cancel bits, so an AND test with it matches when either of those bits is set.
        /// </summary>
        public enum RS_robot_buttons_index {
            button_go = 1,
            button_down = 2,
            button_up = 4,
            button_cancel = (1 << 3),
            button_stop = (1 << 3) + 1,
        }

        /// <summary>
        /// RC telemetry masks, one bit per button, running from 1 for OK up to 32 for Home.
        /// </summary>
        public enum RC_robot_buttons_index {
            button_ok = 1,
            button_left_arrow = 2,
            button_right_arrow = 4,
            button_stop = (1 << 3),
            button_settings = (1 << 4),
            button_home = (1 << 5),
        }

        /// <summary>
        /// RX telemetry masks, Go 1 and Stop 2, used for both RX and Rx_typeC_evo.
        /// </summary>
        public enum RX_robot_buttons_index {
            button_go = 1,
            button_stop = 2,
        }

        #endregion Extension methods

        #endregion Methods
        #endregion Privates
    }
}
