/*
 * Checks the serial link between Manager and the robot: connecting and reporting the
 * configuration, telemetry positions, losing and finding a silent robot, closing at exit,
 * exception logging, the debug history and frame reading. Tests that need a robot connect through
 * the shared fixture and wait for Manager's published events. The last test feeds bytes straight
 * to Protocol.Frame_reader.
 */
using System;
using System.IO;
using System.Linq;
using Server.Events;
using Server.Serial_Connection;
using Xunit;
using static Server.GlobalVariables;

namespace Server.Tests
{
    [Collection("Robot")]
    public class RobotLinkTests
    {
        private readonly RobotFixture fixture;

        public RobotLinkTests(RobotFixture fixture)
        {
            this.fixture = fixture;
        }

        [Theory]
        [InlineData(RobotType.RS)]
        [InlineData(RobotType.RX)]
        public void Connecting_reports_the_robot_and_its_configuration(RobotType robot_type)
        {
            // Connect runs inside the action, so the configuration event raised while connecting
            // is caught.
            RobotConfigurationEvent configuration = fixture.Wait_for<RobotConfigurationEvent>(() => fixture.Connect(robot_type));
            Assert.Equal(robot_type, configuration.Robot_type);
            Assert.Equal(fixture.Robot.Robot_configuration, configuration.Robot_configuration);
            Assert.Equal(fixture.Robot.Serial_number, Manager.Get_robot_info().Serial_number);
        }

        [Fact]
        public void Telemetry_values_land_at_their_dictionary_positions()
        {
            fixture.Connect(RobotType.RS);
            fixture.Robot.Telemetry["mow_pwm"] = 77;
            fixture.Robot.Telemetry["charge_voltage"] = 20500;
            TelemetryResponseEvent telemetry = fixture.Wait_for<TelemetryResponseEvent>(() => Manager.Robot_enable_telemetry(true, 50));
            Manager.Robot_enable_telemetry(false);
            // The telemetry message's parameters are found by the message id looked up by name,
            // and Telemetry_data_dictionary gives each field's position in that list.
            var values = telemetry.Response_info[Manager.Get_api_message_id("Telemetry")].api_parameters;
            Assert.Equal(77, values[telemetry.Telemetry_data_dictionary["mow_pwm"]].parameter);
            // The same value is read back through the enum index looked up by name.
            Assert.Equal(20500, Manager.Get_robot_telemetry_by_index(Manager.Get_index_of_enum_value("TelemetryIndex", "charge_voltage")));
        }

        [Fact]
        public void A_robot_that_stops_answering_is_lost_and_found_again()
        {
            fixture.Connect(RobotType.RX);
            // The keep-alive notices that answers have stopped, reports RobotType.None and drops
            // the robot info.
            ConnectedRobotChangeEvent lost = fixture.Wait_for<ConnectedRobotChangeEvent>(() => fixture.Robot.Answering = false);
            Assert.Equal(RobotType.None, lost.Robot_type);
            Assert.Null(Manager.Get_robot_info());
            // Answering again is enough for the robot to be reported as RX once more.
            ConnectedRobotChangeEvent found = fixture.Wait_for<ConnectedRobotChangeEvent>(() => fixture.Robot.Answering = true);
            Assert.Equal(RobotType.RX, found.Robot_type);
        }

        [Fact]
        public void A_silent_robot_is_not_lost_while_periodic_communication_is_stopped()
        {
            fixture.Connect(RobotType.RS);
            Manager.Robot_enable_periodic_communication(false, 0);
            // With polling off, nothing notices the silence within 1.5 s; turning polling back on
            // reports the loss.
            Assert.Null(fixture.Wait_for<ConnectedRobotChangeEvent>(() => fixture.Robot.Answering = false, timeout_ms: 1500));
            ConnectedRobotChangeEvent lost = fixture.Wait_for<ConnectedRobotChangeEvent>(() => Manager.Robot_enable_periodic_communication(true, 0));
            Assert.Equal(RobotType.None, lost.Robot_type);
        }

        [Fact]
        public void Closing_at_exit_loses_the_robot_and_signals_the_app()
        {
            fixture.Connect(RobotType.RS);
            // Reset first, so WaitOne(0) succeeding shows that Close_com_port(true) set it.
            Manager.Close_app_auto_reset_event.Reset();
            ConnectedRobotChangeEvent lost = fixture.Wait_for<ConnectedRobotChangeEvent>(() => Manager.Close_com_port(true));
            Assert.Equal(RobotType.None, lost.Robot_type);
            Assert.True(Manager.Close_app_auto_reset_event.WaitOne(0));
        }

        [Fact]
        public void Exceptions_go_to_the_log_file()
        {
            Manager.Catch_exception(new InvalidOperationException("bad state"), "Some_method", 12, "context");
            string log = File.ReadAllText(Path.Combine(Manager.Data_folder, "ADMT_Gui.log"));
            // The entry holds the method name and line as "name:line", then the context and the
            // exception's type and message.
            Assert.Contains("Some_method:12", log);
            Assert.Contains("context System.InvalidOperationException: bad state", log);
        }

        [Fact]
        public void Debug_lines_reach_the_history()
        {
            fixture.Connect(RobotType.RS);
            // Waits for the first data from the robot after debug output is turned on.
            fixture.Wait_for<RobotRX_DataAvailable>(() => Manager.Robot_debug_enable(true));
            Manager.Robot_debug_enable(false);
            Assert.StartsWith("Debug ", Protocol.Instance.Data_hist_messages.Last());
        }

        [Fact]
        public void A_corrupt_frame_is_refused_and_the_next_one_read()
        {
            byte[] good = Protocol.Build_frame(RobotAPI.ApiMessageId.Robot_configuration, new byte[] { 1, 2 });
            byte[] bad = (byte[])good.Clone();
            // Flips every bit of byte 4, so the copy no longer passes the reader's check.
            bad[4] ^= 0xFF;
            // Both frames are given in one buffer; the reader drops the corrupt one and still
            // finds the good one after it, whose payload is the two bytes sent.
            var frames = new Protocol.Frame_reader().Add(bad.Concat(good).ToArray(), bad.Length + good.Length);
            Assert.Equal(new byte[] { 1, 2 }, Assert.Single(frames).Value);
        }
    }
}
