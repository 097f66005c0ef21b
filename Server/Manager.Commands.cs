using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Server.Events;
using Server.RobotAPI;
using Server.Serial_Connection;
using static Server.GlobalVariables;

namespace Server
{
    /// <summary>
    /// The robot's commands, its EEPROM and the saved settings files: the Extra functions, Robot
    /// defaults, Mow and buttons screens.
    /// </summary>
    public static partial class Manager
    {
        #region Fields
        private static readonly object Eeprom_lock = new object();

        /// <summary>
        /// The robot's EEPROM as last read or written: index to {value, default}, and id to string.
        /// The screens read it back at once, without waiting on the robot.
        /// </summary>
        private static readonly Dictionary<int, long[]> Eeprom_params = new Dictionary<int, long[]>();
        private static readonly Dictionary<int, string> Eeprom_strings = new Dictionary<int, string>();

        private static string Settings_folder { get { return Path.Combine(Data_folder, "Settings"); } }

        /// <summary>
        /// The inputs a message sent by name carries, in this order in its payload.
        /// </summary>
        [Flags]
        private enum ApiMessageInputs { None = 0, Bitmap = 1, Id = 2, Params = 4 }

        /// <summary>
        /// The inputs of each message as the Extra functions screen asks them for it
        /// (Api_messages_listbox_select); a message not listed takes none and goes with an empty
        /// payload, so a bare Telemetry asks for one answer and leaves the stream as it is.
        /// </summary>
        private static readonly Dictionary<ApiMessageId, ApiMessageInputs> Api_message_inputs = new Dictionary<ApiMessageId, ApiMessageInputs>
        {
            [ApiMessageId.Bit] = ApiMessageInputs.Params,
            [ApiMessageId.Factory_default] = ApiMessageInputs.Params,
            [ApiMessageId.Fake_button_press] = ApiMessageInputs.Params,
            [ApiMessageId.Mow_motor] = ApiMessageInputs.Params,
            [ApiMessageId.drive_motor] = ApiMessageInputs.Params,
            [ApiMessageId.Eeprom_param_get] = ApiMessageInputs.Bitmap | ApiMessageInputs.Id,
            [ApiMessageId.Eeprom_string_get] = ApiMessageInputs.Bitmap | ApiMessageInputs.Id,
            [ApiMessageId.Eeprom_param_set] = ApiMessageInputs.Bitmap | ApiMessageInputs.Id | ApiMessageInputs.Params,
            [ApiMessageId.eeprom_string_set] = ApiMessageInputs.Bitmap | ApiMessageInputs.Id | ApiMessageInputs.Params,
            [ApiMessageId.Miscellaneous] = ApiMessageInputs.Id | ApiMessageInputs.Params
        };
        #endregion

        #region Commands
        /// <summary>
        /// The arguments go to the robot as they are; their meaning is the firmware's.
        /// </summary>
        public static void Robot_reset(bool flag_1, bool flag_2, int delay_ms)
        {
            Send_message(ApiMessageId.Reset, Protocol.Payload(w => { w.Write(flag_1); w.Write(flag_2); w.Write(delay_ms); }));
        }

        public static void Final_test_enable()
        {
            Send_message(ApiMessageId.Final_test_enable, new byte[0]);
        }

        /// <summary>
        /// All zero stops the wheels.
        /// </summary>
        public static void Robot_drive_motors_enable(byte direction_left, byte direction_right, byte pwm_left, byte pwm_right)
        {
            Send_message(ApiMessageId.drive_motor, new[] { direction_left, direction_right, pwm_left, pwm_right });
        }

        /// <summary>
        /// The first value is 32000 to start and 0 to stop; it goes to the robot as it is.
        /// </summary>
        public static void Robot_mow_motors_enable(int mow_value, byte pwm_left, byte pwm_right, byte direction_left, byte direction_right)
        {
            Send_message(ApiMessageId.Mow_motor, Protocol.Payload(w => { w.Write(mow_value); w.Write(pwm_left); w.Write(pwm_right); w.Write(direction_left); w.Write(direction_right); }));
        }

        /// <summary>
        /// The slider gives a double; the robot takes a whole power value.
        /// </summary>
        public static void Robot_set_mow_pwm(double pwm)
        {
            Send_message(ApiMessageId.Mow_pwm, Protocol.Payload(w => w.Write((int)Math.Round(pwm))));
        }

        /// <summary>
        /// The button is a ConnectedRobotButtons value; the press shows in the telemetry's robot_buttons.
        /// </summary>
        public static void Robot_fake_button_press(byte button)
        {
            Send_message(ApiMessageId.Fake_button_press, new[] { button });
        }

        /// <summary>
        /// The screen picks the command by its name from Get_robot_miscellaneous_names; with none
        /// picked, nothing is sent.
        /// </summary>
        public static void Robot_miscellaneous(string misc_name, List<byte> misc_params)
        {
            try
            {
                Robot_api_message(ApiMessageId.Miscellaneous.ToString(), misc_params.ConvertAll(p => (uint)p), (int)Enum.Parse(typeof(MiscellaneousCommand), misc_name), 0);
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Robot_miscellaneous");
            }
        }

        /// <summary>
        /// Sends a message picked by name with the inputs the screen asks for it (Api_payload).
        /// Returns the frame sent, for the screen to show.
        /// </summary>
        public static byte[] Robot_api_message(string message_name, List<uint> message_params, int param_id, byte bitmap)
        {
            try
            {
                ApiMessageId message_id = (ApiMessageId)Enum.Parse(typeof(ApiMessageId), message_name);
                byte[] payload = Api_payload(message_id, bitmap, param_id, message_params);
                Send_message(message_id, payload);
                return Protocol.Build_frame(message_id, payload);
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Robot_api_message");
                return new byte[0];
            }
        }

        /// <summary>
        /// Sets the robot's clock to the PC's, as the telemetry reports it: days since 2000-01-01
        /// and seconds of the day.
        /// </summary>
        public static void Set_robot_date_time()
        {
            DateTime now = DateTime.Now;
            Send_message(ApiMessageId.Date_time, Protocol.Payload(w => { w.Write((int)(now.Date - new DateTime(2000, 1, 1)).TotalDays); w.Write((int)now.TimeOfDay.TotalSeconds); }));
        }

        public static bool Robot_set_gsm_enable_flag(bool enable)
        {
            return Write_eeprom_param((int)EepromParameterId.API_EEPROM_PARAM_ID_ENABLE_GSM, enable ? 1u : 0u, 1000);
        }

        /// <summary>
        /// Raises FactoryDefaultEvent whatever happens, since the Robot defaults screen waits for it.
        /// The robot's EEPROM changes, so the cache is dropped and read again on demand. Both flags
        /// are true at both call sites and their meaning is not known, so they are not used.
        /// </summary>
        public static void Robot_factory_default(FactoryDefaultType type, bool flag_1, int timeout_ms, bool flag_2)
        {
            bool success = false;
            try
            {
                byte[] answer = Send_request(ApiMessageId.Factory_default, new[] { (byte)type }, timeout_ms);
                success = answer != null && answer.Length > 0 && answer[0] == 1;
                if (success)
                    Clear_eeprom_cache();
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Robot_factory_default");
            }
            finally
            {
                Publisher.Instance.Publish_event(new FactoryDefaultEvent { Success = success, Message = type + (success ? " factory default done." : " factory default failed: the robot did not confirm it.") });
            }
        }
        #endregion

        #region EEPROM
        public static Dictionary<int, string> Get_robot_eeprom_param_names() { return Enum_names(typeof(EepromParameterId)); }
        public static Dictionary<int, string> Get_robot_eeprom_string_names() { return Enum_names(typeof(EepromStringId)); }
        public static Dictionary<int, string> Get_robot_api_messages_names() { return Enum_names(typeof(ApiMessageId)); }
        public static Dictionary<int, string> Get_robot_miscellaneous_names() { return Enum_names(typeof(MiscellaneousCommand)); }

        /// <summary>
        /// Reads every parameter and string into the cache. It runs as a dialog's action, so
        /// EepromParametersResponseEvent ends it on every path; a robot that stops answering ends
        /// the reading at once with All_params_returned false. get_settings_init marks the read made
        /// on connecting, which the remote screen tells apart from one it asked for.
        /// </summary>
        public static void Robot_enable_get_settings(bool get_settings_init = false)
        {
            bool all_returned = false;
            try
            {
                foreach (EepromParameterId id in Enum.GetValues(typeof(EepromParameterId)))
                {
                    long[] param = Request_eeprom_param(ApiMessageId.Eeprom_param_get, (int)id, 0);
                    if (param == null)
                        return;
                    Publisher.Instance.Publish_event(new EepromParameterResponseEvent { Param_name = id.ToString(), Param_value = param[0] });
                }
                ResponseInfoType strings = new ResponseInfoType();
                foreach (EepromStringId id in Enum.GetValues(typeof(EepromStringId)))
                {
                    string value = Request_eeprom_string(ApiMessageId.Eeprom_string_get, (int)id);
                    if (value == null)
                        return;
                    strings.api_parameters.Add(new ApiParameterType { parameter = (int)id, parameter_string = value });
                }
                // Response_info is indexed by message id; the strings sit in order of their id.
                Publisher.Instance.Publish_event(new EepromStringResponseEvent
                {
                    Eeprom_string_dictionary = Get_robot_eeprom_string_names().ToDictionary(p => p.Value, p => p.Key),
                    Response_info = Response_info_of(ApiMessageId.Eeprom_string_get, strings),
                    All_strings_returned = true
                });
                all_returned = true;
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Robot_enable_get_settings");
            }
            finally
            {
                Publisher.Instance.Publish_event(new EepromParametersResponseEvent { All_params_requested = true, All_params_returned = all_returned, Get_settings_init = get_settings_init });
            }
        }

        /// <summary>
        /// Answers from the cache; a parameter not read yet is asked of the robot. -1 when the
        /// robot does not hold it (values are unsigned, so -1 is never a value).
        /// </summary>
        public static long Get_robot_eeprom_parameter_value_by_index(short index, bool get_default)
        {
            long[] param = Cached(Eeprom_params, index) ?? Request_eeprom_param(ApiMessageId.Eeprom_param_get, index, 0);
            return param == null ? -1 : param[get_default ? 1 : 0];
        }

        /// <summary>
        /// Blocks until the robot confirms or the timeout passes, so the caller can read the value
        /// back at once. The flag is false at its one call site and its meaning is not known.
        /// </summary>
        public static void Set_robot_eeprom_param(int index, uint value, bool flag, int timeout_ms)
        {
            Write_eeprom_param(index, value, timeout_ms);
        }

        public static string Get_robot_eeprom_string_value_by_id(int id)
        {
            return Cached(Eeprom_strings, id) ?? Request_eeprom_string(ApiMessageId.Eeprom_string_get, id) ?? string.Empty;
        }

        public static bool Set_robot_eeprom_string(int id, string value)
        {
            return Request_eeprom_string(ApiMessageId.eeprom_string_set, id, value) == value;
        }

        /// <summary>
        /// The payload of a message sent by name, and of the EEPROM and miscellaneous requests: the
        /// bitmap byte, the int id and the uint values, each only if its Api_message_inputs has it.
        /// </summary>
        private static byte[] Api_payload(ApiMessageId message_id, byte bitmap, int id, IEnumerable<uint> values)
        {
            ApiMessageInputs inputs;
            Api_message_inputs.TryGetValue(message_id, out inputs);
            return Protocol.Payload(w =>
            {
                if (inputs.HasFlag(ApiMessageInputs.Bitmap))
                    w.Write(bitmap);
                if (inputs.HasFlag(ApiMessageInputs.Id))
                    w.Write(id);
                if (inputs.HasFlag(ApiMessageInputs.Params))
                    foreach (uint value in values)
                        w.Write(value);
            });
        }

        private static bool Write_eeprom_param(int index, uint value, int timeout_ms)
        {
            long[] param = Request_eeprom_param(ApiMessageId.Eeprom_param_set, index, value, timeout_ms);
            return param != null && param[0] == value;
        }

        /// <summary>
        /// The robot answers with the parameter as it now holds it: index, value, default; or
        /// with nothing when it holds no such parameter. Null when it does not answer. A get
        /// carries no value (Api_payload drops it); the bitmap is 0.
        /// </summary>
        private static long[] Request_eeprom_param(ApiMessageId message_id, int index, uint value, int timeout_ms = 1000)
        {
            return Cache_eeprom_param(Send_request(message_id, Api_payload(message_id, 0, index, new[] { value }), timeout_ms));
        }

        /// <summary>
        /// A string goes as the values of its set request, one character a value.
        /// </summary>
        private static string Request_eeprom_string(ApiMessageId message_id, int id, string value = "")
        {
            return Cache_eeprom_string(Send_request(message_id, Api_payload(message_id, 0, id, value.Select(c => (uint)c))));
        }

        /// <summary>
        /// Also the handler of the answers to requests sent by name from Robot_api_message, so the
        /// cache follows what those change.
        /// </summary>
        private static long[] Cache_eeprom_param(byte[] answer)
        {
            if (answer == null || answer.Length == 0)
                return null;
            using (BinaryReader reader = Protocol.Reader(answer))
            {
                int index = reader.ReadInt32();
                long[] param = { reader.ReadUInt32(), reader.ReadUInt32() };
                lock (Eeprom_lock)
                    Eeprom_params[index] = param;
                return param;
            }
        }

        private static string Cache_eeprom_string(byte[] answer)
        {
            if (answer == null || answer.Length == 0)
                return null;
            using (BinaryReader reader = Protocol.Reader(answer))
            {
                int id = reader.ReadInt32();
                string value = reader.ReadString();
                lock (Eeprom_lock)
                    Eeprom_strings[id] = value;
                return value;
            }
        }

        private static T Cached<T>(Dictionary<int, T> cache, int id) where T : class
        {
            lock (Eeprom_lock)
            {
                T value;
                cache.TryGetValue(id, out value);
                return value;
            }
        }

        /// <summary>
        /// Another robot (or none) has another EEPROM, so the cache is dropped when the robot changes.
        /// </summary>
        static partial void Register_command_handlers()
        {
            Add_message_handler(ApiMessageId.Eeprom_param_get, answer => Cache_eeprom_param(answer));
            Add_message_handler(ApiMessageId.Eeprom_param_set, answer => Cache_eeprom_param(answer));
            Add_message_handler(ApiMessageId.Eeprom_string_get, answer => Cache_eeprom_string(answer));
            Add_message_handler(ApiMessageId.eeprom_string_set, answer => Cache_eeprom_string(answer));
            Publisher.Instance.Raise_custom_event += (sender, e) =>
            {
                if (e is ConnectedRobotChangeEvent)
                    Clear_eeprom_cache();
            };
        }

        private static void Clear_eeprom_cache()
        {
            lock (Eeprom_lock)
            {
                Eeprom_params.Clear();
                Eeprom_strings.Clear();
            }
        }

        private static Dictionary<int, string> Enum_names(Type enum_type)
        {
            return Enum.GetValues(enum_type).Cast<object>().ToDictionary(v => Convert.ToInt32(v), v => v.ToString());
        }
        #endregion

        #region Settings files
        /// <summary>
        /// Saves every known parameter, from the cache or read now, to a new file named by the time.
        /// </summary>
        public static bool Save_robot_setting()
        {
            List<KeyValuePair<int, long>> values = new List<KeyValuePair<int, long>>();
            foreach (EepromParameterId id in Enum.GetValues(typeof(EepromParameterId)))
            {
                long value = Get_robot_eeprom_parameter_value_by_index((short)id, false);
                if (value < 0)
                    return false;
                values.Add(new KeyValuePair<int, long>((int)id, value));
            }
            return Write_eeprom_file(Settings_folder, values);
        }

        /// <summary>
        /// Dumps the cache as it is, asking the robot nothing; false when nothing was read yet.
        /// </summary>
        public static bool Save_robot_eeprom_to_file()
        {
            List<KeyValuePair<int, long>> values;
            lock (Eeprom_lock)
                values = Eeprom_params.Select(p => new KeyValuePair<int, long>(p.Key, p.Value[0])).ToList();
            return values.Count > 0 && Write_eeprom_file(Path.Combine(Data_folder, "Eeprom"), values);
        }

        /// <summary>
        /// File name to path, newest first. Both callers pass true; its meaning is not known.
        /// </summary>
        public static Dictionary<string, string> Get_robot_settings_List(bool flag)
        {
            Dictionary<string, string> files = new Dictionary<string, string>();
            if (Directory.Exists(Settings_folder))
            {
                foreach (string path in Directory.GetFiles(Settings_folder, "*.txt").OrderByDescending(p => p))
                    files[Path.GetFileNameWithoutExtension(path)] = path;
            }
            return files;
        }

        /// <summary>
        /// Writes a settings file to the robot; without a path, the last saved one. It runs as a
        /// dialog's action, so LoadSettingsResultEvent ends it on every path.
        /// </summary>
        public static void Load_robot_settings(string path = null)
        {
            bool success = false;
            try
            {
                foreach (string line in File.ReadAllLines(path ?? Get_robot_settings_List(true).Values.First()))
                {
                    string[] pair = line.Split('=');
                    if (!Write_eeprom_param((int)Enum.Parse(typeof(EepromParameterId), pair[0]), uint.Parse(pair[1]), 1000))
                        return;
                }
                success = true;
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Load_robot_settings");
            }
            finally
            {
                Publisher.Instance.Publish_event(new LoadSettingsResultEvent { Sucess = success });
            }
        }

        /// <summary>
        /// One NAME=value line a parameter; an index with no name is written as its number, which
        /// Load_robot_settings parses back as well.
        /// </summary>
        private static bool Write_eeprom_file(string folder, List<KeyValuePair<int, long>> values)
        {
            try
            {
                Directory.CreateDirectory(folder);
                File.WriteAllLines(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".txt"), values.Select(p => (EepromParameterId)p.Key + "=" + p.Value));
                return true;
            }
            catch (Exception ex)
            {
                Catch_exception(ex, "Write_eeprom_file");
                return false;
            }
        }
        #endregion
    }
}
