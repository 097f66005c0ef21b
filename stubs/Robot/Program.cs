// Stands in for the robot (a device): `Robot <port> <RobotType>` answers the program on that port until Enter or Ctrl-C.
using System;
using System.Threading;
using Server;

namespace Robot
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            RobotStandIn robot = new RobotStandIn(args[0], (GlobalVariables.RobotType)Enum.Parse(typeof(GlobalVariables.RobotType), args[1]));
            robot.Start();
            Console.WriteLine("Robot " + args[1] + " on " + args[0] + "; Enter or Ctrl-C ends it.");
            ManualResetEvent end = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; end.Set(); };
            new Thread(() => { Console.ReadLine(); end.Set(); }) { IsBackground = true }.Start();
            end.WaitOne();
            robot.Stop();
        }
    }
}
