/*
 * Plays menu scripts through the player against the in-process server, after Device has prepared a
 * server account for each test. Device gives a fresh data folder a device id that maps to a
 * VK-bound account (type 2) with a name and an avatar URL on the test server, so the game opens on
 * the menu without a login screen. With bonusDue, LastBonus is left null so the daily bonus frame
 * opens; otherwise it is set to today. Most tests feed a whole script to Harness.Play and check
 * the "path: text" lines. The header test instead drives a started process step by step, so it can
 * change the account between two shows.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using GameServer;
using Xunit;

namespace Loto.Tests
{
    // The main menu's header, profile, themes, single-game settings and daily bonus, played through the player.
    public class MenuTests
    {
        // A device whose account (VK-bound, so the game goes straight to the menu) is set up on the server first.
        static string Device(out Account account, bool bonusDue = false)
        {
            string data = Harness.NewData();
            string uid = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(data, "device_id"), uid);
            // The avatar URL points at the test server's own HTTP port.
            string avatar = "http://127.0.0.1:" + Harness.Server.HttpPort + "/avatar/100001_200.png";
            lock (Accounts.Sync)
            {
                account = Accounts.ByUid(uid);
                account.Name = "Tester " + account.Id;
                account.AccType = 2;
                account.AccId = "t" + account.Id;
                account.Avatar = avatar;
                account.LastBonus = bonusDue ? null : DateTime.UtcNow.Date;
            }
            return data;
        }

        [Fact]
        public void HeaderShowsTheAccountAndGetInfoKeepsItCurrent()
        {
            string data = Device(out var account);
            using var player = Harness.Start(data);
            player.StandardInput.Write("wait 5\nshow\n");
            player.StandardInput.Flush();
            // Reads up to the header's last line before changing the account on the server.
            var reading = Task.Run(() =>
            {
                // Reading stops at the first ProfilePicture line, taken as the end of the header
                // in the first show; if that line never arrives within 60 seconds the player is
                // killed, and Result holds whatever was read by then.
                string line, read = "";
                while ((line = player.StandardOutput.ReadLine()) != null && !line.StartsWith("MainMenu/ProfilePicture"))
                {
                    read += line + "\n";
                }
                return read;
            });
            if (!reading.Wait(60000))
            {
                player.Kill(true);
            }
            string first = reading.Result;
            // The account changes only after the first show has been read, so the later show can
            // reflect it only through the get_info request asserted below.
            lock (Accounts.Sync)
            {
                account.Silver = 4321;
                account.Gold = 12;
                account.Exp = 40;
            }
            // Stdin is closed after quit so that ReadToEnd returns once the process exits.
            player.StandardInput.Write("wait 8\nshow\nquit\n");
            player.StandardInput.Close();
            string later = player.StandardOutput.ReadToEnd();
            Assert.Contains("MainMenu/NameTextMesh: " + account.Name, first);
            Assert.Contains("MainMenu/ExpTextMesh: Level: 1 Exp: 0/100", first);
            // 5000 silver and "Exp: 0/100" at level 1 are the starting values before the account
            // is changed.
            Assert.Contains("MainMenu/InfoBar/silverCoins_t: 5000", first);
            Assert.Contains("\"cmd\":\"get_info\"", later);
            Assert.Contains("MainMenu/InfoBar/silverCoins_t: 4321", later);
            Assert.Contains("MainMenu/InfoBar/goldCoins_t: 12", later);
            Assert.Contains("MainMenu/ExpTextMesh: Level: 1 Exp: 40/100", later);
        }

        [Fact]
        public void ProfileShowsTheAccountAndItsButtonsLeadOn()
        {
            string data = Device(out var account);
            lock (Accounts.Sync)
            {
                // A stored Exp of 150 at level 2 is expected to show as 50 in the profile's exp
                // text.
                account.Level = 2;
                account.Exp = 150;
                account.Silver = 1234;
            }
            string output = Harness.Play("wait 5\ntap ProfileButton\nwait 1\nshow\n"
                + "tap accountButton\nwait 1\ntap AuthorizationFrame/BackButton\nwait 1\n"
                + "tap friendsButton\nwait 1\ntap FriendsFrame/BackButton\nwait 1\n"
                + "tap statisticsButton\nwait 1\nshow\ntap StatisticsFrame/BackButton\nwait 1\n"
                + "tap storeButton\nwait 1\ntap TabbedStoreFrame/BackButton\nwait 1\n"
                + "tap ProfileButton\nwait 1\ntap ProfileFrame/dailyBonusButton\nwait 1\ntap DailyBonusFrame/BackButton\nwait 1\nquit\n", data);
            // Every frame is opened and then left through its BackButton; a "no such object" line
            // would mean that one of these taps found no target.
            Assert.DoesNotContain("no such object", output);
            Assert.Contains("MainMenu/ProfileFrame/lvlText: 2", output);
            Assert.Contains("MainMenu/ProfileFrame/expText: 50", output);
            Assert.Contains("MainMenu/ProfileFrame/silverText: 1234", output);
            Assert.Contains("MainMenu/ProfileFrame/goldText: 50", output);
            Assert.Contains("MainMenu/ProfileFrame/nameText: " + account.Name, output);
            Assert.Contains("MainMenu/StatisticsFrame/bestScore: 0", output);
        }

        [Fact]
        public void ThemesShowBetsAndLobbyPlayersAndTurn()
        {
            // Another player waits in a room of the first theme's lobby.
            string other = Device(out _);
            // A second player process enters a room of the first theme's lobby after 8 seconds and
            // stays for up to 200 more, so the first show, at 30 seconds, counts at least one
            // player.
            using var waiting = Harness.Start(other);
            var room = Task.Run(() => Harness.Finish(waiting, "wait 8\ntap PlayButton\nwait 200\nquit\n"));
            string output = Harness.Play("wait 30\nshow\ntap NextButton\ntap NextButton\nwait 1\nshow\ntap PrevButton\nwait 1\nshow\n"
                + "tap ThemeSelectFrame/rewardedButton\nwait 1\nshow\nquit\n", Device(out _));
            waiting.Kill(true);
            room.Wait();
            // Each show prints the silver text once, so splitting on it gives the text before the
            // first show plus one part per show: four shows, five parts.
            var shows = output.Split("MainMenu/InfoBar/silverCoins_t");
            Assert.Equal(5, shows.Length);
            // The selected theme is the one whose panel shows.
            Assert.Matches(@"BetText: 100\n.*PlayersText: [1-9]\n.*ArtRenderer \[sprite\]\n.*Panel \[sprite\]", shows[1]);
            Assert.Matches(@"BetText: 1000\n(.*PlayersText: \d+\n)?.*ArtRenderer \[sprite\]\n.*Panel \[sprite\]", shows[2]);
            Assert.Matches(@"BetText: 500\n(.*PlayersText: \d+\n)?.*ArtRenderer \[sprite\]\n.*Panel \[sprite\]", shows[3]);
            // The rewarded button leads to the store.
            Assert.Contains("MainMenu/TabbedStoreFrame/", shows[4]);
            Assert.DoesNotContain("ThemeSelectFrame", shows[4]);
        }

        [Fact]
        public void SinglePlayerSettingsAreShownAndSavedAndPlayLoadsTheThemesScene()
        {
            string data = Device(out _);
            // Next, then singleplayerButton, selects single play; button indexes 3, 0 and 5 give 5
            // players, 1 ticket and 1.5 s, as asserted below.
            string output = Harness.Play("wait 5\ntap NextButton\ntap singleplayerButton\ntap PlayButton\nwait 1\n"
                + "tap playerSelect/buttons3\ntap ticketsSelect/buttons0\ntap speedSelect/buttons5\nwait 1\nshow\n"
                + "tap SinglePlayerSettingsFrame/playButton\nwait 5\nshow\nquit\n", data);
            Assert.DoesNotContain("no such object", output);
            Assert.Contains("MainMenu/SinglePlayerSettingsFrame/playersText: 5", output);
            Assert.Contains("MainMenu/SinglePlayerSettingsFrame/ticketsText: 1", output);
            Assert.Contains("MainMenu/SinglePlayerSettingsFrame/speedText: 1.5s", output);
            string prefs = File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"));
            Assert.Contains("playersCount\\u0022:5,\\u0022ticketsCount\\u0022:1,\\u0022speed\\u0022:1.5", prefs);
            // Finds the scene load by a line that the player prints; no MainMenu text may follow
            // it.
            int loaded = output.IndexOf("False, System.String[], 1");
            Assert.True(loaded > 0, output);
            Assert.DoesNotContain("MainMenu/", output.Substring(loaded));
        }

        [Fact]
        public void DueDailyBonusOpensAndTakeCreditsIt()
        {
            string data = Device(out var account, bonusDue: true);
            string output = Harness.Play("wait 5\nshow\ntap ButtonTake\nwait 2\nshow\nquit\n", data);
            // A due bonus opens on day 1 in place of the themes, and Take adds 100 silver to the
            // starting 5000.
            Assert.Contains("MainMenu/DailyBonusFrame/CurrentDayTextMesh: День 1", output);
            Assert.DoesNotContain("MainMenu/ThemeSelectFrame", output);
            Assert.Contains("\"cmd\":\"get_bonus\"", output);
            Assert.Contains("MainMenu/Notification/notifyText: +100 серебряных монет +0 золотых монет", output);
            Assert.Contains("MainMenu/InfoBar/silverCoins_t: 5100", output);
            Assert.Equal(5100, account.Silver);
        }

        [Fact]
        public void DailyBonusNotDueLeavesTheThemesAndHasNoTake()
        {
            string data = Device(out var account);
            lock (Accounts.Sync)
            {
                // With today's bonus already taken and BonusDay 2, the frame opened from the
                // profile shows day 3 without a Take button, so the tap prints "no such object",
                // no get_bonus request is sent and the silver stays at 5000.
                account.BonusDay = 2;
            }
            string output = Harness.Play("wait 5\nshow\ntap ProfileButton\nwait 1\ntap ProfileFrame/dailyBonusButton\nwait 1\nshow\ntap ButtonTake\nquit\n", data);
            var shows = output.Split("MainMenu/InfoBar/silverCoins_t");
            Assert.Contains("MainMenu/ThemeSelectFrame", shows[1]);
            Assert.DoesNotContain("ThemeSelectFrame/dailyBonusButton", shows[1]);
            Assert.Contains("MainMenu/DailyBonusFrame/CurrentDayTextMesh: День 3", shows[2]);
            Assert.Contains("no such object", output);
            Assert.DoesNotContain("get_bonus", output);
            Assert.Equal(5000, account.Silver);
        }
    }
}
