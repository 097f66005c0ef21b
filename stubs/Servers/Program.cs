// Stands in for the outside servers the program talks to: runs ServersStandIn from the command line.
using System;

namespace Servers
{
    /// <summary>
    /// Runs the servers' stand-in: Servers folder http_port smtp_port, until Enter on an empty line
    /// or Ctrl-C. Any other line is a request (e.g. get_settings) for the open remote-access sessions.
    /// </summary>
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
            Console.WriteLine($"Serving {servers.Folder} on http://localhost:{args[1]}/ and SMTP port {args[2]}; a line (e.g. get_settings) asks the open remote session, Enter stops.");
            string line;
            while (!string.IsNullOrEmpty(line = Console.ReadLine()))
            {
                Console.WriteLine($"{line}: posted to {servers.Post_remote_request(line)} open session(s)");
            }
            if (line == null)
            {
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);   // no console: until Ctrl-C
            }
            servers.Stop();
        }
    }
}
