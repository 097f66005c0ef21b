/*
 * Runs the robot software burning and mainboard replacement flows. Commands start a flow that asks
 * the user through modal dialogs and calls Manager to do the work. Server events raised through
 * Publisher then continue the flow: a BurningResponseEvent can start a CRC check, and its
 * RomCrcTestEvent ends in Finish_burning_process. Burn settings such as type, port, path, version,
 * manual flag and verification are kept in static fields so a retry can reuse them. Software
 * update checks are made to wait with an AutoResetEvent, which Handle_software_updates_event sets
 * after storing the result.
 */
namespace ZALVEFEN
{
    using GalaSoft.MvvmLight.Command;
    using Models;
    using Server;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using Server.Events;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// View model reached through Instance. Each property setter raises On_property_changed with
    /// the property's own name so bound controls refresh. The constructor is public, so an instance
    /// built outside Instance also subscribes to Publisher and shares the same static backing
    /// fields.
    /// </summary>
    public class RobotUpdatesViewModel : ViewModelBase
    {
        #region singleton
        /// <summary>
        /// Double-checked locking. The outer null test skips the lock once the object exists. The
        /// inner test under lockObj stops two threads that both saw null from each building an
        /// instance. volatile makes the finished object visible to the unlocked read.
        /// </summary>
        public static RobotUpdatesViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        if (instance == null)
                            instance = new RobotUpdatesViewModel();
                    }
                }
                return instance;
            }
        }

        private static volatile RobotUpdatesViewModel instance;
        private static readonly object lockObj = new object();
        #endregion


        #region AutoResetEvent
        /// <summary>
        /// Handshake between a thread waiting for a software update check and
        /// Handle_software_updates_event. It is created signaled, so each waiter calls Reset before
        /// asking Manager; otherwise WaitOne would return at once with stale results. It is static,
        /// so each constructor call replaces it.
        /// </summary>
        private static AutoResetEvent check_for_software_update_auto_reset_event;
        #endregion

        #region Commands
        public RelayCommand Burnning_new_software_version_command { get; set; }
        public RelayCommand Mainboard_replacement_command { get; set; }
        public RelayCommand Select_manual_file_for_burning_command { get; set; }
        #endregion

        #region Properties
        string mainboard_replacement_button_image_path;
        public string Mainboard_replacement_button_image_path
        {
            get
            {
                return mainboard_replacement_button_image_path;
            }
            set
            {
                mainboard_replacement_button_image_path = value;
                On_property_changed("Mainboard_replacement_button_image_path");
            }
        }

        string software_update_button_image_path;
        public string Software_update_button_image_path
        {
            get
            {
                return software_update_button_image_path;
            }
            set
            {
                software_update_button_image_path = value;
                On_property_changed("Software_update_button_image_path");
            }
        }

        string browse_button_image_path;
        public string Browse_button_image_path
        {
            get
            {
                return browse_button_image_path;
            }
            set
            {
                browse_button_image_path = value;
                On_property_changed("Browse_button_image_path");
            }
        }

        string burning_button_image_path;
        public string Burning_button_image_path
        {
            get
            {
                return burning_button_image_path;
            }
            set
            {
                burning_button_image_path = value;
                On_property_changed("Burning_button_image_path");
            }
        }

        /// <summary>
        /// Holds placeholder text from the constructor until an EEPROM string response or the
        /// mainboard replacement input sets it. The input path stores it uppercased, or null when
        /// the input dialog is dismissed.
        /// </summary>
        string robot_serial_number;
        public string Robot_serial_number
        {
            get
            {
                return robot_serial_number;
            }
            set
            {
                robot_serial_number = value;
                On_property_changed("Robot_serial_number");
            }
        }

        string burning_image_path;
        public string Burning_image_path
        {
            get
            {
                return burning_image_path;
            }
            set
            {
                burning_image_path = value;
                On_property_changed("Burning_image_path");
            }
        }

        /// <summary>
        /// Baud rate text passed to Manager.Robot_burnning. It starts at "57600" and is switched by
        /// robot change events, and only developers pick it from Baud_rates during a burn.
        /// </summary>
        string selected_baud_rate;
        public string Selected_baud_rate
        {
            get
            {
                return selected_baud_rate;
            }
            set
            {
                selected_baud_rate = value;
                On_property_changed("Selected_baud_rate");
            }
        }

        List<string> baud_rates;
        public List<string> Baud_rates
        {
            get
            {
                return baud_rates;
            }

            // A null value is ignored, so the previous list stays in place.
            set
            {
                if (value != null)
                {
                    baud_rates = value;
                    On_property_changed("Baud_rates");
                }
            }
        }

        /// <summary>
        /// Robot type of the current burn. It chooses the dialog wording, the picture and the case
        /// taken in Start_burnning_process and Handle_burning_response_event. A retry reuses the
        /// value from the first attempt.
        /// </summary>
        GlobalVariables.RobotType burning_robot_type;
        public GlobalVariables.RobotType Burning_robot_type
        {
            get
            {
                return burning_robot_type;
            }
            set
            {
                burning_robot_type = value;
                On_property_changed("Burning_robot_type");
            }
        }

        /// <summary>
        /// Static, so the port picked for a burn is still there for a retry. An empty string from
        /// Get_burning_selected_port means the user cancelled.
        /// </summary>
        static string burning_port;
        public string Burning_port
        {
            get
            {
                return burning_port;
            }
            set
            {
                burning_port = value;
                On_property_changed("Burning_port");
            }
        }

        double progress_bar_value;
        public double Progress_bar_value
        {
            get
            {
                return progress_bar_value;
            }
            set
            {
                progress_bar_value = value;
                On_property_changed("Progress_bar_value");
            }
        }

        /// <summary>
        /// Start folder for the manual file dialog, used only if the folder exists. After a file is
        /// picked it becomes that file's folder, so the next dialog opens there.
        /// </summary>
        private string defaultPath = "K:\\Engineering\\Software\\Release Versions";

        /// <summary>
        /// Holds one RobotEsbModel per robot type except None, matched by Robot_name against the
        /// enum's ToString text. Each entry keeps its ESBs twice: as EsbModel items and as plain
        /// strings.
        /// </summary>
        List<RobotEsbModel> esb_list;
        public List<RobotEsbModel> Esb_list
        {
            get
            {
                return esb_list;
            }

            set
            {
                esb_list = value;
                On_property_changed("Esb_list");
            }
        }

        string selected_esb;
        public string Selected_esb
        {
            get
            {
                return selected_esb;
            }
            set
            {
                selected_esb = value;
                On_property_changed("Selected_esb");
            }
        }

        /// <summary>
        /// File handed to Manager.Robot_burnning. It is set only for a manual burn, is null on the
        /// automatic path, and is left as it was on a retry.
        /// </summary>
        public string Burning_path;

        /// <summary>
        /// True while a burn runs as part of mainboard replacement. Finish_burning_process reads it
        /// to skip the factory default and to resume Mainboard_replacement after success.
        /// </summary>
        static bool is_mainboard_replacament_process;
        public bool Is_mainboard_replacament_process
        {
            get
            {
                return is_mainboard_replacament_process;
            }
            set
            {
                is_mainboard_replacament_process = value;
                On_property_changed("Is_mainboard_replacament_process");
            }
        }

        /// <summary>
        /// This field and the three that follow are filled by Handle_software_updates_event. The
        /// thread waiting on the reset event reads them right after it wakes.
        /// </summary>
        static bool software_update_fail;
        public bool Software_update_fail
        {
            get
            {
                return software_update_fail;
            }
            set
            {
                software_update_fail = value;
                On_property_changed("Software_update_fail");
            }
        }

        static bool software_update_have_update;
        public bool Software_update_have_update
        {
            get
            {
                return software_update_have_update;
            }
            set
            {
                software_update_have_update = value;
                On_property_changed("Software_update_have_update");
            }
        }

        /// <summary>
        /// Expected as two numbers split by the first '.'. Start_burnning_process parses them into
        /// a release id and a test id.
        /// </summary>
        static string software_update_version;
        public string Software_update_version
        {
            get
            {
                return software_update_version;
            }
            set
            {
                software_update_version = value;
                On_property_changed("Software_update_version");
            }
        }

        static string software_update_failures;
        public string Software_update_failures
        {
            get
            {
                return software_update_failures;
            }
            set
            {
                software_update_failures = value;
                On_property_changed("Software_update_failures");
            }
        }

        /// <summary>
        /// Version text shown in the burn dialog. For a manual burn it is the file name without its
        /// last four characters; otherwise it is the converted release and test ids.
        /// </summary>
        static string burning_software_version;
        public string Burning_software_version
        {
            get
            {
                return burning_software_version;
            }
            set
            {
                burning_software_version = value;
                On_property_changed("Burning_software_version");
            }
        }

        /// <summary>
        /// Mirrors is_manual_path of the current burn. Handle_burning_response_event uses it to
        /// skip the button press and CRC check for manual files, and a retry passes it back in.
        /// </summary>
        static bool is_manual_burning_path;
        /// <summary>
        /// The verification chosen for the last burn, so a retry burns the same way.
        /// </summary>
        static bool burning_verify;
        public bool Is_manual_burning_path
        {
            get
            {
                return is_manual_burning_path;
            }
            set
            {
                is_manual_burning_path = value;
                On_property_changed("Is_manual_burning_path");
            }
        }
        #endregion
        #region CTOR
        /// <summary>
        /// Subscribes to Publisher first, then sets up the commands, icon paths and default baud
        /// rate. Last it builds the per-type ESB list and robot type list that the burn dialogs
        /// use.
        /// </summary>
        public RobotUpdatesViewModel()
        {
            Publisher.Instance.Raise_custom_event += Process_event_core;

            // Starts signaled; each wait site calls Reset before it requests a check.
            check_for_software_update_auto_reset_event = new AutoResetEvent(true);

            Burnning_new_software_version_command = new RelayCommand(Burnning_new_software_version);
            Mainboard_replacement_command = new RelayCommand(Mainboard_replacement);
            Select_manual_file_for_burning_command = new RelayCommand(Select_manual_file_for_burning);

            Mainboard_replacement_button_image_path = Button_icons_path + "Mainboard replacament.gif";
            Software_update_button_image_path = Button_icons_path + "Check for software update.gif";
            Browse_button_image_path = Button_icons_path + "Browse Icon.gif";
            Burning_button_image_path = Button_icons_path + "Burn Software Icon.gif";

            Baud_rates = new List<string>();
            // Filled from Manager. The default "57600" below is set whether or not the list
            // contains it.
            Baud_rates.AddRange(Manager.Get_Baud_rate_List());
            Selected_baud_rate = "57600";
            Burning_path = null;
            Robot_serial_number = "Robot Serial Number";
            Robot_types = new List<GlobalVariables.RobotType>();

            Esb_list = new List<RobotEsbModel>();
            Is_mainboard_replacament_process = false;

            // Builds one Esb_list entry per robot type except None, named by the enum's
            // ToString. The lookups in Handle_server_properties_event and Get_burning_selected_esb
            // depend on these names.
            foreach (GlobalVariables.RobotType robot_type in Enum.GetValues(typeof(GlobalVariables.RobotType)))
            {
                if (robot_type != GlobalVariables.RobotType.None)
                {
                    Esb_list.Add(new RobotEsbModel(robot_type.ToString()));
                    Robot_types.Add(robot_type);
                }
            }

            // Takes the first non-None enum member. The enum needs at least one such member, or
            // indexing throws.
            Burning_robot_type = Robot_types[0];
        }
        #endregion
        #region Event handlers
        /// <summary>
        /// Tests the event type in this order and calls the first handler that matches; an event of
        /// any other type is ignored. The order matters only if one event class derives from
        /// another, since the earlier test would take it.
        /// </summary>
        private void Process_event_core(object sender, BaseEventArgs event_to_process)
        {
            if (event_to_process is SoftwareUpdatesEvent)
                Handle_software_updates_event(event_to_process as SoftwareUpdatesEvent);
            else if (event_to_process is MainboardReplecementEvent)
                Handle_mainboard_replacement_event(event_to_process as MainboardReplecementEvent);
            else if (event_to_process is EepromStringResponseEvent)
                Handle_eeprom_string_response_event(event_to_process as EepromStringResponseEvent);
            else if (event_to_process is BurningResponseEvent)
                Handle_burning_response_event(event_to_process as BurningResponseEvent);
            else if (event_to_process is ConnectedRobotChangeEvent)
                Handle_selected_robot_change_event(event_to_process as ConnectedRobotChangeEvent);
            else if (event_to_process is UpdateProgressBarEvent)
                Handle_update_progress_bar_event(event_to_process as UpdateProgressBarEvent);
            else if (event_to_process is UserMessageEvent)
                Handle_user_message_event(event_to_process as UserMessageEvent);
            else if (event_to_process is RobotResponseEvent)
                Handle_robot_response_event(event_to_process as RobotResponseEvent);
            else if (event_to_process is ServerPropertiesEvent)
                Handle_server_properties_event(event_to_process as ServerPropertiesEvent);
            else if (event_to_process is RomCrcTestEvent)
                 Handle_rom_crc_test_event(event_to_process as RomCrcTestEvent);
        }
        #region Rom CRC
        /// <summary>
        /// Last step of an automatic burn, after Robot_check_rom_crc was started from
        /// Handle_burning_response_event. It closes the process dialog, pauses briefly and
        /// announces success only on Pass. Finish_burning_process handles both outcomes and uses
        /// Message only in its failure text.
        /// </summary>
        private async void Handle_rom_crc_test_event(RomCrcTestEvent rom_crc_test_event)
        {
            Update_process_dialog(GlobalVariables.ProcesState.Finished, double.NaN, "");

            // Awaited, so the close completes before the pause and before any next dialog opens.
            await Close_message_dialog("Handle_rom_crc_test_event", 471);

            await Task.Delay(500);

            if (rom_crc_test_event.Pass)
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Burning new software version", "Burn process finished success.", null,
                                           null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);

            Finish_burning_process(rom_crc_test_event.Pass, rom_crc_test_event.Message);
        }
        #endregion
        #region Software Update
        /// <summary>
        /// Stores the check result before calling Set. The thread blocked in WaitOne in
        /// Mainboard_replacement or Start_burnning_process therefore sees the new values when it
        /// wakes. Moving Set above the assignments would let that thread read the old ones.
        /// </summary>
        private async void Handle_software_updates_event(SoftwareUpdatesEvent software_updates_event)
        {
            Software_update_fail = software_updates_event.Check_Fail;
            Software_update_have_update = software_updates_event.Have_update;
            Software_update_version = software_updates_event.Version_name;
            Software_update_failures = software_updates_event.Error_message;

            check_for_software_update_auto_reset_event.Set();
        }
        #endregion
        #region Mainboard Replacement
        /// <summary>
        /// Result of a mainboard replacement request. It closes the process dialog, pauses, then
        /// shows at most one message in this priority: a failed update check, a needed update, then
        /// any other message. An empty Message with neither flag set shows nothing.
        /// </summary>
        private async void Handle_mainboard_replacement_event(MainboardReplecementEvent mainboard_replacement)
        {
            Update_process_dialog(GlobalVariables.ProcesState.Finished, double.NaN, "");

            // Thread.Sleep blocks the thread the event arrived on for 1.5 s, unlike the Task.Delay
            // used in the other handlers.
            System.Threading.Thread.Sleep(1500);

            if (mainboard_replacement.Software_update_fail)
            {
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Mainboard replacement",
                    "An error occurred while check for updated software version" + Environment.NewLine +
                    "Error: " + mainboard_replacement.Message,
                    null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);
            }
            else if (mainboard_replacement.Need_software_update)
            {
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Mainboard replacement",
                    "Please upgrade robot's Software prior updating robot's serial number", null, null, GlobalVariables.DialogsUserButton.Ok,
                    GlobalVariables.DialogsUserButton.Cancel, 15, 15);

            }
            else if (mainboard_replacement.Message != string.Empty)
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Mainboard replacement", mainboard_replacement.Message,
                                           null, null , GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);
        }
        #endregion
        #region EEPROM STRING
        /// <summary>
        /// Reads the serial number from the EEPROM string reply. The Eeprom_string_get message id,
        /// cast to int, picks the row in Response_info, and the dictionary maps the serial number
        /// string id to a parameter index in that row. A missing key throws KeyNotFoundException
        /// and a short list throws ArgumentOutOfRangeException.
        /// </summary>
        private void Handle_eeprom_string_response_event(EepromStringResponseEvent eeprom_string_response_event)
        {
            int ResponseInfo_EepromString_Index = (int)Server.RobotAPI.ApiMessageId.Eeprom_string_get;
            Dictionary<string, int> Eeprom_string_lookup;
            ObservableCollection<GlobalVariables.ResponseInfoType> Response_info;

            Eeprom_string_lookup = eeprom_string_response_event.Eeprom_string_dictionary;
            // Copied into an ObservableCollection only to index it.
            Response_info = new ObservableCollection<GlobalVariables.ResponseInfoType>(eeprom_string_response_event.Response_info);

            Robot_serial_number = Response_info[ResponseInfo_EepromString_Index].api_parameters[Eeprom_string_lookup["API_EEPROM_STRING_ID_ROBOT_SERIAL_NUMBER"]].parameter_string.ToString();
        }
        #endregion
        #region Burning
        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. Because the lambda is async, Invoke
        /// returns its Task, and awaiting that Task waits for the whole dialog sequence, not just
        /// the part before the first await.
        /// </summary>
        private async void Handle_burning_response_event(BurningResponseEvent burning_response_event)
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                Update_process_dialog(GlobalVariables.ProcesState.Finished, double.NaN, "");

                Close_message_dialog("Handle_burning_response_event", 522);

                await Task.Delay(500);

                // On success, the next step depends on type and path. RS and RC automatic burns
                // ask for a 5 second button press, then start the ROM CRC check. Manual burns skip
                // the CRC check and finish here, and RX has no button step. The CRC result is
                // handled in Handle_rom_crc_test_event.
                if (burning_response_event.Success)
                {
                    switch (Burning_robot_type)
                    {
                        case GlobalVariables.RobotType.RS:
                        case GlobalVariables.RobotType.RC:
                            string go_button_content;
                            // RS shows "Press the GO button for 5 second"; RC shows OK in its
                            // place.
                            go_button_content = Burning_robot_type == GlobalVariables.RobotType.RS ? "GO" : "OK";

                            if (!Is_manual_burning_path)
                            {
                                // This process dialog runs Manager.Wait_for_robot_response.
                                // Handle_robot_response_event marks a process dialog finished when
                                // the robot replies, and the same call is repeated below before
                                // closing.
                                await Open_message_dialog(GuiVariables.DialogType.Process, "Burning new software version",
                                                           "Press the " + go_button_content + " button for 5 second", null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                                           () => Manager.Wait_for_robot_response(true), true);

                                Update_process_dialog(GlobalVariables.ProcesState.Finished, double.NaN, "");

                                Close_message_dialog("Handle_burning_response_event",539);

                                // A 2 s wait before the validation dialog starts the CRC check.
                                await Task.Delay(2000);


                                await Open_message_dialog(GuiVariables.DialogType.Process, "Burning new software version",
                                                         "Validate burning...", null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                                         () => Manager.Robot_check_rom_crc(true), true);
                            }
                            else
                            {
                                // For a manual file the success text and the button prompt appear
                                // in one dialog, and no CRC check follows.
                                await Open_message_dialog(GuiVariables.DialogType.Process, "Burning new software version",
                                                           "Burn process finished success." + Environment.NewLine + "Press the " + go_button_content + " button for 5 second", null,
                                                           null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                                           () => Manager.Wait_for_robot_response(true), true);
                                await Task.Delay(1500);

                                Finish_burning_process(burning_response_event.Success);
                            }
                            break;
                                                
                        case GlobalVariables.RobotType.RX:
                            if (!Is_manual_burning_path)
                            {
                                await Open_message_dialog(GuiVariables.DialogType.Process, "Burning new software version",
                                                         "Validate burning...", null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                                         () => Manager.Robot_check_rom_crc(true), true);
                            }
                            else
                            {
                                // Manual RX burns report success with an Ok dialog instead of a
                                // CRC check.
                                await Open_message_dialog(GuiVariables.DialogType.Ok, "Burning new software version",
                                                         "Burn process finished Success", null, null, GlobalVariables.DialogsUserButton.Ok,
                                                         GlobalVariables.DialogsUserButton.Cancel, 15, 15);

                                await Task.Delay(500);

                                Finish_burning_process(burning_response_event.Success);
                            }

                            break;
                    }
                }
                else
                {
                    // The server's failure text goes into burning_fail_message, which
                    // Finish_burning_process shows only to developers.
                    Finish_burning_process(false, "", burning_response_event.Message);
                }
            });
        }
        #endregion
        /// <summary>
        /// Sets the burn picture and baud rate for the newly connected type. RS and RC use 38400
        /// and their own picture; RX and RK use 57600 and keep the current picture.
        /// </summary>
        private void Handle_selected_robot_change_event(ConnectedRobotChangeEvent selected_robot_change_event)
        {
            switch (selected_robot_change_event.Robot_type)
            {
                case GlobalVariables.RobotType.RS:
                    Burning_image_path = "/Pictures/RS burning mode.gif";
                    Selected_baud_rate = "38400";
                    break;

                case GlobalVariables.RobotType.RC:
                    Burning_image_path = "/Pictures/RC burning mode.gif";
                    Selected_baud_rate = "38400";
                    break;

                case GlobalVariables.RobotType.RX:
                case GlobalVariables.RobotType.RK:
                    Selected_baud_rate = "57600";
                    break;

                // None keeps the previous picture and baud rate.
                case GlobalVariables.RobotType.None:
                    break;
            }
        }
        /// <summary>
        /// Stores the percent for bindings, then forwards state, value and message to the process
        /// dialog.
        /// </summary>
        private void Handle_update_progress_bar_event(UpdateProgressBarEvent update_progress_bar_event)
        {
            Progress_bar_value = update_progress_bar_event.Status_bar_percent;
            Update_process_dialog(update_progress_bar_event.Proces_state, Progress_bar_value, update_progress_bar_event.Message,null,false);
        }
        /// <summary>
        /// Without an image the message is an Ok dialog; with one it becomes a Yes_no dialog
        /// showing the picture. The answer is not read in either case.
        /// </summary>
        private async void Handle_user_message_event(UserMessageEvent user_message_event)
        {
            if (user_message_event.Image_path == null)
            {
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, user_message_event.Header,
                                                            user_message_event.Message, null, null,
                                                            GlobalVariables.DialogsUserButton.Ok,
                                                            GlobalVariables.DialogsUserButton.Cancel, 15, 15);
                });
            }
            else
            {
                await Application.Current.Dispatcher.Invoke(async () =>
                {
                    await Open_message_dialog(GuiVariables.DialogType.Yes_no, user_message_event.Header,
                                                        user_message_event.Message, user_message_event.Image_path, null,
                                                        GlobalVariables.DialogsUserButton.Ok,
                                                        GlobalVariables.DialogsUserButton.Cancel, 15, 15);
                });
            }
        }
        /// <summary>
        /// Any robot response marks the current process dialog as finished.
        /// </summary>
        private void Handle_robot_response_event(RobotResponseEvent robot_response_event)
        {
            Update_process_dialog(GlobalVariables.ProcesState.Finished, double.NaN, "");
        }
        /// <summary>
        /// Rebuilds the per-type ESB lists when the event carries a version table. The entries come
        /// from Manager.Get_software_version_table(); the event's table only decides whether to
        /// rebuild.
        /// </summary>
        private void Handle_server_properties_event(ServerPropertiesEvent server_properties_event)
        {
            if (server_properties_event.Software_verions_table != null)
            {
                // New lists replace the old ones, so ESBs and types from an earlier table do not
                // carry over.
                Esb_list = new List<RobotEsbModel>();
                Robot_types = new List<GlobalVariables.RobotType>();
                foreach (GlobalVariables.RobotType robot_type in Enum.GetValues(typeof(GlobalVariables.RobotType)))
                {
                    if (robot_type != GlobalVariables.RobotType.None)
                    {
                        Esb_list.Add(new RobotEsbModel(robot_type.ToString()));
                        Robot_types.Add(robot_type);
                    }
                }

                foreach (var software_version in Manager.Get_software_version_table())
                {
                    // Each ESB goes into both collections of its type's entry, so the EsbModel
                    // items and the strings keep the same order. An ESB repeated in the table is
                    // added twice.
                    foreach (string esb in software_version.esb)
                    {
                        // Each table Robot_type must cast to a non-None enum member. Otherwise
                        // FindIndex returns -1 and the indexer throws.
                        Esb_list[Esb_list.FindIndex(x => x.Robot_name == ((GlobalVariables.RobotType)software_version.Robot_type).
                                                                                                     ToString())].Esb_list_model.Add(new EsbModel(esb));
                        Esb_list[Esb_list.FindIndex(x => x.Robot_name == ((GlobalVariables.RobotType)software_version.Robot_type).
                                                                                                     ToString())].Esb_list.Add(esb);
                    }
                }
            }

        }
        #endregion
        #region Local functions
        /// <summary>
        /// Manual burn. It needs a serial connection and lets the user pick a file, with a filter
        /// that matches Connected_robot_type. It asks about verification, then starts a manual burn
        /// with the chosen file.
        /// </summary>
        private async void Select_manual_file_for_burning()
        {
            if (Manager.Get_connection_type(GlobalVariables.DeviceType.RC_ROBOT_TYPE) != GlobalVariables.ConnectionType.SERIAL_PORT_CONNECTION)
            {
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Burning new software version", "Please switch to serial port connection", null, null,
                                               GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);
                return;
            }

            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

            // Only an existing folder is set as the start folder; otherwise the dialog chooses its
            // own.
            System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(defaultPath);
            if (directoryInfo.Exists)
            {
                dialog.InitialDirectory = defaultPath;
            }

            switch (Connected_robot_type)
            {
                case GlobalVariables.RobotType.RS:
                case GlobalVariables.RobotType.RC:
                    // RS and RC get .mot, RX gets .hex, and any other value, including no
                    // connected robot, gets both.
                    dialog.Filter = "burning files (*.mot)|*.mot|All files (*.*)|*.*";
                    break;
                case GlobalVariables.RobotType.RX:
                    dialog.Filter = "burning files (*.hex)|*.hex|All files (*.*)|*.*";
                    break;
                default:
                    dialog.Filter = "burning files (*.mot,*.hex)|*.mot;*.hex|All files (*.*)|*.*";
                    break;
            }
            // The dialog's return value is not checked. A cancelled dialog leaves FileName empty,
            // and the next test catches that.
            dialog.ShowDialog();
            if (dialog.FileName != null && dialog.FileName != string.Empty)
            {
                defaultPath = System.IO.Path.GetDirectoryName(dialog.FileName);
                bool verify = false;
                var result = await Open_message_dialog(GuiVariables.DialogType.Yes_no, "Burning new software version", "Do you want" +
                    " to add Verification to burning process?", null, null, GlobalVariables.DialogsUserButton.Ok,
                    GlobalVariables.DialogsUserButton.Cancel, 15, 15);
                if(result == GlobalVariables.DialogsUserButton.Yes)
                    verify = true;
                // Only a Yes adds verification. Any other answer burns without it.
                // A plain burn, even after a mainboard replacement that never reached its burn.
                Is_mainboard_replacament_process = false;
                // Passes is_manual_path true and is_burning_retry false, so the robot type and
                // port are still asked for and the file name gives the version text.
                await Start_burnning_process(true, false, dialog.FileName, verify);
            }
        }
        /// <summary>
        /// Automatic burn from the server's software table, without verification and outside
        /// mainboard replacement.
        /// </summary>
        private async void Burnning_new_software_version()
        {
            Is_mainboard_replacament_process = false;
            await Start_burnning_process(false, false, "",false);
        }
        /// <summary>
        /// Mainboard replacement. It first has the robot brought to the latest software, burning it
        /// if an update is reported, then asks for the serial number and has Manager write it.
        /// After a burn started here succeeds, Finish_burning_process calls this method again. That
        /// second pass checks for updates again and reaches the serial number step once no update
        /// is reported.
        /// </summary>
        private async void Mainboard_replacement()
        {
            if (!await Check_robot_connected(false, "Mainboard replacement"))
            {
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Mainboard replacement",
                                            "No robot is connected. Please connect a robot and try again.", null, null,
                                            GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);
                return;
            }

            // Reset, request, wait. The check runs in Manager and its result comes back through
            // Handle_software_updates_event, which sets the event; WaitOne blocks this thread
            // until then.
            check_for_software_update_auto_reset_event.Reset();

            Manager.Check_for_software_update();

            check_for_software_update_auto_reset_event.WaitOne();

            // A developer can press Skip, which clears the flag and goes straight to the serial
            // number step. Cancel stops, and Ok keeps the flag and leads to the burn below.
            if (Software_update_have_update && User_type == GlobalVariables.UserType.Dev)
            {
                var result = await Open_message_dialog(GuiVariables.DialogType.Custom, "Mainboard replacement", "Before replacing the mainboard, please update the software version.", null, null,
                                                     GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15, null, false, null, null, "", GlobalVariables.DialogsUserButton.Skip, Visibility.Visible);
                if (result == GlobalVariables.DialogsUserButton.Skip)
                    Software_update_have_update = false;
                else if (result == GlobalVariables.DialogsUserButton.Cancel)
                    return;
            }

            if (Software_update_have_update)
            {
                // Short-circuit: developers were asked above, so only other users see this
                // Ok_cancel prompt.
                if (User_type != GlobalVariables.UserType.Dev &&
                    await Open_message_dialog(GuiVariables.DialogType.Ok_cancel, "Mainboard replacement", "Before replacing the mainboard, please update the software version.", null, null,
                                            GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15) == GlobalVariables.DialogsUserButton.Cancel)
                    return;

                // Set before the burn, so on success Finish_burning_process skips the factory
                // default and runs this method again.
                Is_mainboard_replacament_process = true;

                await Start_burnning_process(false, false, "");
            }
            else
            {
                // The serial number step needs a server connection; without one it stops here.
                if (!Manager.Check_priority_connection())
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Mainboard replacement", "No connection to the remote server, please check the network connection", null,
                        null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);

                    return;
                }

                string user_input = await Open_input_dialog("Mainboard replacement", "Please type the robot serial number.", null);

                // A dismissed input dialog gives null, which the next test treats as a cancel. An
                // empty entry stays "" and is rejected below. Example: "ab12" is stored as "AB12".
                Robot_serial_number = user_input?.ToUpper();

                if (Robot_serial_number == null)
                    return;

                // The typed number must pass Check_robot_serial_vs_priority and must not be empty.
                if (!Manager.Check_robot_serial_vs_priority(Robot_serial_number) || Robot_serial_number == string.Empty)
                {
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Mainboard replacement", "The typed robot serial number is incorrect. Please type a valid serial number.", null, null,
                    GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);
                }
                else if (Vlidate_robot_serial_number(Robot_serial_number))
                {
                    // Process dialog that runs Manager.Robot_mainboard_replacement with the
                    // uppercased number. Handle_mainboard_replacement_event closes it and reports
                    // the result when a MainboardReplecementEvent arrives.
                    await Open_message_dialog(GuiVariables.DialogType.Process, "Mainboard replacement", "Please Wait:",
                    null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                    () => Manager.Robot_mainboard_replacement(Robot_serial_number.ToUpper()), true, null, null, "",
                    GlobalVariables.DialogsUserButton.Skip, Visibility.Collapsed, 90);
                }
                else
                    await Open_message_dialog(GuiVariables.DialogType.Ok, "Mainboard replacement", "Wrong serial number", null, null,
                                                GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);

            }
        }
        private void Selected_esb_change(object esb)
        {
            if (esb is EsbModel)
                Selected_esb = (esb as EsbModel).Esb;
        }

        /// <summary>
        /// Shared burn flow for manual, automatic, retry and mainboard replacement burns. It checks
        /// the connection and ports and pauses periodic communication. Unless retrying, it collects
        /// type, port, file or ESB version, baud rate and an optional settings save, then asks for
        /// burn mode and calls Manager.Robot_burnning. Every early return after the pause turns
        /// periodic communication back on first.
        /// </summary>
        public async Task Start_burnning_process(bool is_manual_path,bool is_burning_retry,string selected_burning_path,bool verify = false)
        {
            if (Manager.Get_connection_type(GlobalVariables.DeviceType.RC_ROBOT_TYPE) != GlobalVariables.ConnectionType.SERIAL_PORT_CONNECTION)
            {
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Burning new software version", "Please switch to serial port connection", null, null,
                                                GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);
                return;
            }

            // A list of one entry is taken as no COM port. Get_burning_selected_port likewise
            // removes an "Auto" entry before counting real ports.
            if (Ports_name.Count == 1)
            {
                await Open_message_dialog(GuiVariables.DialogType.Ok, "Burning new software version", "There is no available COM Port", null, null,
                                                GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);
                return;
            }

            Manager.Robot_enable_periodic_communication(false, 0);

            // Stored before the charging check, so Finish_burning_process can pass them back in on
            // a retry.
            Is_manual_burning_path = is_manual_path;
            burning_verify = verify;

            // A true result means the robot is on its dock, which stops the burn.
            if (await Check_robot_Charging(true, "Burning new software version","Remove the Robot from its docking station before start burning process"))
            {
                Manager.Robot_enable_periodic_communication(true, 0);
                return;
            }

            // A retry skips this whole block and reuses Burning_robot_type, Burning_port,
            // Burning_path and burning_software_version from the first attempt.
            if (!is_burning_retry)
            {
                Burning_software_version = "";
                string selected_esb = null;
                Burning_path = null;
                // Comes from the connected robot or a user choice. None means the user
                // cancelled.
                Burning_robot_type = await Get_burning_robot_type();

                if (Burning_robot_type == GlobalVariables.RobotType.None)
                {
                    Manager.Robot_enable_periodic_communication(true, 0);
                    return;
                }

                // Burning_robot_type must already be set, because Get_burning_selected_port passes
                // it to Manager.Set_robot_params.
                Burning_port = await Get_burning_selected_port();

                // An empty port means the user cancelled the port selection.
                if (Burning_port == "")
                {
                    Manager.Robot_enable_periodic_communication(true, 0);
                    return;
                }

                if (is_manual_path)
                {
                    Burning_path = selected_burning_path;
                    // Drops the last four characters of the file name, the length of ".mot" or
                    // ".hex". Example: "D:\files\RS_1234.mot" gives "RS_1234". A name shorter than
                    // four characters makes Remove throw.
                    Burning_software_version = System.IO.Path.GetFileName(selected_burning_path).Remove(System.IO.Path.GetFileName(selected_burning_path).Length - 4);
                }
                else
                {
                    // Returns "" on Cancel, or null when a robot is connected. Only "" stops here,
                    // so for a connected robot the check below runs with null.
                    selected_esb = await Get_burning_selected_esb();

                    if (selected_esb == "")
                    {
                        Manager.Robot_enable_periodic_communication(true, 0);
                        return;
                    }

                    // The same Reset, request and WaitOne handshake as in Mainboard_replacement,
                    // here for the chosen ESB.
                    check_for_software_update_auto_reset_event.Reset();

                    Manager.Check_for_software_update(selected_esb);

                    check_for_software_update_auto_reset_event.WaitOne();

                    // A failed check stops the burn and shows the failure text from
                    // Software_update_failures.
                    if (Software_update_fail)
                    {
                        await Open_message_dialog(GuiVariables.DialogType.Ok, "Burning new software version", "Burring Process Failed: " + Software_update_failures,
                                              null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);
                        Manager.Robot_enable_periodic_communication(true, 0);
                        return;
                    }

                    // No newer version means nothing to burn; any failure text from the check is
                    // added as a warning.
                    if (!Software_update_have_update)
                    {
                        string user_message = "The robot's current software is up to date." + Environment.NewLine +
                                                                        "No need to update robot's software";

                        if (Software_update_failures != string.Empty)
                        {
                            user_message += Environment.NewLine + "Pay attention: " + Software_update_failures;
                        }
                        await Open_message_dialog(GuiVariables.DialogType.Ok, "Burning new software version",user_message,
                                              null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15);

                        Manager.Robot_enable_periodic_communication(true, 0);
                        return;
                    }

                    // Splits the version at the first '.', so "1234.56" gives 1234 and 56. A
                    // version without '.' makes IndexOf return -1 and the first Remove throw. A
                    // part that does not parse leaves 0.
                    long version_long;
                    long.TryParse(Software_update_version.Remove(Software_update_version.IndexOf('.')), out version_long);
                    long test_version_long;
                    long.TryParse(Software_update_version.Remove(0, Software_update_version.IndexOf('.') + 1), out test_version_long);

                    // The test id is converted with the same "v" prefix, then every 'v' in that
                    // text is replaced by 't'.
                    Burning_software_version = GlobalFunctions.Convert_robot_software_release_id_to_string(version_long, "v") +
                        " , " + GlobalFunctions.Convert_robot_software_release_id_to_string(test_version_long, "v").Replace('v', 't');
                }

                // Only developers choose the baud rate. Others keep Selected_baud_rate from the
                // last robot change event or the constructor default.
                if (User_type == GlobalVariables.UserType.Dev)
                {
                    if (await Open_message_dialog(GuiVariables.DialogType.Selection, "Burning new software version", "Select Baud Rate", null, null,
                                                  GlobalVariables.DialogsUserButton.None, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                                  null, false, null, Baud_rates) == GlobalVariables.DialogsUserButton.Cancel)
                    {
                        Manager.Robot_enable_periodic_communication(true, 0);
                        return;
                    }

                    // The Selection dialog leaves the chosen entry in
                    // CustomDialogViewModel.Instance.Custom_content_selected_item.
                    Selected_baud_rate = CustomDialogViewModel.Instance.Custom_content_selected_item;
                }

                // Non-developers with a connected robot are offered a settings save. The dialog
                // shows only when both earlier conditions hold, and Skip moves on without saving.
                if (User_type != GlobalVariables.UserType.Dev && await Check_robot_connected(false) &&
                    await Open_message_dialog(GuiVariables.DialogType.Custom, "Burning new software version", "Before we continue, it is recommended to save the robot settings",
                                                        null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Skip, 15, 15) ==
                                                            GlobalVariables.DialogsUserButton.Ok)
                {
                    // User_saved_settings tells whether saving succeeded; a No after a failed save
                    // ends here with periodic communication on again.
                    bool saved = Manager.Save_robot_setting();
                    if (!saved && await Open_message_dialog(GuiVariables.DialogType.Yes_no, "Burning new software version", "Saving Process falied, do you want to continue?",
                                            null, null, GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15) == GlobalVariables.DialogsUserButton.No)
                    {
                        Manager.Robot_enable_periodic_communication(true, 0);
                        return;
                    }
                    else
                        User_saved_settings = saved;
                }
            }

            // RS uses GO and Return; every other type uses OK and Stop. Every non-RS type also
            // gets the RC picture.
            string go_button_content;
            go_button_content = Burning_robot_type == GlobalVariables.RobotType.RS ? "GO" : "OK";
            string return_button_content;
            return_button_content = Burning_robot_type == GlobalVariables.RobotType.RS ? "Return" : "Stop";

            Burning_image_path = Burning_robot_type == GlobalVariables.RobotType.RS ? "/Pictures/RS burning mode.gif" : "/Pictures/RC burning mode.gif";

            // RS and RC ask the user to put the robot in burn mode, then show a process dialog
            // that runs Robot_burnning. RX only asks for confirmation and calls Robot_burnning
            // directly. Declining in any case turns periodic communication back on.
            switch (Burning_robot_type)
            {
                case GlobalVariables.RobotType.RS:
                    if (await Open_message_dialog(GuiVariables.DialogType.Ok_cancel, "Burning new software version", "Press " + go_button_content + " and " + return_button_content + " for 5 seconds, until the LCD turns blank", Burning_image_path, null,
                                               GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15)
                        == GlobalVariables.DialogsUserButton.Ok)
                    {
                        // Starts the process dialog at 0, so the progress shown begins from empty.
                        Update_process_dialog(GlobalVariables.ProcesState.Processing,0.0);

                        await Open_message_dialog(GuiVariables.DialogType.Process, "Burning new software version",
                                               "burn a new version: " + burning_software_version, null, null,
                                                GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                                () => Manager.Robot_burnning(Burning_robot_type, Selected_baud_rate, Burning_path, Burning_port, verify));
                    }
                    else
                        Manager.Robot_enable_periodic_communication(true, 0);
                    break;

                case GlobalVariables.RobotType.RC:
                    if (await Open_message_dialog(GuiVariables.DialogType.Ok_cancel, "Burning new software version", "Press " + go_button_content + " and " + return_button_content + " for 5 seconds, until the LCD turns blank", Burning_image_path, null,
                                                GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15)
                        == GlobalVariables.DialogsUserButton.Ok)
                    {
                        Update_process_dialog(GlobalVariables.ProcesState.Processing, 0.0);

                        await Open_message_dialog(GuiVariables.DialogType.Process, "Burning new software version",
                                              "burn a new version: " + burning_software_version, null, null,
                                                GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                               () => Manager.Robot_burnning(Burning_robot_type, Selected_baud_rate, Burning_path, Burning_port, verify));
                    }
                    else
                        Manager.Robot_enable_periodic_communication(true, 0);
                    break;

                case GlobalVariables.RobotType.RX:
                    if (await Open_message_dialog(GuiVariables.DialogType.Ok_cancel, "Burning new software version",
                                                  "Do you want to start programming?", null, null,
                                                     GlobalVariables.DialogsUserButton.Ok, GlobalVariables.DialogsUserButton.Cancel, 15, 15)
                        == GlobalVariables.DialogsUserButton.Ok)
                        Manager.Robot_burnning(Burning_robot_type, Selected_baud_rate, Burning_path, Burning_port,verify);
                    else
                        Manager.Robot_enable_periodic_communication(true, 0);
                    break;

                // No other type is burned here, so the link is handed back.
                default:
                    Manager.Robot_enable_periodic_communication(true, 0);
                    break;
            }

        }
        /// <summary>
        /// Ends a burn. On success it refreshes telemetry, notifications and settings, and restores
        /// factory defaults for a software upgrade unless this was a mainboard replacement. It then
        /// resumes Mainboard_replacement if that flow started the burn. On failure it offers Retry;
        /// otherwise it ends the mainboard flow and closes the dialog.
        /// </summary>
        public async void Finish_burning_process(bool success, string message = "", string burning_fail_message = "")
        {
            if (success)
            {
                Manager.Get_robot_telemetry();
                
                await Task.Delay(1000);
                
                // Skipped during mainboard replacement, where the second Mainboard_replacement
                // pass follows instead.
                if (!Is_mainboard_replacament_process)
                    Manager.Robot_factory_default(Server.RobotAPI.FactoryDefaultType.Software_Upgrade, true, 2500, true);

                Manager.Clear_notification();

                Manager.Check_for_notifications();


                Manager.Robot_enable_get_settings();

                // The flag is cleared before the call. Mainboard_replacement sets it again only if
                // another update is reported.
                if (Is_mainboard_replacament_process)
                {
                    Is_mainboard_replacament_process = false;
                    Mainboard_replacement();
                }
             }
            else
            {
                // Example: message "CRC error" gives "Burning process Fail.", a new line, "CRC
                // error" and a trailing new line.
                string user_message = "Burning process Fail." + Environment.NewLine + message + Environment.NewLine;
                string error_message = string.Empty;

                // Detail text is built only for developers; other users get an empty detail.
                if (User_type == GlobalVariables.UserType.Dev && burning_fail_message != string.Empty)
                    error_message += "Error Message: " + burning_fail_message;

                // Retry keeps Is_mainboard_replacament_process set, so a successful retry still
                // resumes mainboard replacement. Any other button clears it.
                if (await Open_message_dialog(GuiVariables.DialogType.Custom, "Burning new software version", user_message, null,
                                                     error_message, GlobalVariables.DialogsUserButton.Retry,
                                                     GlobalVariables.DialogsUserButton.Cancel, 15, 12)
                                                      == GlobalVariables.DialogsUserButton.Retry)
                {
                    // A retry reuses the previous robot type, port, path, version, manual flag and
                    // verification.
                    await Start_burnning_process(Is_manual_burning_path,true,"",burning_verify);
                }
                else
                {
                    if (Is_mainboard_replacament_process)
                        Is_mainboard_replacament_process = false;

                    Close_message_dialog("Finish_burning_process",994);
                }
            }
        }

        /// <summary>
        /// Returns the connected robot's type, or the user's choice from three buttons. None
        /// means cancelled. RK is not offered.
        /// </summary>
        private async Task<GlobalVariables.RobotType> Get_burning_robot_type()
        {
            GlobalVariables.RobotType selected_robot = GlobalVariables.RobotType.None;

            // A connected robot decides the type without a dialog, whatever that type is.
            if (await Check_robot_connected(false))
                return Connected_robot_type;

            WrapPanel content = new WrapPanel();
            // After the dialog closes, each CommandParameter text is compared with the case labels
            // below, so the two must stay identical.
            var rs_robot_btn = new Button()
            {
                Content = "Rs Robot",
                Command = CustomDialogViewModel.Instance.Custom_content_handler_command,
                CommandParameter = "Rs Robot",
                Style = Application.Current.Resources["Dialog_button"] as Style,

                Tag = Button_icons_path + "\\RS icon top view.png"
            };

            var rc_robot_btn = new Button()
            {
                Content = "Rc Robot",
                Command = CustomDialogViewModel.Instance.Custom_content_handler_command,
                CommandParameter = "Rc Robot",
                Style = Application.Current.Resources["Dialog_button"] as Style,

                Tag = Button_icons_path + "\\RC icon top view.png"
            };

            var rx_robot_btn = new Button()
            {
                Content = "Rx Robot",
                Command = CustomDialogViewModel.Instance.Custom_content_handler_command,
                CommandParameter = "Rx Robot",
                Style = Application.Current.Resources["Dialog_button"] as Style,
                Tag = Button_icons_path + "\\RX icon top view.png"
            };

            content.Children.Add(rs_robot_btn);
            content.Children.Add(rc_robot_btn);
            content.Children.Add(rx_robot_btn);

            if (await Open_message_dialog(GuiVariables.DialogType.Custom, "Burning new software version", "Select a Robot", null, null,
                                          GlobalVariables.DialogsUserButton.None, GlobalVariables.DialogsUserButton.Cancel,15,15, null, false, content)
                                                == GlobalVariables.DialogsUserButton.Cancel)
            {
                return selected_robot;
            }

            // Any value not listed leaves None, which stops the burn.
            switch (CustomDialogViewModel.Instance.Custom_content_selected_item)
            {
                case "Rs Robot":
                    selected_robot = GlobalVariables.RobotType.RS;
                    break;
                case "Rc Robot":
                    selected_robot = GlobalVariables.RobotType.RC;
                    break;
                case "Rx Robot":
                    selected_robot = GlobalVariables.RobotType.RX;
                    break;
            }

            return selected_robot;
        }
        /// <summary>
        /// Uses the connected robot's port if there is one; otherwise it offers the port list
        /// without "Auto". With exactly one real port it returns that port at once, with no dialog
        /// and no Set_robot_params call. Cancel gives "", which stops the burn.
        /// </summary>
        private async Task<string> Get_burning_selected_port()
        {
            if (await Check_robot_connected(false))
                return Selected_port;

            List<string> ports = new List<string>(Ports_name);
            ports.Remove("Auto");

            // Example: Ports_name of "Auto" and "COM3" leaves only "COM3", which is returned.
            if (ports.Count == 1)
                return ports[0];

            if (await Open_message_dialog(GuiVariables.DialogType.Selection, "Burning new software version", "Select Com Port", null, null,
                                          GlobalVariables.DialogsUserButton.None, GlobalVariables.DialogsUserButton.Cancel,15,15, null, false,null, ports)
                                                == GlobalVariables.DialogsUserButton.Cancel)
            {
                return "";
            }

            Manager.Set_robot_params(Burning_robot_type, CustomDialogViewModel.Instance.Custom_content_selected_item);
            return CustomDialogViewModel.Instance.Custom_content_selected_item;
        }
        /// <summary>
        /// Offers the ESBs of Burning_robot_type from Esb_list. Returns null for a connected robot,
        /// "" on Cancel, and otherwise the chosen ESB text.
        /// </summary>
        private async Task<string> Get_burning_selected_esb()
        {
            if (await Check_robot_connected(false))
                return null;

            // Find returns null when no entry matches. The constructor adds an entry for every
            // type except None.
            List<string> esbs = Esb_list.Find(esb => esb.Robot_name == Burning_robot_type.ToString()).Esb_list;

            if (await Open_message_dialog(GuiVariables.DialogType.Selection, "Burning new software version", "Select Robot ESB", null, null,
                                          GlobalVariables.DialogsUserButton.None, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                          null, false, null, esbs) == GlobalVariables.DialogsUserButton.Cancel)
            {
                return "";
            }

            return CustomDialogViewModel.Instance.Custom_content_selected_item;
        }
        private async Task<string> Get_burning_selected_baud_rate()
        {
            if (await Open_message_dialog(GuiVariables.DialogType.Selection, "Burning new software version", "Select Baud Rate", null, null,
                                          GlobalVariables.DialogsUserButton.None, GlobalVariables.DialogsUserButton.Cancel, 15, 15,
                                          null, false, null, Baud_rates) == GlobalVariables.DialogsUserButton.Cancel)
            {
                Manager.Robot_enable_periodic_communication(true, 0);
                return "";
            }

            return CustomDialogViewModel.Instance.Custom_content_selected_item;
        }
        private bool Vlidate_robot_serial_number(string serial_number)
        {
            return true;
        }
        #endregion
    }
}
