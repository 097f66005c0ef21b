/*
 * Tracks which main and inner tabs are selected and, from that choice, switches robot data streams
 * on or off through Manager. Tab selection events reach On_tab_control_selection_changed through a
 * relay command, which filters them and calls Tab_control_selection_change. That method turns the
 * current tab indexes, plus connection, flyout and debug-popup state, into four flags and sends
 * each one to Manager. A drop on the system view target goes to DropTarget_Drop, which opens the
 * flyout and builds the matching view without calling Manager. Layout measurements arrive through
 * a third command and are copied into size properties.
 */
using GalaSoft.MvvmLight.Command;
using Server;
using System.Windows;
using System.Windows.Controls;

namespace ZALVEFEN
{
    public partial class TabControlViewModel : ViewModelBase
    {
        /// <summary>
        /// The index of the main tab control
        /// </summary>
        private int main_tab_control_index;

        /// <summary>
        /// Selected inner tab of the Information tab; Tab_control_selection_change reads it only
        /// when the main index is 0.
        /// </summary>
        private int information_tab_control_index;

        /// <summary>
        /// Selected inner tab of the service tab, read only when the main index is 2; none of its
        /// three cases sets a stream flag.
        /// </summary>
        private int service_procedure_tab_control_index;

        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is
        /// unchanged; Tab_control_selection_change does not read this index.
        /// </summary>
        public int Settings_tab_control_index
        {
            get
            {
                return settings_tab_control_index;
            }
            set
            {
                settings_tab_control_index = value;
                On_property_changed("Settings_tab_control_index");
            }
        }

        private int settings_tab_control_index;

        /// <summary>
        /// Like Settings_tab_control_index, it notifies on each set and is not read when deciding
        /// which streams to enable.
        /// </summary>
        public int Tests_tab_control_index
        {
            get
            {
                return tests_tab_control_index;
            }
            set
            {
                tests_tab_control_index = value;
                On_property_changed("Tests_tab_control_index");
            }
        }

        private int tests_tab_control_index;

        #region Singleton Pattern
        /// <summary>
        /// Lock object for the double-checked creation in Instance.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// Marked volatile so that a thread which skips the lock after the first null check never
        /// sees a reference to a partly built object.
        /// </summary>
        private static volatile TabControlViewModel instance;

        public static TabControlViewModel Instance
        {
            get
            {
                // The first check avoids taking the lock once the instance exists. The second
                // check, inside the lock, stops two threads that both saw null from each creating
                // an instance.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new TabControlViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion Singleton Pattern

        #region Commands

        /// <summary>
        /// The tab changed command.
        /// </summary>
        public RelayCommand<System.Windows.Controls.SelectionChangedEventArgs> Tab_control_selection_change_command { get; set; }

        /// <summary>
        /// The tab information size changed command.
        /// </summary>
        public RelayCommand<LayoutUpdatedCommandParameters> Tab_information_size_changed_command { get; set; }

        /// <summary>
        /// The drop target command.
        /// </summary>
        public RelayCommand<object> Drop_command { get; set; }

        #endregion Commands

        #region Command events

        /// <summary>
        /// Wires the commands and starts with the drag-and-drop hint icon shown and not animated.
        /// Subscribed once, for the handlers in TabControlViewModel.EventHandlers.cs.
        /// </summary>
        public TabControlViewModel()
        {
            //Initialize commands
            Tab_control_selection_change_command = new RelayCommand<System.Windows.Controls.SelectionChangedEventArgs>(this.On_tab_control_selection_changed);
            // Each command forwards its argument to the matching handler in this class; none has a
            // CanExecute predicate, so all of them can always execute.
            Tab_information_size_changed_command = new RelayCommand<LayoutUpdatedCommandParameters>(this.Tab_information_size_changed);
            Drop_command = new RelayCommand<object>(DropTarget_Drop);

            // These three setters write static backing fields, so constructing another instance
            // resets the icon state that every instance reports.
            Drag_drop_icon_animation = false;
            Drag_drop_icon_visibility = System.Windows.Visibility.Visible;
            Drag_menu_image_path = "/Icons/Drag-Menu.gif";

            // Nothing here detaches Process_event_core from the publisher event, and each
            // construction adds one more subscription.
            Publisher.Instance.Raise_custom_event += Process_event_core;
        }

        /// <summary>
        /// The command for the tab size changed event.
        /// </summary>
        private void Tab_information_size_changed(LayoutUpdatedCommandParameters LayoutUpdatedCommandParameters)
        {
            // Copies each measured size from the layout parameters; the measured debug and
            // data-history widths are stored as Debug_window_max_width and Data_history_max_width.
            Tab_information_actual_height = LayoutUpdatedCommandParameters.Tab_information_actual_height;
            Tab_settings_actual_height = LayoutUpdatedCommandParameters.Tab_setting_actual_height;
            Tab_service_procedure_actual_height = LayoutUpdatedCommandParameters.Tab_service_procedure_actual_height;
            Tab_test_actual_height = LayoutUpdatedCommandParameters.Tab_test_actual_height;
            System_view_actual_width = LayoutUpdatedCommandParameters.Tab_system_view_actual_width;
            Debug_window_actual_height = LayoutUpdatedCommandParameters.Tab_debug_actual_height;
            Debug_window_max_width = LayoutUpdatedCommandParameters.Tab_debug_actual_width;
            Data_history_actual_height = LayoutUpdatedCommandParameters.Tab_data_history_actual_height;
            Data_history_max_width = LayoutUpdatedCommandParameters.Tab_data_history_actual_width;
        }

        /// <summary>
        /// The command method for tab changed event.
        /// </summary>
        public void On_tab_control_selection_changed(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Marked handled before any filtering, so even an ignored event stops reaching
            // ordinary handlers further up the route.
            e.Handled = true;
            // SelectionChanged also bubbles up from lists and combo boxes inside the tabs. The
            // recomputation runs only when a TabControl is both the original and the reported
            // source, so picking an item in a list does not toggle data streams.
            if (e.OriginalSource is System.Windows.Controls.TabControl)
            {
                if (e.OriginalSource == e.Source)
                {
                    Tab_control_selection_change();
                }
            }
        }

        /// <summary>
        /// Recomputes every stream switch from scratch on each call. The flags start false and the
        /// icon starts collapsed, so any tab not matched below turns off analog data, debug and BLE
        /// debug, and turns off telemetry unless the flyout keeps it on. Example: main 0, inner 7,
        /// Robot_connected true and Debug_auto_start_enable false give ble_debug_enable true and
        /// debug_enable false, unless Is_debug_window_popup_enable is true.
        /// </summary>
        public void Tab_control_selection_change()
        {
            bool telemetry_enable = false;
            bool analog_data_enable = false;
            bool debug_enable = false;
            bool ble_debug_enable = false;
            Drag_drop_icon_visibility = Visibility.Collapsed;

            //Check current main tab selection
            switch (Main_tab_control_index)
            {
                //Information tab
                case 0:
                    {
                        switch (Information_tab_control_index)
                        {
                            //Dashboard tab information
                            case 0:
                                {
                                    // Dashboard: telemetry is requested only while a robot is
                                    // connected, but the drag icon is shown either way.
                                    if (Robot_connected)
                                    {
                                        telemetry_enable = true;
                                    }

                                    //update drag drop icon visibility
                                    Drag_drop_icon_visibility = Visibility.Visible;

                                    break;
                                }

                            //Messages tab information
                            case 1:
                                {
                                    break;
                                }

                            //Commands tab information
                            case 2:
                                {
                                    break;
                                }
                            //Analog data tab information
                            case 3:
                                {
                                    if (Robot_connected) { analog_data_enable = true; }
                                    break;
                                }

                            //All logs tab information
                            case 4:
                                {
                                    break;
                                }

                            //Errors tab information
                            case 5:
                                {
                                    break;
                                }

                            //Logs tab information
                            case 6:
                                {
                                    break;
                                }

                            //Debug tab information
                            case 7:
                                {
                                    if (Robot_connected)
                                    {
                                        ble_debug_enable = true;

                                        // The debug stream starts from this tab only when auto
                                        // start is enabled, while BLE debug depends on the
                                        // connection alone.
                                        if (Manager.Debug_auto_start_enable)
                                        {
                                            debug_enable = true;
                                        }
                                    }
                                    break;
                                }
                        }
                        break;
                    }

                //Service tab
                case 2:
                    {
                        switch (Service_procedure_tab_control_index)
                        {
                            //Settings tab
                            case 0:
                                break;

                            //Procedures tab
                            case 1:
                                break;

                            //Plans tab
                            case 2:
                                break;
                        }
                        break;
                    }

                // Main tab 6 sets no stream flags; it only asks the data history dashboard to
                // check the connected robot's information.
                case 6:
                    {
                      DataHistoryDashboardViewModel.Instance.Check_for_connected_robot_information();
                    }
                    break;
            }

            //check systemview tab selection
            if ((System_view_flyout_is_open && Selected_system_view != GuiVariables.SystemViewParts.Default) || telemetry_enable)
            {
                // Telemetry stays on whenever the flyout shows a non-default system view, whatever
                // tab is selected; otherwise only the connected Dashboard case turns it on.
                Manager.Robot_enable_telemetry(true, -1);
            }
            else
            {
                Manager.Robot_enable_telemetry(false);
            }

            // Analog data is turned on only from the Analog data tab with a robot connected; every
            // other selection sends false.
            Manager.Robot_enable_analog_data(analog_data_enable);

            // When Is_debug_window_popup_enable is true, debug stays on from any tab and overrides
            // the tab-based value.
            if (Is_debug_window_popup_enable)
            {
                debug_enable = true;
            }
            Manager.Robot_debug_enable(debug_enable);

            // BLE debug has no override: it is on only for the Debug tab with a robot connected.
            Manager.Enable_ble_debug(ble_debug_enable);
        }

        /// <summary>
        /// Returns the same value as Main_tab_control_index, for callers that use a method rather
        /// than the property.
        /// </summary>
        public int Get_main_tab_control_index()
        {
            return Main_tab_control_index;
        }
        /// <summary>
        /// Opens the system view flyout for any drop, then picks the view by
        /// Drag_and_drop_type.Name. A known part name sets Selected_system_view and puts a new
        /// control with a white background and left-to-right flow into Droped_system_view. An
        /// unknown name leaves both unchanged, but the flyout still opens. Telemetry for the new
        /// view follows only when Tab_control_selection_change next runs.
        /// </summary>
        public void DropTarget_Drop(object drop_target)
        {
            System_view_flyout_is_open = true;
            System.Windows.Media.SolidColorBrush Child_background;
            Child_background = System.Windows.Media.Brushes.White;
            FlowDirection child_flow_direction = System.Windows.FlowDirection.LeftToRight;
            // Matching uses the exact name string, so renaming a view class sends its drops to the
            // default case, which does nothing.
            switch (Drag_and_drop_type.Name)
            {
                case "FrontWheelUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Front_Wheel;
                    Droped_system_view = new FrontWheelUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "SystemSwitchUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.System_Switch;
                    Droped_system_view = new SystemSwitchUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "BumperViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Bumper;
                    Droped_system_view = new BumperViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "RainSensorUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Rain_Sensor;
                    Droped_system_view = new RainSensorUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "AccelerometerViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Accelerometer;
                    Droped_system_view = new AccelerometerViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "ButtonsViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Buttons;
                    Droped_system_view = new ButtonsViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "BatteryViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Battery;
                    Droped_system_view = new BatteryViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "ConfigurationViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Configuration;
                    Droped_system_view = new ConfigurationViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "HandleViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Handle;
                    Droped_system_view = new HandleViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "DriveViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Drive;
                    Droped_system_view = new DriveViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "MowViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Mow;
                    Droped_system_view = new MowViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "TemperaturesViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Temperatures;
                    Droped_system_view = new TemperaturesViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "IrViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.IR;
                    Droped_system_view = new IrViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "WireViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Wire;
                    Droped_system_view = new WireViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "ChargingViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Charging;
                    Droped_system_view = new ChargingViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                case "LiftViewUserControl":
                    Selected_system_view = GuiVariables.SystemViewParts.Lift;
                    Droped_system_view = new LiftViewUserControl() { Background = Child_background, FlowDirection = child_flow_direction };
                    break;
                // A dragged TextBlock is told apart by its own Name rather than by its type.
                case "TextBlock":
                    switch (Drag_and_drop_text_block_instance.Name)
                    {
                        // Only DebugTextBox is moved, into the drop target. It must then be a
                        // ContentControl, because the as-cast gives null otherwise and setting
                        // Content throws.
                        case "DebugTextBox":
                            // An element stands in one place only: the debug window's scroll
                            // viewer lets go of it first.
                            if (Drag_and_drop_text_block_instance.Parent is ContentControl host)
                                host.Content = null;
                            (drop_target as System.Windows.Controls.ContentControl).Content = Drag_and_drop_text_block_instance;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            // The notifications are raised on MainWindowViewModel.Instance rather than on this
            // object, so views bound to these two names there re-read the flyout state and the new
            // control.
            MainWindowViewModel.Instance.On_property_changed("System_view_flyout_is_open");
            MainWindowViewModel.Instance.On_property_changed("Droped_system_view");
        }
        #endregion Command events

        /// <summary>
        /// Setting the index only notifies; the data streams change only when
        /// Tab_control_selection_change next runs.
        /// </summary>
        public int Information_tab_control_index
        {
            get
            {
                return information_tab_control_index;
            }
            set
            {
                information_tab_control_index = value;
                On_property_changed("Information_tab_control_index");
            }
        }

        /// <summary>
        /// Tab_control_selection_change handles main indexes 0, 2 and 6. Any other value, such as
        /// 1, leaves only the flyout able to turn telemetry on.
        /// </summary>
        public int Main_tab_control_index
        {
            get
            {
                return main_tab_control_index;
            }
            set
            {
                main_tab_control_index = value;
                On_property_changed("Main_tab_control_index");
            }
        }

        /// <summary>
        /// Notifies on each set; its value is read only under main index 2.
        /// </summary>
        public int Service_procedure_tab_control_index
        {
            get
            {
                return service_procedure_tab_control_index;
            }
            set
            {
                service_procedure_tab_control_index = value;
                On_property_changed("Service_procedure_tab_control_index");
            }
        }

        /// <summary>
        /// The backing field is static, so its value is shared by every instance and not held per
        /// object.
        /// </summary>
        private static bool drag_drop_icon_animation;
        public bool Drag_drop_icon_animation
        {
            get
            {
                return drag_drop_icon_animation;
            }
            set
            {
                drag_drop_icon_animation = value;
                On_property_changed("Drag_drop_icon_animation");
            }
        }

        /// <summary>
        /// Collapsed at the start of each Tab_control_selection_change and made visible again only
        /// on the Dashboard tab; its backing field is also static.
        /// </summary>
        private static Visibility drag_drop_icon_visibility;
        public Visibility Drag_drop_icon_visibility
        {
            get
            {
                return drag_drop_icon_visibility;
            }
            set
            {
                drag_drop_icon_visibility = value;
                On_property_changed("Drag_drop_icon_visibility");
            }
        }

        /// <summary>
        /// The constructor sets this to the drag-menu icon path; like the other icon fields, its
        /// backing field is static.
        /// </summary>
        private static string drag_menu_image_path;
        public string Drag_menu_image_path
        {
            get
            {
                return drag_menu_image_path;
            }
            set
            {
                drag_menu_image_path = value;
                On_property_changed("Drag_menu_image_path");
            }
        }
    }
}
