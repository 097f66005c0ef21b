/*
 * Backs the extra-functions screen by turning commands from the view into calls on Manager. Those
 * calls cover motor tests, EEPROM parameter and string access, miscellaneous and raw API messages,
 * self-test error lookup, clock setting, GSM toggling and settings files. Robot state arrives as
 * Publisher events, which Process_event_core dispatches; they fill the id-to-name dictionaries
 * that the four search boxes filter, and they show or hide the robot-dependent sections. Each
 * search box follows the same order: a text change rebuilds a suggestion list, a list pick stores
 * the selection and drops the list, and the set or get actions resolve that selection back to a
 * numeric id. Saving settings is a two-step exchange: Save_robot_setting raises a shared flag and
 * requests all parameters, and the parameters response handler writes the file only while that
 * flag is set.
 */
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using Server;
using Server.Events;
using static Server.GlobalVariables;

namespace ZALVEFEN
{
    /// <summary> 
    /// View model for the Other function view.
    /// </summary>
    public class ExtraFunctionViewModel : ViewModelBase
    {
        #region Singleton implementation
        
            /// <summary>
            /// Volatile, so a thread that reads a non-null reference also sees the fully
            /// constructed object; it works together with the lock below for double-checked
            /// creation.
            /// </summary>
            private static volatile ExtraFunctionViewModel instance;
            private static readonly object lockObj = new object();

            /// <summary>
            /// View model instance
            /// </summary>
            public static ExtraFunctionViewModel Instance
            {
                get
                {
                    // The first check skips the lock on every call once the instance exists. The
                    // second check, inside the lock, stops two threads that both saw null from
                    // each creating an instance. The constructor is public, so other instances can
                    // still be made directly, and each one subscribes to Publisher on its own.
                    if (instance == null)
                    {
                        lock (lockObj)
                        {
                            if (instance == null)
                            {
                                instance = new ExtraFunctionViewModel();
                            }
                        }
                    }

                    return instance;
                }
            }

        #endregion


        #region Commands

            /// <summary>
            /// Every command below is created in the constructor and bound to one private handler.
            /// The generic ones receive the view's command parameter, such as the current textbox
            /// text or the picked list item.
            /// </summary>
            public RelayCommand Final_test_enable_command { get; set; }

            public RelayCommand Reset_command { get; set; }

            public RelayCommand Drive_motor_start_command { get; set; }

            public RelayCommand Drive_motor_stop_command { get; set; }

            public RelayCommand Mow_motor_start_command { get; set; }

            public RelayCommand Mow_motor_stop_command { get; set; }

            public RelayCommand<string> Eeprom_param_textbox_text_changed_command { get; set; }

            public RelayCommand<string> Eeprom_param_listbox_select_command { get; set; }

            /// <summary>
            /// The argument is only the new value as text; which parameter gets written comes from
            /// Selected_eeprom_param.
            /// </summary>
            public RelayCommand<string> Eeprom_param_set_command { get; set; }

            public RelayCommand Eeprom_param_get_command { get; set; }

            public RelayCommand<string> Eeprom_string_textbox_text_changed_command { get; set; }

            public RelayCommand<string> Eeprom_string_listbox_select_command { get; set; }

            /// <summary>
            /// The argument is only the new string; which string gets written comes from
            /// Selected_eeprom_string.
            /// </summary>
            public RelayCommand<string> Eeprom_string_set_command { get; set; }

            public RelayCommand Eeprom_string_get_command { get; set; }

            public RelayCommand<string> Miscellaneous_id_textbox_text_changed_command { get; set; }

            public RelayCommand<string> Miscellaneous_id_listbox_select_command { get; set; }

            public RelayCommand Miscellaneous_send_command { get; set; }

            public RelayCommand<string> Api_messages_textbox_text_changed_command { get; set; }

            public RelayCommand<string> Api_messages_listbox_select_command { get; set; }

            public RelayCommand Api_message_send_command { get; set; }

            public RelayCommand Get_bit_error_messages_command { get; set; }

            /// <summary>
            /// Refreshes the list of self-test types after the robot type picker changes, using
            /// Bit_parse_robot_type.
            /// </summary>
            public RelayCommand Get_bit_error_messages_robot_changed_command { get; set; }

            public RelayCommand Set_robot_date_time_command { get; set; }

            public RelayCommand Save_robot_setting_command { get; set; }

            public RelayCommand Load_robot_setting_command { get; set; }

            public RelayCommand Gsm_enable_command { get; set; }

            /// <summary>
            /// The int argument is an offset added to the selected parameter's id, for example -1
            /// or 1 to step through the list.
            /// </summary>
            public RelayCommand<int> Select_next_eeprom_param_command { get; set; }
            
            public RelayCommand Save_robot_eeprom_command { get; set; }

        #endregion


        #region Bindings

            /// <summary>
            /// Every setter below stores the value and raises a change notification with the
            /// property name as a literal string, so renaming a property means changing that string
            /// as well. Notifications fire even when the new value equals the old one.
            /// </summary>
            public string Traslated_text
            {
                get { return traslated_text; }
                set { traslated_text = value; On_property_changed("Traslated_text"); }
            }

            public string Text_block_language_test
            {
                get { return text_block_language_test; }
                set { text_block_language_test = value; On_property_changed("Text_block_language_test"); }
            }
            
            /// <summary>
            /// Shown only to debug users, under the firmware or robot type rule in
            /// Handle_selected_robot_change_event.
            /// </summary>
            public Visibility Final_test_functions_visibility
            {
                get { return final_test_functions_visibility; }
                set { final_test_functions_visibility = value; On_property_changed("Final_test_functions_visibility"); }
            }

            /// <summary>
            /// Backed by robot_connection_visibility. It is visible only while a robot of a type
            /// other than None is connected.
            /// </summary>
            public Visibility Robot_connection_visibility
            {
                get { return robot_connection_visibility; }
                set { robot_connection_visibility = value; On_property_changed("Robot_connection_visibility"); }
            }

            /// <summary>
            /// Stays hidden until the robot answers with its GSM enable parameter.
            /// </summary>
            public Visibility Gsm_enable_visibility
            {
                get { return gsm_enable_visibility; }
                set { gsm_enable_visibility = value; On_property_changed("Gsm_enable_visibility"); }
            }

            /// <summary>
            /// Visible only for Guardian robots once a robot change event has been handled.
            /// </summary>
            public Visibility Right_sensor_visibility
            {
                get { return right_sensor_visibility; }
                set { right_sensor_visibility = value; On_property_changed("Right_sensor_visibility"); }
            }

            public string Mow_direction_left
            {
                get { return mow_direction_left; }
                set { mow_direction_left = value; On_property_changed("Mow_direction_left"); }
            }

            public string Mow_direction_right
            {
                get { return mow_direction_right; }
                set { mow_direction_right = value; On_property_changed("Mow_direction_right"); }
            }

            public string Mow_pwm_left
            {
                get { return mow_pwm_left; }
                set { mow_pwm_left = value; On_property_changed("Mow_pwm_left"); }
            }

            public string Mow_pwm_right
            {
                get { return mow_pwm_right; }
                set { mow_pwm_right = value; On_property_changed("Mow_pwm_right"); }
            }

            public string Drive_direction_left
            {
                get { return drive_direction_left; }
                set { drive_direction_left = value; On_property_changed("Drive_direction_left"); }
            }

            public string Drive_direction_right
            {
                get { return drive_direction_right; }
                set { drive_direction_right = value; On_property_changed("Drive_direction_right"); }
            }

            public string Drive_pwm_left
            {
                get { return drive_pwm_left; }
                set { drive_pwm_left = value; On_property_changed("Drive_pwm_left"); }
            }

            public string Drive_pwm_right
            {
                get { return drive_pwm_right; }
                set { drive_pwm_right = value; On_property_changed("Drive_pwm_right"); }
            }

            /// <summary>
            /// Holds either a parameter name from Eeprom_param_names or the bare number text
            /// offered when the requested id is above the highest known id.
            /// </summary>
            public string Selected_eeprom_param
            {
                get { return selected_eeprom_param; }
                set { selected_eeprom_param = value; On_property_changed("Selected_eeprom_param"); }
            }

            public string Eeprom_param_result
            {
                get { return eeprom_param_result; }
                set { eeprom_param_result = value; On_property_changed("Eeprom_param_result"); }
            }

            public string Eeprom_param_default_result
            {
                get { return eeprom_param_default_result; }
                set { eeprom_param_default_result = value; On_property_changed("Eeprom_param_default_result"); }
            }

            /// <summary>
            /// Maps parameter id to name. It is replaced from Manager on each valid robot
            /// connection and is used both for searching and for turning a picked name back into an
            /// id.
            /// </summary>
            public Dictionary<int, string> Eeprom_param_names
            {
                get { return eeprom_param_names; }
                set { eeprom_param_names = value; On_property_changed("Eeprom_param_names"); }
            }

            /// <summary>
            /// Suggestion list for the parameter search box. It is rebuilt on each text change and
            /// set to null once an item is picked.
            /// </summary>
            public ObservableCollection<string> Requsted_eeprom_param_names
            {
                get { return requsted_eeprom_param_names; }
                set { requsted_eeprom_param_names = value; On_property_changed("Requsted_eeprom_param_names"); }
            }

            public string Selected_eeprom_string
            {
                get { return selected_eeprom_string; }
                set { selected_eeprom_string = value; On_property_changed("Selected_eeprom_string"); }
            }

            public string Eeprom_string_result
            {
                get { return eeprom_string_result; }
                set { eeprom_string_result = value; On_property_changed("Eeprom_string_result"); }
            }

            public string Eeprom_string_default_result
            {
                get { return eeprom_string_default_result; }
                set { eeprom_string_default_result = value; On_property_changed("Eeprom_string_default_result"); }
            }

            public Dictionary<int, string> Eeprom_string_names
            {
                get { return eeprom_string_names; }
                set { eeprom_string_names = value; On_property_changed("Eeprom_string_names"); }
            }

            public ObservableCollection<string> Requsted_eeprom_string_names
            {
                get { return requsted_eeprom_string_names; }
                set { requsted_eeprom_string_names = value; On_property_changed("Requsted_eeprom_string_names"); }
            }

            public Dictionary<int, string> Miscellaneous_names
            {
                get { return miscellaneous_names; }
                set { miscellaneous_names = value; On_property_changed("Miscellaneous_names"); }
            }

            public string Selected_miscellaneous_id
            {
                get { return selected_miscellaneous_id; }
                set { selected_miscellaneous_id = value; On_property_changed("Selected_miscellaneous_id"); }
            }

            public ObservableCollection<string> Requsted_miscellaneous_id_names
            {
                get { return requsted_miscellaneous_id_names; }
                set { requsted_miscellaneous_id_names = value; On_property_changed("Requsted_miscellaneous_id_names"); }
            }

            public string Miscellaneous_params
            {
                get { return miscellaneous_params; }
                set { miscellaneous_params = value; On_property_changed("Miscellaneous_params"); }
            }

            public Dictionary<int, string> Api_messages_names
            {
                get { return api_messages_names; }
                set { api_messages_names = value; On_property_changed("Api_messages_names"); }
            }

            public string Selected_api_message_id
            {
                get { return selected_api_message_id; }
                set { selected_api_message_id = value; On_property_changed("Selected_api_message_id"); }
            }

            public string Api_message_params
            {
                get { return api_message_params; }
                set { api_message_params = value; On_property_changed("Api_message_params"); }
            }

            /// <summary>
            /// Text that Api_message_send parses as an int, but only while its input is visible.
            /// </summary>
            public string Api_message_param_id
            {
                get { return api_message_param_id; }
                set { api_message_param_id = value; On_property_changed("Api_message_param_id"); }
            }

            /// <summary>
            /// Text that Api_message_send parses as a byte, so only 0 to 255, and only while its
            /// input is visible.
            /// </summary>
            public string Api_message_bitmap
            {
                get { return api_message_bitmap; }
                set { api_message_bitmap = value; On_property_changed("Api_message_bitmap"); }
            }

            /// <summary>
            /// Decimal values of the bytes from the last raw API send, separated by spaces.
            /// </summary>
            public string Api_message_send_bytes
            {
                get { return api_message_send_bytes; }
                set { api_message_send_bytes = value; On_property_changed("Api_message_send_bytes"); }
            }

            /// <summary>
            /// Api_messages_listbox_select sets these three visibilities. Api_message_send also
            /// reads them to decide which inputs must parse, so they act as validation rules as
            /// well as layout.
            /// </summary>
            public Visibility Api_message_params_visibility
            {
                get { return api_message_params_visibility; }
                set { api_message_params_visibility = value; On_property_changed("Api_message_params_visibility"); }
            }

            public Visibility Api_message_bitmap_visibility
            {
                get { return api_message_bitmap_visibility; }
                set { api_message_bitmap_visibility = value; On_property_changed("Api_message_bitmap_visibility"); }
            }

            public Visibility Api_message_param_id_visibility
            {
                get { return api_message_param_id_visibility; }
                set { api_message_param_id_visibility = value; On_property_changed("Api_message_param_id_visibility"); }
            }

            public ObservableCollection<string> Requsted_api_messages_names
            {
                get { return requsted_api_messages_names; }
                set { requsted_api_messages_names = value; On_property_changed("Requsted_api_messages_names"); }
            }

            public string TextBox_animation_background
            {
                get { return textBox_animation_background; }
                set { textBox_animation_background = value; On_property_changed("TextBox_animation_background"); }
            }

            /// <summary>
            /// Start_button_animation sets this to true and then straight back to false, so a bound
            /// trigger sees a change each time a parameter write is confirmed.
            /// </summary>
            public bool AnimationBool
            {
                get { return animationBool; }
                set { animationBool = value; On_property_changed("AnimationBool"); }
            }

            public string Bit_test_type
            {
                get { return bit_test_type; }
                set { bit_test_type = value; On_property_changed("Bit_test_type"); }
            }

            /// <summary>
            /// The self-test failure value, entered as text and parsed as an int when errors are
            /// looked up.
            /// </summary>
            public string Bit_test_failure
            {
                get { return bit_test_faliure; }
                set { bit_test_faliure = value; On_property_changed("Bit_test_failure"); }
            }

            public string Bit_error_messages
            {
                get { return bit_error_messages; }
                set { bit_error_messages = value; On_property_changed("Bit_error_messages"); }
            }

            /// <summary>
            /// Robot type used for error decoding. It is set from the connected robot but stays
            /// bindable, so another type can be chosen in the view.
            /// </summary>
            public RobotType Bit_parse_robot_type
            {
                get { return bit_parse_robot_type; }
                set { bit_parse_robot_type = value; On_property_changed("Bit_parse_robot_type"); }
            }

            /// <summary>
            /// Test type names offered for Bit_parse_robot_type, refreshed by the robot-changed
            /// command.
            /// </summary>
            public List<string> Bit_parse_tests_type
            {
                get { return bit_parse_tests_type; }
                set { bit_parse_tests_type = value; On_property_changed("Bit_parse_tests_type"); }
            }
            
            /// <summary>
            /// Button caption that set_gsm_enable_state keeps in step with the GSM flag.
            /// </summary>
            public string Gsm_enable_content
            {
                get { return gsm_enable_content; }
                set { gsm_enable_content = value; On_property_changed("Gsm_enable_content"); }
            }

        #endregion


        #region Constructors

            /// <summary>
            /// Extra function view model constructor
            /// </summary>
            public ExtraFunctionViewModel()
            {
                // Set text block language default value to "Test"
                Text_block_language_test = "Test";

                // Register to events
                Publisher.Instance.Raise_custom_event += Process_event_core;

                // Commands definition
                Final_test_enable_command = new RelayCommand(Final_test_enable);
                Reset_command = new RelayCommand(Reset_perform);
                Drive_motor_start_command = new RelayCommand(Start_drive_motor);
                Drive_motor_stop_command = new RelayCommand(Stop_drive_motor);
                Mow_motor_start_command = new RelayCommand(Start_mow_motor);
                Mow_motor_stop_command = new RelayCommand(Stop_mow_motor);
                Get_bit_error_messages_command = new RelayCommand(Get_bit_error_messages);
                Get_bit_error_messages_robot_changed_command = new RelayCommand(Get_bit_error_messages_robot_changed);
                Eeprom_param_textbox_text_changed_command = new RelayCommand<string>(Eeprom_param_textbox_text_changed);
                Eeprom_param_listbox_select_command = new RelayCommand<string>(Eeprom_param_listbox_select);
                Eeprom_param_set_command = new RelayCommand<string>(Eeprom_param_set);
                Eeprom_param_get_command = new RelayCommand(Eeprom_param_get);
                Eeprom_string_textbox_text_changed_command = new RelayCommand<string>(Eeprom_string_textbox_text_changed);
                Eeprom_string_listbox_select_command = new RelayCommand<string>(Eeprom_string_listbox_select);
                Eeprom_string_set_command = new RelayCommand<string>(Eeprom_string_set);
                Eeprom_string_get_command = new RelayCommand(Eeprom_string_get);
                Miscellaneous_id_textbox_text_changed_command = new RelayCommand<string>(Miscellaneous_id_textbox_text_changed);
                Miscellaneous_id_listbox_select_command = new RelayCommand<string>(Miscellaneous_id_listbox_select);
                Miscellaneous_send_command = new RelayCommand(Miscellaneous_send);
                Api_message_send_command = new RelayCommand(Api_message_send);
                Api_messages_textbox_text_changed_command = new RelayCommand<string>(Api_messages_textbox_text_changed);
                Api_messages_listbox_select_command = new RelayCommand<string>(Api_messages_listbox_select);
                Set_robot_date_time_command = new RelayCommand(Robot_date_time_set);
                Save_robot_setting_command = new RelayCommand(Save_robot_setting);
                Load_robot_setting_command = new RelayCommand(Load_robot_setting);
                Gsm_enable_command = new RelayCommand(Gsm_enable);
                Select_next_eeprom_param_command = new RelayCommand<int>(Select_next_eeprom_param);
                Save_robot_eeprom_command = new RelayCommand(Save_robot_eeprom);

                // Robot-dependent sections start hidden. Handle_selected_robot_change_event
                // reveals them once a robot of a valid type connects.
                Final_test_functions_visibility = Visibility.Collapsed;
                Robot_connection_visibility = Visibility.Collapsed;

                // The GSM button stays hidden until the robot's GSM enable parameter arrives.
                Gsm_enable_visibility = Visibility.Collapsed;
                // Right sensor fields start visible and are narrowed to Guardian robots only when
                // the first connection event is handled.
                Right_sensor_visibility = Visibility.Visible;
                // Motor inputs start as "0", which parses to zero direction and zero PWM, so
                // pressing start before editing sends all zeros.
                Mow_direction_left = "0";
                Mow_direction_right = "0";
                Mow_pwm_left = "0";
                Mow_pwm_right = "0";
                Drive_direction_left = "0";
                Drive_direction_right = "0";
                Drive_pwm_left = "0";
                Drive_pwm_right = "0";
                // Caption and flag start in the disabled state; the robot's real state replaces
                // them when its GSM parameter arrives.
                Gsm_enable_content = "Enable GSM";
                Gsm_Enable = false;
                // Clear the shared save flag, so no parameters response counts as the end of a
                // save until Save_robot_setting sets the flag.
                Save_settings_process_enable = false;

                // All raw API inputs start visible; picking a message then hides the ones it does
                // not use.
                Api_message_params_visibility = Visibility.Visible;
                Api_message_bitmap_visibility = Visibility.Visible;
                Api_message_param_id_visibility = Visibility.Visible;
                TextBox_animation_background = "Transparent";
                AnimationBool = false;
            }

        #endregion


        #region Events handlers

            /// <summary>
            /// The single Publisher subscriber for this view model. It dispatches by the runtime
            /// type of the event, and event types not listed here are ignored.
            /// </summary>
            private void Process_event_core(object sender, BaseEventArgs event_to_process)
            {
                // Event ConnectedRobotChangeEvent has been raised
                if (event_to_process is ConnectedRobotChangeEvent)
                {
                    Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
                }
                // Event EepromParameterResponseEvent has been raised
                else if (event_to_process is EepromParameterResponseEvent)
                {
                    Handle_eeprom_parameter_response_event(event_to_process as EepromParameterResponseEvent);
                }
                // Event LoadSettingsResultEvent has been raised
                else if (event_to_process is LoadSettingsResultEvent)
                {
                    Handle_load_settings_result_event(event_to_process as LoadSettingsResultEvent);
                }
                // Event EepromParametersResponseEvent has been raised
                else if (event_to_process is EepromParametersResponseEvent)
                {
                    Handle_eeprom_parameters_response_event(event_to_process as EepromParametersResponseEvent);
                }
            }

            private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
            {
                // Any type other than None counts as a connection. All four name dictionaries
                // are reloaded from Manager for this robot, replacing any from an earlier robot,
                // and the error parser defaults to this robot's type.
                if (selected_robot_change_event.Robot_type != RobotType.None)
                {
                    Robot_connection_visibility = Visibility.Visible;
                    Eeprom_param_names = Manager.Get_robot_eeprom_param_names();
                    Eeprom_string_names = Manager.Get_robot_eeprom_string_names();
                    Miscellaneous_names = Manager.Get_robot_miscellaneous_names();
                    Api_messages_names = Manager.Get_robot_api_messages_names();
                    Bit_parse_robot_type = selected_robot_change_event.Robot_type;

                    // Final test functions are shown to debug users on newer firmware or on specific robot types
                    if (Manager.Get_robot_info() != null && User_type == UserType.Dev)
                    {
                        // For example, a debug user on release id 60001 sees the final test
                        // section, and so does one on a Maguro or Cetus of any release. The
                        // visibility is only raised here; it drops back to Collapsed only when an
                        // None robot event arrives.
                        if (Manager.Get_robot_info().Software_release_id > 60000 || selected_robot_change_event.Robot_type == RobotType.Maguro || selected_robot_change_event.Robot_type == RobotType.Cetus)
                            Final_test_functions_visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // No valid robot is connected, so everything that needs one is hidden.
                    Final_test_functions_visibility = Visibility.Collapsed;
                    Robot_connection_visibility = Visibility.Collapsed;
                }

                // Runs for every event, including None, so the right sensor fields are shown
                // for Guardian and hidden for every other type.
                switch (selected_robot_change_event.Robot_type)
                {
                    case RobotType.Guardian:
                        Right_sensor_visibility = Visibility.Visible;
                        break;

                    default:
                        Right_sensor_visibility = Visibility.Collapsed;
                        break;
                }
            }

            private void Handle_eeprom_parameter_response_event(EepromParameterResponseEvent eeprom_parameter_response_event)
            {
                // Only the GSM enable parameter is handled; every other single-parameter response
                // passes through with no effect.
                switch (eeprom_parameter_response_event.Param_name)
                {
                    case "API_EEPROM_PARAM_ID_ENABLE_GSM":
                        Gsm_enable_visibility = Visibility.Visible;
                        // A value of 1 means enabled and any other value means disabled. Receiving
                        // this parameter at all is what first reveals the GSM button.
                        set_gsm_enable_state(eeprom_parameter_response_event.Param_value == 1);
                        break;
                }
            }

            /// <summary>
            /// Completes the process dialog that Load_robot_setting opened, then reports whether
            /// the robot accepted the settings file.
            /// </summary>
            private async void Handle_load_settings_result_event(LoadSettingsResultEvent load_settings_result_event)
            {
                // Update process dialog process state
                Update_process_dialog(ProcesState.Finished);

                // Close message dialog process
                Close_message_dialog("Handle_load_settings_result_event", 1054);

                // Wait 500 ms
                await Task.Delay(500);

                // Check if load settings was a success
                if (!load_settings_result_event.Sucess)
                {
                    // The result dialog is awaited, so the settings refresh below starts only
                    // after the user dismisses it, whichever branch ran.
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Load Robot Setting", "Load Settings Failed");
                }
                else
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Load Robot Setting", "Settings loaded Successfully");
                }

                // Trigger send of required API messages for robot information update
                Manager.Robot_enable_get_settings();
            }

            /// <summary>
            /// Acts only as the second half of Save_robot_setting; parameter responses at other
            /// times are ignored. The flag is tested first, so All_params_returned.Value is read
            /// only while a save is pending.
            /// </summary>
            private async void Handle_eeprom_parameters_response_event(EepromParametersResponseEvent eeprom_parameters_response_event)
            {
                if (Save_settings_process_enable && eeprom_parameters_response_event.All_params_returned.Value)
                {
                    // Clear the flag before any await. The parameters response caused by the
                    // settings refresh below, or any duplicate response, then falls through the
                    // check above instead of starting a second save.
                    Save_settings_process_enable = false;

                    // Update process dialog process state
                    Update_process_dialog(ProcesState.Finished);

                    // Close message dialog process
                    await Close_message_dialog("Handle_eeprom_parameters_response_event", 1073);

                    // Wait 500 ms
                    await Task.Delay(500);

                    // Save robot setting to a file
                    if (Manager.Save_robot_setting())
                    {
                        // The settings refresh is requested only after a successful save; the
                        // failure branch shows its dialog and requests nothing.
                        await Open_message_dialog(GuiVariables.DialogType.Ok, "Save Robot Settings", "Settings Saved Successfully");

                        // Trigger send of required API messages for robot information update
                        Manager.Robot_enable_get_settings();
                    }
                    else
                    {
                        await Open_message_dialog(GuiVariables.DialogType.Ok, "Save Robot Settings", "Save Settings Process has Failed");
                    }
                }
            }

        #endregion


        #region Private methods

            private void Final_test_enable()
            {
                // Passes straight to Manager. The section that holds this button is visible only
                // under the conditions in Handle_selected_robot_change_event.
                Manager.Final_test_enable();
            }

            private void Reset_perform()
            {
                // Sends a reset with fixed arguments and no confirmation dialog.
                Manager.Robot_reset(false, false, 500);
            }

            /// <summary>
            /// Parses the four drive inputs as bytes, so each must be a whole number from 0 to 255.
            /// If any input fails, nothing is sent and a dialog opens instead.
            /// </summary>
            private async void Start_drive_motor()
            {
                // Try parse textbox input value
                bool valid = true;
                byte direction_left;
                // TryParse leaves the out value at 0 on failure, so the direction checks below
                // always read a defined value even when valid is false.
                if (!byte.TryParse(Drive_direction_left, out direction_left))
                    valid = false;

                byte direction_right;
                if (!byte.TryParse(Drive_direction_right, out direction_right))
                    valid = false;

                byte pwm_left;
                if (!byte.TryParse(Drive_pwm_left, out pwm_left))
                    valid = false;

                byte pwm_right;
                if (!byte.TryParse(Drive_pwm_right, out pwm_right))
                    valid = false;


                //check the direction value is not above 2
                if (direction_left > 2)
                {
                    // A direction above 2 is replaced by 0, and the textbox is rewritten to match:
                    // for example, "5" becomes "0" and direction 0 is sent. This rewrite happens
                    // even when another input failed and nothing is sent.
                    direction_left = 0;
                    Drive_direction_left = "0";
                }

                if (direction_right > 2)
                {
                    direction_right = 0;
                    Drive_direction_right = "0";
                }

                // The drive call takes the directions before the PWM values, the opposite order
                // from the mow call.
                if (valid)
                    Manager.Robot_drive_motors_enable(direction_left, direction_right, pwm_left, pwm_right);
                else
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Drive Motors", "Enter a valid value");
            }

            private void Stop_drive_motor()
            {
                // Stop sends zero direction and zero PWM on both sides without reading the inputs.
                Manager.Robot_drive_motors_enable(0, 0, 0, 0);
            }

            private void Get_bit_error_messages_robot_changed()
            {
                // Fetches the self-test types known for the chosen robot type; the view triggers
                // it when the type picker changes.
                Bit_parse_tests_type = Manager.Get_robot_bits(Bit_parse_robot_type);
            }

            /// <summary>
            /// Looks up the messages for the chosen test type, robot type and numeric failure
            /// value, and shows them one per line.
            /// </summary>
            private async void Get_bit_error_messages()
            {
                // Clear previous error messages
                Bit_error_messages = string.Empty;

                // Try parse textbox input value
                int test_failure;
                // For example, "12" parses to 12, while "0x0C" or an empty box fails and opens a
                // dialog instead.
                if (int.TryParse(Bit_test_failure, out test_failure))
                {
                    // Get error messages and add it to error messages string
                    List<string> error_messages = Manager.Get_bit_error_messages(Bit_test_type, Bit_parse_robot_type, test_failure);
                    // Each message is followed by a newline, so the text ends with one trailing
                    // line break. An empty list leaves the cleared text empty.
                    foreach (string error in error_messages)
                    {
                        // Append error message
                        Bit_error_messages += error + Environment.NewLine;
                    }
                }
                else
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Bit Error Parser", "Enter a valid value");
                }
            }

            /// <summary>
            /// Uses the same parsing, the same 0 to 255 range per input and the same direction
            /// clamp as Start_drive_motor.
            /// </summary>
            private async void Start_mow_motor()
            {
                // Try parse textbox input value
                bool valid = true;

                byte direction_left;
                if (!byte.TryParse(Mow_direction_left, out direction_left))
                    valid = false;

                byte direction_right;
                if (!byte.TryParse(Mow_direction_right, out direction_right))
                    valid = false;

                byte pwm_left;
                if (!byte.TryParse(Mow_pwm_left, out pwm_left))
                    valid = false;

                byte pwm_right;
                if (!byte.TryParse(Mow_pwm_right, out pwm_right))
                    valid = false;


                //check the direction value is not above 2
                if (direction_left > 2)
                {
                    direction_left = 0;
                    Mow_direction_left = "0";
                }

                if (direction_right > 2)
                {
                    direction_right = 0;
                    Mow_direction_right = "0";
                }

                // The mow call takes a fixed first argument of 32000, then the PWM values before
                // the directions.
                if (valid)
                    Manager.Robot_mow_motors_enable(32000, pwm_left, pwm_right, direction_left, direction_right);
                else
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Mow motors", "Enter a valid value");
            }

            private void Stop_mow_motor()
            {
                // Stop sends zero for all five arguments, including the one that start fixes at
                // 32000.
                Manager.Robot_mow_motors_enable(0, 0, 0, 0, 0);
            }

            /// <summary>
            /// Rebuilds the parameter suggestions on each keystroke, but only while
            /// Robot_connected; otherwise the list stays empty. Any exception, including one from
            /// the lookups below, is shown in a dialog rather than passed to the view.
            /// </summary>
            private async void Eeprom_param_textbox_text_changed(string req_eeprom)
            {
                try
                {
                    // Clear current list
                    Requsted_eeprom_param_names = new ObservableCollection<string>();

                    // Replace space by underscore and convert to upper
                    req_eeprom = req_eeprom.ToUpper().Replace(" ", "_");

                    // Check if robot is connected
                    if (Robot_connected)
                    {
                        // Check if requested parameter is the default value
                        if (req_eeprom == string.Empty)
                        {
                            // Return default
                            Eeprom_param_result = string.Empty;
                            // Empty text clears both the current value box and the default value
                            // box.
                            Eeprom_param_default_result = string.Empty;
                        }
                        else
                        {
                            // The text was upper-cased and its spaces turned into underscores, so
                            // "all" in any case lists every parameter, and "fan speed" is searched
                            // as "FAN_SPEED".
                            if (req_eeprom.ToUpper() == "ALL")
                            {
                                Requsted_eeprom_param_names = new ObservableCollection<string>(Eeprom_param_names.Values.ToList());
                            }
                            else
                            {
                                // Try to parse string to see if it is an int (eeprom param)
                                int numeric_req_eeprom;
                                if (int.TryParse(req_eeprom, out numeric_req_eeprom))
                                {
                                    // An id above the highest known id is offered as its bare
                                    // number, so an unnamed parameter can still be picked. For
                                    // example, with ids up to 500, typing 612 offers "612". An
                                    // empty dictionary makes Max throw, and the catch reports it.
                                    if (numeric_req_eeprom > Eeprom_param_names.Keys.Max())
                                    {
                                        Requsted_eeprom_param_names.Add(numeric_req_eeprom.ToString());
                                    } 
                                    else
                                    {
                                        // An id at or below the maximum must exist as a key; if
                                        // there is a gap in the ids, First throws and the catch
                                        // shows the message.
                                        Requsted_eeprom_param_names.Add(Eeprom_param_names.First(eeprom_id => eeprom_id.Key == numeric_req_eeprom).Value);
                                    }
                                              
                                }
                                else
                                {
                                    // Plain substring match against the stored names. Because the
                                    // query is already upper case, only names that contain it in
                                    // upper case match.
                                    Requsted_eeprom_param_names = new ObservableCollection<string>(Eeprom_param_names.Values
                                        .ToList().Where(eeprom_names => eeprom_names.Contains(req_eeprom)).ToList());
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Eeprom Strings", exception.Message);
                }
            }

            /// <summary>
            /// Handles a pick from the suggestion list: the item becomes the selection, the list is
            /// dropped, and both values are read back at once.
            /// </summary>
            private void Eeprom_param_listbox_select(string req_eeprom)
            {
                if (req_eeprom != null)
                {
                    // Set selected eeprom param
                    Selected_eeprom_param = req_eeprom;
                    // The list is set to null rather than emptied; the text-changed handler
                    // creates a fresh collection on the next keystroke.
                    Requsted_eeprom_param_names = null;

                    // Try parse input text, it may not be a valid number
                    int number;
                    // A known name maps back to its id. Otherwise the item must be the bare number
                    // offered for ids above the maximum; anything else stops here and leaves the
                    // old values on screen.
                    if (Eeprom_param_names.ContainsValue(Selected_eeprom_param))
                    {
                        number = Eeprom_param_names.First(x => x.Value == Selected_eeprom_param).Key;
                    }
                    else
                    {
                        if (!int.TryParse(req_eeprom, out number))
                        {
                            return;
                        }
                    }

                    // Get eeprom value
                    Eeprom_param_result = Manager.Get_robot_eeprom_parameter_value_by_index((short)number, false).ToString();
                    // Reads the value twice, once with the last argument false for the current box
                    // and once with true for the default box. The id is cast to short, so it must
                    // lie within -32768 to 32767 to reach the intended parameter.
                    Eeprom_param_default_result = Manager.Get_robot_eeprom_parameter_value_by_index((short)number, true).ToString();
                }
            }

            /// <summary>
            /// Moves the selection by an offset from the current parameter's id. For example, with
            /// the selection at id 41 and added_value 1, the name at id 42 is selected and read. A
            /// selection not in the dictionary resolves to id 0. A missing target id throws
            /// KeyNotFoundException, which goes to Manager.Catch_exception rather than to a dialog.
            /// </summary>
            private void Select_next_eeprom_param(int added_value)
            {
                try
                {
                    // Get selected eeprom index
                    int selected_eeprom_index = Eeprom_param_names.FirstOrDefault(x => x.Value == Selected_eeprom_param).Key;

                    // Set eeprom param list box select
                    Eeprom_param_listbox_select(Eeprom_param_names[selected_eeprom_index + added_value]);
                }
                catch (Exception exception)
                {
                    // Catch exception
                    Manager.Catch_exception(exception, "Select_next_eeprom_param", 1278);
                }
            }

            /// <summary>
            /// Re-reads the current value of the selected parameter into the result box and writes
            /// nothing. Null and empty selections are skipped, and a selection not found among the
            /// names resolves to id 0.
            /// </summary>
            public async void Eeprom_param_set()
            {
                if (Selected_eeprom_param != string.Empty && Selected_eeprom_param != null)
                {
                    // Get selected eeprom index
                    int eeprom_index = Eeprom_param_names.FirstOrDefault(x => x.Value == Selected_eeprom_param).Key;
                    
                    // Get eeprom value
                    Eeprom_param_result = Manager.Get_robot_eeprom_parameter_value_by_index((short)eeprom_index, false).ToString();
                }
            }

            /// <summary>
            /// Writes a value to the selected parameter, then reads it back to confirm the write.
            /// </summary>
            private async void Eeprom_param_set(string new_eeprom_val)
            {
                // Get selected eeprom index, if it does not exists in list then try to see if is a valid number (index)
                // it may be showing the last string, we have removed it from the list but we want to upload a new value
                int eeprom_index;
                // Uses the same id resolution as the listbox pick: a known name gives its id,
                // otherwise the selection must be a bare number, and if it is neither, nothing is
                // written.
                if (Eeprom_param_names.ContainsValue(Selected_eeprom_param))
                    eeprom_index = Eeprom_param_names.FirstOrDefault(x => x.Value == Selected_eeprom_param).Key;
                else
                {
                    if (!int.TryParse(Selected_eeprom_param, out eeprom_index))
                        return;
                }

                // Try parse new value
                long eeprom_val;
                // The text is parsed as a long and cast to uint for the write, so a value outside
                // 0 to 4294967295 keeps only its low 32 bits when sent.
                if (long.TryParse(new_eeprom_val, out eeprom_val))
                {
                    // Set parameter to eeprom
                    Manager.Set_robot_eeprom_param(eeprom_index, (uint)eeprom_val, false, 1000);

                    // Read back the parameter value
                    long read_value = Manager.Get_robot_eeprom_parameter_value_by_index((short)eeprom_index, false);
                    // A matching readback pulses the success animation; a mismatch shows the value
                    // the robot actually holds instead.
                    if (read_value == eeprom_val)
                    {
                        Start_button_animation(true);
                    }
                    else
                    {
                        Eeprom_param_result = read_value.ToString();
                    }
                }
                else
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Set EEprom param", "Enter a valid value");
                }
            }

            /// <summary>
            /// Only an empty selection is skipped here. A known name gives its id and a bare number
            /// (an id above the named ones) is read as that id; anything else reads nothing.
            /// </summary>
            private void Eeprom_param_get()
            {
                if (Selected_eeprom_param != "")
                {
                    // Get selected eeprom index
                    int eeprom_index;
                    if (Eeprom_param_names.ContainsValue(Selected_eeprom_param))
                        eeprom_index = Eeprom_param_names.FirstOrDefault(x => x.Value == Selected_eeprom_param).Key;
                    else if (!int.TryParse(Selected_eeprom_param, out eeprom_index))
                        return;

                    // Get eeprom value
                    Eeprom_param_result = Manager.Get_robot_eeprom_parameter_value_by_index((short)eeprom_index, false).ToString();
                }
            }

            /// <summary>
            /// Rebuilds the string suggestions. Unlike the parameter search, it does not check the
            /// connection or replace spaces, and text matches a name if the name contains it either
            /// as typed or upper-cased.
            /// </summary>
            private async void Eeprom_string_textbox_text_changed(string req_eeprom)
            {
                try
                {
                    // Check if requested string is empty
                    if (req_eeprom == string.Empty)
                    {
                        // Return empty string
                        Eeprom_string_result = string.Empty;
                    }
                    else if (req_eeprom == "all" || req_eeprom.ToUpper() == "ALL")
                    {
                        // "all" in any case lists every string name and returns before the list is
                        // rebuilt below.
                        Requsted_eeprom_string_names = new ObservableCollection<string>(Eeprom_string_names.Values.ToList());
                        return;
                    }

                    // Add available string names
                    Requsted_eeprom_string_names = new ObservableCollection<string>();

                    // Try to parse string to see if it is an int (property id)
                    int numeric_req_eeprom;
                    // Empty text clears the result above but still falls through to here. It is
                    // not numeric, and every name contains the empty string, so the list then
                    // shows all names. Numeric text must equal a key exactly: "7" lists only the
                    // name with key 7.
                    if (int.TryParse(req_eeprom, out numeric_req_eeprom))
                    {
                        // Value is in request
                        foreach (KeyValuePair<int, string> eeprom_number in Eeprom_string_names)
                        {
                            // Get names for properties ids that contains the requested numeric value
                            if (eeprom_number.Key == numeric_req_eeprom)
                                Requsted_eeprom_string_names.Add(eeprom_number.Value);
                        }

                    }
                    else
                    {
                        // Value is not in request
                        foreach (KeyValuePair<int, string> eeprom_name in Eeprom_string_names)
                        {
                            // Get names of properties that contains the requested string value in the property name
                            if (eeprom_name.Value.Contains(req_eeprom))
                                Requsted_eeprom_string_names.Add(eeprom_name.Value);

                            // Get names of properties that contains the requested string value in upper format in the property name
                            else if (eeprom_name.Value.Contains(req_eeprom.ToUpper()))
                                Requsted_eeprom_string_names.Add(eeprom_name.Value);
                        }
                    }
                }
                catch (Exception exception)
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Eeprom string", exception.Message);
                }
            }

            /// <summary>
            /// The picked name becomes the selection and the list is dropped. A name that is not
            /// found resolves to property id 0 through FirstOrDefault.
            /// </summary>
            private void Eeprom_string_listbox_select(string req_eeprom)
            {
                if (req_eeprom != null)
                {
                    // Set selected eeprom string
                    Selected_eeprom_string = req_eeprom;
                    Requsted_eeprom_string_names = null;

                    // Get property id
                    int property_id = Eeprom_string_names.FirstOrDefault(x => x.Value == Selected_eeprom_string).Key;

                    // Get eeprom string value
                    Eeprom_string_result = Manager.Get_robot_eeprom_string_value_by_id(property_id);
                }
            }

            /// <summary>
            /// Writes the given text to the string whose name is selected; with no known name
            /// selected nothing is written, so id 0 (the serial number) is not overwritten. Only a
            /// false return from Manager is reported; success shows nothing.
            /// </summary>
            private async void Eeprom_string_set(string new_eeprom_val)
            {
                if (!Eeprom_string_names.ContainsValue(Selected_eeprom_string))
                    return;
                // Get selected eeprom property id
                int property_id = Eeprom_string_names.FirstOrDefault(x => x.Value == Selected_eeprom_string).Key;

                // Set eeprom string
                if (!Manager.Set_robot_eeprom_string(property_id, new_eeprom_val))
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "EEprom string", "Change EEprom string fail");
                }
            }

            /// <summary>
            /// Re-reads the selected string. An empty selection is skipped, and an unknown one
            /// reads property id 0.
            /// </summary>
            private void Eeprom_string_get()
            {
                if (Selected_eeprom_string != "")
                {
                    // Get selected eeprom property id
                    int property_id = Eeprom_string_names.FirstOrDefault(x => x.Value == Selected_eeprom_string).Key;

                    // Get eeprom string value
                    Eeprom_string_result = Manager.Get_robot_eeprom_string_value_by_id(property_id);
                }
            }

            /// <summary>
            /// Filters like the string search but has no branch for empty text. Empty text is not
            /// numeric and is contained in every name, so it lists all of them.
            /// </summary>
            private async void Miscellaneous_id_textbox_text_changed(string miscellaneous_id)
            {
                try
                {
                    // Clear current list
                    Requsted_miscellaneous_id_names = new ObservableCollection<string>();

                    // Check for keywords or numeric id
                    if (miscellaneous_id == "all" || miscellaneous_id.ToUpper() == "ALL")
                    {
                        Requsted_miscellaneous_id_names = new ObservableCollection<string>(Miscellaneous_names.Values.ToList());
                    }
                    else
                    {

                        // Try to parse string to see if it is an int (property id)
                        int numeric_miscellaneous_id;
                        // Numeric text must equal a key exactly. Other text matches names that
                        // contain it as typed or upper-cased: "ab" matches a name containing "ab"
                        // or "AB".
                        if (int.TryParse(miscellaneous_id, out numeric_miscellaneous_id))
                        {
                            // Value is in request
                            foreach (KeyValuePair<int, string> miscellaneous_number in Miscellaneous_names)
                            {
                                // Get names for properties ids that contains the requested numeric value
                                if (miscellaneous_number.Key == numeric_miscellaneous_id)
                                    Requsted_miscellaneous_id_names.Add(miscellaneous_number.Value);
                            }

                        }
                        else
                        {
                            // Value is not in request
                            foreach (KeyValuePair<int, string> miscellaneous_name in Miscellaneous_names)
                            {
                                // Get names of properties that contains the requested string value in the property name
                                if (miscellaneous_name.Value.Contains(miscellaneous_id))
                                    Requsted_miscellaneous_id_names.Add(miscellaneous_name.Value);

                                // Get names of properties that contains the requested string value in upper format in the property name
                                else if (miscellaneous_name.Value.Contains(miscellaneous_id.ToUpper()))
                                    Requsted_miscellaneous_id_names.Add(miscellaneous_name.Value);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Miscellaneous", exception.Message);
                }
            }

            /// <summary>
            /// Only stores the pick and drops the list; nothing is sent until Miscellaneous_send.
            /// </summary>
            private void Miscellaneous_id_listbox_select(string req_miscellaneous_id)
            {
                if (req_miscellaneous_id != null)
                {
                    // Set selected miscellaneous id
                    Selected_miscellaneous_id = req_miscellaneous_id;
                    Requsted_miscellaneous_id_names = null;
                }
            }

            /// <summary>
            /// Sends the selected miscellaneous name with its parameter bytes, parsed from
            /// comma-separated text. For example, "1,2,255" gives bytes 1, 2 and 255, and empty or
            /// null text sends an empty list.
            /// </summary>
            private async void Miscellaneous_send()
            {
                // Parse params
                List<byte> params_list = new List<byte>();
                // byte.Parse accepts spaces around each number, so "1, 2" works too. A value above
                // 255 or a non-number is refused here, before anything is sent.
                if (Miscellaneous_params != null && Miscellaneous_params != string.Empty)
                {
                    if (!Miscellaneous_params.Split(',').All(value => byte.TryParse(value, out byte number)))
                    {
                        await Open_message_dialog(GuiVariables.DialogType.Ok, "Miscellaneous", "Enter a valid value");
                        return;
                    }
                    params_list = Miscellaneous_params.Split(',').Select(byte.Parse).ToList();
                }

                // Send request
                Manager.Robot_miscellaneous(Selected_miscellaneous_id, params_list);
            }

            /// <summary>
            /// Rebuilds the API message suggestions. Empty text also clears every input and the
            /// last sent bytes.
            /// </summary>
            private async void Api_messages_textbox_text_changed(string api_message_id)
            {
                try
                {
                    // Check if requested parameter is the default value
                    if (api_message_id == string.Empty)
                    {
                        // Return default
                        Requsted_api_messages_names = null;
                        Api_message_param_id = string.Empty;
                        Api_message_bitmap = string.Empty;
                        Api_message_params = string.Empty;
                        Api_message_send_bytes = string.Empty;
                    }
                    else
                    {
                        Requsted_api_messages_names = new ObservableCollection<string>();

                        // Make sure we use the right case
                        api_message_id = api_message_id.ToUpper();

                        // Check if string is equal to ALL
                        if (api_message_id == "ALL")
                        {
                            Requsted_api_messages_names = new ObservableCollection<string>(Api_messages_names.Values.ToList());
                        }
                        else
                        {
                            // Try to parse string to see if it is an int (message id)
                            int numeric_api_message;
                            // Numeric text must equal a message id exactly. Other text is compared
                            // with both sides upper-cased, so "tele" finds "Telemetry"; this is
                            // the only search here that ignores case on both sides.
                            if (int.TryParse(api_message_id, out numeric_api_message))
                            {
                                // Value is in request
                                foreach (KeyValuePair<int, string> api_message_number in Api_messages_names)
                                {
                                    // Get names for properties ids that contains the requested numeric value
                                    if (api_message_number.Key == numeric_api_message)
                                        Requsted_api_messages_names.Add(api_message_number.Value);
                                }

                            }
                            else
                            {
                                // Value is not in request
                                foreach (KeyValuePair<int, string> api_message_name in Api_messages_names)
                                {
                                    // Get names of properties that contains the requested string value in the property name
                                    if (api_message_name.Value.ToUpper().Contains(api_message_id))
                                        Requsted_api_messages_names.Add(api_message_name.Value);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Api Messages", exception.Message);
                }
            }

            /// <summary>
            /// Clears the inputs, hides all three, then reveals only what the picked message needs.
            /// Names are matched exactly and case-sensitively. Any unlisted name leaves every input
            /// hidden, so Api_message_send then validates none of them.
            /// </summary>
            private void Api_messages_listbox_select(string req_api_message)
            {
                if (req_api_message != null)
                {
                    // Set selected api message
                    Selected_api_message_id = req_api_message;
                    Requsted_api_messages_names = null;
                    Api_message_param_id = string.Empty;
                    Api_message_bitmap = string.Empty;
                    Api_message_params = string.Empty;
                    Api_message_params_visibility = Visibility.Collapsed;
                    Api_message_param_id_visibility = Visibility.Collapsed;
                    Api_message_bitmap_visibility = Visibility.Collapsed;

                    // Set visibility for required fields
                    switch (Selected_api_message_id)
                    {
                        // These messages are sent with no parameters, no id and no bitmap.
                        case "A2d":
                        case "Telemetry":
                        case "Robot_configuration":
                        case "Reset":
                        case "Final_test_enable":
                        case "rom_memory_test":
                        case "Dummy":
                        case "Charge_prepare":
                        case "user_message":
                            // No parameter needed
                            break;

                        // These messages take only a comma-separated parameter list.
                        case "Bit":
                        case "Factory_default":
                        case "Eeprom_param_get_default":
                        case "eeprom_params_get":
                        case "Fake_button_press":
                        case "Mow_motor":
                        case "drive_motor":
                        case "remote_control":
                        case "Automatic_operation":
                        case "eeprom_params_get_1":
                        case "Sleep":
                        case "Charge_exit":
                        case "Drive_navigation":
                        case "robot_operation_information_get":
                            // Params will be received by comma (,) separator
                            Api_message_params_visibility = Visibility.Visible;
                            break;
                        // Needs only a numeric id.
                        case "special_information":
                            Api_message_param_id_visibility = Visibility.Visible;
                            break;
                        // These messages need an id and a bitmap but no parameter list.
                        case "Eeprom_string_get":
                        case "Eeprom_param_get":
                        case "Menu_place_set":
                            // Bitmap value will be required
                            Api_message_param_id_visibility = Visibility.Visible;
                            Api_message_bitmap_visibility = Visibility.Visible;
                            break;
                        // These messages need an id, a bitmap and parameters.
                        case "Eeprom_param_set":
                        case "eeprom_string_set":
                        // Bitmap value as well as params will be required
                            Api_message_params_visibility = Visibility.Visible;
                            Api_message_param_id_visibility = Visibility.Visible;
                            Api_message_bitmap_visibility = Visibility.Visible;
                            break;
                        // These messages need parameters and an id but no bitmap.
                        case "external_data":
                        case "eeprom_params_set":
                        case "Miscellaneous":
                            Api_message_params_visibility = Visibility.Visible;
                            Api_message_param_id_visibility = Visibility.Visible;
                            break;
                        default:
                            break;
                    }
                }
            }

            /// <summary>
            /// Validates only the inputs the selected message shows, sends the message through
            /// Manager, and prints the bytes that were sent.
            /// </summary>
            private async void Api_message_send()
            {
                List<uint> message_params = new List<uint>();
                // Hidden inputs are never parsed, so they reach Manager with these defaults: id 0
                // and bitmap 0.
                int param_id = 0;
                byte bitmap = 0;

                // Check for selected api message first
                if (Selected_api_message_id == string.Empty)
                {
                    // An empty selection stops here, before any input is parsed.
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Api Messages", "Enter a valid value");
                    return;
                }

                // Parse params
                if (Api_message_params != null && Api_message_params != string.Empty)
                {
                    if (!Api_message_params.Split(',').All(value => uint.TryParse(value, out uint number)))
                    {
                        await Open_message_dialog(GuiVariables.DialogType.Ok, "Api Messages", "Enter a valid value");
                        return;
                    }
                    message_params = Api_message_params.Split(',').Select(uint.Parse).ToList();
                }

                // Check for message id
                if (Api_message_param_id_visibility == Visibility.Visible && !int.TryParse(Api_message_param_id, out param_id))
                {
                    // The parameter text above is parsed whenever it is non-empty, even if its input
                    // is hidden, and a non-number is refused. The id is checked only while its
                    // input is visible and must parse as an int.
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Api Messages", "Enter a valid value");
                    return;
                }   

                // Check for bitmap
                if (Api_message_bitmap_visibility == Visibility.Visible && !byte.TryParse(Api_message_bitmap, out bitmap))     
                {
                    // The bitmap must fit in a byte: "200" passes, while "256" opens the dialog.
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Api Messages", "Enter a valid value");
                    return;
                }

                // Clear previous output and send request
                Api_message_send_bytes = string.Empty;
                // Manager returns the bytes it built. They are shown as decimal values, each
                // followed by a space, so bytes 3, 17 and 0 become "3 17 0 ".
                byte[] send_bytes = Manager.Robot_api_message(Selected_api_message_id, message_params, param_id, bitmap);

                // Output request content
                foreach (byte item in send_bytes)
                {
                    // Append sent byte
                    Api_message_send_bytes += item + " ";
                }
            }

            private void Robot_date_time_set()
            {
                // Passes straight to Manager; no value from this view is used.
                Manager.Set_robot_date_time();
            }

            /// <summary>
            /// Starts a save by raising the shared flag and opening a process dialog whose action
            /// requests all robot settings. Handle_eeprom_parameters_response_event writes the file
            /// when the full parameter set arrives, and it also closes the dialog, which ends this
            /// await.
            /// </summary>
            private async void Save_robot_setting()
            {
                // Set save settings process enable
                Save_settings_process_enable = true;

                // Open process dialog
                DialogsUserButton response = await Open_message_dialog(GuiVariables.DialogType.Process, "Save Robot Settings", "Please wait:", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 
                    15, 15, () => Manager.Robot_enable_get_settings(), true, null, null, "", DialogsUserButton.None, Visibility.Collapsed, 15);

                // Update process dialog process state
                Update_process_dialog(ProcesState.Finished);

                // Close message dialog process
                await Close_message_dialog("Save_robot_setting", 1646);

                // Wait 500 ms
                await Task.Delay(500);

                // Check if uses selected cancel
                if (response == DialogsUserButton.Cancel)
                {
                    // On cancel the flag is cleared, so a response that arrives later does not
                    // save a file.
                    Save_settings_process_enable = false;
                    return;
                }

                // Exit is reported as a settings timeout, and the flag is cleared for the
                // same reason as on cancel. Any other response leaves the flag alone; the response
                // handler has already cleared it after a save.
                if (response == DialogsUserButton.Exit)
                {
                    Save_settings_process_enable = false;
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Save Robot Settings", "Get robot settings timeout reached.");
                }
            }

            /// <summary>
            /// Writes the EEPROM parameters to a file through Manager and reports success or
            /// failure. Unlike Save_robot_setting, it requests nothing from the robot first.
            /// </summary>
            private async void Save_robot_eeprom()
            {
                // Try to save robot eeprom parameters
                if (Manager.Save_robot_eeprom_to_file())
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Save Robot Settings", "Settings Saved Successfully");
                }
                else
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Save Robot Settings", "Save Settings Process has Failed");
                }
            }

            /// <summary>
            /// Lets the user pick a settings file and loads it. The outcome arrives later as a
            /// LoadSettingsResultEvent, whose handler closes the process dialog and shows the
            /// result.
            /// </summary>
            private async void Load_robot_setting()
            {
                // Get all robot settings files
                Dictionary<string, string> settings_files = Manager.Get_robot_settings_List(true);

                // Transform dictionary keys to list in order to show it as items in list selection dialog
                List<string> settings_names = new List<string>(settings_files.Keys);

                // Clear selection first
                CustomDialogViewModel.Instance.Custom_content_selected_item = string.Empty;

                // Open selection of settings to be loaded
                DialogsUserButton ret = await Open_message_dialog(GuiVariables.DialogType.Selection, "Load Robot Settings", "Select Settings File", null, null, DialogsUserButton.Ok, 
                    DialogsUserButton.Cancel, 15, 15, null, false, null, settings_names);

                // Check if user has pressed cancel
                if (ret == DialogsUserButton.Cancel)
                    return;

                // Open process dialog; OK with no file chosen loads nothing.
                string selected_settings;
                if (!settings_files.TryGetValue(CustomDialogViewModel.Instance.Custom_content_selected_item ?? string.Empty, out selected_settings))
                    return;
                // The dictionary maps each shown name to the value passed to
                // Manager.Load_robot_settings. The chosen name is read from the custom dialog view
                // model, which was cleared before the dialog opened so that an earlier pick cannot
                // be reused.
                await Open_message_dialog(GuiVariables.DialogType.Process, "Factory default", "Load Settings...", null, null, DialogsUserButton.Ok, DialogsUserButton.Cancel, 15, 15, 
                    () => Manager.Load_robot_settings(selected_settings));
            }

            private void Gsm_enable()
            {
                // Asks the robot to set GSM to the opposite of the current flag. The flag and
                // caption flip only if Manager reports success; otherwise they are applied again
                // unchanged. For example, with GSM enabled, a successful call disables it and sets
                // the caption to "Enable GSM".
                if (Manager.Robot_set_gsm_enable_flag(!Gsm_Enable))
                    set_gsm_enable_state(!Gsm_Enable);
                else
                    set_gsm_enable_state(Gsm_Enable);
            }

            private void Start_button_animation(bool success)
            {
                // Setting true then false raises two change notifications in a row, so a bound
                // trigger fires once per confirmed write; passing false does nothing.
                if (success)
                {
                    AnimationBool = true;
                    AnimationBool = false;
                }
            }

            private void set_gsm_enable_state(bool is_enable)
            {
                // Keeps the flag and the caption in step, so the caption always names the action
                // the next press will take.
                if (is_enable == false)
                {
                    Gsm_Enable = false;
                    Gsm_enable_content = "Enable GSM";
                }
                else
                {
                    Gsm_Enable = true;
                    Gsm_enable_content = "Disable GSM";
                }
            }

        #endregion


        #region Private attributes
            
            /// <summary>
            /// Motor inputs are kept as text and parsed only when a start command runs.
            /// </summary>
            private string mow_direction_left;
            private string mow_direction_right;
            private string mow_pwm_left;
            private string mow_pwm_right;

            private string drive_direction_left;
            private string drive_direction_right;
            private string drive_pwm_left;
            private string drive_pwm_right;

            private string selected_eeprom_param;
            private string eeprom_param_result;
            private string eeprom_param_default_result;
            /// <summary>
            /// Only the robot change handler assigns the name dictionaries, so they stay null until
            /// a valid robot connects. A search made before then throws inside the handler's try
            /// block and shows up as a dialog.
            /// </summary>
            private Dictionary<int, string> eeprom_param_names;
            private ObservableCollection<string> requsted_eeprom_param_names;

            private string selected_eeprom_string;
            private string eeprom_string_result;
            private string eeprom_string_default_result;
            private Dictionary<int, string> eeprom_string_names;
            private ObservableCollection<string> requsted_eeprom_string_names;

            private Dictionary<int, string> miscellaneous_names;
            private string selected_miscellaneous_id;
            private ObservableCollection<string> requsted_miscellaneous_id_names;
            private string miscellaneous_params;

            private Dictionary<int, string> api_messages_names;
            private string selected_api_message_id;
            private string api_message_params;
            private string api_message_param_id;
            private string api_message_bitmap;
            private string api_message_send_bytes;
            private Visibility api_message_params_visibility;
            private Visibility api_message_bitmap_visibility;
            private Visibility api_message_param_id_visibility;
            private ObservableCollection<string> requsted_api_messages_names;

            /// <summary>
            /// Fields marked static are shared by every instance of this class, while the rest
            /// belong to one instance.
            /// </summary>
            private static string traslated_text;
            private static string text_block_language_test;
            private static string textBox_animation_background;
            private static bool animationBool;
            private static  string bit_test_type;
            private string  bit_test_faliure;
            private string bit_error_messages;
            private RobotType bit_parse_robot_type;
            
            private static string gsm_enable_content;
            /// <summary>
            /// Current GSM state, as last reported by the robot's parameter response or set by a
            /// successful toggle.
            /// </summary>
            private static bool Gsm_Enable;
            
            /// <summary>
            /// True only from the start of Save_robot_setting until the full parameter set arrives,
            /// the user cancels, or the timeout response comes back.
            /// </summary>
            private static  bool Save_settings_process_enable;

            private static Visibility final_test_functions_visibility;
            private static Visibility robot_connection_visibility;

            private static Visibility gsm_enable_visibility;
            private static Visibility right_sensor_visibility;
            
            private static List<string> bit_parse_tests_type;

        #endregion
    }
}
