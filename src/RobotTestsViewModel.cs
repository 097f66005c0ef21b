/*
 * Drives a WPF test screen for robots. It builds test and calibration buttons for the connected
 * robot type, shows or hides fixed test sections per type, and fills a grid of input, output and
 * error rows for the selected test. Events from Server.Publisher arrive through
 * Process_event_core: robot change and server property events reload the buttons, an inputs event
 * fills the rows, and a results event writes outputs and errors into them. A test button needs two
 * presses: the first asks Manager for that test's inputs, and the second reloads them and starts
 * the test with the user's edits. Cell_edit_event and Cell_changed_event record those edits per
 * test and row in params_to_change_from_defualt, which is reapplied whenever that test's inputs
 * arrive again.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Server;
using static Server.GlobalVariables;
using Server.Events;
using ZALVEFEN.Models;


namespace ZALVEFEN
{
    public class RobotTestsViewModel : ViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Volatile, so a thread that reads a non-null reference in the unlocked check below also
        /// sees the fully built object.
        /// </summary>
        private static volatile RobotTestsViewModel instance;
        private static readonly object lockObj = new object();

        /// <summary>
        /// Creates the shared instance on first read. The second null check inside the lock stops
        /// two threads that both passed the first check from each building one. The constructor is
        /// public too, so other instances can exist, and each one subscribes to Publisher on its
        /// own.
        /// </summary>
        public static RobotTestsViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                        {
                            instance = new RobotTestsViewModel();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion Singleton

        #region Members

        /// <summary>
        /// Bound to the buttons' enabled state. Only the robot change handler sets it to true.
        /// </summary>
        private bool boolean_to_enable_buttons;
        /// <summary>
        /// These visibility and name backing fields are static, so every instance reads and writes
        /// the same values. A change notice is raised only by the instance whose setter ran.
        /// </summary>
        private static Visibility drive_calibration_test_visibility;
        private static Visibility bumper_test_visibility;
        private static Visibility front_wheel_test_visibility;
        private static Visibility rain_sensor_test_visibility;
        private static Visibility ir_test_visibility;
        private static Visibility wire_off_test_visibility;
        private static Visibility ui_test_visibility;
        private static Visibility lift_test_visibility;
        private static Visibility cover_close_test_visibility;
        private static Visibility general_test_visibility;
        private static Visibility charge_test_visibility;
        private static string wire_on_test_name;

        /// <summary>
        /// Load_tests_button replaces these lists with new ones rather than changing them in place,
        /// so the view learns of new buttons only through the property setters.
        /// </summary>
        private List<Button> bit_tests_buttons;
        private List<Button> bit_calibration_buttons;

        /// <summary>
        /// False until the first Start_test call and never reset afterwards. It is static, so all
        /// instances share it.
        /// </summary>
        private static bool start_test;

        /// <summary>
        /// One user edit to an input: the test it belongs to, the row index used to look up
        /// Bit_test_param and default_bit_test_param, and the value parsed as a double.
        /// </summary>
        private class TestParamToChangeFromDefualt
        {
            public int Test_id;
            public int Param_id;
            public double Param_value;

            public TestParamToChangeFromDefualt()
            {
                Test_id     = 0;
                Param_id    = 0;
                Param_value = 0;
            }
        }

        /// <summary>
        /// Holds at most one entry per test and row, because Cell_changed_event updates or removes
        /// a matching entry instead of adding another. Entries outlive the grid rows, so edits
        /// return when the same test's inputs are loaded again.
        /// </summary>
        private List<TestParamToChangeFromDefualt> params_to_change_from_defualt;
        /// <summary>
        /// The test whose inputs are shown. Start_test and Check_box_checked set it, and each
        /// recorded edit is stamped with it.
        /// </summary>
        private int    selected_test_id;
        /// <summary>
        /// Replaced by a new object on each Cell_changed_event that has a selection, so an entry
        /// already stored in the list is never overwritten by a later parse.
        /// </summary>
        TestParamToChangeFromDefualt test_param_to_change;
        /// <summary>
        /// Cell_edit_event sets this value and the row index below when editing starts;
        /// Cell_changed_event compares against them.
        /// </summary>
        String last_selected_row_value;
        int last_selected_row_index;
        /// <summary>
        /// Separate objects from the rows, so a user edit to a row leaves its default untouched and
        /// can be compared with it.
        /// </summary>
        ObservableCollection<BitsParamModel> default_bit_test_param;
        #endregion Members

        #region Properties

        /// <summary>
        /// Receives the Api_message_type that Load_tests_button puts in each button's
        /// CommandParameter; Start_test treats it as the test id.
        /// </summary>
        public RelayCommand<int> Start_test_command     { get; set; }
        public RelayCommand<object> Check_box_checked_command   { get; set; }
        public RelayCommand<object> Check_box_unchecked_command { get; set; }
        public RelayCommand<object> Cell_changed_command { get; set; }
        public RelayCommand<object> Cell_edit_command { get; set; }

        public bool Boolean_to_enable_buttons
        {
            get
            {
                return boolean_to_enable_buttons;
            }
            set
            {
                boolean_to_enable_buttons = value;
                On_property_changed("Boolean_to_enable_buttons");
            }
        }

        public Visibility Drive_calibration_test_visibility
        {
            get
            {
                return drive_calibration_test_visibility;
            }
            set
            {
                drive_calibration_test_visibility = value;
                On_property_changed("Drive_calibration_test_visibility");
            }
        }

        public Visibility Bumper_test_visibility
        {
            get
            {
                return bumper_test_visibility;
            }
            set
            {
                bumper_test_visibility = value;
                On_property_changed("Bumper_test_visibility");
            }
        }

        public Visibility Front_wheel_test_visibility
        {
            get
            {
                return front_wheel_test_visibility;
            }
            set
            {
                front_wheel_test_visibility = value;
                On_property_changed("Front_wheel_test_visibility");
            }
        }

        public Visibility Rain_sensor_test_visibility
        {
            get
            {
                return rain_sensor_test_visibility;
            }
            set
            {
                rain_sensor_test_visibility = value;
                On_property_changed("Rain_sensor_test_visibility");
            }
        }

        public Visibility IR_test_visibility
        {
            get
            {
                return ir_test_visibility;
            }
            set
            {
                ir_test_visibility = value;
                On_property_changed("IR_test_visibility");
            }
        }

        public Visibility Wire_off_test_visibility
        {
            get
            {
                return wire_off_test_visibility;
            }
            set
            {
                wire_off_test_visibility = value;
                On_property_changed("Wire_off_test_visibility");
            }
        }

        public Visibility UI_test_visibility
        {
            get
            {
                return ui_test_visibility;
            }
            set
            {
                ui_test_visibility = value;
                On_property_changed("UI_test_visibility");
            }
        }

        public Visibility Lift_test_visibility
        {
            get
            {
                return lift_test_visibility;
            }
            set
            {
                lift_test_visibility = value;
                On_property_changed("Lift_test_visibility");
            }
        }

        public Visibility Cover_close_test_visibility
        {
            get
            {
                return cover_close_test_visibility;
            }
            set
            {
                cover_close_test_visibility = value;
                On_property_changed("Cover_close_test_visibility");
            }
        }

        public Visibility General_test_visibility
        {
            get
            {
                return general_test_visibility;
            }
            set
            {
                general_test_visibility = value;
                On_property_changed("General_test_visibility");
            }
        }

        public Visibility Charge_test_visibility
        {
            get
            {
                return charge_test_visibility;
            }
            set
            {
                charge_test_visibility = value;
                On_property_changed("Charge_test_visibility");
            }
        }

        public string Wire_on_test_name
        {
            get
            {
                return wire_on_test_name;
            }
            set
            {
                wire_on_test_name = value;
                On_property_changed("Wire_on_test_name");
            }
        }

        public List<Button> Bit_tests_buttons
        {
            get
            {
                return bit_tests_buttons;
            }
            set
            {
                bit_tests_buttons = value;
                On_property_changed("Bit_tests_buttons");
            }
        }

        public List<Button> Bit_calibration_buttons
        {
            get
            {
                return bit_calibration_buttons;
            }
            set
            {
                bit_calibration_buttons = value;
                On_property_changed("Bit_calibration_buttons");
            }
        }



        private ObservableCollection<BitsParamModel> bit_test_param;
        /// <summary>
        /// Grid rows. A row can carry input, output and error fields at once. Row_number matches
        /// the row's index because inputs are only loaded after the collection is cleared.
        /// </summary>
        public ObservableCollection<BitsParamModel> Bit_test_param
        {
            get
            {
                return bit_test_param;
            }
            set
            {
                bit_test_param = value;
                On_property_changed("Bit_test_param");
            }
        }
        #endregion Properties

        public RobotTestsViewModel()
        {
            // The class never unsubscribes, so each instance keeps handling events for as long as
            // the publisher holds it.
            Server.Publisher.Instance.Raise_custom_event += Process_event_core;

            Start_test_command          = new RelayCommand<int>(Start_test);
            Check_box_checked_command   = new RelayCommand<object>(Check_box_checked);
            Check_box_unchecked_command = new RelayCommand<object>(Check_box_unchecked);
            Cell_changed_command = new RelayCommand<object>(Cell_changed_event);
            Cell_edit_command = new RelayCommand<object>(Cell_edit_event);

            // The buttons stay disabled until a robot type other than None is reported.
            Boolean_to_enable_buttons   = false;
            bit_test_param              = new ObservableCollection<BitsParamModel>();
            default_bit_test_param      = new ObservableCollection<BitsParamModel>();
            params_to_change_from_defualt = new List<TestParamToChangeFromDefualt>();
            test_param_to_change        = new TestParamToChangeFromDefualt();
            selected_test_id            = 0;
            start_test                  = false;

            Bit_tests_buttons            = new List<Button>();
            Bit_calibration_buttons     = new List<Button>();
        }

        /// <summary>
        /// Handlers that change the bound rows run on the UI thread through Dispatcher.Invoke. The
        /// robot change handler and Load_tests_button do their own dispatching, so those two calls
        /// are made from the publisher's thread.
        /// </summary>
        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is BitTestResultsEvent)
            {
                Application.Current.Dispatcher.Invoke(() => Handle_bit_test_results_event(event_to_process as BitTestResultsEvent));
            }
            else if (event_to_process is ConnectedRobotChangeEvent)
            {
                Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
            }
            else if (event_to_process is BitTestInputsEvent)
            {
                Application.Current.Dispatcher.Invoke(() => Handle_bit_test_inputs_event(event_to_process as BitTestInputsEvent));
            }
            else if (event_to_process is ServerPropertiesEvent)
            {
                Handle_server_properties_event(event_to_process as ServerPropertiesEvent);
            }
        }

        private void Handle_server_properties_event(ServerPropertiesEvent server_properties_event)
        {
            // A table that is not null is needed to build buttons. Test_types is only set the
            // first time, so later tables are ignored.
            if (server_properties_event.Tests_type_table != null)
            {
                if (Test_types == null)
                    Test_types = server_properties_event.Tests_type_table;

                // Buttons are reloaded while either list is empty. If no test passes validation
                // for the robot type, a list stays empty, and every later properties event reloads
                // again.
                if ( (Bit_tests_buttons != null && Bit_tests_buttons.Count == 0) || 
                     (Bit_calibration_buttons != null && Bit_calibration_buttons.Count == 0))
                    Load_tests_button(Connected_robot_type);
            }
        }

        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            Application.Current.Dispatcher.Invoke(async () =>
             {
                 // Buttons are reloaded for every type, None included, before the visibility
                 // switch runs.
                 Load_tests_button(selected_robot_change_event.Robot_type);

                 switch (selected_robot_change_event.Robot_type)
                 {
                     case RobotType.Aerix:
                         Boolean_to_enable_buttons = true;
                         Wire_on_test_name = "Wire on";
                         Bumper_test_visibility = Visibility.Visible;
                         Front_wheel_test_visibility = Visibility.Visible;
                         Rain_sensor_test_visibility = Visibility.Visible;
                         IR_test_visibility = Visibility.Visible;
                         Wire_off_test_visibility = Visibility.Visible;
                         UI_test_visibility = Visibility.Visible;
                         Charge_test_visibility = Visibility.Collapsed;
                         General_test_visibility = Visibility.Collapsed;
                         Cover_close_test_visibility = Visibility.Collapsed;
                         Lift_test_visibility = Visibility.Collapsed;
                         Drive_calibration_test_visibility = Visibility.Collapsed;
                         break;
                     case RobotType.LE:
                         Boolean_to_enable_buttons = true;
                         Wire_on_test_name = "Wire on";
                         Bumper_test_visibility = Visibility.Collapsed;
                         Front_wheel_test_visibility = Visibility.Visible;
                         Rain_sensor_test_visibility = Visibility.Visible;
                         IR_test_visibility = Visibility.Collapsed;
                         Wire_off_test_visibility = Visibility.Visible;
                         UI_test_visibility = Visibility.Visible;
                         Charge_test_visibility = Visibility.Collapsed;
                         General_test_visibility = Visibility.Collapsed;
                         Cover_close_test_visibility = Visibility.Collapsed;
                         Lift_test_visibility = Visibility.Collapsed;
                         Drive_calibration_test_visibility = Visibility.Collapsed;
                         break;
                     case RobotType.Axis:
                         Boolean_to_enable_buttons = true;
                         Wire_on_test_name = "Wire";
                         Bumper_test_visibility = Visibility.Collapsed;
                         Front_wheel_test_visibility = Visibility.Collapsed;
                         Rain_sensor_test_visibility = Visibility.Collapsed;
                         IR_test_visibility = Visibility.Collapsed;
                         Wire_off_test_visibility = Visibility.Collapsed;
                         UI_test_visibility = Visibility.Collapsed;
                         Charge_test_visibility = Visibility.Visible;
                         General_test_visibility = Visibility.Visible;
                         Cover_close_test_visibility = Visibility.Visible;
                         Lift_test_visibility = Visibility.Visible;
                         Drive_calibration_test_visibility = Visibility.Visible;
                         break;
                     // None only disables the buttons; the visibilities set for the previous
                     // robot stay as they were. Robot types not listed here change nothing apart
                     // from the buttons reloaded above.
                     case RobotType.None:
                         Boolean_to_enable_buttons = false;
                         break;

                 }
             });
        }

        /// <summary>
        /// Writes each output into an existing input row where one exists, or appends a row. Then
        /// it puts error i on row i. Output_values must have an entry at every index used in
        /// Output_names.
        /// </summary>
        public void Handle_bit_test_results_event(BitTestResultsEvent bit_test_results_event)
        {
            // The rows before the outputs arrive; rows appended below do not count.
            Int32 input_rows = Bit_test_param.Count;

            // Index 0 and indexes 2 and 3 are skipped, as are empty names. Index 1 goes to row 0
            // and index a >= 4 goes to row a-3. With 5 input rows and 7 names, 1→0, 4→1, 5→2 and
            // 6→3.
            for (Int32 a = 1; a < bit_test_results_event.Output_names.Count; a++)
            {
                if (a != 2 && a != 3 && bit_test_results_event.Output_names[a] != string.Empty)
                {
                    // This method is already invoked on the UI thread from Process_event_core,
                    // where Dispatcher.Invoke runs inline. So every write completes in order
                    // before the error loop starts.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // This guard keeps the written index in range. For a >= 4, input_rows >=
                        // a-2 means row a-3 exists. For a == 1, a-2 is -1, so only input_rows > 2
                        // matters.
                        // With two or fewer rows, every output is appended as a new row instead.
                        if (input_rows >= a - 2 && input_rows>2 )
                        {
                            if (a == 1)
                            {
                                Bit_test_param[a - 1].Output_name = bit_test_results_event.Output_names[a];
                                Bit_test_param[a - 1].Output_value = bit_test_results_event.Output_values[a];
                            }
                            else
                            {
                                Bit_test_param[a - 3].Output_name = bit_test_results_event.Output_names[a];
                                Bit_test_param[a - 3].Output_value = bit_test_results_event.Output_values[a];
                            }
                        }
                        else
                        {
                            Bit_test_param.Add(new BitsParamModel { Output_name = bit_test_results_event.Output_names[a], Output_value = bit_test_results_event.Output_values[a] });
                        }
                    });
                }
            }

            // The error loop runs after the output loop, so rows appended for outputs count as
            // existing rows here. Error i fills row i, and a new row is appended only once i
            // reaches the row count.
            for(Int32 a = 0; a < bit_test_results_event.Errors_messages.Count; a++)
            {
                if (Bit_test_param.Count >= a + 1)
                {
                    Bit_test_param[a].Error_message = bit_test_results_event.Errors_messages[a];
                }
                else
                {
                    Bit_test_param.Add(new BitsParamModel { Error_message = bit_test_results_event.Errors_messages[a] });
                }
            }
        }

        /// <summary>
        /// Appends one row per input without clearing first; Start_test and Check_box_checked clear
        /// the rows before requesting inputs. Input_values must have at least as many entries as
        /// Input_names.
        /// </summary>
        public void Handle_bit_test_inputs_event(BitTestInputsEvent bit_test_inputs_event)
        {
            // The defaults are this test's alone, as the rows are.
            default_bit_test_param.Clear();
            for (Int32 a = 0; a < bit_test_inputs_event.Input_names.Count; a++)
            {
                // Row_number = a equals the row's position only because the collection was empty
                // when this loop began.
                Bit_test_param.Add(new BitsParamModel { Row_number = a, Input_name = bit_test_inputs_event.Input_names[a], Input_value = bit_test_inputs_event.Input_values[a] });
                default_bit_test_param.Add(new BitsParamModel { Row_number = a, Input_name = bit_test_inputs_event.Input_names[a], Input_value = bit_test_inputs_event.Input_values[a] }); 
            }

            // Reapplies the stored edits for the shown test, using Param_id as the row index.
            if (params_to_change_from_defualt.Count > 0)
            {
                foreach (TestParamToChangeFromDefualt to_change in params_to_change_from_defualt)
                {
                    if (to_change.Test_id == selected_test_id)
                    {
                        // The stored double is formatted back to text, so an edit typed as "2.50"
                        // comes back as "2.5" under the current culture.
                        Bit_test_param[to_change.Param_id].Input_value = to_change.Param_value.ToString();
                    }
                }
            }
        }


        #region Partial Routines

        /// <summary>
        /// On the first call, or for a different test, only the inputs are requested; the same id a
        /// second time starts the test. After one start, each further press of that test reloads
        /// and runs it again.
        /// </summary>
        private void Start_test(int test_id)
        {
            if (start_test == false || test_id != selected_test_id)
            { 
                Bit_test_param.Clear();
                Manager.Get_bit_test_input_params(test_id);
                selected_test_id = test_id;
                start_test = true;
            }
            else
            {
                // Clears the rows and requests the inputs again, which drops the outputs of the
                // previous run. The requested inputs then get this test's edits reapplied.
                Check_box_checked(test_id);

                if (params_to_change_from_defualt.Count > 0)
                {
                    // Add throws on a duplicate key. The list keeps one entry per test and row, so
                    // each Param_id appears once here.
                    Dictionary<Int32, string> params_from_defualts = new Dictionary<int, string>();
                     
                    foreach (TestParamToChangeFromDefualt to_change in params_to_change_from_defualt)
                    {
                        if (to_change.Test_id == test_id)
                        {
                            params_from_defualts.Add(to_change.Param_id, to_change.Param_value.ToString());
                        }
                    }
                    // If edits exist only for other tests, the dictionary passed here is empty.
                    Manager.Start_bit_test(1, test_id, params_from_defualts);
                }
                else
                    Manager.Start_bit_test(1, test_id);
            }
        }

        /// <summary>
        /// Records the last selected row's input as an edit, or drops the edit if the input is back
        /// at its default. The argument must be a DataGrid, since dg is used without a null check.
        /// </summary>
        private void Cell_changed_event(object obj)
        {
            DataGrid dg = obj as DataGrid;

            if (dg.SelectedItems.Count > 0)
            {
                test_param_to_change = new TestParamToChangeFromDefualt();
                // The last selected row is taken as the edited one. Text that is not a number,
                // such as "abc", is not recorded.
                if (!double.TryParse((dg.SelectedItems[dg.SelectedItems.Count - 1] as BitsParamModel).Input_value, out test_param_to_change.Param_value))
                    return;
                // Row_number indexes Bit_test_param and default_bit_test_param, which holds
                // because rows are built from a cleared collection.
                test_param_to_change.Param_id = (dg.SelectedItems[dg.SelectedItems.Count - 1] as BitsParamModel).Row_number;
                test_param_to_change.Test_id = selected_test_id;

   
                // Acts only when the text differs from the value seen at edit start and the row is
                // the one Cell_edit_event recorded. Changes on other rows are ignored.
                if ( Bit_test_param[test_param_to_change.Param_id].Input_value != last_selected_row_value  &&
                     ((obj as DataGrid).SelectedItems[(obj as DataGrid).SelectedItems.Count - 1] as BitsParamModel).Row_number == last_selected_row_index)
                {
                    // The baseline is moved to the new text, so a repeated call with the same text
                    // changes nothing.
                    last_selected_row_value = Bit_test_param[test_param_to_change.Param_id].Input_value;
                    Boolean param_already_changed = false;
                    foreach (TestParamToChangeFromDefualt item in params_to_change_from_defualt)
                    {
                        if (((obj as DataGrid).SelectedItems[(obj as DataGrid).SelectedItems.Count - 1] as BitsParamModel).Row_number == item.Param_id && item.Test_id == selected_test_id)
                        {
                            param_already_changed = true;
                            // The texts are compared as strings. If the default is "2", typing
                            // "2.0" is kept as an edit, and typing "2" removes it.
                            if (Bit_test_param[test_param_to_change.Param_id].Input_value == default_bit_test_param[test_param_to_change.Param_id].Input_value)
                            {
                                // Removing from the list being enumerated is allowed only because
                                // the break follows at once; another step of the foreach would
                                // throw InvalidOperationException.
                                params_to_change_from_defualt.Remove(item);
                            }
                            else
                            {
                                item.Param_value = test_param_to_change.Param_value;
                            }
                            break;
                        }
                    }

                    // A new edit is stored as the object built above, which no later call
                    // modifies.
                    if (!param_already_changed)
                        params_to_change_from_defualt.Add(test_param_to_change);
                }
            }
        }

        private void Cell_edit_event(object obj)
        {
            // Records which row editing started on and its text, as the baseline for
            // Cell_changed_event.
            last_selected_row_index = ((obj as DataGrid).SelectedItems[(obj as DataGrid).SelectedItems.Count - 1] as BitsParamModel).Row_number;
            last_selected_row_value = Bit_test_param[last_selected_row_index].Input_value; 
            
        }
        private void Check_box_checked(object obj)
        {
            // Unboxing requires a boxed Int32; any other type throws InvalidCastException.
            selected_test_id = (Int32)obj;
            Bit_test_param.Clear();
            Manager.Get_bit_test_input_params((Int32)obj);
        }
        private void Check_box_unchecked(object obj)
        {
            // Only the rows are cleared. selected_test_id and stored edits remain.
            Bit_test_param.Clear();
        }

        /// <summary>
        /// Rebuilds both button lists on the UI thread from the tests returned for the robot type.
        /// The two Get_robot_test calls differ only in their last two flags.
        /// </summary>
        private void Load_tests_button(RobotType robot_type)
        {
            Application.Current.Dispatcher.Invoke(async () =>
            {
                Button temp_button = new Button();
                List<Button> temp_button_list = new List<Button>();
                // Both lists are reset first, so the view shows no buttons from the previous robot
                // while the new ones are built.
                Bit_tests_buttons = new List<Button>();
                Bit_calibration_buttons = new List<Button>();

                // Tests
                foreach (TestType test in Get_robot_test(robot_type, false, false, true, false))
                {
                    // A test gets a button only if Manager accepts its configuration, software ids
                    // and API version.
                    if (Manager.Check_robot_validation(test.Robot_configuration, test.Software_release_id, test.Software_test_id, test.Api_version_id))
                    {
                        temp_button = new Button();
                        // The icon path is the plain concatenation of the common icons path and
                        // the test's image path.
                        temp_button.Tag = Button_icons_path + test.Button_image_path;
                        temp_button.Content = test.Button_text;
                        temp_button.Command = Start_test_command;
                        // Each test needs an entry in Test_commands with its own Test_id; that
                        // entry's Api_message_type is the value Start_test receives.
                        temp_button.CommandParameter = test.Test_commands.Find(command => command.Test_id == test.Test_id).Api_message_type;
                        temp_button.Margin = new Thickness(5);
                        temp_button_list.Add(temp_button);
                    }
                }

                // The finished list is assigned at once, so one change notice brings the whole
                // set.
                Bit_tests_buttons = temp_button_list;


                // Callibrations
                temp_button = new Button();
                temp_button_list = new List<Button>();
                // Calibration buttons are built the same way and use the same command, so
                // Start_test handles them like tests.
                foreach (TestType test in Get_robot_test(robot_type, false, false, false, true))
                {
                    if (Manager.Check_robot_validation(test.Robot_configuration, test.Software_release_id, test.Software_test_id, test.Api_version_id))
                    {
                        temp_button = new Button();
                        temp_button.Tag = Button_icons_path + test.Button_image_path;
                        temp_button.Content = test.Button_text;
                        temp_button.Command = Start_test_command;
                        temp_button.CommandParameter = test.Test_commands.Find(command => command.Test_id == test.Test_id).Api_message_type;
                        temp_button.Margin = new Thickness(5);
                        temp_button_list.Add(temp_button);
                    }
                }
                Bit_calibration_buttons = temp_button_list;
            });
        }
        #endregion Partial Routines
    }
}
