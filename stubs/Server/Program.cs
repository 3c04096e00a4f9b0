// Start of the stand-in game server (not the real one): "Server [port]", then one operator command a line on standard input.
using System;

namespace Server
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : StandInServer.DefaultPort;

            StandInServer server = new StandInServer(port);
            server.Start();
            Console.WriteLine($"Stand-in server listening on 127.0.0.1:{server.Port}. Type quit to stop.");

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string answer = server.Command(line);
                if (answer != null) Console.WriteLine(answer);
            }

            // Without a console (started in the background), keep serving until the process is ended.
            if (line == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            server.Stop();
        }
    }
}
