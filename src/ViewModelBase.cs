/*
 * Holds GUI state that its instances share. Most properties read and write static fields, so a
 * value set through one instance is seen through every other. Change notices are pushed by hand to
 * named singleton view models, because each instance's PropertyChanged reaches only its own
 * listeners. The class also drives the single CustomDialog: Open_message_dialog fills
 * CustomDialogViewModel through Update_message_dialog, shows the dialog, then either waits for it
 * to unload or runs an action on a worker thread while polling Procces_state and Pressed_button.
 * Init_params must run before any dialog is shown, since it creates CustomDialog and subscribes to
 * the server events that fill Test_types.
 */
using GalaSoft.MvvmLight.Command;
using MahApps.Metro.Controls.Dialogs;
using Server;
using Server.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Server.GlobalVariables;

namespace ZALVEFEN
{
    /// <summary>
    /// On_property_changed raises PropertyChanged only for this instance, and the backing fields
    /// are shared. Setters whose values are bound in other views therefore also call those views'
    /// On_property_changed or Publish_property_change_to_all_views.
    /// </summary>
    public class ViewModelBase : System.ComponentModel.INotifyPropertyChanged
    {
        #region Properties and Members

        #region Params
        /// <summary>
        /// Read by Get_robot_test to pick which tests are visible. Set_user_type writes it together
        /// with Manager.User_type and User_type_visibility, so set it through that method to keep
        /// all three in step.
        /// </summary>
        public static UserType User_type;
        /// <summary>
        /// Starts as a fresh DialogCoordinator. Init_params replaces it with
        /// DialogCoordinator.Instance, and every show, hide and lookup goes through this field.
        /// </summary>
        public static IDialogCoordinator dialogCoordinator = new DialogCoordinator();
        /// <summary>
        /// This is the value Open_message_dialog returns. It is reset to None when an action
        /// starts, checked against Cancel on each poll, and set to Exit when a timeout ends the
        /// wait.
        /// </summary>
        public static DialogsUserButton Pressed_button;
        public static ViewModelBase Caller;

        /// <summary>
        /// Holds the runtime type of the most recent drag parameter. Both drag methods set it
        /// before DoDragDrop starts, so it is already valid while the drop is being handled.
        /// </summary>
        public static Type Drag_and_drop_type;
        /// <summary>
        /// Set only by Drag_and_drop_text_block. A user-control drag leaves the previous text block
        /// here.
        /// </summary>
        public static TextBlock Drag_and_drop_text_block_instance;

        public static AutoResetEvent Response_event;
        public static Task Local_task;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Dialog params
        /// <summary>
        /// Set by Open_message_dialog to the instance that opened the dialog. Close_message_dialog
        /// passes it as the hide context, while it finds the open dialog through its own instance.
        /// </summary>
        public static ViewModelBase Dialog_View_model;
        /// <summary>
        /// A static, process-wide map.
        /// </summary>
        public static Dictionary<int, bool> Calibrations_state = new Dictionary<int, bool>();

        /// <summary>
        /// Open_message_dialog and Close_message_dialog append "Open: " and "Close: " entries here,
        /// and no code here removes any. The whole list is written to the log when
        /// ShowMetroDialogAsync throws.
        /// </summary>
        public static List<string> Shown_dialogs = new List<string>();
        #endregion

        #region GUI Params
        public enum FlyoutType
        {
            Notification,
            Test_connection,
            Get_settings,
        }

        public static bool Robot_in_charge;

        /// <summary>
        /// A pack URI prefix; icon file names are appended to it to form resource paths.
        /// </summary>
        public static string Button_icons_path = "/ADMT_Gui;component/Icons/Buttons/";

        /// <summary>
        /// The screen size fields are static like the rest. Their setters notify only the instance
        /// they are set through.
        /// </summary>
        private static double screen_resolution_Width;

        private static double screen_resolution_Height;

        /// <summary>
        /// Init_params writes 550 here again, so any value set before Init_params runs is
        /// overwritten.
        /// </summary>
        private static double screen_min_height = 550;

        /// <summary>
        /// Pack URIs whose part after '#' names the font family inside the embedded font resource.
        /// </summary>
        private static FontFamily text_boxes_font_family = new FontFamily("/ADMT_Gui;component/Fonts/#Rubik");

        private static FontFamily label_font_family = new FontFamily("/ADMT_Gui;component/Fonts/#Rubik Bold");

        private static FontFamily button_font_family = new FontFamily("/ADMT_Gui;component/Fonts/#Rubik");

        private static FontFamily text_block_font_family = new FontFamily("/ADMT_Gui;component/Fonts/#Rubik Bold");

        public double Screen_resolution_Width
        {
            get { return screen_resolution_Width; }
            set
            {
                screen_resolution_Width = value;
                On_property_changed();
            }
        }
        public double Screen_resolution_Height
        {
            get { return screen_resolution_Height; }
            set
            {
                screen_resolution_Height = value;
                On_property_changed();
            }
        }
        public double Screen_min_height
        {
            get { return screen_min_height; }
            set
            {
                screen_min_height = value;
                On_property_changed();
            }
        }

        /// <summary>
        /// Calls Publish_property_change_to_all_views with no argument, so CallerMemberName
        /// supplies "Text_boxes_font_family" and every listed singleton view is told. This instance
        /// and the main window are not told. The other three font setters work the same way.
        /// </summary>
        public FontFamily Text_boxes_font_family
        {
            get { return text_boxes_font_family; }
            set
            {
                text_boxes_font_family = value;
                Publish_property_change_to_all_views();
            }
        }
        public FontFamily Label_font_family
        {
            get { return label_font_family; }
            set
            {
                label_font_family = value;
                Publish_property_change_to_all_views();
            }
        }
        public FontFamily Button_font_family
        {
            get { return button_font_family; }
            set
            {
                button_font_family = value;
                Publish_property_change_to_all_views();
            }
        }
        public FontFamily Text_block_font_family
        {
            get { return text_block_font_family; }
            set
            {
                text_block_font_family = value;
                Publish_property_change_to_all_views();
            }
        }

        /// <summary>
        /// Default corner radius, 10. Like the other border values, its setter notifies the listed
        /// views, not this instance.
        /// </summary>
        private static int border_corner_radios = 10;

        private static int border_thickness = 1;

        private static Brush border_brush = new SolidColorBrush(Colors.Black);

        public int Border_corner_radios
        {
            get { return border_corner_radios; }
            set
            {
                border_corner_radios = value;
                Publish_property_change_to_all_views();
            }
        }

        public int Border_thickness
        {
            get { return border_thickness; }
            set
            {
                border_thickness = value;
                Publish_property_change_to_all_views();
            }
        }

        public Brush Border_brush
        {
            get { return border_brush; }
            set
            {
                border_brush = value;
                Publish_property_change_to_all_views();
            }
        }

        /// <summary>
        /// The size fields below default to 15 or 60. Their getters add a share of
        /// Slider_size_added_value, so one slider value scales every size together.
        /// </summary>
        private static double text_boxes_min_height = 60;

        private static double label_font_size = 15;

        private static double text_boxes_font_size = 15;

        private static double text_block_font_size = 15;

        private static double botton_font_size = 15;

        private static int text_boxes_min_width = 60;

        /// <summary>
        /// Defaults to 0, so every size getter returns its base value until the slider is moved.
        /// </summary>
        private static int slider_size_added_value;

        public double Text_boxes_min_height
        {
            // The result comes from the slider offset alone. Offset 0 gives 60 / 3.5 ≈ 17.1, and
            // offset 10 gives 70 / 3.5 = 20.
            get { return (60 + Slider_size_added_value) / 3.5; }
            set
            {
                text_boxes_min_height = value;
                Publish_property_change_to_all_views();
            }
        }

        public double Label_font_size
        {
            // Labels grow at 0.6 per slider step. Base 15 with offset 10 gives 21.
            get { return label_font_size + (Slider_size_added_value * 0.6); }
            set
            {
                label_font_size = value;
                Publish_property_change_to_all_views();
            }
        }

        public double Text_boxes_font_size
        {
            // Grows at 0.2 per step. Base 15 with offset 10 gives 17, and offset −5 gives 14.
            get { return text_boxes_font_size + Slider_size_added_value * 0.2; }
            set
            {
                text_boxes_font_size = value;
                Publish_property_change_to_all_views();
            }
        }

        public double Text_block_font_size
        {
            get { return text_block_font_size + Slider_size_added_value * 0.2; }
            set
            {
                text_block_font_size = value;
                Publish_property_change_to_all_views();
            }
        }

        public double Botton_font_size
        {
            get { return botton_font_size + Slider_size_added_value * 0.2; }
            set
            {
                botton_font_size = value;
                Publish_property_change_to_all_views();
            }
        }

        public int Text_boxes_min_width
        {
            // The width is 60 plus the offset, so offset 10 gives 70.
            get { return 60 + Slider_size_added_value; }
            set
            {
                text_boxes_min_width = value;
                Publish_property_change_to_all_views();
            }
        }

        /// <summary>
        /// Only the names in the list are renotified. The slider's own name is not among them.
        /// The main window's bar and the tab headers are told here, not in
        /// Publish_property_change_to_all_views: Init_params calls that while MainWindowViewModel
        /// is being made, so listing it there would make it again.
        /// </summary>
        public int Slider_size_added_value
        {
            get
            {
                return slider_size_added_value;
            }

            set
            {
                slider_size_added_value = value;
                // The names must match the property names exactly, because bindings pick up only a
                // notice whose name matches.
                List<string> sizes = new List<string> { "Text_boxes_min_width", "Text_boxes_min_height", "Text_boxes_font_size", "Label_font_size", "Text_block_font_size" };
                Publish_property_change_to_all_views(sizes);
                // Runs after the views have been told, and sends each name to both singletons for
                // every entry in the list.
                sizes.ForEach(size => { MainWindowViewModel.Instance.On_property_changed(size); TabControlViewModel.Instance.On_property_changed(size); });
            }
        }
        #endregion

        #region Server Params


        public static bool Robot_changed = false;

        public static RobotType Last_connected_robot_type = RobotType.None;
        /// <summary>
        /// Defaults to None. Check_robot_Charging switches on it, and it returns false while the
        /// type is None.
        /// </summary>
        private static RobotType connected_robot_type = RobotType.None;

        public RobotType Connected_robot_type
        {
            get { return connected_robot_type; }
            set
            {
                connected_robot_type = value;
                On_property_changed();
            }
        }
        /// <summary>
        /// Unlike the other fields here, this one is per instance, so each view model keeps its own
        /// language selection.
        /// </summary>
        private KeyValuePair<string, string> selected_languages;
        private static Dictionary<string, string> all_languages;
        private static ObservableCollection<string> ports_Name;
        private static ObservableCollection<ConnectionType> connection_types;
        private static ConnectionType selected_connection_type;
        private static string selected_port;
        private static bool robot_connected;
        private static bool remote_access_mode;

        public KeyValuePair<string, string> Selected_languages
        {
            get{ return selected_languages; }
            set
            {
                selected_languages = value;
                On_property_changed();
            }
        }
        public Dictionary<string, string> All_languages
        {
            get { return all_languages; }
            set
            {
                // A null assignment is ignored: the old dictionary stays and no notice is raised.
                // Ports_name and Connection_types use the same rule.
                if (value!= null)
                {
                    all_languages = value;
                    On_property_changed();
                }
            }
        }
        public ObservableCollection<string> Ports_name
        {
            get { return ports_Name; }
            set
            {
                if (value != null)
                {
                    ports_Name = value;
                    On_property_changed();
                }
            }
        }
        public ObservableCollection<ConnectionType> Connection_types
        {
            get { return connection_types; }
            set
            {
                if (value != null)
                {
                    connection_types = value;
                    On_property_changed();
                }
            }
        }
        public ConnectionType Selected_connection_type
        {
            get { return selected_connection_type; }
            set
            {
                selected_connection_type = value;
                On_property_changed();
            }
        }
        public string Selected_port
        {
            get { return selected_port; }
            set
            {
                selected_port = value;
                On_property_changed();
            }
        }
        /// <summary>
        /// Check_robot_connected reads this flag and nothing else to decide whether a robot is
        /// connected.
        /// </summary>
        public bool Robot_connected
        {
            get { return robot_connected; }
            set
            {
                robot_connected = value;
                On_property_changed();
            }
        }
        /// <summary>
        /// Set by the remote-access screen; the main window's indicator shows it too.
        /// </summary>
        public bool Remote_access_mode
        {
            get { return remote_access_mode; }
            set
            {
                remote_access_mode = value;
                On_property_changed();
                // Inside a setter, CallerMemberName yields the property name, so the main window
                // receives "Remote_access_mode" with no explicit argument.
                MainWindowViewModel.Instance.On_property_changed();
            }
        }
        #endregion

        #region GUI

        /// <summary>
        /// Null until a value is set, so a binding to it gets no brush until then.
        /// </summary>
        private static LinearGradientBrush main_window_backgroung_color = null;
        public LinearGradientBrush Main_window_backgroung_color
        {
            get { return main_window_backgroung_color; }
            set
            {
                main_window_backgroung_color = value;
                On_property_changed();
            }
        }

        private static String robot_connection_background;
        public String Robot_connection_background
        {
            get { return robot_connection_background; }
            set
            {
                robot_connection_background = value;
                On_property_changed();
            }
        }

        private static String all_settings_recived_background;
        public String All_settings_recived_background
        {
            get { return all_settings_recived_background; }
            set
            {
                all_settings_recived_background = value;
                On_property_changed();
            }
        }

        private static String ftp_Connection_background;
        public String Ftp_Connection_background
        {
            get { return ftp_Connection_background; }
            set
            {
                ftp_Connection_background = value;
                On_property_changed();
                // The main window receives "Ftp_Connection_background" through CallerMemberName,
                // the same way Remote_access_mode does.
                MainWindowViewModel.Instance.On_property_changed();
            }
        }
        
        private static bool ftp_Connection_animation;
        public bool Ftp_Connection_animation
        {
            get { return ftp_Connection_animation; }
            set
            {
                ftp_Connection_animation = value;
                On_property_changed();
            }
        }
        
        private static bool ftp_Connection_stop_animation;
        public bool Ftp_Connection_stop_animation
        {
            get { return ftp_Connection_stop_animation; }
            set
            {
                ftp_Connection_stop_animation = value;
                On_property_changed();
            }
        }

        /// <summary>
        /// Shared across instances, so the view dropped in one place is the one every instance
        /// sees.
        /// </summary>
        private static ContentControl droped_system_view = null;
        public ContentControl Droped_system_view
        {
            get { return droped_system_view; }
            set
            {
                droped_system_view = value;
                On_property_changed();
            }
        }

        /// <summary>
        /// Created in the constructor. The parameter passed must be a UserControl, or the cast in
        /// Drag_and_drop_user_control throws.
        /// </summary>
        public RelayCommand<object> Drag_and_drop_user_control_command { get; set; }

        public  RelayCommand<object> Drag_and_drop_text_block_command { get; set; }

        public RelayCommand Drag_and_drop_user_control_released_command { get; set; }

        /// <summary>
        /// Starts at Default until a system view part is selected.
        /// </summary>
        private static GuiVariables.SystemViewParts selected_system_view = GuiVariables.SystemViewParts.Default;

        public GuiVariables.SystemViewParts Selected_system_view
        {
            get { return selected_system_view; }
            set
            {
                selected_system_view = value;
                On_property_changed();
            }
        }

        private static bool expenderOpen = false;

        public bool ExpenderOpen
        {
            get { return expenderOpen; }
            set
            {
                expenderOpen = value;
                On_property_changed();
            }
        }

        private static bool system_view_flyout_is_open = false;

        public bool System_view_flyout_is_open
        {
            get { return system_view_flyout_is_open; }
            set
            {
                system_view_flyout_is_open = value;
                On_property_changed();
            }
        }

        private static bool remote_control_flyout_is_open = false;

        public bool Remote_control_flyout_is_open
        {
            get { return remote_control_flyout_is_open; }
            set
            {
                remote_control_flyout_is_open = value;
                On_property_changed();
            }
        }

        private static double main_window_actual_width;
        private static double main_window_actual_height;

        /// <summary>
        /// Each construction builds new command objects for this instance. call_once makes sure
        /// only the first construction in the process adds the exception handler.
        /// </summary>
        public ViewModelBase()
        {
            Drag_and_drop_user_control_command = new RelayCommand<object>(Drag_and_drop_user_control);
            Drag_and_drop_text_block_command = new RelayCommand<object>(Drag_and_drop_text_block);
            Drag_and_drop_user_control_released_command = new RelayCommand(Drag_and_drop_user_control_released);
            call_once();
        }

        /// <summary>
        /// Update_message_dialog reads this height to cap the dialog at two thirds of the window.
        /// </summary>
        public double Main_window_actual_width
        {
            get { return main_window_actual_width; }
            set
            {
                    main_window_actual_width = value;
                    On_property_changed();
            }
        }
        public double Main_window_actual_height
        {
            get { return main_window_actual_height; }
            set
            {
                    main_window_actual_height = value;
                    On_property_changed();
            }
        }

        private static double system_view_actual_width;
        public double System_view_actual_width
        {
            get { return system_view_actual_width; }
            set
            {
                    system_view_actual_width = value;
                    On_property_changed();
            }
        }

        private static double tab_information_actual_height;
        public double Tab_information_actual_height
        {
            get { return tab_information_actual_height; }
            set
            {
                tab_information_actual_height = value;
                // SystemViewViewModel receives "Tab_information_actual_height" through
                // CallerMemberName before this instance raises its own notice.
                SystemViewViewModel.Instance.On_property_changed();
                On_property_changed();
            }
        }
        private static double debug_window_actual_height;
        public double Debug_window_actual_height
        {
            get { return debug_window_actual_height; }
            set
            {
                    debug_window_actual_height = value;
                    // Only DebugWindowViewModel is told; this instance raises no notice.
                    // Debug_window_max_width does the same.
                    DebugWindowViewModel.Instance.On_property_changed();
            }
        }

        private static double debug_window_max_width;
        public double Debug_window_max_width
        {
            get { return debug_window_max_width; }
            set
            {
                debug_window_max_width = value;
                DebugWindowViewModel.Instance.On_property_changed();
            }
        }
       
        private static double robot_history_actual_height;
        public double Data_history_actual_height
        {
            get { return robot_history_actual_height; }
            set
            {
                robot_history_actual_height = value;
                // Each of the six data-history singletons is told, with
                // "Data_history_actual_height" as the name. This instance is not told, and the max
                // width setter follows the same pattern.
                DataHistoryDashboardViewModel.Instance.On_property_changed();
                DataHistoryLastTenOperationsViewModel.Instance.On_property_changed();
                DataHistoryBatteryAndChargingViewModel.Instance.On_property_changed();
                DataHistoryOperationDataViewModel.Instance.On_property_changed();
                DataHistorySystemViewViewModel.Instance.On_property_changed();
                DataHistorySettingsViewModel.Instance.On_property_changed();
            }
        }

        private static double robot_history_max_width;
        public double Data_history_max_width
        {
            get { return robot_history_max_width; }
            set
            {
                robot_history_max_width = value;
                DataHistoryDashboardViewModel.Instance.On_property_changed();
                DataHistoryLastTenOperationsViewModel.Instance.On_property_changed();
                DataHistoryBatteryAndChargingViewModel.Instance.On_property_changed();
                DataHistoryOperationDataViewModel.Instance.On_property_changed();
                DataHistorySystemViewViewModel.Instance.On_property_changed();
                DataHistorySettingsViewModel.Instance.On_property_changed();
            }
        }

        private static double tab_settings_actual_height;
        public double Tab_settings_actual_height
        {
            get { return tab_settings_actual_height; }
            set
            {
                tab_settings_actual_height = value;
                On_property_changed();
            }
        }

        private static double tab_service_procedure_actual_height;
        public double Tab_service_procedure_actual_height
        {
            get { return tab_service_procedure_actual_height; }
            set
            {
                tab_service_procedure_actual_height = value;
                On_property_changed();
            }
        }

        private static double tab_test_actual_height;
        public double Tab_test_actual_height
        {
            get { return tab_test_actual_height; }
            set
            {
                    tab_test_actual_height = value;
                    On_property_changed();
                    // Tells this instance first, then the tests view and the diagnostic-test view,
                    // each with "Tab_test_actual_height".
                    RobotTestsViewModel.Instance.On_property_changed();
                    RobotDiagnosticTestViewModel.Instance.On_property_changed();
            }
        }
        #endregion

        #region Messages and Dialogs
        public ProgressDialogController Controller;

        /// <summary>
        /// Shared dialog state. Open_message_dialog loops until it reads Finished,
        /// Close_message_dialog and Update_process_dialog can set it, and
        /// Bounce_dialog_button_press branches on Processing.
        /// </summary>
        private static ProcesState procces_state = ProcesState.Not_Active;

        private static double progress_present;

        private static string progress_default_message;

        private static string progress_properties;

        public ProcesState Procces_state
        {
            get { return procces_state; }
            set
            {
                procces_state = value;
                On_property_changed();
            }
        }

        public static CustomDialog CustomDialog;
        public double Progress_present
        {
            get { return progress_present; }
            set
            {
                progress_present = value;
                // CustomDialogViewModel receives "Progress_present" so the progress bar in the
                // shared dialog moves, then this instance is told.
                CustomDialogViewModel.Instance.On_property_changed();
                On_property_changed();
            }
        }
        public string Progress_default_message
        {
            get { return progress_default_message; }
            set
            {
                progress_default_message = value;
                On_property_changed();
            }
        }
        public string Progress_properties
        {
            get { return progress_properties; }
            set
            {
                progress_properties = value;
                On_property_changed();
            }
        }
        #endregion

        #region Server Properties

        /// <summary>
        /// Stays null until a ServerPropertiesEvent arrives with a table. Until then Get_robot_test
        /// returns an empty list.
        /// </summary>
        private static List<TestType> test_types;
        private static ObservableCollection<string> robot_types_string;
        private static List<RobotType> robot_types;

        public List<TestType> Test_types
        {
            get { return ViewModelBase.test_types; }
            set
            {
                test_types = value;
                On_property_changed();
            }
        }
        public ObservableCollection<string> Robot_types_string
        {
            get { return robot_types_string; }
            set
            {
                robot_types_string = value;
                On_property_changed();
            }
        }

        public List<RobotType> Robot_types
        {
            get { return robot_types; }
            set
            {
                robot_types = value;
                On_property_changed();
            }
        }

        /// <summary>
        /// Raised through Publish_robot_change_event, which stamps each argument with the time it
        /// is published.
        /// </summary>
        public event EventHandler<BaseEventArgs> Raise_robot_changed_event;
        #endregion
        #region Visibillity

        /// <summary>
        /// Visibility's default value is Visible, so developer-only elements show until
        /// Set_user_type runs.
        /// </summary>
        private static Visibility user_type_visibility;
        public Visibility User_type_visibility
        {
            get { return user_type_visibility; }
            set
            {
                user_type_visibility = value;
                On_property_changed();
            }
        }

        #region Robot Settings Validation
        /// <summary>
        /// Init_params resets this to false.
        /// </summary>
        private static bool user_saved_settings = false;
        public bool User_saved_settings
        {
            get { return user_saved_settings; }
            set
            {
                user_saved_settings = value;
                On_property_changed();
            }
        }

        private static bool is_debug_window_popup_enable = false;
        /// <summary>
        /// The open popup keeps the robot's debug stream on, so the streams are chosen again.
        /// </summary>
        public bool Is_debug_window_popup_enable
        {
            get { return is_debug_window_popup_enable; }
            set
            {
                is_debug_window_popup_enable = value;
                On_property_changed();
                TabControlViewModel.Instance.Tab_control_selection_change();
            }
        }
        #endregion

        #endregion

        #endregion

        #region Base Methods

        #region Privte Methods
        /// <summary>
        /// Static, so only the first constructor in the process adds the handler, and each later
        /// one skips it.
        /// </summary>
        public static bool once = false;
        private void call_once()
        {
            if (!once)
            {
                // Subscribes to AppDomain.UnhandledException, which receives exceptions that no
                // code caught on any thread.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Soft_handler_exeception);
                once = true;
            }
        }

        private static void Soft_handler_exeception(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            // Logs the exception together with the id of the thread it came from and Manager's
            // main thread id, so the log shows whether the failure was off the main thread.
            Manager.Catch_exception(e, message: "Soft Exeception! " + "Thraed caller: " + Thread.CurrentThread.ManagedThreadId + "Thraed main: " + Manager.main_thread_id);

            // The current thread is stopped only when it is not Manager.main_thread_id. On the
            // main thread the handler returns after logging.
            if (Thread.CurrentThread.ManagedThreadId != Manager.main_thread_id)
            {
                Thread.CurrentThread.Suspend();
                Thread.CurrentThread.Abort();
            }
        }

        /// <summary>
        /// The user type is stored in both this class and Manager. View and Operator collapse
        /// developer-only elements, and Dev shows them. Any other enum value leaves the visibility
        /// as it was.
        /// </summary>
        public void Set_user_type(UserType user_type)
        {
            User_type = user_type;
            Manager.User_type = user_type;
            switch (user_type)
            {
                case UserType.View:
                    User_type_visibility = Visibility.Collapsed;
                    break;
                case UserType.Operator:
                    User_type_visibility = Visibility.Collapsed;
                    break;
                case UserType.Dev:
                    User_type_visibility = Visibility.Visible;
                    break;
            }
        }
        #endregion

        #region Local Methods
        #region Events

        public void Publish_robot_change_event(BaseEventArgs e)
        {
            On_raise_crobot_change_event(e);
        }
        /// <summary>
        /// Publish_time is set with local time, and only when a subscriber exists. With no
        /// subscribers the argument is left unchanged.
        /// </summary>
        protected virtual void On_raise_crobot_change_event(BaseEventArgs e)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            EventHandler<BaseEventArgs> raiseEvent = Raise_robot_changed_event;

            // Event will be null if there are no subscribers 
            if (raiseEvent != null)
            {
                e.Publish_time = DateTime.Now;
                raiseEvent(this, e);
            }
        }
        #endregion


        #region -- Virtual Function --
        /// <summary>
        /// Each call repeats every step. Another Publisher subscription is added, so a second call
        /// on the same or another instance makes each server event handled once more.
        /// </summary>
        public void Init_params()
        {
            dialogCoordinator = DialogCoordinator.Instance;
            Publisher.Instance.Raise_custom_event += Process_event_core;
            Robot_types_string = new ObservableCollection<string>();
            Progress_default_message = "Please wait...";
            User_saved_settings = false;
            Screen_min_height = 550;
            // Enum.GetValues returns the values in order of their underlying value. Every name
            // except None and RB_V2_Dual_Motor is added, so the list follows the enum minus those
            // two.
            foreach (RobotType value in Enum.GetValues(typeof(RobotType)))
            {
                if (value!= RobotType.None && value != RobotType.RB_V2_Dual_Motor)
                    Robot_types_string.Add(value.ToString());
            }

            // The setter above told only this instance. This line pushes the new collection's name
            // to every listed singleton view.
            Publish_property_change_to_all_views(new List<string> { "Robot_types_string" });
            // One CustomDialog with CustomDialogUserControl content is built here and kept in the
            // static field. Every Open_message_dialog call reuses it.
            CustomDialog customDialog = new CustomDialog();
            customDialog.Content = new CustomDialogUserControl();
            CustomDialog = customDialog;
        }

        /// <summary>
        /// CallerMemberName fills prop with the calling property's name. The null-conditional call
        /// raises nothing when there are no subscribers.
        /// </summary>
        internal void On_property_changed([System.Runtime.CompilerServices.CallerMemberName] String prop = null)
        {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Wraps the single name in a list. Called from a setter, the name is that property's own.
        /// </summary>
        internal void Publish_property_change_to_all_views([System.Runtime.CompilerServices.CallerMemberName] String property_name = null)
        {
            Publish_property_change_to_all_views(new List<string> { property_name });
        }

        /// <summary>
        /// Only ServerPropertiesEvent is acted on; every other event type from the publisher is
        /// ignored.
        /// </summary>
        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is ServerPropertiesEvent)
            {
                Handle_server_properties_event(event_to_process as ServerPropertiesEvent);
            }
        }
        private void Handle_server_properties_event(ServerPropertiesEvent server_properties_event)
        {
            // A null table keeps the previous Test_types, so an event without tests does not clear
            // the list.
            if (server_properties_event.Tests_type_table != null)
            {
                Test_types = server_properties_event.Tests_type_table;
            }
        }

        /// <summary>
        /// Always returns a new list, which is empty when Test_types is null. A test passes two
        /// checks. First it must be visible in the current mode: debug mode shows it whenever
        /// Show_on_debug_mode is set, whatever the user type. Second it must match robot_type and
        /// at least one requested category. With every get_ flag false the result is empty.
        /// Example: a Dev user asking get_tests gets each test for that robot type with
        /// Show_on_dev_version and Show_in_tests set.
        /// </summary>
        public List<TestType> Get_robot_test(RobotType robot_type, bool get_tests = false, bool get_calibration = false, bool get_bit_tests = false, bool get_bit_calibrations = false)
        {
            List<TestType> tests_to_return = new List<TestType>();

            if (Test_types != null)
            {
                foreach (TestType test in Test_types)
                {
                    if ((test.Show_on_debug_mode && Manager.Get_debug_mode())
                     || (test.Show_on_release_version && User_type == UserType.View)
                     || (test.Show_on_beta_version && User_type == UserType.Operator)
                     || (test.Show_on_dev_version && User_type == UserType.Dev))
                    {
                        // Robot_type is stored as an int, so the enum is cast for the comparison.
                        // A test in several requested categories is still added only once.
                        if (test.Robot_type == (int)robot_type
                          && ((test.Show_in_tests && get_tests)
                          || (test.Show_in_calibrations && get_calibration)
                          || (test.Show_in_bit_test && get_bit_tests)
                          || (test.Show_in_bit_calibration && get_bit_calibrations)))
                            tests_to_return.Add(test);
                    }
                }
            }
            return tests_to_return;
        }

        /// <summary>
        /// Clears the flag that Drag_and_drop_user_control sets, for when the release command
        /// fires.
        /// </summary>
        private void Drag_and_drop_user_control_released()
        {
            TabControlViewModel.Instance.Drag_drop_icon_animation = false;
        }
        /// <summary>
        /// The body runs on the UI thread. DragDrop.DoDragDrop blocks until the drop finishes or is
        /// cancelled, so the animation flag is cleared only after the drag has ended.
        /// </summary>
        private  void Drag_and_drop_user_control(object command_parameter)
        {
            Application.Current.Dispatcher.Invoke(async () =>
            {
                TabControlViewModel.Instance.Drag_drop_icon_animation = true;
                Drag_and_drop_type = command_parameter.GetType();
                // The parameter must be a UserControl; anything else makes this cast throw before
                // the drag starts.
                UserControl usercontrol_to_drop = (UserControl)command_parameter;
                DataObject data = new DataObject(usercontrol_to_drop);
                DragDrop.DoDragDrop(usercontrol_to_drop, data, DragDropEffects.Move);
                TabControlViewModel.Instance.Drag_drop_icon_animation = false;
            });
        }

        /// <summary>
        /// Runs on the calling thread with no animation flag. The TextBlock is stored in
        /// Drag_and_drop_text_block_instance before DoDragDrop blocks for the drag.
        /// </summary>
        private  void Drag_and_drop_text_block(object command_parameter)
        {
            Drag_and_drop_type = command_parameter.GetType();
            Drag_and_drop_text_block_instance = command_parameter as TextBlock;
            TextBlock textBlock_to_drop = (TextBlock)command_parameter;
            DataObject data = new DataObject(Drag_and_drop_text_block_instance);
            DragDrop.DoDragDrop(Drag_and_drop_text_block_instance, data, DragDropEffects.Move);
        }

        /// <summary>
        /// Each name is sent to the 27 singletons listed below. This instance, MainWindowViewModel
        /// and TabControlViewModel are not among them. A new view that binds to the shared size,
        /// font or border values must be added here to get those notices.
        /// </summary>
        public void Publish_property_change_to_all_views(List<string> properties_name)
        {
            foreach (string property_name in properties_name)
            {
                AccelerometerViewViewModel.Instance.On_property_changed(property_name);

                AnalogReadingViewModel.Instance.On_property_changed(property_name);

                BatteryViewViewModel.Instance.On_property_changed(property_name);

                BumperViewViewModel.Instance.On_property_changed(property_name);

                ButtonsViewViewModel.Instance.On_property_changed(property_name);

                ChargingViewViewModel.Instance.On_property_changed(property_name);

                ConfigurationViewViewModel.Instance.On_property_changed(property_name);

                DebugWindowViewModel.Instance.On_property_changed(property_name);

                DriveViewViewModel.Instance.On_property_changed(property_name);

                ExtraFunctionViewModel.Instance.On_property_changed(property_name);

                FrontWheelViewModel.Instance.On_property_changed(property_name);

                HandleViewViewModel.Instance.On_property_changed(property_name);

                IrViewViewModel.Instance.On_property_changed(property_name);

                LastRobotOperationViewModel.Instance.On_property_changed(property_name);

                LawnOptionsViewModel.Instance.On_property_changed(property_name);

                MowViewViewModel.Instance.On_property_changed(property_name);

                OperationLogViewModel.Instance.On_property_changed(property_name);

                RainSensorViewModel.Instance.On_property_changed(property_name);

                RemoteControlViewModel.Instance.On_property_changed(property_name);

                RobotDefaultsViewModel.Instance.On_property_changed(property_name);

                RobotDiagnosticTestViewModel.Instance.On_property_changed(property_name);

                RobotTestsViewModel.Instance.On_property_changed(property_name);

                RobotUpdatesViewModel.Instance.On_property_changed(property_name);

                SystemSwitchViewModel.Instance.On_property_changed(property_name);

                TemperaturesViewViewModel.Instance.On_property_changed(property_name);

                WireViewViewModel.Instance.On_property_changed(property_name);

                LiftViewViewModel.Instance.On_property_changed(property_name);
            }
        }
       
        /// <summary>
        /// With a robot connected it returns true at once. Otherwise it can show an OK dialog, and
        /// it returns false only after that dialog closes.
        /// </summary>
        public async Task<bool> Check_robot_connected(bool show_message, string header = null)
        {
            if (Robot_connected)
                return true;
            if (show_message)
                await Open_message_dialog(GuiVariables.DialogType.Ok, header, "Please connect robot first");
            return false;
        }
        /// <summary>
        /// Returns true when the charge_voltage telemetry is above the per-type threshold: 19000
        /// for RS and RC, 10000 for RX. The optional dialog shows the caller's image, else the
        /// matching gif. Other robot types always return false.
        /// </summary>
        public async Task<bool> Check_robot_Charging(bool show_message, string header = null, string message = null, string image_path = null)
        {
            // Each branch fills in the default gif first, then compares strictly, so a reading
            // equal to the threshold counts as not charging. Example: an RX at 10000 returns
            // false, and at 10001 it returns true.
            switch (Connected_robot_type)
            {
                case RobotType.RS:
                    image_path = image_path ?? "\\Pictures\\RS Remove From BS.gif";
                    // The telemetry index comes from the position of "charge_voltage" in the
                    // TelemetryIndex enum, looked up by name through Manager.
                    if (Manager.Get_robot_telemetry_by_index(Manager.Get_index_of_enum_value("TelemetryIndex", "charge_voltage")) > 19000)
                    {
                        if (show_message)
                            await Open_message_dialog(GuiVariables.DialogType.Ok, header, message, image_path);
                        return true;
                    }
                    break;
                case RobotType.RC:
                    image_path = image_path ?? "\\Pictures\\RC Remove From BS.gif";
                    if (Manager.Get_robot_telemetry_by_index(Manager.Get_index_of_enum_value("TelemetryIndex", "charge_voltage")) > 19000)
                    {
                        if (show_message)
                            await Open_message_dialog(GuiVariables.DialogType.Ok, header, message, image_path);
                        return true;
                    }
                    break;
                case RobotType.RX:
                    image_path = image_path ?? "\\Pictures\\RX Remove From BS.gif";
                    if (Manager.Get_robot_telemetry_by_index(Manager.Get_index_of_enum_value("TelemetryIndex", "charge_voltage")) > 10000)
                    {
                        if (show_message)
                            await Open_message_dialog(GuiVariables.DialogType.Ok, header, message, image_path);
                        return true;
                    }
                    break;
            }
            return false;
        }
        public  void RunAsync(Task task)
        {
            task
                .ContinueWith(i =>
                {
                }, TaskScheduler.FromCurrentSynchronizationContext())
                .ContinueWith(i =>
                {
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion
        #region -- Dialogs --
        #region Open Dialogs

        /// <summary>
        /// Returns null only when Cancel is pressed; otherwise it returns the typed text, or an
        /// empty string. Update_message_dialog clears the input box first, so text from an earlier
        /// dialog is not returned.
        /// </summary>
        public async Task<string> Open_input_dialog(string title = null, string message = null, string image_path = null)
        {

            if (await Open_message_dialog(GuiVariables.DialogType.Input, title, message, image_path, string.Empty) == DialogsUserButton.Cancel)
                return null;
            await Task.Delay(50);
            return CustomDialogViewModel.Instance.Input_text_box_content != null ? CustomDialogViewModel.Instance.Input_text_box_content : string.Empty;
        }
        public async Task<object> Open_process_dialog(GuiVariables.DialogType dialog_type = GuiVariables.DialogType.Custom, string title = null, string message = null, string image_path = null, string sub_text = null, DialogsUserButton ok_button = DialogsUserButton.Ok, DialogsUserButton cancel_button = DialogsUserButton.Cancel, int main_text_Font_Size = 15, int sub_text_Font_Size = 15, Action action = null, bool progressbar_indeterminate = false, object Custom_content = null, List<string> selection_items = null, string selection_items_select = "")
        {
            return null;
        }

        /// <summary>
        /// Shows the shared dialog and returns Pressed_button. With no action, the call completes
        /// when the dialog unloads. With an action, it runs the action on its own thread and polls
        /// every 500 ms. The poll ends when Procces_state reaches Finished, when Cancel is pressed,
        /// or when the timeout in seconds passes, and the dialog is then closed. A timeout of −1
        /// means no limit.
        /// </summary>
        public async Task<DialogsUserButton> Open_message_dialog(GuiVariables.DialogType dialog_type = GuiVariables.DialogType.Custom, string title = null, string message = null, string image_path = null, string sub_text = null, DialogsUserButton ok_button = DialogsUserButton.Ok, DialogsUserButton cancel_button = DialogsUserButton.Cancel, int main_text_Font_Size = 15, int sub_text_Font_Size = 15, Action action = null, bool progressbar_indeterminate = false, object Custom_content = null, List<string> selection_items = null, string selection_items_select = "", DialogsUserButton skip_button = DialogsUserButton.Skip, Visibility skip_visibility = Visibility.Collapsed, int timeout = -1, string sub_text_const = "")
        {
            // Clears any Finished left by an earlier dialog before the new one is set up.
            Procces_state = ProcesState.Not_Active;
            var input_Visiblity = Visibility.Collapsed;
            var custom_content_visibility = Visibility.Collapsed;
            var selection_visibility = Visibility.Collapsed;
            Dialog_View_model = new ViewModelBase();
            Dialog_View_model = this;
            // Chooses visibility and buttons by type. Ok hides Cancel. Yes_no relabels both
            // buttons. Process hides OK, shows an indeterminate bar and falls back to
            // Progress_default_message. Input, Selection and Custom each show their own area, and
            // Ok_cancel keeps both buttons.
            switch (dialog_type)
            {
                case GuiVariables.DialogType.Custom:
                    custom_content_visibility = Visibility.Visible;
                    break;
                case GuiVariables.DialogType.Ok:
                    cancel_button = DialogsUserButton.None;
                    break;
                case GuiVariables.DialogType.Ok_cancel:
                    break;
                case GuiVariables.DialogType.Yes_no:
                    ok_button = DialogsUserButton.Yes;
                    cancel_button = DialogsUserButton.No;
                    break;
                case GuiVariables.DialogType.Process:
                    ok_button = DialogsUserButton.None;
                    Procces_state = ProcesState.Not_Active;
                    progressbar_indeterminate = true;
                    if (message == null) message = Progress_default_message;
                    break;
                case GuiVariables.DialogType.Input:
                    input_Visiblity = Visibility.Visible;
                    break;
                case GuiVariables.DialogType.Selection:
                    selection_visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
            Update_message_dialog(title, message, image_path, ok_button, cancel_button, sub_text, main_text_Font_Size, sub_text_Font_Size, input_Visiblity, progressbar_indeterminate, custom_content_visibility, Custom_content, selection_visibility, selection_items, selection_items_select, skip_button, skip_visibility, sub_text_const);

            // Records which dialog was open before this one, so the log written on a show failure
            // names it.
            var current_dialog = await ViewModelBase.dialogCoordinator.GetCurrentDialogAsync<CustomDialog>(this);
            string open_dialog = current_dialog == null ? "Null" : current_dialog.ToString();
            Shown_dialogs.Add("Open: " + ToString() + " , " + title + " , " + message + " , " + open_dialog);
            // Hides any CustomDialog already open on this context before the same instance is
            // shown again. If one was open, this also sets Procces_state to Finished.
            await Close_message_dialog("Open_message_dialog", 1346);
            try
            {
                // ShowMetroDialogAsync completes once the dialog is on screen, not when it closes.
                // Waiting for the close happens below.
                await ViewModelBase.dialogCoordinator.ShowMetroDialogAsync(this, CustomDialog, null);
            }
            catch (Exception ex)
            {
                // On a show failure it hides whatever is open and writes the whole Shown_dialogs
                // history to the log under "Dialog Stuck".
                Close_message_dialog("Open_message_dialog", 1355);
                Manager.Catch_exception(ex);
                string dialogs = "";
                foreach (var item in Shown_dialogs)
                {
                    dialogs += item + Environment.NewLine;
                }
                Manager.Add_line_to_log_file("Dialog Stuck", "Shown_dialogs: " + dialogs);
            }

            try
            { 
            // With no action, the wait ends only when the dialog unloads, through a button press
            // or another Close_message_dialog. The returned value is whatever Pressed_button holds
            // by then.
            if (action == null)
            {
                        await CustomDialog.WaitUntilUnloadedAsync();
                    Shown_dialogs.Add("Close: " + ToString());
                }
            else
            {
                // Set after the dialog is shown, because the Close_message_dialog call above may
                // already have set Finished.
                Procces_state = ProcesState.Processing;
                // A new Thread is a foreground thread by default, so the action does not stop when
                // this method stops waiting.
                Thread action_thread = new Thread(() => action.Invoke());
                action_thread.Start();
                Stopwatch sw = new Stopwatch();
                sw.Restart();
                // Reset after the action starts, so a Cancel left over from an earlier dialog does
                // not end this loop at once.
                Pressed_button = DialogsUserButton.None;
                while (Procces_state != ProcesState.Finished)
                {
                    // Conditions are checked every 500 ms, so a cancel or timeout is acted on up
                    // to half a second late.
                    await Task.Delay(500);
                    if (Pressed_button == DialogsUserButton.Cancel)
                    {
                        Manager.Cancel_diagnostic_process();
                        try
                        {
                            action_thread.Abort();
                        }
                        catch(Exception ex)
                        {
                            Manager.Catch_exception(ex);
                        }
                        break;
                    }
                    CustomDialogViewModel.Instance.Properties_text = "Time passed: ";
                    // Elapsed time is shown in whole seconds; 2700 ms shows as "2 sec".
                    CustomDialogViewModel.Instance.Properties_text_untranslated = (sw.ElapsedMilliseconds / 1000).ToString() + " sec";
                    // The timeout is in seconds. Example: with timeout 30, the first poll after
                    // 30000 ms sets Exit, cancels the process and ends the loop.
                    if (timeout != -1 && sw.ElapsedMilliseconds > timeout * 1000)
                    {
                        Pressed_button = DialogsUserButton.Exit;
                        Manager.Cancel_diagnostic_process();
                        try
                        {
                            action_thread.Abort();
                        }
                        catch (Exception ex)
                        {
                            Manager.Catch_exception(ex);
                        }
                        break;
                    }
                }
                sw.Stop();
                    // Runs after every way out of the loop, so the dialog is hidden whether the
                    // action finished, was cancelled or timed out.
                    await Close_message_dialog("Open_message_dialog", 1423);

                }
            }
            catch (Exception ex)
            {
             Manager.Catch_exception(ex, message: "action - " + action.ToString());
            }
            return Pressed_button;
        }
        #endregion
        #region Close Dialogs
        /// <summary>
        /// Looks up the open CustomDialog through this instance. If one is found, it hides it on
        /// the UI thread using Dialog_View_model and sets Procces_state to Finished. With no open
        /// dialog, nothing changes. InvalidOperationException is dropped without logging, and any
        /// other exception is logged.
        /// </summary>
        public async Task Close_message_dialog([System.Runtime.CompilerServices.CallerMemberName] string caller_name = null, [System.Runtime.CompilerServices.CallerLineNumber] int line_number = 0)
        {                
            try
            {
                CustomDialog customDialog = await dialogCoordinator.GetCurrentDialogAsync<CustomDialog>(this);
                if (customDialog != null)
                {
                    Application.Current.Dispatcher.Invoke(() => {
                        dialogCoordinator.HideMetroDialogAsync(Dialog_View_model, customDialog);
                        Shown_dialogs.Add("Close: " + ToString());
                        Procces_state = ProcesState.Finished;
                    } );
                }
            }
            catch (System.InvalidOperationException)
            {
            }
            catch (Exception ex)
            {
                Manager.Catch_exception(ex);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// While an action is Processing, any button other than Cancel switches the dialog to a
        /// progress view with only a Cancel button and hands the press to
        /// Manager.User_response_ready. Every other case, including Cancel, hides the dialog, which
        /// sets Procces_state to Finished if one is open.
        /// </summary>
        public void Bounce_dialog_button_press(DialogsUserButton dialogs_user_button)
        {
            if (Procces_state == ProcesState.Processing && dialogs_user_button != DialogsUserButton.Cancel)
            {
                Update_message_dialog(null, Progress_default_message, null, DialogsUserButton.None, DialogsUserButton.Cancel, null, 15, 15, Visibility.Collapsed, true, Visibility.Collapsed, null, Visibility.Collapsed,null,"", DialogsUserButton.Skip, Visibility.Collapsed);
                Manager.User_response_ready(dialogs_user_button);
            }
            else
                Close_message_dialog();
        }

        /// <summary>
        /// Overwrites every dialog field on each call, so nothing carries over from the last
        /// dialog. The one exception is Title, which is kept when null is passed. Images, input
        /// text and properties text are cleared before the new values are applied.
        /// </summary>
        public void Update_message_dialog(string title = null, string message = null, string image_path = null, DialogsUserButton ok_button = DialogsUserButton.Ok, DialogsUserButton cancel_button = DialogsUserButton.Cancel, string sub_text = null, int? main_text_Font_Size = 15, int sub_text_Font_Size = 15, Visibility input_visibility = Visibility.Collapsed, bool progressbar_indeterminate = false, Visibility Custom_content_visibility = Visibility.Collapsed, object Custom_content = null, Visibility selection_visibility = Visibility.Collapsed, List<string> selection_items = null, string selection_items_select = "", DialogsUserButton skip_button = DialogsUserButton.Skip, Visibility skip_visibility = Visibility.Collapsed, string sub_text_const = "")
        {
            CustomDialogViewModel dv = CustomDialogViewModel.Instance;
            if (title != null)
                dv.Title = title;
            dv.Main_Text = message;
            dv.Sub_Text = sub_text;
            dv.Sub_text_const = sub_text_const;
            dv.Gif_image_path = string.Empty;
            dv.Image_path = string.Empty;
            dv.Progressbar_Visiblity = progressbar_indeterminate ? Visibility.Visible : Visibility.Collapsed;
            dv.Progressbar_indeterminate = progressbar_indeterminate;
            // Caps the dialog at two thirds of the main window: a 900-pixel window gives a
            // 600-pixel maximum.
            dv.Message_dialog_max_height = Main_window_actual_height / 1.5;
            // Passing None hides a button. The text a shown button displays is its enum name, such
            // as "Yes" or "Ok".
            dv.Ok_button_visibility = ok_button != DialogsUserButton.None ? Visibility.Visible : Visibility.Collapsed;
            dv.Cancel_button_visibility = cancel_button != DialogsUserButton.None ? Visibility.Visible : Visibility.Collapsed;
            dv.Ok_button_content = ok_button.ToString();
            dv.Cancel_button_content = cancel_button.ToString();
            dv.Main_text_Font_Size = main_text_Font_Size;
            dv.Sub_text_Font_Size = sub_text_Font_Size;
            dv.Input_Visiblity = input_visibility;
            dv.Input_text_box_content = string.Empty;
            dv.Properties_text = string.Empty;
            dv.Properties_text_untranslated = string.Empty;
            dv.Content_control_visibility = Custom_content_visibility;
            dv.Dialog_custom_content = Custom_content;
            dv.Custom_content_selected_item = selection_items_select;
            // Copies the list, so later changes to the caller's list do not reach the combo box.
            dv.Selection_combobox_items_source = selection_items == null ? new List<string>() : new List<string>(selection_items);
            dv.Combobox_Visiblity = selection_visibility;
            dv.Skip_button_content = skip_button.ToString();
            dv.Skip_button_visibility = skip_visibility;
            if (image_path != null)
            {
                // The check is on the ".gif" suffix and is case-sensitive. "a.gif" goes to
                // Gif_image_path, while "a.png" or "a.GIF" goes to Image_path.
                if (image_path.EndsWith(".gif"))
                    dv.Gif_image_path = image_path;
                else
                    dv.Image_path = image_path;
            }
        }

        /// <summary>
        /// Runs on the UI thread. Each null argument leaves its field unchanged, except
        /// process_present: null or NaN sets progress to 0. So a call that only changes the message
        /// also resets the bar. Progress is rounded to one decimal, so 42.36 becomes 42.4. The
        /// action runs on the thread pool and is not awaited.
        /// </summary>
        public void Update_process_dialog(ProcesState? process_state = null, double? process_present = null, string process_properties = null, string process_message = null, bool? progressbar_indeterminate = null, Action action = null)
        {
            Application.Current.Dispatcher.Invoke(delegate ()
            {
                if (process_state != null)
                    Procces_state = (ProcesState)process_state;
                if (process_present != null && !double.IsNaN((double)process_present))
                    Progress_present = Math.Round((double)process_present, 1);
                else
                    Progress_present = 0;
                if (progressbar_indeterminate != null)
                    CustomDialogViewModel.Instance.Progressbar_indeterminate = (bool)progressbar_indeterminate;
                if(process_message != null)
                    CustomDialogViewModel.Instance.Properties_text = process_message;
                if (process_properties != null)
                    Progress_properties = process_properties;

                if (action != null)
                {
                    Task.Run(async () =>
                    {
                        action.Invoke();
                    });
                }
            });

        }

        #endregion
        #endregion
        #endregion
        #endregion

        #region -- GUI  Methods --
        #region Data history
        /// <summary>
        /// Maps an image type and a code to a relative icon path. Any pair not listed returns an
        /// empty string. For example, Searching starts at 1, so Searching 0 returns "". Status 0
        /// and 5 share the same icon.
        /// </summary>
        public string Get_image(ImageType image_type, int value)
        {
            if (image_type == ImageType.Status)
            {
                if (value == 0) { return "\\Icons\\Data History\\non applicable.png"; }
                if (value == 1) { return "\\Icons\\Data History\\V.png"; }
                if (value == 2) { return "\\Icons\\Data History\\follow up.png"; }
                if (value == 3) { return "\\Icons\\Data History\\X.png"; }
                if (value == 4) { return "\\Icons\\Data History\\red flag.png"; }
                if (value == 5) { return "\\Icons\\Data History\\non applicable.png"; }
            }

            if (image_type == ImageType.Action)
            {
                if (value == 0) { return "\\Icons\\Data History\\Main.png"; }
                if (value == 1) { return "\\Icons\\Data History\\SeparateA.png"; }
                if (value == 2) { return "\\Icons\\Data History\\SeparateB.png"; }
                if (value == 3) { return "\\Icons\\Data History\\Sub1.png"; }
                if (value == 4) { return "\\Icons\\Data History\\Sub2.png"; }
                if (value == 5) { return "\\Icons\\Data History\\Sub3.png"; }
                if (value == 6) { return "\\Icons\\Data History\\Sub4.png"; }
            }

            if (image_type == ImageType.Flag)
            {
                if (value == 0) { return "\\Icons\\Data History\\thumb.png"; }
                if (value == 1) { return "\\Icons\\Data History\\stop.png"; }
            }

            if (image_type == ImageType.Button_state)
            {
                if (value == 0) { return "\\Icons\\Data History\\Play.png"; }
                if (value == 1) { return "\\Icons\\Data History\\Pause.png"; }
                if (value == 2) { return "\\Icons\\Data History\\pressing finger.png"; }
            }

            if (image_type == ImageType.Operation)
            {
                if (value == 0) { return "\\Icons\\Data History\\Edging.png"; }
                if (value == 1) { return "\\Icons\\Data History\\Scan.png"; }
                if (value == 2) { return "\\Icons\\Data History\\Searching Base.png"; }
            }

            if (image_type == ImageType.Searching)
            {
                if (value == 1) { return "\\Icons\\Data History\\Searching Near Wire_1.png"; }
                if (value == 2) { return "\\Icons\\Data History\\Searching Near Wire_2.png"; }
                if (value == 3) { return "\\Icons\\Data History\\Searching Near Wire_3.png"; }
                if (value == 4) { return "\\Icons\\Data History\\Searching Near Wire_4.png"; }
                if (value == 5) { return "\\Icons\\Data History\\Searching Near Wire_5.png"; }
                if (value == 6) { return "\\Icons\\Data History\\Searching Near Wire_6.png"; }
                if (value == 7) { return "\\Icons\\Data History\\Searching Near Wire_7.png"; }
                if (value == 8) { return "\\Icons\\Data History\\Searching Near Wire_8.png"; }
                if (value == 9) { return "\\Icons\\Data History\\Searching Near Wire_9.png"; }
                if (value == 10) { return "\\Icons\\Data History\\Searching Near Wire_10.png"; }
                if (value == 11) { return "\\Icons\\Data History\\Searching Near Wire_11.png"; }
                if (value == 12) { return "\\Icons\\Data History\\Searching Near Wire_12.png"; }
            }
            return "";
        }

        /// <summary>
        /// Treats the value as a fraction of a day counted from midnight. 0.5 gives "12:00", and
        /// 1.25 gives "06:00" because whole days drop out of HH:mm.
        /// </summary>
        public string Interval(decimal format)
        {
            DateTime myDateTime = new DateTime();
            return myDateTime.AddHours((double)(format * 24)).ToString("HH:mm");
        }

        /// <summary>
        /// Treats the value as minutes from midnight. 90 gives "01:30", and 1500 gives "01:00"
        /// because the 25 hours wrap.
        /// </summary>
        public string Interval_minutes(decimal format)
        {
            DateTime myDateTime = new DateTime();
            return myDateTime.AddMinutes((double)format).ToString("HH:mm");
        }

        /// <summary>
        /// The fractional part is rounded to hundredths of an hour and converted to minutes. 2.5
        /// gives 50 hundredths, which is 30 minutes, so "02:30". 1.25 gives 15 minutes, so "01:15".
        /// </summary>
        public string Interval_decimal_to_time_format(decimal format)
        {
            DateTime myDateTime = new DateTime();
            var whole_hours = (int)Math.Truncate(format);
            var hour_hundredths = (double)Math.Round(100 * Math.Abs(format - whole_hours));

            myDateTime = myDateTime.AddHours(whole_hours);
            myDateTime = myDateTime.AddMinutes(hour_hundredths / 100 * 60);

            return myDateTime.ToString("HH:mm");
        }
        #endregion
        #endregion
    }
}
