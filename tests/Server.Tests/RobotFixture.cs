using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Robot;
using Server.Events;
using Xunit;

namespace Server.Tests
{
    [CollectionDefinition("Robot")]
    public class RobotCollection : ICollectionFixture<RobotFixture>
    {
    }

    /// <summary>
    /// Manager linked over a socat pseudo-terminal pair to the robot stand-in, with the settings'
    /// folders in a temp dir.
    /// </summary>
    public class RobotFixture : IDisposable
    {
        private Process socat;

        public RobotStandIn Robot { get; private set; }
        /// <summary>The program's end of the line, the port the screens burn through.</summary>
        public string Program_port { get; private set; }
        public string Data_folder { get; } = Path.Combine(Path.GetTempPath(), "admt_tests_" + Guid.NewGuid().ToString("N"));

        /// <summary>A free localhost port for a server stand-in.</summary>
        public static int Free_port()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public RobotFixture()
        {
            Manager.Settings["Data_folder"] = Data_folder;
            Manager.Settings["Robot_timeout_ms"] = "600";
        }

        /// <summary>
        /// A fresh line and a fresh stand-in of that type; returns once Manager reported the robot
        /// and read its settings.
        /// </summary>
        public void Connect(GlobalVariables.RobotType robot_type)
        {
            Close();
            socat = Process.Start(new ProcessStartInfo("socat", "-d -d pty,raw,echo=0 pty,raw,echo=0") { RedirectStandardError = true });
            string robot_port = Read_pty_name();
            Program_port = Read_pty_name();
            Robot = new RobotStandIn(robot_port, robot_type);
            Robot.Start();
            // Connecting ends with the robot's settings read; a test starts after it.
            ConnectedRobotChangeEvent connected = null;
            Assert.NotNull(Wait_for<EepromParametersResponseEvent>(
                () => connected = Wait_for<ConnectedRobotChangeEvent>(() => Assert.True(Manager.Open_com_port(Program_port))), e => e.Get_settings_init));
            Assert.Equal(robot_type, connected?.Robot_type);
        }

        private string Read_pty_name()
        {
            while (true)
            {
                Match match = Regex.Match(socat.StandardError.ReadLine(), @"PTY is (\S+)");
                if (match.Success)
                {
                    return match.Groups[1].Value;
                }
            }
        }

        /// <summary>
        /// Runs action and returns the first event of type T (that match accepts) raised by then or
        /// within timeout_ms; null if none came.
        /// </summary>
        public T Wait_for<T>(Action action, Func<T, bool> match = null, int timeout_ms = 5000) where T : BaseEventArgs
        {
            T received = null;
            ManualResetEventSlim arrived = new ManualResetEventSlim();
            EventHandler<BaseEventArgs> handler = (sender, e) =>
            {
                if (e is T event_of_type && !arrived.IsSet && (match == null || match(event_of_type)))
                {
                    received = event_of_type;
                    arrived.Set();
                }
            };
            Publisher.Instance.Raise_custom_event += handler;
            try
            {
                action();
                arrived.Wait(timeout_ms);
                return received;
            }
            finally
            {
                Publisher.Instance.Raise_custom_event -= handler;
            }
        }

        private void Close()
        {
            Manager.Close_com_port(false);
            Robot?.Stop();
            if (socat != null)
            {
                socat.Kill();
                socat.WaitForExit();
                socat.Dispose();
            }
        }

        public void Dispose()
        {
            Close();
            if (Directory.Exists(Data_folder))
            {
                Directory.Delete(Data_folder, true);
            }
        }
    }
}
