/*
 * Runs diagnostic tests on the connected robot and shows their progress and results on screen.
 * Event subscriptions drive most of the work: server properties and robot changes rebuild the test
 * buttons, tree updates fill Bit_test_param, and result events close or update the progress
 * dialog. A button press passes its test id to Start_diagnostic. That method refuses to run while
 * the robot is charging and opens a process dialog whose confirmation starts the test through
 * Manager. Stop_test cancels the run and freezes the timing fields, and a one-second timer
 * refreshes the elapsed time from a stopwatch while it is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Timers;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using ZALVEFEN.Models;
using Server.Events;
using Server;

namespace ZALVEFEN
{
    public class RobotDiagnosticTestViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared lock used only by Instance, so that two threads asking at once cannot both build
        /// the first instance.
        /// </summary>
        private static readonly object lockObj = new object();
        /// <summary>
        /// Marked volatile so the unlocked null check in Instance sees a fully published reference.
        /// </summary>
        private static volatile RobotDiagnosticTestViewModel instance = null;

        private Timer timer;                                                                                            // timer to calculate time when the test is running
        private Stopwatch stopwatch;                                                                                    // stopwatch to calculate time when the test is running

        /// <summary>
        /// This field and the three time strings below are static, so every instance of the class
        /// reads and writes the same values.
        /// </summary>
        private static bool starting_test_animation = false;                                        // test is initializing and test animation is playing
        private ObservableCollection<DiagnosticBitsParamModel> bit_test_param;                     // diagnostic resulting tree
        private List<Button> diagnostic_tests_buttons;                                                                  // set of button of the connected robot for run diagnostic test
        private static string test_start_time;                                                                          // test starting time
        private static string test_stop_time;                                                                           // test finish time
        private static string test_Elapsed_time;                                                                        // test elapsed time
        private string last_test_name = String.Empty;                                                                   // last test name

        public static RobotDiagnosticTestViewModel Instance
        {
            get
            {

                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops a second thread that waited on the lock from building
                // another one.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new RobotDiagnosticTestViewModel();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// The int parameter is the test id that each button carries in CommandParameter, set in
        /// Load_tests_button.
        /// </summary>
        public RelayCommand<int> Start_diagnostic_test_command { get; set; }                                            // run the test of the button that was pressed
        public RelayCommand Stop_test_command { get; set; }                                                             // cancel diagnostic test
        public bool Starting_test_animation
        {
            get { return starting_test_animation; }
            set
            {
                starting_test_animation = value;
                On_property_changed("Starting_test_animation");
            }
        }
        public ObservableCollection<DiagnosticBitsParamModel> Bit_test_param                                    // diagnostic test resulting tree
        {
            get { return bit_test_param; }
            set
            {
                bit_test_param = value;
                On_property_changed("Bit_test_param");
            }
        }
        public List<Button> Diagnostic_tests_buttons                                                                // set of button of the connected robot for run diagnostic test
        {
            get { return diagnostic_tests_buttons; }
            set
            {
                diagnostic_tests_buttons = value;
                On_property_changed("Diagnostic_tests_buttons");
            }
        }
        public string Test_start_time
        {
            get { return test_start_time; }
            set
            {
                test_start_time = value;
                On_property_changed("Test_start_time");
            }
        }

        public string Test_stop_time
        {
            get { return test_stop_time; }
            set
            {
                test_stop_time = value;
                On_property_changed("Test_stop_time");
            }
        }

        public string Test_elapsed_time
        {
            get { return test_Elapsed_time; }
            set
            {
                test_Elapsed_time = value;
                On_property_changed("Test_elapsed_time");
            }
        }

        public RobotDiagnosticTestViewModel()
        {
            stopwatch = new Stopwatch();
            Bit_test_param = new ObservableCollection<DiagnosticBitsParamModel>();

            Start_diagnostic_test_command = new RelayCommand<int>(Start_diagnostic);
            // Subscribes for the lifetime of the object, so every event the Publisher raises
            // reaches Process_event_core, whether or not the screen is shown.
            Publisher.Instance.Raise_custom_event += Process_event_core;
            Diagnostic_tests_buttons = new List<Button>();
            Stop_test_command = new RelayCommand(Stop_test);
            Test_elapsed_time = String.Empty;
            Test_start_time = String.Empty;
            Test_stop_time = String.Empty;
            // Fires every 1000 ms on a pool thread, but only while Enabled is true, which
            // Start_test_init_param and Stop_test_init_param switch.
            timer = new Timer(1000);
            timer.Enabled = false;
            timer.Elapsed += Update_process_time;
        }

        #region Event handlers
        /// <summary>
        /// Dispatches by runtime type of the event, and any other event type is ignored. A
        /// TestResultEvent is checked first, so an event matching several types goes to the first
        /// matching branch.
        /// </summary>
        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is TestResultEvent) Handle_diagnostic_test_result_event(event_to_process as TestResultEvent);
            else if (event_to_process is ConnectedRobotChangeEvent) Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
            else if (event_to_process is UpdateTestTreeEvent) Handle_update_test_tree_event(event_to_process as UpdateTestTreeEvent);
            else if (event_to_process is ServerPropertiesEvent) Handle_server_properties_event(event_to_process as ServerPropertiesEvent);
        }

        /// <summary>
        /// Handle server properties event
        /// </summary>
        /// <param name="server_properties_event"></param>
        private void Handle_server_properties_event(ServerPropertiesEvent server_properties_event)
        {
            // Test_types is taken only from the first event that carries a table, and later tables
            // are ignored. Buttons are built only while the list is still empty, so a later
            // properties event does not rebuild them.
            if (server_properties_event.Tests_type_table != null)
            {
                if(Test_types == null) Test_types = server_properties_event.Tests_type_table;
                if(Diagnostic_tests_buttons != null && Diagnostic_tests_buttons.Count == 0) Load_tests_button(Connected_robot_type);
            }
        }

        /// <summary>
        /// Handle selected robot change
        /// </summary>
        /// <param name="selected_robot_change_event"></param>
        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            // Rebuilds the buttons every time the robot changes, replacing the list even when it
            // is already filled.
            Load_tests_button(selected_robot_change_event.Robot_type);
        }

        /// <summary>
        /// Handle test tree update event from server
        /// </summary>
        /// <param name="update_test_tree_event"></param>
        private void Handle_update_test_tree_event(UpdateTestTreeEvent update_test_tree_event)
        {
            // Tree updates that are not flagged Is_test are ignored. The work is marshalled to the
            // UI thread because Bit_test_param is bound to the view.
            if (update_test_tree_event.Is_test)
            {
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    // A result is identified by the triple Test_id, Command_id and Result_index.
                    // For example, an update for 3/1/0 that matches the item at index 2 only
                    // replaces that item's Result_value.
                    int result_index_in_list = Bit_test_param.ToList().FindIndex(
                                     result => result.Test_id == update_test_tree_event.Test_tree.Test_id &&
                                               result.Command_id == update_test_tree_event.Test_tree.Command_id &&
                                               result.Result_index == update_test_tree_event.Test_tree.Result_index);

                    // A new triple is appended with all its names and limits copied. Later updates
                    // for it change only the value, so names and min/max stay as first received.
                    if (result_index_in_list == -1)        // result does not exist yet
                    {
                        Bit_test_param.Add(new DiagnosticBitsParamModel
                        {
                            Test_id = update_test_tree_event.Test_tree.Test_id,
                            Command_id = update_test_tree_event.Test_tree.Command_id,
                            Result_index = update_test_tree_event.Test_tree.Result_index,
                            Test_name = update_test_tree_event.Test_tree.Test_Name,
                            Command_name = update_test_tree_event.Test_tree.Command_Name,
                            Result_name = update_test_tree_event.Test_tree.Result_Name,
                            Result_value = update_test_tree_event.Test_tree.Result_value,
                            Result_min_value = update_test_tree_event.Test_tree.Result_min_value,
                            Result_max_value = update_test_tree_event.Test_tree.Result_max_value
                        });
                    }
                    else Bit_test_param[result_index_in_list].Result_value = update_test_tree_event.Test_tree.Result_value;

                        // Raised by hand as well, so bindings to the whole collection are
                        // refreshed even when only one item's value changed.
                        On_property_changed("Bit_test_param");
                });
            }
        }

        /// <summary>
        /// Handle diagnosticte test result
        /// </summary>
        /// <param name="diagnostic_test_result_event"></param>
        private async void Handle_diagnostic_test_result_event(TestResultEvent diagnostic_test_result_event)
        {
            // Only acts when this view model owns the current dialog, which Start_diagnostic sets
            // before opening it.
            if (Dialog_View_model == this)
            {
                string image_path = @"C:\RenbeLio\Zalvefen\Project\Files\Test Images\" + diagnostic_test_result_event.Image_path;
                // Turns the literal two-character sequence backslash-n in the server text into
                // real line breaks.
                string user_message = diagnostic_test_result_event.User_message.Replace(@"\n", Environment.NewLine);

                GlobalVariables.DialogsUserButton ok_button_content = diagnostic_test_result_event.Ok_button_text;
                // When the event gives no OK button, the cancel button is forced to Cancel, so the
                // dialog still has a button to press.
                GlobalVariables.DialogsUserButton cancel_button_content = (ok_button_content == GlobalVariables.DialogsUserButton.None) 
                        ? GlobalVariables.DialogsUserButton.Cancel : diagnostic_test_result_event.Cancel_button_text;

                // A warning keeps the run going and updates the open dialog in place, without
                // ending the process state.
                if (diagnostic_test_result_event.Test.Test_state == GlobalVariables.TestState.Diagnostic)             // warning
                {
                    Update_message_dialog(message: user_message, image_path: image_path,
                       ok_button: ok_button_content, cancel_button: cancel_button_content);
                }
                else
                {
                    Update_process_dialog(process_state: GlobalVariables.ProcesState.Finished);
                    Stop_test_init_param();
                    // When the test was canceled, the process dialog is ended with no
                    // result message.
                    if (diagnostic_test_result_event.Test.Test_state != GlobalVariables.TestState.Canceled)              // if test was not stopped
                    {
                        // The one-second pause separates ending the process dialog from opening
                        // the Ok dialog with the result.
                        await Task.Delay(1000);
                        await Open_message_dialog(dialog_type: GuiVariables.DialogType.Ok, message: user_message, image_path: image_path);
                    }
                }
            }
        }
        
        #endregion

        /// <summary>
        /// diagnostic test button has pressed, test id is defined in the tag property of button
        /// </summary>
        /// <param name="diagnostic_id"></param>
        private async void Start_diagnostic(int diagnostic_id)
        {
            // Check_robot_Charging returns true when the robot is on its charger. In that case it
            // shows the given alert and the test is not started.
            if (await Check_robot_Charging(show_message: true,header: "Robot test" ,message: "Remove the Robot from its docking station before Starting The Test" )) return;
                // A fresh collection is assigned rather than cleared, so results from the previous
                // run are dropped and bindings get a property change.
                Bit_test_param = new ObservableCollection<DiagnosticBitsParamModel>();
            Dialog_View_model = this;
            // Called with false before a run and with true in Stop_test.
            Manager.Cancel_diagnostic_process(false);
            // Resets the user's last button choice so an answer from an earlier dialog cannot
            // carry into this run.
            Pressed_button = GlobalVariables.DialogsUserButton.None;
            // Looks the test up in the table kept from Handle_server_properties_event, by the id
            // that came from the pressed button.
            GlobalVariables.TestType current_test = Test_types.Find(test => test.Test_id == diagnostic_id);
            // An empty message or image path is passed as null to the dialog, and otherwise the
            // image name is appended to the fixed test-image folder.
            string test_message = current_test.Test_message == String.Empty ? null : current_test.Test_message.Replace(@"\n", Environment.NewLine);
            string test_image_path = current_test.Test_image_path == String.Empty ? null : @"C:\RenbeLio\Zalvefen\Project\Files\Test Images\" + current_test.Test_image_path;
            
            Start_test_init_param();
            // Manager.Start_test runs only through the confirmation action, so the test starts
            // only after the user confirms in the dialog.
            await Open_message_dialog(GuiVariables.DialogType.Process, "Robot test", test_message, test_image_path, 
                action: () => Manager.Start_test(diagnostic_id));
        }

        /// <summary>
        /// Stop test
        /// </summary>
        private void Stop_test()
        {
            // Order matters here: the test is cancelled first, then the process state is ended and
            // the dialog is closed, and finally the timing values are frozen.
            Manager.Cancel_diagnostic_process(true);
            Update_process_dialog(process_state: GlobalVariables.ProcesState.Finished);
            Close_message_dialog("Stop_test");
            Stop_test_init_param();
        }
        /// <summary>
        /// Initialize values of test time
        /// </summary>
        private void Start_test_init_param()
        {
            // Starts a new stopwatch, so elapsed time counts from zero for each run, and clears
            // the previous stop time.
            Starting_test_animation = true;
            timer.Enabled = true;
            stopwatch = new Stopwatch();
            stopwatch.Start();
            Test_stop_time = String.Empty;
            // The "HH" pattern gives a 24-hour clock, so 14:05:09 shows as 14:05:09.
            Test_start_time = DateTime.Now.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Stop test animation
        /// </summary>
        private void Stop_test_init_param()
        {
            Starting_test_animation = false;
            timer.Enabled = false;
            // The stopwatch is stopped, not reset, so the last elapsed value stays readable until
            // the next start.
            stopwatch.Stop();
            Test_stop_time = DateTime.Now.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Update process time of tests
        /// </summary>
        public void Update_process_time(object sender, ElapsedEventArgs e)
        {
            // The parts are not zero-padded. For example, 1 hour 5 minutes 3 seconds shows as
            // 1:5:3. Days are dropped, so a run past 24 hours wraps the hour part.
            Test_elapsed_time = $"{stopwatch.Elapsed.Hours}:{stopwatch.Elapsed.Minutes}:{stopwatch.Elapsed.Seconds}";
        }

        /// <summary>
        /// Loading the set of buttons of the connected robot for run diagnostic test
        /// </summary>
        /// <param name="robot_type"></param>
        private void Load_tests_button(GlobalVariables.RobotType robot_type)
        {
            // Runs on the UI thread because it creates WPF Button controls, which must belong to
            // the dispatcher thread.
            Application.Current.Dispatcher.Invoke(async () =>
            {
                // Assigning an empty list first clears the view at once. The filled list is then
                // assigned in one step, which raises a single change notification.
                Diagnostic_tests_buttons = new List<Button>();
                List<Button> buttons = new List<Button>();
                Button button = new Button();

                // The meaning of the three false flags passed to Get_robot_test is not visible
                // here.
                foreach (GlobalVariables.TestType test in Get_robot_test(robot_type, true, false, false, false))
                {
                    // Only tests that pass Manager.Check_robot_validation for their configuration,
                    // software release and test ids and API version get a button.
                    if (Manager.Check_robot_validation(test.Robot_configuration, test.Software_release_id, test.Software_test_id, test.Api_version_id))
                    {
                        button = new Button();
                        // The Tag holds the icon path built from Button_icons_path plus the test's
                        // image name, and the CommandParameter holds the id that Start_diagnostic
                        // receives.
                        button.Tag = Button_icons_path + test.Button_image_path;
                        button.Content = test.Button_text;
                        button.Command = Start_diagnostic_test_command;
                        button.CommandParameter = test.Test_id;
                        button.Margin = new Thickness(5);
                        buttons.Add(button);
                    }
                }
                Diagnostic_tests_buttons = buttons;
            });
        }
    }
}
