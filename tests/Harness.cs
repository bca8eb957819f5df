using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Loto.Tests
{
    // Runs the player as a user would: the server stand-in started once in this process on free loopback ports,
    // a script of typed commands in, what the game prints and shows out. Frames advance by a fixed step.
    public static class Harness
    {
        static readonly Lazy<GameServer.Server> server = new Lazy<GameServer.Server>(() => StartServer());

        public static GameServer.Server Server => server.Value;

        // A server stand-in on free loopback ports (the shared one above, or another that a test stops).
        public static GameServer.Server StartServer()
        {
            var started = GameServer.Server.Start(0, 0);
            // One request first, so the game's sign-in at start (3 s of game time) meets a warm server.
            using var client = new System.Net.Http.HttpClient();
            client.PostAsync("http://127.0.0.1:" + started.HttpPort + "/billing/loto/", new System.Net.Http.StringContent("{\"cmd\":\"warm\"}")).Wait();
            return started;
        }

        public static string NewData()
        {
            return Directory.CreateTempSubdirectory("loto").FullName;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // httpPort and photonPort, when given, point the player at those ports instead; more are further options.
        public static Process Start(string data = null, bool withServer = true, float step = 0.05f, int httpPort = 0, int photonPort = 0,
            params string[] more)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "player.dll"));
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(data ?? NewData());
            info.ArgumentList.Add("--server-http");
            info.ArgumentList.Add((httpPort > 0 ? httpPort : withServer ? Server.HttpPort : FreePort()).ToString());
            info.ArgumentList.Add("--server-photon");
            info.ArgumentList.Add((photonPort > 0 ? photonPort : withServer ? Server.PhotonPort : FreePort()).ToString());
            info.ArgumentList.Add("--step");
            info.ArgumentList.Add(step.ToString(System.Globalization.CultureInfo.InvariantCulture));
            foreach (var option in more)
            {
                info.ArgumentList.Add(option);
            }
            return Process.Start(info);
        }

        // Sends the script (one command a line), closes the input and returns all the player printed.
        public static string Play(string script, string data = null, bool withServer = true, float step = 0.05f, int httpPort = 0)
        {
            using var player = Start(data, withServer, step, httpPort);
            return Finish(player, script);
        }

        public static string Finish(Process player, string script, int timeoutSeconds = 240)
        {
            var output = new StringBuilder();
            player.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            player.ErrorDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            player.BeginOutputReadLine();
            player.BeginErrorReadLine();
            player.StandardInput.Write(script.Replace("\r", ""));
            player.StandardInput.Close();
            if (!player.WaitForExit(timeoutSeconds * 1000))
            {
                player.Kill(true);
            }
            player.WaitForExit();
            lock (output)
            {
                return output.ToString();
            }
        }
    }
}
