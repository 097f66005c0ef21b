// Stands in for the robot's test commands, its built-in tests (BIT, on the Aerix, LE and Axis) and its
// calibration flags. Each answer is read from the stand-in's telemetry, so a test that sets a
// telemetry value can make a step or a BIT fail. A calibration's flag is set when the program reports
// it passed (the program judges the readings), and a Hardware factory default clears them all.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Server;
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
            [1] = new[] { ("bumper_x_reading", 100.0), ("bumper_y_reading", 100.0), ("bumper_z_reading", 100.0) },
            [2] = new[] { ("front_wheel_dropoff_reading", 500.0), ("front_wheel_dropoff_state", 0.0), ("front_wheel_odometer_ticks", 0.0) },
            [3] = new[] { ("humidity_reading", 600.0), ("mainboard_temperature", 70.0), ("battery_temperature", 60.0) },
            [4] = new[] { ("ds_ir_detect_front", 0.0), ("ds_ir_detect_rear", 0.0), ("charge_source", 0.0) },
            [5] = new[] { ("wire_left_amplitude", 50.0), ("wire_right_amplitude", 50.0), ("Wire_state", 0.0) },
            [6] = new[] { ("robot_buttons", 0.0), ("handle_state", 0.0), ("handle_reading", 100.0) },
            [7] = new[] { ("charge_voltage", 1000.0), ("charge_current", 100.0), ("charge_pwm", 0.0) },
            [8] = new[] { ("battery_voltage", 30000.0), ("mainboard_temperature", 70.0), ("battery_temperature", 60.0) },
            [9] = new[] { ("bumper_state", 0.0), ("bumper_left_reading", 100.0), ("bumper_right_reading", 100.0) },
            [10] = new[] { ("lift_reading_front_left", 100.0), ("lift_reading_front_right", 100.0), ("lift_reading_rear", 100.0) },
            [11] = new[] { ("drive_left_current", 2000.0), ("drive_right_current", 2000.0), ("tilt_angle_horizontal", 5.0) }
        };

        /// <summary>
        /// The BITs each robot type has; it does not answer the others.
        /// </summary>
        private static readonly Dictionary<GlobalVariables.RobotType, int[]> robot_bits = new Dictionary<GlobalVariables.RobotType, int[]>
        {
            [GlobalVariables.RobotType.Aerix] = new[] { 1, 2, 3, 4, 5, 6 },
            [GlobalVariables.RobotType.LE] = new[] { 2, 3, 5, 6 },
            [GlobalVariables.RobotType.Axis] = new[] { 7, 8, 9, 10, 11 }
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
            int bit_id = reader.ReadInt32();
            if (!robot_bits.TryGetValue(Robot_type, out int[] own_bits) || !own_bits.Contains(bit_id))
            {
                return null;
            }
            (string reading, double max)[] checks = bits[bit_id];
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
