// Stands in for the robot's command handling and its EEPROM: motor, button and miscellaneous
// commands change the robot's state and its telemetry; the EEPROM keeps what is written until a
// factory default restores the factory values (an Unknown one is refused). Its clock keeps the
// date and time the program sets and runs on from them, as its telemetry reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Server.RobotAPI;
using Server.Serial_Connection;

namespace Robot
{
    public partial class RobotStandIn
    {
        #region State
        /// <summary>
        /// The factory values of the parameters: the robot holds these and only these.
        /// </summary>
        public static readonly Dictionary<EepromParameterId, uint> Eeprom_defaults = new Dictionary<EepromParameterId, uint>
        {
            { EepromParameterId.API_EEPROM_PARAM_ID_ENABLE_GSM, 1 },
            { EepromParameterId.API_EEPROM_PARAM_ID_ACTIVE_WIRE_SIGNAL_TYPE_ID, 0 },
            { EepromParameterId.API_EEPROM_PARAM_ID_MOW_HEIGHT, 40 },
            { EepromParameterId.API_EEPROM_PARAM_ID_MOW_MOTOR_PWM, 200 },
            { EepromParameterId.API_EEPROM_PARAM_ID_DRIVE_SPEED, 35 },
            { EepromParameterId.API_EEPROM_PARAM_ID_RAIN_SENSOR_ENABLE, 1 },
            { EepromParameterId.API_EEPROM_PARAM_ID_RAIN_DELAY_MINUTES, 120 },
            { EepromParameterId.API_EEPROM_PARAM_ID_BUMPER_SENSITIVITY, 5 },
            { EepromParameterId.API_EEPROM_PARAM_ID_LANGUAGE_ID, 0 }
        };

        public readonly Dictionary<int, uint> Eeprom_params = new Dictionary<int, uint>();

        /// <summary>
        /// Serial numbers and the board's name stay through a factory default.
        /// </summary>
        public readonly Dictionary<int, string> Eeprom_strings = new Dictionary<int, string>
        {
            { (int)EepromStringId.API_EEPROM_STRING_ID_ROBOT_SERIAL_NUMBER, "RB0000001" },
            { (int)EepromStringId.API_EEPROM_STRING_ID_MAINBOARD_SERIAL_NUMBER, "MB0000001" },
            { (int)EepromStringId.API_EEPROM_STRING_ID_MAINBOARD_VERSION_NAME, "MB-2" }
        };

        /// <summary>
        /// How far the robot's clock is from the PC's: it runs on from the time last set.
        /// </summary>
        public TimeSpan Clock_offset { get; set; }

        public bool Final_test_enabled { get; private set; }
        public FactoryDefaultType Last_factory_default { get; private set; }
        #endregion

        partial void Register_commands()
        {
            Restore_eeprom_defaults();
            Handlers[ApiMessageId.Eeprom_param_get] = payload => Eeprom_param(payload, false);
            Handlers[ApiMessageId.Eeprom_param_set] = payload => Eeprom_param(payload, true);
            Handlers[ApiMessageId.Eeprom_string_get] = payload => Eeprom_string(payload, false);
            Handlers[ApiMessageId.eeprom_string_set] = payload => Eeprom_string(payload, true);
            // Answer 1 when done; an Unknown type is refused (0). A Hardware default clears the calibrations.
            Handlers[ApiMessageId.Factory_default] = payload =>
            {
                if ((FactoryDefaultType)payload[0] == FactoryDefaultType.Unknown)
                    return new byte[] { 0 };
                Last_factory_default = (FactoryDefaultType)payload[0];
                Restore_eeprom_defaults();
                if (Last_factory_default == FactoryDefaultType.Hardware)
                    Calibration_flags = 0;
                return new byte[] { 1 };
            };
            Handlers[ApiMessageId.Reset] = payload => { Stop_motors(); return null; };
            Handlers[ApiMessageId.Final_test_enable] = payload => { Final_test_enabled = true; return null; };
            Handlers[ApiMessageId.drive_motor] = payload =>
            {
                Set_telemetry("drive_left_direction", payload[0], "drive_right_direction", payload[1], "drive_left_pwm", payload[2], "drive_right_pwm", payload[3]);
                return null;
            };
            Handlers[ApiMessageId.Mow_motor] = payload =>
            {
                Set_telemetry("mow_left_pwm", payload[4], "mow_right_pwm", payload[5], "mow_left_direction", payload[6], "mow_right_direction", payload[7]);
                return null;
            };
            Handlers[ApiMessageId.Mow_pwm] = payload => { Set_telemetry("mow_pwm", BitConverter.ToInt32(payload, 0)); return null; };
            Handlers[ApiMessageId.Fake_button_press] = payload => { Press_button(payload[0]); return null; };
            Handlers[ApiMessageId.Miscellaneous] = Miscellaneous;
            // Days since 2000-01-01 and seconds of the day, as the telemetry reports them.
            Handlers[ApiMessageId.Date_time] = payload =>
            {
                BinaryReader reader = Protocol.Reader(payload);
                Clock_offset = new DateTime(2000, 1, 1).AddDays(reader.ReadInt32()).AddSeconds(reader.ReadInt32()) - DateTime.Now;
                return null;
            };
        }

        #region Handlers
        private void Restore_eeprom_defaults()
        {
            lock (Eeprom_params)
            {
                foreach (KeyValuePair<EepromParameterId, uint> param in Eeprom_defaults)
                    Eeprom_params[(int)param.Key] = param.Value;
            }
        }

        /// <summary>
        /// Request: bitmap byte (the stand-in does not use it), index, and for a set the value.
        /// Answer: index, value, default; empty for a parameter the robot does not hold.
        /// </summary>
        private byte[] Eeprom_param(byte[] payload, bool set)
        {
            using (BinaryReader reader = Protocol.Reader(payload))
            {
                reader.ReadByte();
                int index = reader.ReadInt32();
                uint value = set ? reader.ReadUInt32() : 0;
                lock (Eeprom_params)
                {
                    if (!Eeprom_params.ContainsKey(index))
                        return new byte[0];
                    if (set)
                        Eeprom_params[index] = value;
                    return Protocol.Payload(w => { w.Write(index); w.Write(Eeprom_params[index]); w.Write(Eeprom_defaults[(EepromParameterId)index]); });
                }
            }
        }

        /// <summary>
        /// Request: bitmap byte (unused here), id, and for a set the text, one uint a character.
        /// Answer: id, text; empty for an unknown id.
        /// </summary>
        private byte[] Eeprom_string(byte[] payload, bool set)
        {
            using (BinaryReader reader = Protocol.Reader(payload))
            {
                reader.ReadByte();
                int id = reader.ReadInt32();
                string value = string.Concat(Enumerable.Range(0, (payload.Length - 5) / 4).Select(i => (char)reader.ReadUInt32()));
                lock (Eeprom_params)
                {
                    if (!Eeprom_strings.ContainsKey(id))
                        return new byte[0];
                    if (set)
                        Eeprom_strings[id] = value;
                    return Protocol.Payload(w => { w.Write(id); w.Write(Eeprom_strings[id]); });
                }
            }
        }

        /// <summary>
        /// Request: the command id, then its values.
        /// </summary>
        private byte[] Miscellaneous(byte[] payload)
        {
            switch ((MiscellaneousCommand)BitConverter.ToInt32(payload, 0))
            {
                case MiscellaneousCommand.MISC_RESET_ODOMETERS:
                    Set_telemetry("drive_left_odometer_ticks", 0, "drive_right_odometer_ticks", 0, "front_wheel_odometer_ticks", 0);
                    break;
                case MiscellaneousCommand.MISC_STOP_MOTORS:
                    Stop_motors();
                    break;
            }
            return null;
        }

        /// <summary>
        /// The RS panel's bits for go, cancel, up and down (ConnectedRobotButtons order); the
        /// other panels read each button at bit 1 &lt;&lt; button.
        /// </summary>
        private static readonly long[] Rs_button_bits = { 1, 8, 4, 2 };

        /// <summary>
        /// The button (a ConnectedRobotButtons value) is held down for 1.5 s: longer than the one
        /// second the Buttons screen ignores telemetry after a press, so the press still shows there.
        /// </summary>
        private void Press_button(byte button)
        {
            Telemetry["robot_buttons"] = Robot_type == Server.GlobalVariables.RobotType.RS && button < Rs_button_bits.Length ? Rs_button_bits[button] : 1L << button;
            Task.Delay(1500).ContinueWith(task => Telemetry["robot_buttons"] = 0);
        }

        private void Stop_motors()
        {
            Set_telemetry("drive_left_pwm", 0, "drive_right_pwm", 0, "mow_left_pwm", 0, "mow_right_pwm", 0, "mow_pwm", 0);
        }

        /// <summary>
        /// Sets telemetry values given as name, value, name, value...
        /// </summary>
        private void Set_telemetry(params object[] names_values)
        {
            for (int i = 0; i < names_values.Length; i += 2)
                Telemetry[(string)names_values[i]] = Convert.ToInt64(names_values[i + 1]);
        }
        #endregion
    }
}
