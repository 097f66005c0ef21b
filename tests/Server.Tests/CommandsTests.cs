/*
 * Drives the robot through the static Manager and checks what each command does, both on the
 * fixture's robot (its Eeprom_params, Eeprom_strings and Telemetry) and in the events the manager
 * publishes. Most tests change a value on one side, run a Manager call, then read it back on the
 * other side. Fixture.Wait_for runs an action and returns an event of the given type, optionally
 * the one that passes a filter. Collect records every event raised while a call runs. Telemetry
 * streams are switched off at the end of each test so one test's frames do not reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Server.Events;
using Server.RobotAPI;
using Server.Serial_Connection;
using Xunit;
using static Server.GlobalVariables;

namespace Server.Tests
{
    /// <summary>
    /// Every test here shares the fixture's robot and the static Manager, so the xUnit collection
    /// runs them one at a time rather than in parallel.
    /// </summary>
    [Collection("Robot")]
    public class CommandsTests
    {
        /// <summary>
        /// The Manager calls take parameter ids as plain ints, so the enum value is cast once here.
        /// </summary>
        private const int Mow_height = (int)EepromParameterId.API_EEPROM_PARAM_ID_MOW_HEIGHT;
        private readonly RobotFixture fixture;

        public CommandsTests(RobotFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance for each test, so every test starts by connecting an RS
            // robot.
            fixture.Connect(RobotType.RS);
        }

        [Fact]
        public void A_written_parameter_reads_back_with_its_default()
        {
            Manager.Set_robot_eeprom_param(Mow_height, 55, false, 1000);
            Assert.Equal(55, Manager.Get_robot_eeprom_parameter_value_by_index(Mow_height, false));
            // The true flag asks for the default instead, which stays 40 after the write of 55.
            Assert.Equal(40, Manager.Get_robot_eeprom_parameter_value_by_index(Mow_height, true));
            Assert.Equal(55u, fixture.Robot.Eeprom_params[Mow_height]);
            Assert.Equal(-1, Manager.Get_robot_eeprom_parameter_value_by_index(612, false));
        }

        [Fact]
        public void A_string_round_trips_and_getting_the_settings_reports_it()
        {
            int serial = (int)EepromStringId.API_EEPROM_STRING_ID_ROBOT_SERIAL_NUMBER;
            Assert.True(Manager.Set_robot_eeprom_string(serial, "RB777"));
            Assert.Equal("RB777", fixture.Robot.Eeprom_strings[serial]);
            List<BaseEventArgs> events = new List<BaseEventArgs>();
            // Collect keeps the single events raised during the request, while Wait_for returns
            // the final summary event.
            EepromParametersResponseEvent done = fixture.Wait_for<EepromParametersResponseEvent>(() => Collect(events, () => Manager.Robot_enable_get_settings()));
            Assert.True(done.All_params_requested && done.All_params_returned.Value);
            // The GSM flag is one of the parameters the settings request reports, and it is
            // expected to be enabled.
            EepromParameterResponseEvent gsm = events.OfType<EepromParameterResponseEvent>().Single(e => e.Param_name == "API_EEPROM_PARAM_ID_ENABLE_GSM");
            Assert.Equal(1, gsm.Param_value);
            EepromStringResponseEvent strings = events.OfType<EepromStringResponseEvent>().Single();
            // The string read back inside the settings events must match the serial written above.
            Assert.Equal("RB777", strings.Response_info[9].api_parameters[strings.Eeprom_string_dictionary["API_EEPROM_STRING_ID_ROBOT_SERIAL_NUMBER"]].parameter_string);
            Assert.Equal("RB777", Manager.Get_robot_eeprom_string_value_by_id(serial));
        }

        [Fact]
        public void A_saved_settings_file_is_listed_and_loading_it_restores_the_robot()
        {
            Manager.Set_robot_eeprom_param(Mow_height, 60, false, 1000);
            Assert.True(Manager.Save_robot_setting());
            // The first listed entry is taken to be the file just saved; its Value is a path on
            // disk.
            KeyValuePair<string, string> saved = Manager.Get_robot_settings_List(true).First();
            Assert.True(File.Exists(saved.Value));
            // The GSM flag and the mow height are both changed after saving, so the load has two
            // values to restore.
            Assert.True(Manager.Robot_set_gsm_enable_flag(false));
            Manager.Set_robot_eeprom_param(Mow_height, 30, false, 1000);
            Assert.True(fixture.Wait_for<LoadSettingsResultEvent>(() => Manager.Load_robot_settings(saved.Value)).Sucess);
            Assert.Equal(60u, fixture.Robot.Eeprom_params[Mow_height]);
            Assert.Equal(1u, fixture.Robot.Eeprom_params[(int)EepromParameterId.API_EEPROM_PARAM_ID_ENABLE_GSM]);
            Manager.Set_robot_eeprom_param(Mow_height, 30, false, 1000);
            // Loading with no path is expected to restore 60 as well, so it picks up the settings
            // just saved.
            Assert.True(fixture.Wait_for<LoadSettingsResultEvent>(() => Manager.Load_robot_settings()).Sucess);
            Assert.Equal(60, Manager.Get_robot_eeprom_parameter_value_by_index(Mow_height, false));
        }

        [Fact]
        public void A_factory_default_restores_the_defaults()
        {
            Manager.Set_robot_eeprom_param(Mow_height, 70, false, 1000);
            // Mow height was set to 70 first, so reading 40 afterwards shows the default came
            // back.
            FactoryDefaultEvent done = fixture.Wait_for<FactoryDefaultEvent>(() => Manager.Robot_factory_default(FactoryDefaultType.Software, true, 1000, true));
            Assert.True(done.Success);
            Assert.Equal(40u, fixture.Robot.Eeprom_params[Mow_height]);
            Assert.Equal(40, Manager.Get_robot_eeprom_parameter_value_by_index(Mow_height, false));
        }

        /// <summary>
        /// The RS panel reads go 1, down 2, up 4 and cancel 8, not the button's own bit (1 &lt;&lt; 1).
        /// </summary>
        [Fact]
        public void A_fake_cancel_press_shows_as_the_RS_cancel_bit()
        {
            // Frames streamed before the press carry 0, so the filter waits for the first frame
            // that shows a button.
            TelemetryResponseEvent telemetry = fixture.Wait_for<TelemetryResponseEvent>(() =>
            {
                Manager.Robot_enable_telemetry(true, 50);
                Manager.Robot_fake_button_press((byte)ConnectedRobotButtons.Robot_cancel_button);
            }, e => Telemetry_value(e, "robot_buttons") != 0);
            Manager.Robot_enable_telemetry(false);
            Assert.Equal(8L, Telemetry_value(telemetry, "robot_buttons"));
        }

        [Fact]
        public void The_clock_set_reads_back_from_the_telemetry()
        {
            // Moving the robot's clock back three days makes a frame within 5 seconds of now
            // possible only if Set_robot_date_time took effect.
            fixture.Robot.Clock_offset = TimeSpan.FromDays(-3);
            TelemetryResponseEvent telemetry = fixture.Wait_for<TelemetryResponseEvent>(() =>
            {
                Manager.Set_robot_date_time();
                Manager.Robot_enable_telemetry(true, 50);
            }, e => Math.Abs((new DateTime(2000, 1, 1).AddDays(Telemetry_value(e, "get_robot_current_date")).AddSeconds(Telemetry_value(e, "get_robot_current_rtc_time")) - DateTime.Now).TotalSeconds) < 5);
            Manager.Robot_enable_telemetry(false);
            Assert.NotNull(telemetry);
        }

        [Fact]
        public void A_raw_eeprom_param_set_and_a_miscellaneous_command_reach_the_robot()
        {
            Manager.Robot_api_message("Eeprom_param_set", new List<uint> { 66 }, Mow_height, 7);
            // The write reaches the robot asynchronously, so the test polls for up to 2 seconds.
            Assert.True(SpinWait.SpinUntil(() => fixture.Robot.Eeprom_params[Mow_height] == 66, 2000));
            // A non-zero odometer first, so a reset to 0 can be seen.
            fixture.Robot.Telemetry["drive_left_odometer_ticks"] = 500;
            Manager.Robot_miscellaneous("MISC_RESET_ODOMETERS", new List<byte>());
            Assert.True(SpinWait.SpinUntil(() => fixture.Robot.Telemetry["drive_left_odometer_ticks"] == 0, 2000));
        }

        [Fact]
        public void A_raw_telemetry_goes_empty_and_leaves_the_stream_running()
        {
            Manager.Robot_enable_telemetry(true, 50);
            // The raw call returns the frame it sent: a Telemetry message with an empty payload.
            Assert.Equal(Protocol.Build_frame(ApiMessageId.Telemetry, new byte[0]), Manager.Robot_api_message("Telemetry", new List<uint>(), 0, 0));
            // The robot has answered the bare request by now; a later value comes only from the stream.
            Thread.Sleep(300);
            // The value changes only after the bare request has been answered, so 88 can arrive
            // only in a streamed frame.
            fixture.Robot.Telemetry["mow_pwm"] = 88;
            TelemetryResponseEvent streamed = fixture.Wait_for<TelemetryResponseEvent>(() => { }, e => Telemetry_value(e, "mow_pwm") == 88);
            Manager.Robot_enable_telemetry(false);
            Assert.NotNull(streamed);
        }

        [Fact]
        public void Dialog_actions_report_failure_when_the_file_or_the_robot_is_missing()
        {
            Assert.False(fixture.Wait_for<LoadSettingsResultEvent>(() => Manager.Load_robot_settings(Path.Combine(fixture.Data_folder, "missing.txt"))).Sucess);
            // With the robot silent, both the settings request and the factory default must report
            // failure.
            fixture.Robot.Answering = false;
            Assert.False(fixture.Wait_for<EepromParametersResponseEvent>(() => Manager.Robot_enable_get_settings()).All_params_returned.Value);
            Assert.False(fixture.Wait_for<FactoryDefaultEvent>(() => Manager.Robot_factory_default(FactoryDefaultType.Hardware, true, 300, true)).Success);
            // The shared robot answers again for the tests that follow.
            fixture.Robot.Answering = true;
        }

        private static long Telemetry_value(TelemetryResponseEvent telemetry, string name)
        {
            // Telemetry_data_dictionary maps a field name to its index among the Telemetry
            // message's parameters.
            return telemetry.Response_info[(int)ApiMessageId.Telemetry].api_parameters[telemetry.Telemetry_data_dictionary[name]].parameter;
        }

        /// <summary>
        /// Runs action and keeps every event it raised.
        /// </summary>
        private static void Collect(List<BaseEventArgs> events, Action action)
        {
            // The handler is removed right after the action, so events raised after the action
            // returns are not kept.
            EventHandler<BaseEventArgs> handler = (sender, e) => events.Add(e);
            Publisher.Instance.Raise_custom_event += handler;
            action();
            Publisher.Instance.Raise_custom_event -= handler;
        }
    }
}
