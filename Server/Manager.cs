using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Server.Events;
using Server.RobotAPI;
using Server.Serial_Connection;

namespace Server
{
    /// <summary>
    /// Who the connected robot is, as its Robot_configuration answer tells.
    /// </summary>
    public class RobotInfo
    {
        public GlobalVariables.RobotType Robot_type;
        public int Robot_configuration;
        public int Software_release_id;
        public int Software_test_id;
        public int Api_version_id;
        public string Serial_number;
    }

    /// <summary>
    /// The library's one entry point for the screens: the robot link, its commands and the
    /// servers. Each part of it stands in a file of its own; this one holds the serial link,
    /// the settings, the log file and the telemetry.
    /// </summary>
    public static partial class Manager
    {
        private static readonly object lockObj = new object();

        /// <summary>
        /// A Send_request waiting for the robot's answer with the same message id.
        /// </summary>
        private class Pending_request
        {
            public ApiMessageId Id;
            public byte[] Answer;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        #region Variables
        public static int main_thread_id;
        public static AutoResetEvent Close_app_auto_reset_event = new AutoResetEvent(false);
        internal static List<GlobalVariables.TestType> Tests_table;
        internal static List<GlobalVariables.SoftwareVersionType> Software_versions;
        /// <summary>
        /// The robot type and port the user chose for burning a robot that is not connected.
        /// </summary>
        internal static GlobalVariables.RobotType Burning_robot_type;
        internal static string Burning_port_name;

        private static Dictionary<string, string> settings;
        private static SerialPort serial_port;
        private static ManualResetEvent link_closing;
        private static readonly List<Thread> link_threads = new List<Thread>();
        private static BlockingCollection<KeyValuePair<ApiMessageId, byte[]>> incoming_frames;
        private static readonly List<Pending_request> pending_requests = new List<Pending_request>();
        private static readonly Dictionary<ApiMessageId, List<Action<byte[]>>> message_handlers = new Dictionary<ApiMessageId, List<Action<byte[]>>>();
        private static volatile RobotInfo robot_info;
        private static volatile bool periodic_communication = true;
        private static int check_connection_interval_ms;
        private static int telemetry_interval_ms;
        private static long[] telemetry_values = new long[0];
        private static readonly Dictionary<string, int> telemetry_data_dictionary =
            Enum.GetValues(typeof(TelemetryIndex)).Cast<TelemetryIndex>().ToDictionary(index => index.ToString(), index => (int)index);
        #endregion

        #region Properties
        public static GlobalVariables.UserType User_type { get; set; }
        internal static GlobalVariables.RobotType Connected_robot_type { get; private set; }
        public static bool Debug_auto_start_enable => Get_setting("Debug_auto_start") == "true";

        /// <summary>
        /// Data/Settings.txt beside the program, loaded at first use; tests override values here.
        /// </summary>
        internal static Dictionary<string, string> Settings
        {
            get
            {
                if (settings == null)
                {
                    lock (lockObj)
                    {
                        if (settings == null)
                        {
                            settings = File.ReadAllLines(Shipped_file("Settings.txt"))
                                .Where(line => line.Contains("=") && !line.StartsWith("#"))
                                .ToDictionary(line => line.Substring(0, line.IndexOf('=')).Trim(), line => line.Substring(line.IndexOf('=') + 1).Trim());
                        }
                    }
                }
                return settings;
            }
        }

        /// <summary>
        /// Where saved settings, dumps and logs go: the Data_folder setting, under the program's folder when relative.
        /// </summary>
        internal static string Data_folder
        {
            get
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Get_setting("Data_folder"));
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        private static int Robot_timeout_ms => int.Parse(Get_setting("Robot_timeout_ms"));
        #endregion

        #region Constructor
        static Manager()
        {
            main_thread_id = Thread.CurrentThread.ManagedThreadId;
            Add_message_handler(ApiMessageId.Telemetry, Handle_telemetry);
            Add_message_handler(ApiMessageId.Debug_print, payload => Add_history_line(Protocol.Reader(payload).ReadString()));
            Add_message_handler(ApiMessageId.A2d, Handle_analog_data);
            Register_command_handlers();
        }

        static partial void Register_command_handlers();
        /// <summary>
        /// Fill Tests_table and Software_versions, before ServerPropertiesEvent carries them.
        /// </summary>
        static partial void Load_tests_table();
        static partial void Load_software_versions();
        #endregion

        #region Settings, log file
        /// <summary>
        /// A data file shipped with the library, in Data beside the program.
        /// </summary>
        internal static string Shipped_file(string file_name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", file_name);
        }

        internal static string Get_setting(string key)
        {
            return Settings.TryGetValue(key, out string value) ? value : null;
        }

        public static bool Get_debug_mode()
        {
            return Get_setting("Debug_mode") == "true";
        }

        /// <summary>
        /// Logs a swallowed exception. It never throws: the Publisher and the dispatcher rely on it.
        /// </summary>
        public static void Catch_exception(Exception ex, string method_name = null, int line_number = 0, string message = null)
        {
            Add_line_to_log_file("Exception in " + method_name + ":" + line_number, message + " " + ex);
        }

        public static void Add_line_to_log_file(string title, string text)
        {
            try
            {
                lock (lockObj)
                {
                    File.AppendAllText(Path.Combine(Data_folder, "ADMT_Gui.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + title + ": " + text + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Serial link
        /// <summary>
        /// Opens the port the main window chose and starts the link threads. The keep-alive asks the
        /// robot who it is at once; its answer raises ConnectedRobotChangeEvent. False when the port cannot open.
        /// "Auto" tries each port in turn and keeps the first whose robot answers.
        /// </summary>
        public static bool Open_com_port(string port_name)
        {
            if (port_name == "Auto")
            {
                return SerialPort.GetPortNames().Any(port => Open_com_port(port) && Ask_identity() != null);
            }
            Close_com_port(false);
            try
            {
                SerialPort port = new SerialPort(port_name, int.Parse(Get_setting("Robot_baud_rate"))) { ReadTimeout = 200, WriteTimeout = 1000 };
                port.Open();
                serial_port = port;
            }
            catch (Exception ex)
            {
                Catch_exception(ex, nameof(Open_com_port), 0, port_name);
                return false;
            }
            link_closing = new ManualResetEvent(false);
            incoming_frames = new BlockingCollection<KeyValuePair<ApiMessageId, byte[]>>();
            Start_link_thread(() => Read_frames(serial_port, incoming_frames), "Robot reader");
            Start_link_thread(() => Handle_frames(incoming_frames), "Robot messages");
            Start_link_thread(() => Keep_alive(link_closing), "Robot keep-alive");
            return true;
        }

        /// <summary>
        /// Ends the link threads and closes the port; a connected robot is reported lost. At the
        /// program's exit (app_closing) it then sets Close_app_auto_reset_event.
        /// </summary>
        public static void Close_com_port(bool app_closing)
        {
            SerialPort port = serial_port;
            serial_port = null;
            if (port != null)
            {
                link_closing.Set();
                incoming_frames.CompleteAdding();
                lock (pending_requests)
                {
                    pending_requests.ForEach(request => request.Done.Set());
                }
                try
                {
                    port.Close();
                }
                catch (Exception ex)
                {
                    Catch_exception(ex, nameof(Close_com_port));
                }
                link_threads.ForEach(thread => thread.Join(2000));
                link_threads.Clear();
                Robot_lost();
            }
            if (app_closing)
            {
                Close_app_auto_reset_event.Set();
            }
        }

        private static void Start_link_thread(ThreadStart work, string name)
        {
            Thread thread = new Thread(work) { IsBackground = true, Name = name };
            link_threads.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Frames that answer a pending request go to it; the others are queued for the handlers, so a
        /// handler may itself send a request without blocking the reader.
        /// </summary>
        private static void Read_frames(SerialPort port, BlockingCollection<KeyValuePair<ApiMessageId, byte[]>> frames)
        {
            Protocol.Read_frames(port, () => serial_port == port, frame =>
            {
                Pending_request request;
                lock (pending_requests)
                {
                    request = pending_requests.Find(pending => pending.Id == frame.Key && !pending.Done.IsSet);
                    if (request != null)
                    {
                        request.Answer = frame.Value;
                        request.Done.Set();
                    }
                }
                if (request == null && !frames.IsAddingCompleted)
                {
                    frames.Add(frame);
                }
            });
        }

        private static void Handle_frames(BlockingCollection<KeyValuePair<ApiMessageId, byte[]>> frames)
        {
            foreach (KeyValuePair<ApiMessageId, byte[]> frame in frames.GetConsumingEnumerable())
            {
                List<Action<byte[]>> handlers;
                lock (message_handlers)
                {
                    handlers = message_handlers.TryGetValue(frame.Key, out handlers) ? handlers.ToList() : new List<Action<byte[]>>();
                }
                foreach (Action<byte[]> handler in handlers)
                {
                    try
                    {
                        handler(frame.Value);
                    }
                    catch (Exception ex)
                    {
                        Catch_exception(ex, nameof(Handle_frames), 0, frame.Key.ToString());
                    }
                }
            }
        }

        internal static void Add_message_handler(ApiMessageId id, Action<byte[]> handler)
        {
            lock (message_handlers)
            {
                if (!message_handlers.ContainsKey(id))
                {
                    message_handlers[id] = new List<Action<byte[]>>();
                }
                message_handlers[id].Add(handler);
            }
        }

        /// <summary>
        /// Sends a frame; false when there is no link.
        /// </summary>
        private static bool Write_frame(ApiMessageId id, byte[] payload)
        {
            byte[] frame = Protocol.Build_frame(id, payload);
            lock (link_threads)
            {
                try
                {
                    SerialPort port = serial_port;
                    if (port == null)
                    {
                        return false;
                    }
                    port.Write(frame, 0, frame.Length);
                    return true;
                }
                catch (Exception ex)
                {
                    Catch_exception(ex, nameof(Write_frame), 0, id.ToString());
                    return false;
                }
            }
        }

        internal static void Send_message(ApiMessageId id, byte[] payload)
        {
            Write_frame(id, payload);
        }

        /// <summary>
        /// Sends a frame and returns the payload of the robot's answer with the same id; null on timeout or no link.
        /// </summary>
        internal static byte[] Send_request(ApiMessageId id, byte[] payload, int timeout_ms = 1000)
        {
            Pending_request request = new Pending_request { Id = id };
            lock (pending_requests)
            {
                pending_requests.Add(request);
            }
            try
            {
                return Write_frame(id, payload) && request.Done.Wait(timeout_ms) ? request.Answer : null;
            }
            finally
            {
                lock (pending_requests)
                {
                    pending_requests.Remove(request);
                }
            }
        }

        /// <summary>
        /// Asks the robot who it is every check interval (a third of Robot_timeout_ms unless
        /// Robot_check_connection set one): a robot that answers is connected, one that stops answering is lost.
        /// </summary>
        private static void Keep_alive(ManualResetEvent closing)
        {
            do
            {
                if (!periodic_communication)
                {
                    continue;
                }
                RobotInfo info = Ask_identity();
                if (closing.WaitOne(0))
                {
                    break;
                }
                if (info != null && (robot_info == null || info.Robot_type != robot_info.Robot_type || info.Serial_number != robot_info.Serial_number))
                {
                    Robot_found(info);
                }
                else if (info == null && periodic_communication)
                {
                    Robot_lost();
                }
            }
            while (!closing.WaitOne(check_connection_interval_ms > 0 ? check_connection_interval_ms : Robot_timeout_ms / 3));
        }

        private static RobotInfo Ask_identity()
        {
            byte[] answer = Send_request(ApiMessageId.Robot_configuration, null, Robot_timeout_ms);
            if (answer == null)
            {
                return null;
            }
            BinaryReader reader = Protocol.Reader(answer);
            return new RobotInfo
            {
                Robot_type = (GlobalVariables.RobotType)reader.ReadInt32(),
                Robot_configuration = reader.ReadInt32(),
                Software_release_id = reader.ReadInt32(),
                Software_test_id = reader.ReadInt32(),
                Api_version_id = reader.ReadInt32(),
                Serial_number = reader.ReadString()
            };
        }

        /// <summary>
        /// Loads the tests and versions tables and hands them to the screens. The program calls it
        /// once at its start, so that a robot that is not connected can be burned from the
        /// versions table; each connect reloads them.
        /// </summary>
        public static void Load_server_properties()
        {
            Load_tests_table();
            Load_software_versions();
            Publisher.Instance.Publish_event(new ServerPropertiesEvent { Tests_type_table = Tests_table, Software_verions_table = Software_versions });
        }

        /// <summary>
        /// The tables come first and ConnectedRobotChangeEvent after them, so a screen that reacts to
        /// the robot change already holds the tables and configuration; the robot's settings are
        /// read last, for the screens that wait for them (operation log, serial numbers).
        /// </summary>
        private static void Robot_found(RobotInfo info)
        {
            robot_info = info;
            Connected_robot_type = info.Robot_type;
            Load_server_properties();
            if (telemetry_interval_ms > 0)
            {
                Robot_enable_telemetry(true, telemetry_interval_ms);
            }
            Publisher.Instance.Publish_event(new RobotConfigurationEvent { Robot_type = info.Robot_type, Robot_configuration = info.Robot_configuration });
            Publisher.Instance.Publish_event(new ConnectedRobotChangeEvent { Robot_type = info.Robot_type });
            Robot_enable_get_settings(true);
        }

        private static void Robot_lost()
        {
            if (robot_info != null)
            {
                robot_info = null;
                Connected_robot_type = GlobalVariables.RobotType.None;
                Publisher.Instance.Publish_event(new ConnectedRobotChangeEvent { Robot_type = GlobalVariables.RobotType.None });
            }
        }

        /// <summary>
        /// The program reaches the robot only through the serial port, whatever the device.
        /// </summary>
        public static GlobalVariables.ConnectionType Get_connection_type(GlobalVariables.DeviceType device)
        {
            return GlobalVariables.ConnectionType.SERIAL_PORT_CONNECTION;
        }

        public static IEnumerable<string> Get_Baud_rate_List()
        {
            return Get_setting("Baud_rates").Split(',').Select(rate => rate.Trim());
        }

        /// <summary>
        /// Keeps the robot type and port the user chose for burning a robot that is not connected.
        /// </summary>
        public static void Set_robot_params(GlobalVariables.RobotType robot_type, string port_name)
        {
            Burning_robot_type = robot_type;
            Burning_port_name = port_name;
        }

        /// <summary>
        /// Stops (burning, SD card) or resumes the keep-alive and the telemetry stream; while stopped
        /// a silent robot is not reported lost. The second argument is unused by every caller (always 0).
        /// </summary>
        public static void Robot_enable_periodic_communication(bool enable, int device)
        {
            periodic_communication = enable;
            if (telemetry_interval_ms > 0)
            {
                Send_message(ApiMessageId.Telemetry, Protocol.Payload(writer => writer.Write(enable ? telemetry_interval_ms : 0)));
            }
        }

        /// <summary>
        /// Turns the keep-alive on or off and sets how often it asks the robot.
        /// </summary>
        public static void Robot_check_connection(bool enable, int interval_ms)
        {
            check_connection_interval_ms = interval_ms;
            periodic_communication = enable;
        }

        /// <summary>
        /// The program starts no BLE bridge process (it links by serial port only), so there is none to kill.
        /// </summary>
        public static void Kill_ble_java_script_process()
        {
        }
        #endregion

        #region Robot info, telemetry, streams
        public static RobotInfo Get_robot_info()
        {
            return robot_info;
        }

        public static int Get_robot_configuration()
        {
            return robot_info?.Robot_configuration ?? 0;
        }

        /// <summary>
        /// The message's id, which is its position in Response_info; the same whatever the device.
        /// </summary>
        public static int Get_api_message_id(string name, GlobalVariables.DeviceType device = GlobalVariables.DeviceType.None)
        {
            return (int)Enum.Parse(typeof(ApiMessageId), name);
        }

        /// <summary>
        /// The value of a member of one of the API enums (namespace Server.RobotAPI), both found by name.
        /// </summary>
        public static int Get_index_of_enum_value(string enum_name, string member_name)
        {
            Type enum_type = typeof(ApiMessageId).Assembly.GetTypes().First(type => type.IsEnum && type.Namespace == typeof(ApiMessageId).Namespace && type.Name == enum_name);
            return Convert.ToInt32(Enum.Parse(enum_type, member_name));
        }

        /// <summary>
        /// Starts the robot's telemetry stream at interval_ms (-1: the Telemetry_interval_ms setting) or stops it.
        /// </summary>
        public static void Robot_enable_telemetry(bool enable, int interval_ms = -1)
        {
            telemetry_interval_ms = !enable ? 0 : interval_ms == -1 ? int.Parse(Get_setting("Telemetry_interval_ms")) : interval_ms;
            Send_message(ApiMessageId.Telemetry, Protocol.Payload(writer => writer.Write(telemetry_interval_ms)));
        }

        /// <summary>
        /// Asks for one telemetry message; its answer raises TelemetryResponseEvent as the stream does.
        /// </summary>
        public static void Get_robot_telemetry()
        {
            Send_message(ApiMessageId.Telemetry, null);
        }

        /// <summary>
        /// The last telemetry value at a TelemetryIndex position; 0 before any telemetry.
        /// </summary>
        public static long Get_robot_telemetry_by_index(int index)
        {
            long[] values = telemetry_values;
            return index < values.Length ? values[index] : 0;
        }

        /// <summary>
        /// Telemetry payload: int count, then count longs in TelemetryIndex order.
        /// </summary>
        private static void Handle_telemetry(byte[] payload)
        {
            BinaryReader reader = Protocol.Reader(payload);
            long[] values = new long[reader.ReadInt32()];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = reader.ReadInt64();
            }
            telemetry_values = values;
            GlobalVariables.ResponseInfoType telemetry = new GlobalVariables.ResponseInfoType();
            telemetry.api_parameters = values.Select(value => new GlobalVariables.ApiParameterType { parameter = value }).ToList();
            Publisher.Instance.Publish_event(new TelemetryResponseEvent { Response_info = Response_info_of(ApiMessageId.Telemetry, telemetry), Telemetry_data_dictionary = telemetry_data_dictionary });
        }

        /// <summary>
        /// A response list indexed by message id, where only the given message's entry holds values.
        /// </summary>
        internal static List<GlobalVariables.ResponseInfoType> Response_info_of(ApiMessageId message_id, GlobalVariables.ResponseInfoType info)
        {
            return Enum.GetValues(typeof(ApiMessageId)).Cast<ApiMessageId>().Select(id => id == message_id ? info : new GlobalVariables.ResponseInfoType()).ToList();
        }

        /// <summary>
        /// Analog data payload: int count, then count ints; shown as one history line.
        /// </summary>
        private static void Handle_analog_data(byte[] payload)
        {
            BinaryReader reader = Protocol.Reader(payload);
            int count = reader.ReadInt32();
            Add_history_line("A2d: " + string.Join(" ", Enumerable.Range(0, count).Select(i => reader.ReadInt32())));
        }

        private static void Add_history_line(string line)
        {
            Protocol.Instance.Add_history_line(line);
            Publisher.Instance.Publish_event(new RobotRX_DataAvailable());
        }

        public static void Robot_enable_analog_data(bool enable)
        {
            Send_message(ApiMessageId.A2d, Protocol.Payload(writer => writer.Write(enable)));
        }

        /// <summary>
        /// Turns the robot's debug lines (Debug_print frames) on or off; caller only names who asked.
        /// </summary>
        public static void Robot_debug_enable(bool enable, string caller = null)
        {
            Send_message(ApiMessageId.Debug_print, Protocol.Payload(writer => writer.Write(enable)));
        }

        /// <summary>
        /// The program has no BLE link (serial port only), so there is no BLE debug stream to turn on or off.
        /// </summary>
        public static void Enable_ble_debug(bool enable)
        {
        }
        #endregion
    }
}
