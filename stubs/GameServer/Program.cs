// Stand-in for the game's server: the program, `--http 8080 --photon 5055` by default (`--keg-seconds S` for shorter games).
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Reads option pairs (an unpaired last argument is ignored), starts the HTTP and Photon
    /// endpoints, then waits for Ctrl+C or a typed quit and stops them.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int http = 8080;
            int photon = 5055;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--http")
                {
                    http = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--photon")
                {
                    photon = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--keg-seconds")
                {
                    // Shorter online games; the players are given the same --keg-seconds.
                    RoomRules.StepSeconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            var server = Server.Start(http, photon);
            Console.WriteLine("Game server stand-in: account API on http://127.0.0.1:{0}/, Photon on 127.0.0.1:{1}", server.HttpPort, server.PhotonPort);
            Console.WriteLine("Type quit (or stop the process) to end it.");
            var quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                quit.Set();
            };
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                    {
                        quit.Set();
                    }
                }
            }) { IsBackground = true }.Start();
            quit.WaitOne();
            server.Stop();
        }
    }
}
