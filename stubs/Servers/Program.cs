// Stands in for the outside servers the program talks to: runs ServersStandIn from the command line.
using System;

namespace Servers
{
    /// <summary>Runs the servers' stand-in: Servers folder http_port smtp_port, until Enter or Ctrl-C.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: Servers <folder> <http_port> <smtp_port>");
                return;
            }
            ServersStandIn servers = new ServersStandIn(args[0], int.Parse(args[1]), int.Parse(args[2]));
            servers.Start();
            Console.WriteLine($"Serving {servers.Folder} on http://localhost:{args[1]}/ and SMTP port {args[2]}; Enter stops.");
            if (Console.ReadLine() == null)
            {
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);   // no console: until Ctrl-C
            }
            servers.Stop();
        }
    }
}
