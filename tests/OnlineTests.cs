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
            var server = Harness.Server;
            lock (PhotonServer.Sync)
            {
                foreach (var room in server.Photon.Rooms)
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
        static (Client, Client) Meet(float kegSeconds = 1f, int silver = 5000, GameServer.Server server = null)
        {
            var a = new Client("Anna", kegSeconds, silver, server);
            var b = new Client("Boris", kegSeconds, silver, server);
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

        static int Marks(string shown)
        {
            return Regex.Matches(shown, "playerLinePrefab\\(Clone\\)/readySignalRenderer \\[sprite\\]").Count;
        }

        [Fact]
        public void RoomListsBothReadyWithTheBankCancelReadyCountdownAndExitLeaves()
        {
            RoomRules.CloseMs = 9000;
            var (a, b) = Meet();
            using (a)
            using (b)
            {
                // Both are ready on entering: both listed and marked, the bank holds both bets, the close counts down.
                string room = b.Until("onlineRoom/LoadingView/text");
                Assert.Contains("PlayersList/playerLinePrefab(Clone)/nameText: Anna", room);
                Assert.Contains("PlayersList/playerLinePrefab(Clone)/nameText: Boris", room);
                Assert.Equal(2, Marks(room));
                Assert.Contains("coinsPanel/onlineInfo/BankText: 200", room);
                Assert.Contains("coinsPanel/onlineInfo/SilverText: 4900", room);

                // Cancel (Escape while ready): no mark, the Ready button, and the countdown stops for both.
                room = b.Do("key Escape", "wait 1", "show");
                Assert.Contains("onlineRoom/readyButton [sprite]", room);
                Assert.Equal(1, Marks(room));
                room = a.Do("wait 5", "show");
                Assert.Equal(1, Marks(room));
                Assert.DoesNotContain("onlineRoom/LoadingView/text", room);
                var server = RoomOf(a);
                lock (PhotonServer.Sync)
                {
                    Assert.Equal((byte)0, server.Players[1].Properties["2"]);
                    Assert.Equal(0, server.Properties["2"]);
                }

                // Ready again: the close counts down again.
                room = b.Do("tap readyButton", "wait 1", "show");
                Assert.DoesNotContain("onlineRoom/readyButton", room);
                Assert.Equal(2, Marks(room));
                a.Until("onlineRoom/LoadingView/text");

                // Exit before the close: back to the menu, the bet returned; the other stays, alone, with the bank of one.
                Assert.Contains("MainMenu/NameTextMesh: Anna", a.Do("tap onlineRoom/exitButton", "wait 3", "show"));
                room = b.Until("BankText: 100");
                Assert.Equal(1, Regex.Matches(room, "nameText: (Anna|Boris)").Count);
                Assert.Equal(5000, a.Account.Silver);
                lock (PhotonServer.Sync)
                {
                    Assert.Equal(new[] { b.Uid }, server.Players.Select(p => p.UserId));
                }
            }
        }

        // Marks each drawn number on that player's tickets while it may (the history shows the last kegs), until the
        // finish screen shows; returns that screen.
        static string MarkToTheEnd(Client c)
        {
            var seen = new System.Collections.Generic.HashSet<string>();
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60;)
            {
                string shown = c.Do("wait 0.2", "show");
                if (shown.Contains("onlineFinish/FinishBonuses1"))
                {
                    return shown;
                }
                foreach (Match keg in Regex.Matches(shown, "/history/keg_\\d+/NumberTextMesh: (\\d+)\n"))
                {
                    var cells = Regex.Matches(shown, "/((?:firstTicket|ticket_\\d+)/(?:firstCell|cell_\\d+))/numberTextMesh: " + keg.Groups[1].Value + "\n");
                    c.Do(cells.Select(m => m.Groups[1].Value).Where(seen.Add).Select(cell => "tap " + cell + "/button").ToArray());
                }
            }
            throw new Xunit.Sdk.XunitException("no finish screen");
        }

        static string Bag(Client c)
        {
            return Regex.Match(c.Log, "\n((?:\\d+, ){89}\\d+)\n").Groups[1].Value;
        }

        [Fact]
        public void GameHasTheServersKegsAndTicketsSendsRowsAndEndsWithRankWinningsExperienceAndAChest()
        {
            RoomRules.StepSeconds = 0.2f;
            var (a, b) = Meet(0.2f);
            using (a)
            using (b)
            {
                // The close, then the start at the server's time: the kegs come out in the order the server dealt to both.
                string start = a.Until("history/keg_0");
                Assert.Contains("TO START TIMER FINISHED", a.Log);
                Assert.Equal(3, Regex.Matches(start, "ticketsScroll/\\w+/background").Count);
                string end = MarkToTheEnd(a);
                Assert.NotEmpty(Bag(a));
                b.Until("onlineFinish/FinishBonuses1");
                Assert.Equal(Bag(a), Bag(b));

                // Anna marked and sent each row she completed; the server made her the winner of all three, as both screens show.
                for (int i = 0; i < Loto.Data.Ticket.rows; i++)
                {
                    Assert.Matches("SEND CONDITION: .*\"index\":" + i + ",", a.Log);
                }
                lock (PhotonServer.Sync)
                {
                    Assert.Equal((byte)2, RoomOf(a).Players[0].Properties["5"]);
                    Assert.False(RoomOf(a).Players[1].Properties.ContainsKey("5"));
                }
                string other = b.Do("show");
                Assert.Equal(3, Regex.Matches(other, "avatarPositions1/firstAvatar\\(Clone\\)/states\\d \\[sprite\\]").Count);

                // Her finish screen: rank, the whole bank (each row's share on its card), experience, a chest, the level bar.
                end = a.Until("LevelBar/ProgressText: 85 / 100");
                Assert.Contains("FinishBonuses1/bottomText: +200", end);
                Assert.Contains("FinishBonuses2/bottomText: +85", end);
                Assert.Contains("FinishBonuses3/bottomText: Сундук", end);
                Assert.Contains("AvatarFinishViews0/Text: +40", end);
                Assert.Contains("AvatarFinishViews1/Text: +60", end);
                Assert.Contains("AvatarFinishViews2/Text: +100", end);
                Assert.Contains("FinishBonuses1/bottomText: +0", other);
                Assert.Contains("FinishBonuses2/bottomText: +10", other);
                Assert.DoesNotContain("FinishBonuses3", other);
                Assert.Equal(5100, a.Account.Silver);
                Assert.Equal(4900, b.Account.Silver);

                // The chest she won waits, pending, and the menu offers it.
                Assert.Contains("MainMenu/OpenChestMenuView/OpenLabel: Открыть сундук за 1000 монет?",
                    a.Do("wait 4", "tap onlineFinish/exitButton", "wait 4", "show"));
                Assert.Single(a.Account.Chests, c => !c.InInventory);
            }
        }

        [Fact]
        public void BoostersArePaidThroughTheServerAndTakeEffect()
        {
            RoomRules.StepSeconds = 0.5f;
            var (a, b) = Meet(0.5f);
            using (a)
            using (b)
            {
                // At the start: an extra ticket, the highlight and the return of a missed number.
                a.Until("history/keg_0");
                string shown = a.Do("tap BuyTicketButton", "tap HighlightBonus/ButtonView", "tap CheckMissedBonus/ButtonView", "wait 1", "show");
                Assert.Contains("ticketsScroll/ticket_3/background [sprite]", shown);
                a.Until("/highlightRenderer [sprite]");

                // A number gone by unmarked lights up; tapping it marks it, once.
                shown = a.Until("/lightMissedRenderer [sprite]");
                string missed = Regex.Match(shown, "/((?:firstTicket|ticket_\\d+)/(?:firstCell|cell_\\d+))/lightMissedRenderer").Groups[1].Value;
                a.Do("tap " + missed + "/button");
                Assert.Contains("check type Missed", a.Log);

                // Auto-marks: one, then five more; the next numbers on the tickets mark themselves.
                Assert.Contains("AutoCheckInfo/countTextMesh: 1", a.Do("tap AutoCheckOneBonus/ButtonView", "wait 1", "show"));
                a.Do("tap AutoCheckFiveBonus/ButtonView");
                a.Until("check type Auto");
                int paid = Loto.Data.Booster.countCoins.Sum();
                Assert.Equal(5000 - 100 - paid, a.Account.Silver);
                Assert.Contains("coinsPanel/onlineInfo/SilverText: " + (4900 - paid), a.Do("show"));
            }
        }

        // Two players in a game, the first left with 20 silver after the bet.
        static (Client, Client) Poor()
        {
            var (a, b) = Meet(1f, 120);
            a.Until("history/keg_0");
            return (a, b);
        }

        [Fact]
        public void TooLittleForABoosterOpensTheQuickBuyFrameWhosePacksTheStoreAnswersUnpaid()
        {
            var (a, b) = Poor();
            using (a)
            using (b)
            {
                string shown = a.Do("tap AutoCheckOneBonus/ButtonView", "wait 1", "show");
                Assert.Contains("instaBuy/goldPanel [sprite]", shown);
                Assert.Contains("instaBuy/silverPanel [sprite]", a.Do("tap showSilverButton", "wait 0.5", "show"));
                // The first tap starts the store (its packs are not known yet); then each pack is answered unpaid.
                a.Do("tap buySilverButtons0", "wait 1", "tap buySilverButtons0", "wait 1", "tap showGoldButton", "wait 0.5", "tap buyGoldButtons2", "wait 1");
                Assert.Matches("OnPurchaseFailed: FAIL. Product: '[^']*2000silver'", a.Log);
                Assert.Matches("OnPurchaseFailed: FAIL. Product: '[^']*120gold'", a.Log);
                Assert.DoesNotContain("instaBuy/", a.Do("tap instaBuy/backButton", "wait 0.5", "show"));
                Assert.Equal(20, a.Account.Silver);
            }
        }

        [Fact]
        public void ABoosterTooDearIsNeitherPaidNorGiven()
        {
            var (a, b) = Poor();
            using (a)
            using (b)
            {
                // The game asks the server for none; asked all the same, the server answers only with the balance.
                a.Do("tap AutoCheckOneBonus/ButtonView", "wait 1");
                var room = RoomOf(a);
                lock (PhotonServer.Sync)
                {
                    new RoomRules().OnEvent(room, room.Players[0], (byte)Module.Event.gameplay, NetworkComponent.GetFormatTable(
                        new[] { (byte)Network.Property.Key.Booster.name }, (byte)Network.Property.Value.Booster.autoOneCheck));
                }
                string shown = a.Do("wait 2", "show");
                Assert.Contains("coinsPanel/onlineInfo/SilverText: 20", shown);
                Assert.DoesNotContain("AutoCheckInfo/countTextMesh", shown);
                Assert.DoesNotContain("Got event: 3,", a.Log);
                Assert.Equal(20, a.Account.Silver);
            }
        }

        [Fact]
        public void LosingTheServerShowsTheDisconnectMenuWhoseExitLeadsToTheMenu()
        {
            var server = Harness.StartServer();
            var (a, b) = Meet(server: server);
            using (a)
            using (b)
            {
                server.Stop();
                string shown = a.Until("disconnectMenu/exitButton");
                Assert.Contains("disconnectMenu/MessageTextMesh: Вы были отключены", shown);
                Assert.Contains("MainMenu/NameTextMesh: Anna", a.Do("tap disconnectMenu/exitButton", "wait 3", "show"));
            }
        }

        [Fact]
        public void AbandonedGameGoesBackToTheRoomWhichPlaysOnWithANewcomer()
        {
            var (a, b) = Meet();
            using (a)
            using (b)
            {
                // Boris leaves the game: with one player left the server abandons it, and Anna is back in the room.
                a.Until("history/keg_0");
                b.Do("tap pauseButton/Button", "wait 1", "tap pauseMenu/exitButton", "wait 1");
                string room = a.Until("onlineRoom/PlayersList");
                Assert.Contains("ABANDON", a.Log);
                Assert.DoesNotContain("ticketsScroll/firstTicket/background", room);
                room = a.Do("wait 3", "show");
                Assert.Contains("PlayersList/playerLinePrefab(Clone)/nameText: Anna", room);
                Assert.DoesNotContain("nameText: Boris", room);

                // The room is open again: a newcomer finds it, both are ready, and the next game starts.
                using var c = new Client("Carl", 1f, 5000);
                c.Until("MainMenu/NameTextMesh");
                c.Play();
                room = a.Until("onlineRoom/LoadingView/text");
                Assert.Contains("nameText: Carl", room);
                Assert.Equal(2, Marks(room));
                c.Until("history/keg_0");
                a.Until("STARTED GAME");
                Assert.Equal(2, Regex.Matches(a.Log, "STARTED GAME").Count);
                // Back in the room, each change of the room's properties is taken once.
                var changes = Regex.Matches(a.Log.Substring(a.Log.IndexOf("ABANDON")), "Properties changed: .*").Select(m => m.Value).ToList();
                Assert.Equal(changes.Distinct(), changes);
                lock (PhotonServer.Sync)
                {
                    Assert.Equal(new[] { a.Uid, c.Uid }, RoomOf(a).Players.Select(p => p.UserId));
                }
            }
        }

        [Fact]
        public void ABetAboveTheBalanceOpensTheStoreInsteadOfARoom()
        {
            using var a = new Client("Anna", 1f, 99);
            a.Until("MainMenu/NameTextMesh");
            string shown = a.Do("tap multiplayerButton", "wait 0.5", "tap PlayButton", "wait 1", "show");
            Assert.Contains("MainMenu/TabbedStoreFrame/", shown);
            Assert.DoesNotContain("ThemeSelectFrame", shown);
            Assert.Null(RoomOf(a));
            Assert.DoesNotContain("JOIN", a.Log);
        }

        [Fact]
        public void ARowClaimedBeforeItsNumbersAreDrawnIsRefused()
        {
            RoomRules.StepSeconds = 0.2f;
            var (a, b) = Meet(0.2f);
            using (a)
            using (b)
            {
                // Anna's first ticket, and of its rows the one whose numbers all come out first.
                string shown = a.Until("history/keg_0");
                var numbers = Regex.Matches(shown, "firstTicket/\\w+/numberTextMesh: (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).OrderBy(n => n);
                int ticket = Array.FindIndex(Loto.Data.Ticket.values, t => t.OrderBy(n => n).SequenceEqual(numbers));
                var bag = Bag(a).Split(", ").Select(int.Parse).ToList();
                var rows = Loto.Data.Pattern.values.Select(cells => cells.Max(c => bag.IndexOf(Loto.Data.Ticket.values[ticket][c]))).ToList();
                int row = rows.IndexOf(rows.Min());

                // Claimed at once, as a cheating game would, the row is refused; claimed once its numbers are out, it wins.
                string claim = new Protocols.GameProtocol.ConditionInfo { ticketNr = ticket, index = 0, patterns = new[] { row } }.Serialize();
                var room = RoomOf(a);
                void Claim()
                {
                    lock (PhotonServer.Sync)
                    {
                        new RoomRules().OnEvent(room, room.Players[0], (byte)Module.Event.gameplay,
                            NetworkComponent.GetFormatTable(new[] { (byte)Network.Property.Key.Player.condition }, claim));
                    }
                }
                Claim();
                a.Until("Game step: " + rows.Min() + "\n");
                lock (PhotonServer.Sync)
                {
                    Assert.False(room.Players[0].Properties.ContainsKey("5"));
                }
                Claim();
                Assert.Contains("firstAvatar/states0 [sprite]", a.Do("wait 1", "show"));
                lock (PhotonServer.Sync)
                {
                    Assert.Equal((byte)0, room.Players[0].Properties["5"]);
                }
            }
        }

        [Fact]
        public void TheBankIsSharedAmongTheRowsWinnersByLotoDataWin()
        {
            RoomRules.StepSeconds = 0.2f;
            var (a, b) = Meet(0.2f);
            using (a)
            using (b)
            {
                // Both mark all they can: who wins which row is the server's to say.
                a.Until("history/keg_0");
                var other = System.Threading.Tasks.Task.Run(() => MarkToTheEnd(b));
                MarkToTheEnd(a);
                other.Wait();
                string end = a.Until("AvatarFinishViews2/Text");

                // Each row's card shows its winner and its share of the bank (two bets of 100), which the winner got.
                var gains = new System.Collections.Generic.Dictionary<string, int> { { "Anna", 0 }, { "Boris", 0 } };
                for (int i = 0; i < Loto.Data.Ticket.rows; i++)
                {
                    int share = (int)(Loto.Data.Win.percents[i] * 200 / 100);
                    Assert.Contains("AvatarFinishViews" + i + "/Text: +" + share + "\n", end);
                    gains[Regex.Match(end, "AvatarFinishViews" + i + "/NameText: (\\w+)").Groups[1].Value] += share;
                }
                Assert.Equal(4900 + gains["Anna"], a.Account.Silver);
                Assert.Equal(4900 + gains["Boris"], b.Account.Silver);
                Assert.Contains("FinishBonuses1/bottomText: +" + gains["Anna"] + "\n", end);
            }
        }
    }

    // One player process, its account made first (VK-bound, so it signs straight in; today's bonus taken), fed commands a
    // batch at a time.
    public sealed class Client : IDisposable
    {
        readonly Live live;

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
            live = new Live(Harness.Start(data, httpPort: server?.HttpPort ?? 0, photonPort: server?.PhotonPort ?? photonPort,
                more: new[] { "--keg-seconds", kegSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture) }), data);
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
            get { return live.Output; }
        }

        // The theme on screen (the first), its multiplayer side, Play.
        public string Play()
        {
            return Do("tap multiplayerButton", "wait 0.5", "tap PlayButton", "wait 0.5");
        }

        public string Do(params string[] commands)
        {
            return live.Do(commands);
        }

        // Waits (half a second of game time at a time, for at most 40 real seconds) until the screen or the log holds that
        // text; returns that batch.
        public string Until(string text)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 40)
            {
                string output = Do("wait 0.5", "show");
                if (output.Contains(text))
                {
                    return output;
                }
            }
            throw new Xunit.Sdk.XunitException("never shown: " + text + "\n" + Log.Substring(Math.Max(0, Log.Length - 3000)));
        }

        public void Dispose()
        {
            live.Dispose();
        }
    }
}
