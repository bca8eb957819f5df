using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;
using ServerRoom = GameServer.Room;

namespace Loto.Tests
{
    // Online play (jobs 20, 23-27): two players as two processes of the player, the server stand-in in this process
    // with shorter room timings. One collection, run alone, so no other test's rooms or load meet these.
    [CollectionDefinition("Online", DisableParallelization = true)]
    public class OnlineCollection
    {
    }

    [Collection("Online")]
    public class OnlineTests
    {
        public OnlineTests()
        {
            RoomRules.CloseMs = 2000;
            RoomRules.StartMs = 1500;
            RoomRules.StepSeconds = 1f;
            lock (PhotonServer.Sync)
            {
                foreach (var room in Harness.Server.Photon.Rooms)
                {
                    room.IsOpen = room.IsVisible = false;
                }
            }
        }

        // The server's room that player is in (the latest).
        static ServerRoom RoomOf(Client c)
        {
            lock (PhotonServer.Sync)
            {
                return Harness.Server.Photon.Rooms.LastOrDefault(r => r.Players.Any(p => p.UserId == c.Uid));
            }
        }

        // Two players in a new room of the first theme (bet 100): the first creates it, the second joins it.
        static (Client, Client) Meet(float kegSeconds = 1f, int silver = 5000)
        {
            var a = new Client("Anna", kegSeconds, silver);
            var b = new Client("Boris", kegSeconds, silver);
            a.Until("MainMenu/NameTextMesh");
            b.Until("MainMenu/NameTextMesh");
            a.Play();
            a.Until("onlineRoom/PlayersList");
            b.Play();
            b.Until("onlineRoom/PlayersList");
            return (a, b);
        }

        [Fact]
        public void MultiplayerPlayCreatesARoomOfTheThemesLobbyOrJoinsOne()
        {
            using var offline = new Client("Olga", 1f, 5000, photonPort: Harness.FreePort());
            var (a, b) = Meet();
            using (a)
            using (b)
            {
                offline.Until("MainMenu/NameTextMesh");
                offline.Play();
                Assert.Contains("Notification/notifyText: Нет подключения к сети", offline.Until("notifyText"));

                // The first found no room of that bet and created one; the second joined it.
                Assert.Contains("JOIN True", a.Log);
                Assert.Contains("JOIN True", b.Log);
                var room = RoomOf(a);
                lock (PhotonServer.Sync)
                {
                    Assert.Equal("classic", room.Lobby);
                    Assert.Equal(100, room.Properties["7"]);
                    Assert.Equal(new[] { a.Uid, b.Uid }, room.Players.Select(p => p.UserId));
                }
            }
        }
    }

    // One player process, its account made first (VK-bound, so it signs straight in; today's bonus taken), fed commands a
    // batch at a time.
    public sealed class Client : IDisposable
    {
        readonly Process player;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        readonly StringBuilder all = new StringBuilder();
        int batches;

        public readonly string Uid = Guid.NewGuid().ToString("N");

        public Client(string name, float kegSeconds, int silver, GameServer.Server server = null, int photonPort = 0)
        {
            string data = Harness.NewData();
            File.WriteAllText(Path.Combine(data, "device_id"), Uid);
            lock (Accounts.Sync)
            {
                var account = Accounts.ByUid(Uid);
                account.Name = name;
                account.AccType = 2;
                account.AccId = Uid;
                account.Avatar = "http://127.0.0.1:" + (server ?? Harness.Server).HttpPort + "/avatar/100001_200.png";
                account.Silver = silver;
                account.LastBonus = DateTime.UtcNow.Date;
            }
            player = Harness.Start(data, httpPort: server?.HttpPort ?? 0, photonPort: server?.PhotonPort ?? photonPort,
                more: new[] { "--keg-seconds", kegSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture) });
            player.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            player.ErrorDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            player.BeginOutputReadLine();
            player.BeginErrorReadLine();
        }

        public Account Account
        {
            get
            {
                lock (Accounts.Sync)
                {
                    return Accounts.ByUid(Uid);
                }
            }
        }

        public string Log
        {
            get { return all.ToString(); }
        }

        // The theme on screen (the first), its multiplayer side, Play.
        public string Play()
        {
            return Do("tap multiplayerButton", "wait 0.5", "tap PlayButton", "wait 0.5");
        }

        public string Do(params string[] commands)
        {
            string end = "unknown command: end" + ++batches;
            player.StandardInput.Write(string.Join("\n", commands) + "\nend" + batches + "\n");
            player.StandardInput.Flush();
            var batch = new StringBuilder();
            string line;
            while (lines.TryTake(out line, TimeSpan.FromSeconds(60)) && line != end)
            {
                batch.Append(line).Append('\n');
            }
            Assert.Equal(end, line);
            all.Append(batch);
            return batch.ToString();
        }

        // Waits (a tenth of a real second at a time) until the screen or the log holds that text; returns that batch.
        public string Until(string text, int seconds = 40)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                string output = Do("wait 0.5", "show");
                if (output.Contains(text))
                {
                    File.AppendAllText("/tmp/h9/timing", DateTime.Now.ToString("HH:mm:ss.fff") + " " + text + " after " + clock.Elapsed.TotalSeconds + "\n");
                    return output;
                }
            }
            throw new Xunit.Sdk.XunitException("never shown: " + text + "\n" + Log.Substring(Math.Max(0, Log.Length - 3000)));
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
