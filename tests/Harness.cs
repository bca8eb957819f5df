using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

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

    // A player process driven one batch of commands at a time: a batch ends with a command the player does not know,
    // whose answer marks where the batch's output ends. Between batches the game runs on (ten times real time).
    public sealed class Live : IDisposable
    {
        readonly Process player;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        readonly System.Text.StringBuilder all = new System.Text.StringBuilder();
        int batches;

        public readonly string Data;

        public Live(string data) : this(Harness.Start(data), data)
        {
        }

        public Live(Process player, string data)
        {
            Data = data;
            this.player = player;
            player.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            player.ErrorDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            player.BeginOutputReadLine();
            player.BeginErrorReadLine();
        }

        public string Output
        {
            get { return all.ToString(); }
        }

        public string Do(params string[] commands)
        {
            string end = "unknown command: end" + ++batches;
            player.StandardInput.Write(string.Join("\n", commands) + "\nend" + batches + "\n");
            player.StandardInput.Flush();
            var batch = new System.Text.StringBuilder();
            string line;
            while (lines.TryTake(out line, TimeSpan.FromSeconds(60)) && line != end)
            {
                batch.Append(line).Append('\n');
            }
            Assert.Equal(end, line);
            all.Append(batch);
            return batch.ToString();
        }

        // Repeats the commands (then a show) until what they print holds that text; returns that output.
        public string Until(string text, params string[] commands)
        {
            for (int i = 0; i < 60; i++)
            {
                string output = Do(commands.Length > 0 ? commands.Append("show").ToArray() : new[] { "wait 1", "show" });
                if (output.Contains(text))
                {
                    return output;
                }
                commands = new[] { "wait 1" };
            }
            throw new Xunit.Sdk.XunitException("never shown: " + text);
        }

        public void Dispose()
        {
            try
            {
                player.StandardInput.WriteLine("quit");
                player.StandardInput.Close();
            }
            catch (IOException)
            {
            }
            if (!player.WaitForExit(10000))
            {
                player.Kill(true);
            }
            player.Dispose();
        }
    }
}
