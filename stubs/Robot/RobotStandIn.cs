// Stands in for the robot (a device): answers the program's frames on a serial port from its own
// state, streams telemetry, debug lines and analog data when asked.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Server;
using Server.RobotAPI;
using Server.Serial_Connection;

namespace Robot
{
    public partial class RobotStandIn
    {
        #region Variables
        private readonly string port_name;
        private SerialPort port;
        private volatile bool running;
        private readonly List<Thread> threads = new List<Thread>();
        private volatile int telemetry_interval_ms;
        private volatile bool debug_enabled;
        private volatile bool analog_enabled;
        #endregion

        #region Properties
        public GlobalVariables.RobotType Robot_type { get; set; }
        public int Robot_configuration { get; set; } = 3;
        public int Software_release_id { get; set; } = 60100;
        public int Software_test_id { get; set; }
        public int Api_version_id { get; set; } = 1;
        public string Serial_number { get; set; } = "SN0000001";
        /// <summary>
        /// False: the robot is silent (no answers, no streams), as a robot that was switched off.
        /// </summary>
        public bool Answering { get; set; } = true;
        /// <summary>
        /// The robot's telemetry by TelemetryIndex name; every name is present, so other threads only change values.
        /// </summary>
        public Dictionary<string, long> Telemetry { get; } = Enum.GetNames(typeof(TelemetryIndex)).ToDictionary(name => name, name => 0L);
        /// <summary>
        /// Request payload -> answer payload (null: no answer).
        /// </summary>
        protected Dictionary<ApiMessageId, Func<byte[], byte[]>> Handlers { get; } = new Dictionary<ApiMessageId, Func<byte[], byte[]>>();
        #endregion

        #region Constructor
        public RobotStandIn(string port_name, GlobalVariables.RobotType robot_type)
        {
            this.port_name = port_name;
            Robot_type = robot_type;
            Telemetry["model_id"] = (int)robot_type;
            Telemetry["battery_voltage"] = 25200;
            Telemetry["charge_voltage"] = 300;
            Telemetry["battery_capacity_max"] = 5000;
            Telemetry["battery_capacity"] = 4000;
            Handlers[ApiMessageId.Robot_configuration] = request => Protocol.Payload(writer =>
            {
                writer.Write((int)Robot_type);
                writer.Write(Robot_configuration);
                writer.Write(Software_release_id);
                writer.Write(Software_test_id);
                writer.Write(Api_version_id);
                writer.Write(Serial_number);
            });
            // Empty: one telemetry answer; an int: the stream interval in ms (0 stops it), no answer.
            Handlers[ApiMessageId.Telemetry] = request =>
            {
                if (request.Length == 0)
                {
                    return Telemetry_payload();
                }
                telemetry_interval_ms = Protocol.Reader(request).ReadInt32();
                return null;
            };
            Handlers[ApiMessageId.Debug_print] = request => { debug_enabled = Protocol.Reader(request).ReadBoolean(); return null; };
            // Empty: one analog-data answer; a bool: the stream on or off, no answer.
            Handlers[ApiMessageId.A2d] = request =>
            {
                if (request.Length == 0)
                {
                    return Analog_payload();
                }
                analog_enabled = Protocol.Reader(request).ReadBoolean();
                return null;
            };
            Register_commands();
            Register_tests();
            Register_logs();
            Register_updates();
        }

        partial void Register_commands();
        partial void Register_tests();
        partial void Register_logs();
        partial void Register_updates();
        #endregion

        #region Methods
        public void Start()
        {
            port = new SerialPort(port_name, 115200) { ReadTimeout = 200 };
            port.Open();
            running = true;
            foreach (ThreadStart work in new ThreadStart[] { Read_frames, Stream })
            {
                Thread thread = new Thread(work) { IsBackground = true };
                threads.Add(thread);
                thread.Start();
            }
        }

        public void Stop()
        {
            running = false;
            threads.ForEach(thread => thread.Join(2000));
            threads.Clear();
            port?.Close();
        }

        /// <summary>
        /// Sends a frame of its own (or an answer).
        /// </summary>
        public void Send(ApiMessageId id, byte[] payload)
        {
            byte[] frame = Protocol.Build_frame(id, payload);
            lock (threads)
            {
                try
                {
                    port.Write(frame, 0, frame.Length);
                }
                catch (Exception)
                {
                    // The port is closed or the line is gone: a device's frame is then lost.
                }
            }
        }

        private void Read_frames()
        {
            Protocol.Read_frames(port, () => running, frame =>
            {
                if (Answering && Handlers.TryGetValue(frame.Key, out Func<byte[], byte[]> handler))
                {
                    try
                    {
                        byte[] answer = handler(frame.Value);
                        if (answer != null)
                        {
                            Send(frame.Key, answer);
                        }
                    }
                    catch (Exception ex) when (ex is System.IO.EndOfStreamException || ex is IndexOutOfRangeException || ex is ArgumentException)
                    {
                        // A frame too short for its message (an empty one too) is ignored, as the device does.
                    }
                }
            });
        }

        /// <summary>
        /// Telemetry: int count, then the values as longs in TelemetryIndex order. The clock runs and
        /// the battery drains, or fills while the charger's voltage is up.
        /// </summary>
        private byte[] Telemetry_payload()
        {
            DateTime now = DateTime.Now + Clock_offset;
            Telemetry["get_robot_current_date"] = (long)(now.Date - new DateTime(2000, 1, 1)).TotalDays;
            Telemetry["get_robot_current_rtc_time"] = (long)now.TimeOfDay.TotalSeconds;
            Telemetry["battery_voltage"] += Telemetry["charge_voltage"] > 10000 ? 1 : -1;
            string[] names = Enum.GetNames(typeof(TelemetryIndex));
            return Protocol.Payload(writer =>
            {
                writer.Write(names.Length);
                foreach (string name in names)
                {
                    writer.Write(Telemetry[name]);
                }
            });
        }

        /// <summary>
        /// Analog data: int count, then the values as ints.
        /// </summary>
        private byte[] Analog_payload()
        {
            return Protocol.Payload(writer =>
            {
                writer.Write(2);
                writer.Write((int)Telemetry["battery_voltage"]);
                writer.Write((int)Telemetry["charge_voltage"]);
            });
        }

        /// <summary>
        /// Sends the streams that are on: telemetry at its interval, a debug line and analog data every 500 ms.
        /// </summary>
        private void Stream()
        {
            DateTime next_telemetry = DateTime.Now, next_line = DateTime.Now;
            for (int line = 0; running; Thread.Sleep(20))
            {
                DateTime now = DateTime.Now;
                if (!Answering)
                {
                    continue;
                }
                if (telemetry_interval_ms > 0 && now >= next_telemetry)
                {
                    next_telemetry = now.AddMilliseconds(telemetry_interval_ms);
                    Send(ApiMessageId.Telemetry, Telemetry_payload());
                }
                if (now >= next_line)
                {
                    next_line = now.AddMilliseconds(500);
                    line++;
                    if (debug_enabled)
                    {
                        Send(ApiMessageId.Debug_print, Protocol.Payload(writer => writer.Write("Debug " + line + ": battery " + Telemetry["battery_voltage"] + " mV")));
                    }
                    if (analog_enabled)
                    {
                        Send(ApiMessageId.A2d, Analog_payload());
                    }
                }
            }
        }
        #endregion
    }
}
