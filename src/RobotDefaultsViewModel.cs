using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using static Server.GlobalVariables;
using Server.RobotAPI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DialogType = ZALVEFEN.GuiVariables.DialogType;

namespace ZALVEFEN
{
    /// <summary>
    /// Singleton view model for the factory default and calibration page; the constructor
    /// subscribes to the shared publisher, and Process_event_core routes events by type.
    /// </summary>
    public class RobotDefaultsViewModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// Singelton members.
        /// </summary>
        private static volatile RobotDefaultsViewModel instance;
        private static readonly object lockObj = new object();

        /// <summary>
        /// General members.
        /// </summary>
        private string factory_default_software_comments;
        private string factory_default_hardware_comments;
        private string factory_default_setting_comments;
        private string factory_default_software_image_path;
        private string factory_default_hardware_image_path;
        private string factory_default_setting_image_path;
        /// <summary>
        /// Static fields behind instance properties: every instance shares these values, and change
        /// notifications come only from the instance whose setter ran.
        /// </summary>
        private static Visibility bumper_calibration_visibility;
        private static Visibility front_wheel_calibration_visibility;
        private ObservableCollection<Button> diagnostic_calibrations_buttons;
        private static string calibration_fail_reason;
        /// <summary>
        /// Written by Handle_load_settings_result_event and read right after each "Load
        /// Settings..." process dialog returns; false from construction until the first
        /// LoadSettingsResultEvent.
        /// </summary>
        private static bool Load_user_settings_state;

        #endregion Members

        #region Property

        /// <summary>
        /// singelton property.
        /// </summary>
        public static RobotDefaultsViewModel Instance
        {
            get
            {
                // Double-checked locking; the volatile field keeps other threads from seeing the
                // reference before construction finishes.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new RobotDefaultsViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Command Property.
        /// </summary>
        public RelayCommand<string> Factory_default_command { get; set; }
        public RelayCommand<int> Robot_calibration_command { get; set; }

        /// <summary>
        /// General Property.
        /// </summary>
        public string Factory_default_software_comments { get { return factory_default_software_comments; } set { factory_default_software_comments = value; On_property_changed("Factory_default_software_comments"); } }
        public string Factory_default_hardware_comments { get { return factory_default_hardware_comments; } set { factory_default_hardware_comments = value; On_property_changed("Factory_default_hardware_comments"); } }
        public string Factory_default_setting_comments { get { return factory_default_setting_comments; } set { factory_default_setting_comments = value; On_property_changed("Factory_default_setting_comments"); } }
        public string Factory_default_software_image_path { get { return factory_default_software_image_path; } set { factory_default_software_image_path = value; On_property_changed("Factory_default_software_image_path"); } }
        public string Factory_default_hardware_image_path { get { return factory_default_hardware_image_path; } set { factory_default_hardware_image_path = value; On_property_changed("Factory_default_hardware_image_path"); } }
        public string Factory_default_setting_image_path { get { return factory_default_setting_image_path; } set { factory_default_setting_image_path = value; On_property_changed("Factory_default_setting_image_path"); } }
        public Visibility Bumper_calibration_visibility { get { return bumper_calibration_visibility; } set { bumper_calibration_visibility = value; On_property_changed("Bumper_calibration_visibility"); } }
        public Visibility Front_wheel_calibration_visibility { get { return front_wheel_calibration_visibility; } set { front_wheel_calibration_visibility = value; On_property_changed("Front_wheel_calibration_visibility"); } }
        public ObservableCollection<Button> Diagnostic_calibrations_buttons { get { return diagnostic_calibrations_buttons; } set { diagnostic_calibrations_buttons = value; On_property_changed("Diagnostic_calibrations_buttons"); } }
        public string Calibration_fail_reason { get { return calibration_fail_reason; } set { calibration_fail_reason = value; On_property_changed("Calibration_fail_reason"); } }

        #endregion

        #region Constructor

        /// <summary>
        /// ctor.
        /// </summary>
        public RobotDefaultsViewModel()
        {
            // Subsribe to events publisher.
            Publisher.Instance.Raise_custom_event += Process_event_core;

            // Set commands.
            Factory_default_command = new RelayCommand<string>(Factory_default, false);
            // MVVM Light's keepTargetAlive argument; false holds the handler's target weakly.
            Robot_calibration_command = new RelayCommand<int>(Robot_calibration, false);

            // Init general members.
            Factory_default_software_comments = "Activate when new software is used." + Environment.NewLine + "All service setting will set to initial settings including the following parameters:" +
                Environment.NewLine + "1. Langugae type." + Environment.NewLine + "2. Time.";

            Factory_default_hardware_comments = "Activate when a new Main Board, Front Board, or Wire sensors were replaced." + Environment.NewLine + "All service setting will set to initial" +
                " settings including the following parameters" + Environment.NewLine + "1. Langugae type" + Environment.NewLine + "2. Time" + Environment.NewLine + "3. Calibrations";

            Factory_default_setting_comments = "Out Of The Box - Activate when out of the box settings is required." + Environment.NewLine + "All service setting will set to initial" +
                " settings including the following parameters:" + Environment.NewLine + "1. Langugae type" + Environment.NewLine + "2. Time" + Environment.NewLine + "3. One time setup";

            // A non-empty reason adds the "Fail reasons: " label to the test result dialog.
            Calibration_fail_reason = string.Empty;

            // Button_icons_path is joined without a separator, so it must end with one.
            Factory_default_software_image_path = Button_icons_path + "Factory default software.gif";
            Factory_default_hardware_image_path = Button_icons_path + "Factory default hardware.gif";
            Factory_default_setting_image_path = Button_icons_path + "Factory default out of the box.gif";

            Load_user_settings_state = false;
        }

        #endregion

        #region Public Methods
        #endregion

        #region Core Methods

        /// <summary>
        /// Process all events for this view model.
        /// </summary>
        /// <param name="event_to_process"></param>
        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            // Handle response from one of the following events.
            if (event_to_process is ConnectedRobotChangeEvent)
                Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
            else if (event_to_process is UpdateTestTreeEvent)
                Handle_update_test_tree_event(event_to_process as UpdateTestTreeEvent);
            else if (event_to_process is TestResultEvent)
                Handle_diagnostic_test_result_event(event_to_process as TestResultEvent);
            else if (event_to_process is FactoryDefaultEvent)
                Handle_factory_default_event(event_to_process as FactoryDefaultEvent);
            else if (event_to_process is ServerPropertiesEvent)
                Handle_server_properties_event(event_to_process as ServerPropertiesEvent);
            else if (event_to_process is LoadSettingsResultEvent)
                Handle_load_settings_result_event(event_to_process as LoadSettingsResultEvent);
        }

        private void Handle_load_settings_result_event(LoadSettingsResultEvent load_settings_result_event)
        {
            // Set before the process dialog is ended, so the code awaiting that dialog reads this
            // result.
            Load_user_settings_state = load_settings_result_event.Sucess;

            /// Close esc save and load dialogs.
            Update_process_dialog(ProcesState.Finished);
        }

        /// <summary>
        /// Handle server properties event.
        /// </summary>
        /// <param name="server_properties_event"></param>
        private void Handle_server_properties_event(ServerPropertiesEvent server_properties_event)
        {
            // Test types are taken from the first event carrying a table and kept; later tables
            // are ignored.
            if (server_properties_event.Tests_type_table != null)
            {
                if (Test_types == null)
                    Test_types = server_properties_event.Tests_type_table;

                // Null means no robot change has built the list yet; an empty list gets another
                // attempt now that Test_types is set. A filled list is left alone.
                if (Diagnostic_calibrations_buttons != null && Diagnostic_calibrations_buttons.Count == 0)
                    Load_tests_button(Connected_robot_type);
            }
        }

        /// <summary>
        /// Process event.
        /// </summary>
        /// <param name="factory_default_event"></param>
        private async void Handle_factory_default_event(FactoryDefaultEvent factory_default_event)
        {
            // The first await hands control back to the publisher, so the rest of this async void
            // handler runs as a continuation and the publisher never sees its exceptions.
            await Task.Delay(100);

            // Init if factory default process is selected.
            if (factory_default_event.Success)
            {
                Dictionary<string, string> settings_files = Manager.Get_robot_settings_List(true);

                // Friendly users only see the message; Factory_default never offers them a save
                // either.
                if (User_type == UserType.Friendly)
                { 
                    await Open_message_dialog(DialogType.Ok, "Factory default", factory_default_event.Message, null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15, null, false);
                }
                else if (settings_files.Count == 0)
                {
                    await Open_message_dialog(DialogType.Ok, "Factory default", factory_default_event.Message + Environment.NewLine + "There is no saved settings to load.", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15, null, false);
                }
                else
                {
                    // if the user saved setting while calibration process ask to use them else ask do we want to use setting files.
                    if (User_saved_settings)
                    {
                        // Reached only after the user saved in Factory_default; loads the last
                        // save without asking for a file.
                        if (await Open_message_dialog(DialogType.Custom, "Factory default", factory_default_event.Message + Environment.NewLine + "Do you want to load the last robot settings?", null, null, DialogsUserButton.Ok, 
                            DialogsUserButton.Close, 15, 15, null, false) == DialogsUserButton.Ok)
                        {
                            // Cleared only when the user accepts, so declining keeps the offer for
                            // the next successful reset.
                            User_saved_settings = false;

                            /// Show process ongoing dialog.
                            await Open_message_dialog(DialogType.Process,"Factory default", "Load Settings...", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15, () => Manager.Load_robot_settings(), false);

                            if (!Load_user_settings_state)
                            {
                                /// Close esc save and load dialogs.
                                Update_process_dialog(ProcesState.Finished);
                                Close_message_dialog();

                                // Lets the closed dialogs go before the next one opens, like the
                                // other delays before dialogs.
                                await Task.Delay(500);

                                /// Inform the user that loading the settings failed.
                                await Open_message_dialog(DialogType.Ok, "Factory default", "Load Settings Failed", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15, null, false);
                            }
                        }
                    }
                    else if (await Open_message_dialog(DialogType.Custom, "Factory default", factory_default_event.Message + Environment.NewLine + "Do you want to load robot settings?", null, null, 
                                                                DialogsUserButton.Ok, DialogsUserButton.Close, 15, 15, null, false) == DialogsUserButton.Ok)
                    {
                        // Keys are the names shown for selection; values are the file paths.
                        List<string> settings_names = new List<string>(settings_files.Keys);

                        // Reset the selected value of the dialog before selecting file path.
                        CustomDialogViewModel.Instance.Custom_content_selected_item = string.Empty;

                        // The selection dialog writes the chosen name into
                        // Custom_content_selected_item; the button pressed is not checked, so the
                        // lookup below alone decides whether anything is loaded.
                        await Open_message_dialog(DialogType.Selection, "Load Robot Settings", "Select Settings File", null, null, DialogsUserButton.Ok, DialogsUserButton.Close, 15, 15, null, false, null, settings_names);

                        /// Close esc save and load dialogs.
                        Update_process_dialog(ProcesState.Finished);
                        // Closes the selection dialog and any process dialog before the load
                        // dialog opens.
                        Close_message_dialog();
                        await Task.Delay(500);

                        /// Convert settings name to path file.
                        string path;
                        // A null or empty selection, or a name not in settings_files, skips
                        // loading; the reset above keeps an earlier choice from being reused.
                        if (settings_files.TryGetValue(CustomDialogViewModel.Instance.Custom_content_selected_item ?? string.Empty, out path))
                        {
                            /// Show process ongoing dialog.
                            await Open_message_dialog(DialogType.Process, "Factory default", "Load Settings...", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15, () => Manager.Load_robot_settings(path), false);

                            if (!Load_user_settings_state)
                            {
                                /// Close esc save and load dialogs.
                                Update_process_dialog(ProcesState.Finished);
                                Close_message_dialog();
                                await Task.Delay(500);

                                /// Inform the user that loading the settings failed.
                                await Open_message_dialog(DialogType.Ok, "Factory default", "Load Settings Failed", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15, null, false);
                            }
                        }
                    }
                }

                // Runs after every successful reset whatever the load outcome; the failure path
                // below only rechecks calibration.
                Check_calibration_state();
                Manager.Robot_enable_get_settings();
            }
            else
            {
                // Otherwise Prompt the info to the user.
                await Open_message_dialog(DialogType.Ok, "Factory default", factory_default_event.Message, null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15, null, false);

                Check_calibration_state();
            }
        }

        /// <summary>
        /// Process the diagnostic response event.
        /// </summary>
        /// <param name="diagnostic_test_result_event"></param>
        private async void Handle_diagnostic_test_result_event(TestResultEvent diagnostic_test_result_event)
        {
            // Handle the event only if the pop_up was raised from this ViewModel
            if (Dialog_View_model == this)
            {
                // Reset the image path from the current event.
                string image_path = "C:\\RenbeLio\\Zalvefen\\Project\\Files\\Test Images\\" + diagnostic_test_result_event.Image_path;

                // Set the user message from the event.
                string user_message = diagnostic_test_result_event.User_message.Replace("\\n", Environment.NewLine);

                // Get ok and canel button text of the current test event.
                DialogsUserButton ok_button_content = diagnostic_test_result_event.Ok_button_text;
                // When the OK button is Error, the event's cancel text is ignored and Cancel is
                // used.
                DialogsUserButton cancel_button_content = ok_button_content != DialogsUserButton.Error ? diagnostic_test_result_event.Cancel_button_text : DialogsUserButton.Cancel;

                // Indicate therse is a new result event in the system.
                if (diagnostic_test_result_event.Test.Test_state != TestState.Diagnostic)
                {
                    // Close the ongoing processing window..
                    Update_process_dialog(ProcesState.Finished);

                    // Check if the test was not canceled because result event.
                    if (diagnostic_test_result_event.Test.Test_state != TestState.Canceled)
                    {
                        // Prevent fast window openaing in case the other window was closed.
                        await Task.Delay(1000);

                        // Inform the user with Pass result overlap all dialogs after the test finished.
                        await Open_message_dialog(DialogType.Ok, null, user_message, image_path, Calibration_fail_reason, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 12, null, false,
                            null, null, "", DialogsUserButton.Close, Visibility.Collapsed, -1, Calibration_fail_reason != "" ? "Fail reasons: " : "");
                    }

                    // Runs for every final result, including a canceled test, which skips the
                    // result dialog.
                    Check_calibration_state();
                }
                // In case the result is an immadiate response of request, update the dialog view model and show it to the user.
                else
                {
                    // Update and show immediate resullt event (reques event).
                    Update_message_dialog(null, user_message, image_path, ok_button_content, cancel_button_content, null, 15);
                }
            }
        }

        /// <summary>
        /// Process to change radio button state to match robot selection.
        /// </summary>
        /// <param name="selected_robot_change_event"></param>
        private async void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            // The event may arrive off the UI thread, and Load_tests_button creates Button
            // objects, which belong to the thread that creates them. Invoke with an async lambda
            // returns that lambda's Task, so the await waits on it; the lambda has no await of its
            // own and finishes inside Invoke.
            // The calibration flags are read first, here on the publisher's thread, so the
            // buttons are built with them.
            Calibrations_state = Manager.Robot_check_calibration_state();
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                Load_tests_button(selected_robot_change_event.Robot_type);

                // Robot types not listed leave both visibilities as they were.
                switch (selected_robot_change_event.Robot_type)
                {
                    case RobotType.Vacuum:
                        Front_wheel_calibration_visibility = Visibility.Visible;
                        Bumper_calibration_visibility = Visibility.Visible;
                        break;
                    case RobotType.VIO:
                        Front_wheel_calibration_visibility = Visibility.Visible;
                        Bumper_calibration_visibility = Visibility.Collapsed;
                        break;
                    case RobotType.Majordomo:
                        Front_wheel_calibration_visibility = Visibility.Collapsed;
                        Bumper_calibration_visibility = Visibility.Collapsed;
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Process the result after finish to change the state.
        /// </summary>
        /// <param name="update_test_tree_event"></param>
        private void Handle_update_test_tree_event(UpdateTestTreeEvent update_test_tree_event)
        {
            // Cleared on every tree update, calibration or not, so the reason reflects only the
            // latest update.
            Calibration_fail_reason = "";

            // Only calibration trees count; any non-empty result other than exactly "Test
            // Pass\r\n", line ending included, becomes the fail reason shown in the result dialog.
            if (update_test_tree_event.Is_calibration && update_test_tree_event.Test_tree.Result_value != "Test Pass\r\n" && update_test_tree_event.Test_tree.Result_value != string.Empty)
            {
                // Invoke blocks until the value is set, so it is in place before this handler
                // returns.
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    Calibration_fail_reason = update_test_tree_event.Test_tree.Result_value;
                });
            }
        }

        /// <summary>
        /// Try to start a new calibration test.
        /// </summary>
        /// <param name="calibration_id"></param>
        private async void Robot_calibration(int calibration_id)
        {
            // In no robot or in robot is charging break.
            if (await Check_robot_Charging(true, "Robot calibration", "Remove the Robot from its docking station before starting a calibration process"))
                return;

            /// Sign the top dialog as the last dialog that request the message dielog.
            Dialog_View_model = this;

            /// Stop currant test.
            Manager.Cancel_diagnostic_process(true);

            /// Reset the dialog button.
            Pressed_button = DialogsUserButton.Error;

            Calibration_fail_reason = string.Empty;

            // calibration_id comes from a button's CommandParameter, set from a Test_types entry
            // in Load_tests_button, so a match is expected; Test_types must already hold the
            // server's table.
            TestType current_test = Test_types.Find(diagnostic_test_message => diagnostic_test_message.Test_id == calibration_id);

            // Server text carries literal "\n" pairs, replaced with real line breaks; an empty
            // message becomes null.
            string test_message = current_test.Test_message == string.Empty ? null : current_test.Test_message.Replace("\\n", Environment.NewLine);

            // This folder must match the one used in Handle_diagnostic_test_result_event; an empty
            // image name becomes null so the dialog shows no image.
            string test_image_path = current_test.Test_image_path == string.Empty ? null : "C:\\RenbeLio\\Zalvefen\\Project\\Files\\Test Images\\" + current_test.Test_image_path;

            await Open_message_dialog(DialogType.Process, "Robot calibration", test_message, test_image_path, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15, () => Manager.Start_test(calibration_id));
        }

        /// <summary>
        /// Factory reset to robot settings.
        /// </summary>
        /// <param name="type"></param>
        private async void Factory_default(string type)
        {
            // Proceeds only when a robot is connected; Check_robot_Charging in Robot_calibration
            // returns true to abort, the opposite sense.
            if (await Check_robot_connected(true, "Factory default"))
            {
                // A type string matching no case still reaches Robot_factory_default, as Unknown.
                FactoryDefaultType factory_default_type = FactoryDefaultType.Unknown;

                // Ask for comfirmation.
                switch (type)
                {
                    // These strings must equal the command parameters sent by the view; the type
                    // also forms the dialog title, e.g. "Hardware Factory default".
                    case "Software":
                        // Only an explicit No aborts; any other result continues with the reset.
                        if (await Open_message_dialog(DialogType.Yes_no, $"{type} Factory default", "All initial settings will be lost, Are you sure?", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15) == DialogsUserButton.No)
                            return;
                        factory_default_type = FactoryDefaultType.Software;
                        break;
                    case "Hardware":
                        if (await Open_message_dialog(DialogType.Yes_no, $"{type} Factory default", "All Service settings will be lost, Are you sure?", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15) == DialogsUserButton.No)
                            return;
                        factory_default_type = FactoryDefaultType.Hardware;
                        break;
                    case "Out of the box":
                        if (await Open_message_dialog(DialogType.Yes_no, $"{type} Factory default", "All Service and initial settings will be lost, Are you sure?", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15) == DialogsUserButton.No)
                            return;
                        factory_default_type = FactoryDefaultType.Out_of_the_box;
                        break;
                    // Erase maps to Service_mode and Release to Release_mode.
                    case "Erase":
                        if (await Open_message_dialog(DialogType.Yes_no, $"{type} Factory default", "Are you sure?", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15) == DialogsUserButton.No)
                            return;
                        factory_default_type = FactoryDefaultType.Service_mode;
                        break;
                    case "Release":
                        if (await Open_message_dialog(DialogType.Yes_no, $"{type} Factory default", "Are you sure?", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15) == DialogsUserButton.No)
                            return;
                        factory_default_type = FactoryDefaultType.Release_mode;
                        break;
                    case "Software Upgrade":
                        if (await Open_message_dialog(DialogType.Yes_no, $"{type} Factory default", "Are you sure?", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15) == DialogsUserButton.No)
                            return;
                        factory_default_type = FactoryDefaultType.Software_Upgrade;
                        break;
                }

                // Delay because it chancge the model and than factory default window except
                await Task.Delay(500);

                // Friendly users skip this prompt because && short-circuits before the dialog
                // opens.
                if (User_type != UserType.Friendly && await Open_message_dialog(DialogType.Custom, "Factory default", "Before we continue, it is recommended to save the robot settings", null, null, DialogsUserButton.Ok, DialogsUserButton.Close, 15, 15) == DialogsUserButton.Ok)
                {
                    // A failed save aborts only when the user answers No.
                    bool saved = Manager.Save_robot_setting();
                    if (!saved)
                        if (await Open_message_dialog(DialogType.Yes_no, "Factory default", "Saving Process falied, do you want to continue?", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15) == DialogsUserButton.No)
                            return;

                    // Set only when saving succeeded, so the next successful reset offers to load
                    // settings that were really saved.
                    User_saved_settings = saved;

                    // Prevent fast window openaing in case the other process was closd.
                    await Task.Delay(1000);
                }

                // Proccess factory default type.
                Manager.Robot_factory_default(factory_default_type, true, 1000, true);
            }
        }

        /// <summary>
        /// Keeps the robot's calibration flags and rebuilds the calibration buttons, which show
        /// each calibration red or green by them.
        /// </summary>
        private void Check_calibration_state()
        {
            Calibrations_state = Manager.Robot_check_calibration_state();
            Load_tests_button(Connected_robot_type);
        }

        /// <summary>
        /// Load the robot tests button that are available for the current robot type.
        /// </summary>
        /// <param name="robot_type"></param>
        private void Load_tests_button(RobotType robot_type)
        {
            Application.Current.Dispatcher.Invoke(async () =>
            {
                // An empty collection is published first, and bindings see it until the filled
                // list replaces it below.
                Diagnostic_calibrations_buttons = new ObservableCollection<Button>();
                List<Button> buttons = new List<Button>();

                Button button = new Button();

                foreach (TestType test in Get_robot_test(robot_type, false, true, false, false))
                {
                    // Only tests valid for the connected robot's configuration, software release,
                    // test and API versions get a button.
                    if (Manager.Check_robot_validation(test.Robot_configuration, test.Software_release_id, test.Software_test_id, test.Api_version_id))
                    {
                        button = new Button();

                        /// Set button parameters.
                        List<object> parameters = new List<object>();

                        // Set the path of the image to confirnm.
                        parameters.Add(Button_icons_path + test.Button_image_path);

                        // Set button text.
                        parameters.Add(test.Button_text);

                        // Set the indication if to set the button with red or green icon.
                        parameters.Add(test.Indication_id);

                        // Set the delay of the button.
                        parameters.Add(0);
                        // Tag holds, in order: icon path, button text, indication id, delay
                        // (always 0 here).
                        button.Tag = parameters;

                        // Set button command.
                        button.Command = Robot_calibration_command;
                        // Boxed Test_id; Robot_calibration receives it as calibration_id and looks
                        // it up in Test_types.
                        button.CommandParameter = test.Test_id;
                        button.Margin = new Thickness(5);
                        buttons.Add(button);
                    }
                }

                // Buttons are gathered in a plain list and published as one collection, so
                // bindings get a single property change rather than one per button.
                Diagnostic_calibrations_buttons = new ObservableCollection<Button>(buttons);
            });

        }
        #endregion
    }
}
