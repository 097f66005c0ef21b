// Feedback mail, Jira's lists and remote access, through Manager as the screens call them, against
// the servers' stand-in on free localhost ports.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Server.Events;
using Server.Other_API;
using Server.RobotAPI;
using Servers;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// xUnit builds a new instance per test, so the constructor and Dispose bracket each test. Each
    /// test gets a fresh temp folder, servers on new free ports, Manager's settings pointed at
    /// them, and a record of every published event.
    /// </summary>
    [Collection("Robot")]
    public class RemoteTests : IDisposable
    {
        private readonly RobotFixture fixture;
        private readonly string folder = Directory.CreateTempSubdirectory("servers").FullName;
        private readonly ServersStandIn servers;
        /// <summary>
        /// Filled by Keep from whatever thread raises an event, so every access takes a lock on the
        /// list.
        /// </summary>
        private readonly List<BaseEventArgs> events = new List<BaseEventArgs>();
        /// <summary>The servers' program run as the README says, on this test's folder; its console is the test's.</summary>
        private Process servers_program;

        public RemoteTests(RobotFixture fixture)
        {
            this.fixture = fixture;
            servers = new ServersStandIn(folder, RobotFixture.Free_port(), RobotFixture.Free_port());
            servers.Start();
            Manager.Settings["Jira_server"] = $"http://localhost:{servers.Http_port}/jira/";
            Manager.Settings["Remote_access_server"] = $"http://localhost:{servers.Http_port}/remote/";
            Manager.Settings["Smtp_host"] = "localhost";
            Manager.Settings["Smtp_port"] = servers.Smtp_port.ToString();
            // Paired with the unsubscribe in Dispose; a handler left subscribed would keep
            // recording into a finished test.
            Publisher.Instance.Raise_custom_event += Keep;
        }

        public void Dispose()
        {
            Publisher.Instance.Raise_custom_event -= Keep;
            // True only for a program that was started and is still running; with none started,
            // the null comparison is false.
            if (servers_program?.HasExited == false)
            {
                servers_program.Kill();
                servers_program.WaitForExit();
            }
            servers.Stop();
            Directory.Delete(folder, true);
        }

        private void Keep(object sender, BaseEventArgs e)
        {
            lock (events) events.Add(e);
        }

        private List<T> Events<T>()
        {
            lock (events) return events.OfType<T>().ToList();
        }

        /// <summary>
        /// Names are sorted so that index 1 is the second file by name; a folder not yet created
        /// counts as no files.
        /// </summary>
        private string[] Received(string pattern) =>
            Directory.Exists(Path.Combine(folder, "Received")) ? Directory.GetFiles(Path.Combine(folder, "Received"), pattern).OrderBy(f => f).ToArray() : new string[0];

        /// <summary>Types a line on the servers' program console and returns its answer.</summary>
        private string Type_on_servers_console(string line)
        {
            servers_program.StandardInput.WriteLine(line);
            // Blocks until the program writes one whole line; each console command is expected to
            // answer with exactly one line.
            return servers_program.StandardOutput.ReadLine();
        }

        private static void Wait_for(Func<bool> condition)
        {
            // Polls up to 100 times every 100 ms, about 10 s, then checks once more so the assert
            // reports the final state.
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void Feedback_with_logs_reaches_the_mail_server()
        {
            // Writes a log line first so there is a log file for the feedback to attach.
            Manager.Add_line_to_log_file("Feedback test", "a line in the log");
            Manager.Send_Feedback("ZalveFen Automatic Bug_report", "First name: A</br>Feedback: B", true, "Bug_report");

            // Checked right after the call, so the result event must be raised before
            // Send_Feedback returns.
            Assert.True(Events<SendFeedbackResponseEvent>().Single().Success);
            string mail = File.ReadAllText(Received("*mail.eml").Single());
            Assert.Contains("Subject: ZalveFen Automatic Bug_report", mail);
            Assert.Contains("name=ADMT_Gui.log", mail);
        }

        [Fact]
        public void Refused_feedback_reports_failure()
        {
            // A freshly freed port with nothing listening, so the mail connection is refused.
            Manager.Settings["Smtp_port"] = RobotFixture.Free_port().ToString();
            Manager.Send_Feedback("ZalveFen Automatic Comments", "Feedback: B", false, "Comments");

            SendFeedbackResponseEvent response = Events<SendFeedbackResponseEvent>().Single();
            Assert.False(response.Success);
            Assert.NotEmpty(response.Message);
        }

        [Fact]
        public void Email_addresses_are_checked()
        {
            Assert.True(Manager.Validate_Email_address("anna.b@example.com"));
            // Refused here: a domain without a dot, a space in the local part, and an empty
            // string.
            Assert.False(Manager.Validate_Email_address("anna.b@example"));
            Assert.False(Manager.Validate_Email_address("anna b@example.com"));
            Assert.False(Manager.Validate_Email_address(""));
        }

        [Fact]
        public void Jira_lists_come_back()
        {
            Directory.CreateDirectory(Path.Combine(folder, "jira"));
            // The served lists come from JSON files in the jira folder, written before the JiraAPI
            // calls.
            File.WriteAllText(Path.Combine(folder, "jira", "project_types.json"), "[\"Software\",\"Hardware\"]");
            File.WriteAllText(Path.Combine(folder, "jira", "versions.json"), "[\"1.0.2\"]");
            File.WriteAllText(Path.Combine(folder, "jira", "departments.json"), "[\"R&D\",\"Service\"]");

            Assert.Equal(new[] { "Software", "Hardware" }, JiraAPI.Get_project_type_list());
            Assert.Equal(new[] { "1.0.2" }, JiraAPI.Get_detect_list());
            Assert.Equal(new[] { "R&D", "Service" }, JiraAPI.Get_department_list());
        }

        /// <summary>
        /// The request is typed on the console of the servers' program, and Enter on an empty line
        /// stops it.
        /// </summary>
        [Fact]
        public void Remote_session_opens_answers_a_settings_request_typed_on_the_servers_console_and_closes()
        {
            fixture.Connect(GlobalVariables.RobotType.RS);
            int http_port = RobotFixture.Free_port();
            // Runs Servers.dll as its own process on this test's folder and two new free ports;
            // its first output line, starting with "Serving", shows it is ready.
            servers_program = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Servers.dll"), folder, http_port.ToString(), RobotFixture.Free_port().ToString() })
                                            { RedirectStandardInput = true, RedirectStandardOutput = true });
            Assert.StartsWith("Serving", servers_program.StandardOutput.ReadLine());
            // Remote access now goes to this program rather than the in-process servers, so
            // requests typed on its console reach the session.
            Manager.Settings["Remote_access_server"] = $"http://localhost:{http_port}/remote/";
            Manager.Set_incoming_timer_interval(2, 50, 50);
            Manager.Robot_enable_telemetry(true, 100);
            Manager.Remote_access(true, "SN123", "Station 7");
            // The first recorded event is the connection result, carrying the session id the
            // server gave.
            RemoteAccessEvent opened = Events<RemoteAccessEvent>().First();
            Assert.True(opened.Is_connected);
            Assert.False(string.IsNullOrEmpty(opened.Session_id));
            Wait_for(() => Received("*.settings").Length == 1);   // sent on connecting

            RemoteAccessEvent progress = Events<RemoteAccessEvent>().Last();
            // The last event so far reports that settings reading is done: the received index has
            // reached the parameter count.
            Assert.True(progress.Is_update_setting_process);
            Assert.Equal(progress.Eeprom_count, progress.Recived_eeprom_index);

            // Eeprom_params is locked because other threads use it; 47 is the value the second
            // settings file must show.
            lock (fixture.Robot.Eeprom_params) fixture.Robot.Eeprom_params[(int)EepromParameterId.API_EEPROM_PARAM_ID_MOW_HEIGHT] = 47;
            Assert.EndsWith("posted to 1 open session(s)", Type_on_servers_console("get_settings"));
            // The second file by name must hold the new value, written as a name=value line ending
            // in a newline.
            Wait_for(() => Received("*.settings").Length == 2 && File.ReadAllText(Received("*.settings")[1]).Contains("API_EEPROM_PARAM_ID_MOW_HEIGHT=47\n"));
            string telemetry = Path.Combine(folder, "Received", opened.Session_id + ".telemetry");
            // The telemetry upload is named after the session id and starts with the robot type
            // line.
            Wait_for(() => File.Exists(telemetry) && File.ReadAllText(telemetry).StartsWith("Robot_type=RS\n"));

            Manager.Remote_access(false, "SN123", "Station 7");
            Manager.Robot_enable_telemetry(false);
            Assert.False(Events<RemoteAccessEvent>().Last().Is_connected);
            Assert.EndsWith("posted to 0 open session(s)", Type_on_servers_console("get_settings"));
            // An empty line stops the program, which must then exit within 5 s.
            servers_program.StandardInput.WriteLine();
            Assert.True(servers_program.WaitForExit(5000));
        }

        [Fact]
        public void Unreachable_remote_server_reports_not_connected()
        {
            // A free port with nothing listening, so connecting fails and reports not connected,
            // with a message for the user.
            Manager.Settings["Remote_access_server"] = $"http://localhost:{RobotFixture.Free_port()}/remote/";
            Manager.Remote_access(true, "SN123", "Station 7");

            RemoteAccessEvent answer = Events<RemoteAccessEvent>().Single();
            Assert.False(answer.Is_connected);
            Assert.NotEmpty(answer.User_message);
        }
    }
}
