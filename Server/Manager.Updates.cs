using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Server.Events;
using Server.RobotAPI;
using Server.Serial_Connection;
using static Server.GlobalVariables;

namespace Server
{
    /// <summary>
    /// Firmware updates: the update server's version table, burning firmware into the robot over the
    /// serial port, the ROM CRC check, the robot's notifications, and the mainboard replacement that
    /// registers the robot's serial number with the serial-number database "Priority".
    /// </summary>
    public static partial class Manager
    {
        #region Variables
        /// <summary>Bytes of firmware a Firmware_block frame carries.</summary>
        private const int Firmware_block_size = 512;

        /// <summary>How often the first block, a CRC or an identity request is sent before the robot counts as silent.</summary>
        private const int Robot_wake_attempts = 10;

        private static readonly HttpClient http_client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        /// <summary>The release the last update check found: a burn without a file burns it.</summary>
        private static SoftwareVersionType update_version;

        /// <summary>The file last burned, which the ROM CRC check compares with what the robot holds.</summary>
        private static string burned_file;

        /// <summary>The connected robot's notifications, as the update server last gave them.</summary>
        internal static List<string> Robot_notifications = new List<string>();
        #endregion

        #region Methods
        #region Software versions
        /// <summary>
        /// The update server's table, as last read (empty when it could not be read).
        /// </summary>
        public static IEnumerable<SoftwareVersionType> Get_software_version_table()
        {
            return Software_versions ?? new List<SoftwareVersionType>();
        }

        static partial void Load_software_versions()
        {
            try
            {
                Software_versions = Read_software_versions();
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Load_software_versions");
            }
        }

        /// <summary>
        /// Reads versions.txt from the update server: "robot type;release id;test id;file name;ESBs"
        /// a line, the ESBs separated by commas and kept in lower case, as the screens look them up.
        /// </summary>
        private static List<SoftwareVersionType> Read_software_versions()
        {
            return Encoding.UTF8.GetString(Http_request(Get_setting("Update_server") + "versions.txt")).Split('\n')
                .Select(line => line.Trim()).Where(line => line != string.Empty && !line.StartsWith("#"))
                .Select(line => line.Split(';')).Select(fields => new SoftwareVersionType
                {
                    Robot_type = (int)Enum.Parse(typeof(RobotType), fields[0].Trim()),
                    Software_release_id = long.Parse(fields[1]),
                    Software_test_id = long.Parse(fields[2]),
                    File_name = fields[3].Trim(),
                    esb = fields[4].ToLower().Split(',').Select(esb => esb.Trim()).Where(esb => esb != string.Empty).ToList()
                }).ToList();
        }

        /// <summary>
        /// Asks the update server for the newest release of the given ESB (a burn without a robot),
        /// or else of the connected robot's type. The answer, SoftwareUpdatesEvent, is raised on a
        /// thread of its own: the caller waits for it in WaitOne on the UI thread.
        /// </summary>
        public static void Check_for_software_update(string esb = null)
        {
            new Thread(() => Publisher.Instance.Publish_event(Software_update_check(esb))) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Keeps the newest release found for a later burn. Without a robot the chosen ESB's newest
        /// release counts as an update; with one, only a release newer than the robot's does.
        /// </summary>
        private static SoftwareUpdatesEvent Software_update_check(string esb)
        {
            SoftwareUpdatesEvent result = new SoftwareUpdatesEvent { Version_name = string.Empty, Error_message = string.Empty };
            try
            {
                Software_versions = Read_software_versions();
                RobotType robot_type = Connected_robot_type;
                update_version = Software_versions.Where(version => esb != null ? version.esb.Contains(esb.ToLower()) : version.Robot_type == (int)robot_type)
                                                  .OrderBy(version => version.Software_release_id).ThenBy(version => version.Software_test_id).LastOrDefault();
                if (update_version == null)
                {
                    result.Check_Fail = true;
                    result.Error_message = "The update server has no software for " + (esb ?? robot_type.ToString());
                    return result;
                }
                result.Version_name = update_version.Software_release_id + "." + update_version.Software_test_id;
                // Asked afresh: a robot that has just been burned runs its new release before the keep-alive notices.
                RobotInfo robot = esb == null ? Ask_identity() ?? robot_info : null;
                result.Have_update = esb != null || robot == null || update_version.Software_release_id > robot.Software_release_id ||
                                     update_version.Software_release_id == robot.Software_release_id && update_version.Software_test_id > robot.Software_test_id;
            }
            catch (Exception ex)
            {
                result.Check_Fail = true;
                result.Error_message = ex.Message;
            }
            return result;
        }
        #endregion

        #region Burning
        /// <summary>
        /// Burns firmware into the robot: the release the last update check found when file_path is
        /// null, or else the given file. It returns at once (RX burns are started on the UI thread) and
        /// works on a thread of its own, which ends with BurningResponseEvent on every path. The screen
        /// stopped the periodic communication before burning; it goes on again once the burn ends.
        /// </summary>
        public static void Robot_burnning(RobotType robot_type, string baud_rate, string file_path, string port, bool verify)
        {
            new Thread(() =>
            {
                BurningResponseEvent result = Burn(robot_type, baud_rate, file_path, port, verify);
                Robot_enable_periodic_communication(true, 0);
                Publisher.Instance.Publish_event(result);
            }) { IsBackground = true }.Start();
        }

        private static BurningResponseEvent Burn(RobotType robot_type, string baud_rate, string file_path, string port, bool verify)
        {
            try
            {
                if (file_path == null)
                {
                    if (update_version == null)
                    {
                        return new BurningResponseEvent { Message = "No software version was found on the update server" };
                    }
                    Burn_progress(0, "Downloading " + update_version.File_name);
                    file_path = Path.Combine(Data_folder, "Firmware", update_version.File_name);
                    Directory.CreateDirectory(Path.GetDirectoryName(file_path));
                    File.WriteAllBytes(file_path, Http_request(Get_setting("Update_server") + update_version.File_name));
                }
                byte[] image = File.ReadAllBytes(file_path);
                burned_file = file_path;
                // "Auto" burns over the connected robot's link; without one it opens the port a robot answers on.
                if (serial_port?.PortName != port && !(port == "Auto" && robot_info != null) && !Open_com_port(port))
                {
                    return new BurningResponseEvent { Message = "The port " + port + " cannot be opened" };
                }
                SerialPort link = serial_port;
                int link_baud_rate = link.BaudRate;
                link.BaudRate = int.Parse(baud_rate);
                try
                {
                    return Send_firmware(robot_type, image, verify);
                }
                finally
                {
                    // The robot runs its new firmware at its usual speed.
                    link.BaudRate = link_baud_rate;
                }
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Robot_burnning");
                return new BurningResponseEvent { Message = ex.Message };
            }
        }

        /// <summary>
        /// Firmware_block request: int offset, int total length, int count, the bytes; the robot
        /// answers with the length of the image it holds so far.
        /// </summary>
        private static BurningResponseEvent Send_firmware(RobotType robot_type, byte[] image, bool verify)
        {
            int percent_shown = -1;
            for (int offset = 0; offset < image.Length; offset += Firmware_block_size)
            {
                int count = Math.Min(Firmware_block_size, image.Length - offset);
                byte[] block = Protocol.Payload(w => { w.Write(offset); w.Write(image.Length); w.Write(count); w.Write(image, offset, count); });
                byte[] answer = Send_request(ApiMessageId.Firmware_block, block, Robot_timeout_ms);
                // A robot not yet in its burning mode does not answer: the user is told how to put it there.
                for (int attempt = 1; answer == null && offset == 0 && attempt < Robot_wake_attempts; attempt++)
                {
                    if (attempt == 1)
                    {
                        Publisher.Instance.Publish_event(new UserMessageEvent
                        {
                            Header = "Burning new software version",
                            Message = robot_type == RobotType.RS ? "Press GO and Return for 5 seconds, until the LCD turns blank"
                                    : robot_type == RobotType.RC ? "Press OK and Stop for 5 seconds, until the LCD turns blank"
                                    : "The robot does not answer: check that it is on and its cable is connected"
                        });
                    }
                    answer = Send_request(ApiMessageId.Firmware_block, block, Robot_timeout_ms);
                }
                if (answer == null || Protocol.Reader(answer).ReadInt32() != offset + count)
                {
                    return new BurningResponseEvent { Message = $"The robot did not take the block at byte {offset} of {image.Length}" };
                }
                int percent = (int)(100L * (offset + count) / image.Length);
                if (percent != percent_shown)
                {
                    percent_shown = percent;
                    Burn_progress(percent, $"{offset + count} of {image.Length} bytes");
                }
            }
            string crc_error = verify ? Rom_crc_error(image, 1) : null;
            return new BurningResponseEvent { Success = crc_error == null, Message = crc_error ?? string.Empty };
        }

        private static void Burn_progress(double percent, string message)
        {
            Publisher.Instance.Publish_event(new UpdateProgressBarEvent { Status_bar_percent = percent, Proces_state = ProcesState.Processing, Message = message });
        }

        /// <summary>
        /// After a burn the robot starts its new firmware once the user presses its button. This waits
        /// until it answers again (asks once when wait is false); RobotResponseEvent follows either way.
        /// </summary>
        public static void Wait_for_robot_response(bool wait)
        {
            try
            {
                RobotInfo info = null;
                for (int attempt = 0; attempt < (wait ? Robot_wake_attempts : 1) && info == null; attempt++)
                {
                    info = Ask_identity();
                }
                // The robot is announced again: its software version changed.
                if (info != null)
                {
                    Robot_found(info);
                }
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Wait_for_robot_response");
            }
            Publisher.Instance.Publish_event(new RobotResponseEvent());
        }

        /// <summary>
        /// Compares the CRC of the firmware the robot holds with that of the file last burned
        /// (asking until the robot answers when wait is true), and raises RomCrcTestEvent.
        /// </summary>
        public static void Robot_check_rom_crc(bool wait)
        {
            string error;
            try
            {
                error = burned_file == null ? "No software was burned" : Rom_crc_error(File.ReadAllBytes(burned_file), wait ? Robot_wake_attempts : 1);
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Robot_check_rom_crc");
                error = ex.Message;
            }
            Publisher.Instance.Publish_event(new RomCrcTestEvent { Pass = error == null, Message = error ?? string.Empty });
        }

        /// <summary>
        /// Null when the robot's ROM CRC and length equal the image's; else what differs.
        /// </summary>
        private static string Rom_crc_error(byte[] image, int attempts)
        {
            byte[] answer = null;
            for (int attempt = 0; attempt < attempts && answer == null; attempt++)
            {
                answer = Send_request(ApiMessageId.rom_memory_test, null, Robot_timeout_ms);
            }
            if (answer == null)
            {
                return "The robot did not answer the ROM CRC request";
            }
            BinaryReader reader = Protocol.Reader(answer);
            uint robot_crc = reader.ReadUInt32(), file_crc = Protocol.Crc32(image);
            int robot_length = reader.ReadInt32();
            return robot_crc == file_crc && robot_length == image.Length ? null
                : $"The robot's ROM CRC {robot_crc:X8} ({robot_length} bytes) differs from the file's {file_crc:X8} ({image.Length} bytes)";
        }
        #endregion

        #region Mainboard replacement
        /// <summary>
        /// Whether the serial-number database answers.
        /// </summary>
        public static bool Check_priority_connection()
        {
            return Priority_request(string.Empty) != null;
        }

        /// <summary>
        /// Whether the serial-number database knows the serial.
        /// </summary>
        public static bool Check_robot_serial_vs_priority(string serial)
        {
            return Priority_request("serials/" + Uri.EscapeDataString(serial ?? string.Empty)) != null;
        }

        /// <summary>
        /// A new mainboard gets the robot's serial number: only on current software, and only once the
        /// serial-number database has taken the replacement. MainboardReplecementEvent follows on every path.
        /// </summary>
        public static void Robot_mainboard_replacement(string robot_serial_number)
        {
            MainboardReplecementEvent result = new MainboardReplecementEvent { Message = string.Empty };
            try
            {
                SoftwareUpdatesEvent check = Software_update_check(null);
                if (check.Check_Fail)
                {
                    result.Software_update_fail = true;
                    result.Message = check.Error_message;
                }
                else if (check.Have_update)
                {
                    result.Need_software_update = true;
                }
                else if (Priority_request("serials/" + Uri.EscapeDataString(robot_serial_number),
                                          $"Mainboard replaced {DateTime.Now:yyyy-MM-dd HH:mm}: robot {robot_serial_number}, type {Connected_robot_type}") == null)
                {
                    result.Message = "The serial-number database refused the robot serial number " + robot_serial_number;
                }
                else
                {
                    result.Message = !Set_robot_eeprom_string((int)EepromStringId.API_EEPROM_STRING_ID_ROBOT_SERIAL_NUMBER, robot_serial_number)
                        ? "The robot did not take the serial number " + robot_serial_number
                        : "The robot serial number " + robot_serial_number + " is written and registered";
                }
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Robot_mainboard_replacement");
                result.Message = ex.Message;
            }
            Publisher.Instance.Publish_event(result);
        }

        /// <summary>
        /// A request to the serial-number database (a POST when a record is given); null when it
        /// cannot be reached or refuses.
        /// </summary>
        private static byte[] Priority_request(string path, string record = null)
        {
            try
            {
                return Http_request(Get_setting("Priority_server") + path, record == null ? null : Encoding.UTF8.GetBytes(record));
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Priority_request", 0, path);
                return null;
            }
        }
        #endregion

        #region Notifications
        public static void Clear_notification()
        {
            Robot_notifications = new List<string>();
        }

        /// <summary>
        /// Reads the connected robot's notifications (notifications/TYPE.txt on the update server, one a line)
        /// and shows them, when there are any, as a UserMessageEvent.
        /// </summary>
        public static void Check_for_notifications()
        {
            try
            {
                Robot_notifications = Encoding.UTF8.GetString(Http_request(Get_setting("Update_server") + "notifications/" + Connected_robot_type + ".txt"))
                                              .Split('\n').Select(line => line.Trim()).Where(line => line != string.Empty).ToList();
                if (Robot_notifications.Count > 0)
                {
                    Publisher.Instance.Publish_event(new UserMessageEvent { Header = "Robot notifications", Message = string.Join(Environment.NewLine, Robot_notifications) });
                }
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Check_for_notifications");
            }
        }
        #endregion

        /// <summary>
        /// GETs a URL, or POSTs the body to it; throws unless the server answers with success.
        /// </summary>
        internal static byte[] Http_request(string url, byte[] body = null)
        {
            HttpResponseMessage response = (body == null ? http_client.GetAsync(url) : http_client.PostAsync(url, new ByteArrayContent(body))).GetAwaiter().GetResult();
            return response.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
        }
        #endregion
    }
}
