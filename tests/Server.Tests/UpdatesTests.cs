/*
 * Runs the update, burning, notification and mainboard calls of the global Manager against a robot
 * simulator shared through RobotFixture and against HTTP servers started per test over a temporary
 * folder. Each test builds fresh server files in the constructor, points the Manager's server
 * settings at them, and drives a Manager call through fixture.Wait_for, asserting on the event it
 * raises. The burning tests then compare the robot's stored firmware and release with what the
 * server offered. Dispose stops the servers and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Server.Events;
using Servers;
using Xunit;
using static Server.GlobalVariables;

namespace Server.Tests
{
    /// <summary>
    /// The Robot updates screen's calls, against the robot stand-in (release 60100.0) and the servers'
    /// stand-in, whose table offers RS 60200.3 and RC only 60100.0.
    /// </summary>
    [Collection("Robot")]
    public class UpdatesTests : IDisposable
    {
        /// <summary>
        /// Shared by all tests in the "Robot" collection, which xUnit runs one at a time, so the
        /// global Manager and the robot are never driven by two tests at once.
        /// </summary>
        private readonly RobotFixture fixture;
        private readonly ServersStandIn servers;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, removed
        /// again in Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "admt_servers_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A header line naming release 60200.3, then 120 generated lines. For example, i = 1 gives
        /// address 0010 and value 1EEF (7919 mod 65536), so the line is "S11300101EEF00FF".
        /// Burn_the_update compares the robot's firmware to these exact bytes.
        /// </summary>
        private readonly byte[] firmware = Encoding.ASCII.GetBytes("S0 VERSION=60200.3\n" + string.Concat(Enumerable.Range(0, 120).Select(i => $"S113{i * 16:X4}{i * 7919 % 65536:X4}00FF\n")));

        public UpdatesTests(RobotFixture fixture)
        {
            this.fixture = fixture;
            Directory.CreateDirectory(Path.Combine(folder, "updates"));
            Directory.CreateDirectory(Path.Combine(folder, "priority"));
            // The table offers RS releases 60100.0 and 60200.3, but RC only 60100.0. Only RS
            // release 60200.3 lists RS-ESB-2, so checks by that ESB resolve to it.
            File.WriteAllText(Path.Combine(folder, "updates", "versions.txt"),
                "# robot type;release id;test id;file name;ESBs\nRS;60100;0;rs_60100.mot;RS-ESB-1\nRS;60200;3;rs_60200.mot;RS-ESB-1,RS-ESB-2\nRC;60100;0;rc_60100.mot;RC-ESB-1\n");
            File.WriteAllBytes(Path.Combine(folder, "updates", "rs_60200.mot"), firmware);
            // RC0000042 is the only serial the priority server knows.
            File.WriteAllText(Path.Combine(folder, "priority", "serials.txt"), "RC0000042\n");
            Directory.CreateDirectory(Path.Combine(folder, "updates", "notifications"));
            File.WriteAllText(Path.Combine(folder, "updates", "notifications", "RS.txt"), "Blades due\n\nRain sensor off\n");
            // The ports are picked free each time so instances never collide.
            servers = new ServersStandIn(folder, RobotFixture.Free_port(), RobotFixture.Free_port());
            servers.Start();
            // The settings are global, so each test overwrites the previous test's ports before
            // any Manager call.
            Manager.Settings["Update_server"] = $"http://localhost:{servers.Http_port}/updates/";
            Manager.Settings["Priority_server"] = $"http://localhost:{servers.Http_port}/priority/";
        }

        public void Dispose()
        {
            servers.Stop();
            Directory.Delete(folder, true);
        }

        private SoftwareUpdatesEvent Check_for_update(string esb = null)
        {
            // A null ESB checks against the connected robot's own type and release.
            return fixture.Wait_for<SoftwareUpdatesEvent>(() => Manager.Check_for_software_update(esb));
        }

        [Fact]
        public void An_older_robot_is_told_of_the_newer_release_and_a_current_one_is_not()
        {
            ServerPropertiesEvent properties = fixture.Wait_for<ServerPropertiesEvent>(() => fixture.Connect(RobotType.RS));
            // The loaded table is expected to hold the ESBs in lower case, though the file writes
            // them in upper case.
            Assert.Contains(properties.Software_verions_table, version => version.esb.Contains("rs-esb-2"));
            SoftwareUpdatesEvent rs = Check_for_update();
            Assert.True(rs.Have_update);
            Assert.Equal("60200.3", rs.Version_name);

            fixture.Connect(RobotType.RC);
            SoftwareUpdatesEvent rc = Check_for_update();
            // RC is already on its only release, so the check neither fails nor offers an update.
            Assert.False(rc.Check_Fail || rc.Have_update);
            // Naming an ESB selects the release listing it even while an RC robot is connected.
            Assert.Equal("60200.3", Check_for_update("RS-ESB-2").Version_name);
        }

        [Fact]
        public void Checks_against_a_server_that_is_down_fail()
        {
            fixture.Connect(RobotType.RS);
            servers.Stop();
            SoftwareUpdatesEvent check = Check_for_update();
            Assert.True(check.Check_Fail);
            Assert.NotEmpty(check.Error_message);
            // Once the servers stop, the priority check and a mainboard replacement of a known
            // serial also report failure.
            Assert.False(Manager.Check_priority_connection());
            Assert.True(fixture.Wait_for<MainboardReplecementEvent>(() => Manager.Robot_mainboard_replacement("RC0000042")).Software_update_fail);
        }

        /// <summary>
        /// The burning screen's server burn (no file, no verification) through port, which ends with the
        /// robot running the new release.
        /// </summary>
        private void Burn_the_update(string port)
        {
            // A null file and false select the server burn without verification. It gets a longer
            // wait of 20000 than the other calls.
            BurningResponseEvent burn = fixture.Wait_for<BurningResponseEvent>(() => Manager.Robot_burnning(RobotType.RS, "38400", null, port, false), null, 20000);
            Assert.True(burn.Success, burn.Message);
            Assert.Equal(firmware, fixture.Robot.Firmware);
            Assert.Equal((60200, 3), (fixture.Robot.Software_release_id, fixture.Robot.Software_test_id));
        }

        [Fact]
        public void A_server_burn_over_Auto_reaches_the_connected_robot_whole_passes_the_crc_and_shows_its_notifications()
        {
            fixture.Connect(RobotType.RS);
            // Periodic communication is turned off before burning.
            Manager.Robot_enable_periodic_communication(false, 0);
            Assert.True(Check_for_update().Have_update);
            List<double> progress = new List<double>();
            // Only progress-bar events are kept. The list is locked so concurrent raises do not
            // interleave their adds.
            EventHandler<BaseEventArgs> on_progress = (sender, e) => { if (e is UpdateProgressBarEvent bar) lock (progress) progress.Add(bar.Status_bar_percent); };
            Publisher.Instance.Raise_custom_event += on_progress;
            Burn_the_update("Auto");
            Publisher.Instance.Raise_custom_event -= on_progress;

            Assert.True(progress.Count > 3);
            // The last reported percentage must be exactly 100.
            Assert.Equal(100, progress.Last());
            Assert.NotNull(fixture.Wait_for<RobotResponseEvent>(() => Manager.Wait_for_robot_response(true)));
            // After the burn the robot reports 60200.3, the newest RS release, so no update is
            // offered.
            Assert.False(Check_for_update().Have_update);
            RomCrcTestEvent crc = fixture.Wait_for<RomCrcTestEvent>(() => Manager.Robot_check_rom_crc(true));
            Assert.True(crc.Pass, crc.Message);
            Manager.Clear_notification();
            UserMessageEvent notifications = fixture.Wait_for<UserMessageEvent>(Manager.Check_for_notifications, null, 0);
            Assert.Equal("Blades due" + Environment.NewLine + "Rain sensor off", notifications?.Message);
            // A file holding only a newline yields no notification at all.
            File.WriteAllText(Path.Combine(folder, "updates", "notifications", "RS.txt"), "\n");
            Assert.Null(fixture.Wait_for<UserMessageEvent>(Manager.Check_for_notifications, null, 0));
        }

        [Fact]
        public void A_server_burn_reaches_a_robot_that_is_not_connected_through_the_esb_of_the_table_loaded_at_start()
        {
            fixture.Connect(RobotType.RS);
            // With the port closed, the test must target the robot by its program port instead.
            Manager.Close_com_port(false);
            // Rereads the table the program loads at start, with no robot attached.
            ServerPropertiesEvent start = fixture.Wait_for<ServerPropertiesEvent>(Manager.Load_server_properties, null, 0);
            Assert.NotEmpty(start.Tests_type_table);
            Assert.Contains(start.Software_verions_table, version => version.Robot_type == (int)RobotType.RS && version.esb.Contains("rs-esb-2"));

            Manager.Robot_enable_periodic_communication(false, 0);
            Manager.Set_robot_params(RobotType.RS, fixture.Program_port);
            Assert.True(Check_for_update("rs-esb-2").Have_update);
            Burn_the_update(fixture.Program_port);
        }

        [Fact]
        public void A_corrupted_transfer_fails_verification_and_the_crc()
        {
            fixture.Connect(RobotType.RC);
            string file = Path.Combine(folder, "manual.mot");
            File.WriteAllBytes(file, firmware);
            fixture.Robot.Corrupt_firmware = true;
            // With verification on, the corrupted copy must be reported through a message
            // mentioning CRC.
            BurningResponseEvent burn = fixture.Wait_for<BurningResponseEvent>(() => Manager.Robot_burnning(RobotType.RC, "38400", file, fixture.Program_port, true), null, 20000);
            Assert.False(burn.Success);
            Assert.Contains("CRC", burn.Message);
            Assert.False(fixture.Wait_for<RomCrcTestEvent>(() => Manager.Robot_check_rom_crc(true)).Pass);
        }

        [Fact]
        public void A_mainboard_gets_only_a_serial_priority_knows_and_only_on_current_software()
        {
            fixture.Connect(RobotType.RC);
            Assert.True(Manager.Check_priority_connection());
            Assert.False(Manager.Check_robot_serial_vs_priority("RC9999999"));
            Assert.True(Manager.Check_robot_serial_vs_priority("RC0000042"));
            // An unknown serial is refused before anything is written.
            Assert.Contains("refused", fixture.Wait_for<MainboardReplecementEvent>(() => Manager.Robot_mainboard_replacement("RC9999999")).Message);

            MainboardReplecementEvent replaced = fixture.Wait_for<MainboardReplecementEvent>(() => Manager.Robot_mainboard_replacement("RC0000042"));
            Assert.Contains("written", replaced.Message);
            Assert.Equal("RC0000042", fixture.Robot.Eeprom_strings[(int)RobotAPI.EepromStringId.API_EEPROM_STRING_ID_ROBOT_SERIAL_NUMBER]);
            // The priority server records each replacement as exactly one file under Received.
            Assert.Contains("RC0000042", File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "Received")).Single()));

            fixture.Connect(RobotType.RS);
            // The RS robot runs 60100.0, older than the offered 60200.3, so replacement asks for a
            // software update first.
            Assert.True(fixture.Wait_for<MainboardReplecementEvent>(() => Manager.Robot_mainboard_replacement("RC0000042")).Need_software_update);
        }
    }
}
