// Stands in for the robot's test commands, its built-in tests (BIT) and its calibration flags. Each
// answer is read from the stand-in's telemetry, so a test that sets a telemetry value can make a
// step or a BIT fail. A calibration's flag is set when the program reports it passed (the program
// judges the readings), and a Hardware factory default clears them all.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Server.RobotAPI;
using Server.Serial_Connection;

namespace Robot
{
    public partial class RobotStandIn
    {
        #region Variables
        /// <summary>
        /// The telemetry value that each test-command code measures.
        /// </summary>
        private static readonly Dictionary<int, string> test_readings = new Dictionary<int, string>
        {
            [1] = "battery_voltage", [2] = "drive_left_current", [3] = "drive_right_current", [4] = "accelerometer_x_reading", [5] = "accelerometer_y_reading"
        };

        /// <summary>
        /// Each BIT by id: the telemetry values it checks and the default of the input that is
        /// each one's largest size; failure bit i is value i too large.
        /// </summary>
        private static readonly Dictionary<int, (string reading, double max)[]> bits = new Dictionary<int, (string, double)[]>
        {
            [1] = new[] { ("drive_left_current", 2000.0), ("drive_right_current", 2000.0) },
            [2] = new[] { ("accelerometer_x_reading", 100.0), ("accelerometer_y_reading", 100.0) }
        };

        /// <summary>
        /// The calibration flags it reports: bit i is the calibration whose Indication_id is i.
        /// </summary>
        public int Calibration_flags { get; set; } = 1;
        #endregion

        partial void Register_tests()
        {
            // What the wheels draw while a test turns them.
            Telemetry["drive_left_current"] = Telemetry["drive_right_current"] = 600;
            Handlers[ApiMessageId.Test_command] = request => Protocol.Payload(w => w.Write(Telemetry[test_readings[BitConverter.ToInt32(request, 0)]]));
            // Empty: the flags; an int: the Indication_id of a calibration that passed.
            Handlers[ApiMessageId.Calibration_state] = request =>
            {
                if (request.Length > 0)
                {
                    Calibration_flags |= 1 << BitConverter.ToInt32(request, 0);
                }
                return Protocol.Payload(w => w.Write(Calibration_flags));
            };
            Handlers[ApiMessageId.Bit] = Bit_test_request;
        }

        private byte[] Bit_test_request(byte[] request)
        {
            BinaryReader reader = Protocol.Reader(request);
            BitCommand command = (BitCommand)reader.ReadByte();
            (string reading, double max)[] checks = bits[reader.ReadInt32()];
            double[] max = checks.Select(check => check.max).ToArray();
            if (command == BitCommand.Get_inputs)
            {
                return Protocol.Payload(w =>
                {
                    w.Write(checks.Length);
                    foreach ((string reading, double max) check in checks)
                    {
                        w.Write("Max " + check.reading);
                        w.Write(check.max);
                    }
                });
            }
            reader.ReadInt32();     // repeats: each run reads the same telemetry
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                max[reader.ReadInt32()] = reader.ReadDouble();
            }
            int failure = Enumerable.Range(0, checks.Length).Where(i => Math.Abs(Telemetry[checks[i].reading]) > max[i]).Sum(i => 1 << i);
            return Protocol.Payload(w =>
            {
                w.Write(failure);
                w.Write(checks.Length);
                foreach ((string reading, double max) check in checks)
                {
                    w.Write(check.reading);
                    w.Write((double)Telemetry[check.reading]);
                }
            });
        }
    }
}
