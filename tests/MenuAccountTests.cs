/*
 * Drives the menu's account, friends, leaderboard, settings, statistics and back/exit flows in two
 * ways. Most tests feed command scripts to Harness.Play and match the "path: text" lines that each
 * show prints. For what that output cannot reveal, InProcessGame runs the game inside the test
 * process and reads its objects directly. NewPlayer prepares every run: a fresh data folder with a
 * device id, optional saved prefs, and server accounts whose daily bonus is already marked taken.
 * Server accounts are read and changed only under Accounts.Sync. MenuInProcessTests shares one
 * InProcessGame through a class fixture, so its tests act on one running game in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Loto.Tests
{
    // main_menu's account, friends, leaderboard, settings, statistics and back/exit jobs, played through the player.
    public class MenuAccountTests
    {
        /// <summary>
        /// Script prefixes that wait for the first screen, tap a sign-in button and wait again;
        /// every played script in this class starts with one of them.
        /// </summary>
        const string Guest = "wait 3\ntap loginGuest\nwait 3\n", Vk = "wait 3\ntap loginVkontakte\nwait 3\n";

        // A new player's data folder (its device id, saved prefs) whose account, like the VK user's, took today's bonus.
        internal static string NewPlayer(out string uid, string prefs = null)
        {
            string data = Harness.NewData();
            uid = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(data, "device_id"), uid);
            // Prefs are written only when given; otherwise this method leaves no PlayerPrefs.json
            // in the folder.
            if (prefs != null)
            {
                File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), prefs);
            }
            lock (Accounts.Sync)
            {
                // Today's UTC date as LastBonus marks the bonus taken, which keeps the daily bonus
                // frame from opening over the menu, as MenuTests shows for the due case.
                Accounts.ByUid(uid).LastBonus = DateTime.UtcNow.Date;
                // Looks for the shared VK account (type 2, id 100001) before binding it, so
                // repeated calls reuse one account; its bonus date is set to today whether it was
                // found or just bound.
                var vk = Accounts.Ranked().FirstOrDefault(a => a.AccType == 2 && a.AccId == "100001")
                    ?? Accounts.BindVk("vk user", "100001", "Ivan Petrov", string.Empty);
                vk.LastBonus = DateTime.UtcNow.Date;
            }
            return data;
        }

        /// <summary>
        /// Looked up on each call rather than kept, so after a sign-out a test sees whatever
        /// account the uid maps to then.
        /// </summary>
        static Account Server(string uid)
        {
            lock (Accounts.Sync)
            {
                return Accounts.ByUid(uid);
            }
        }

        // The texts that the shows printed for that object path (or path end), in order.
        internal static List<string> Texts(string output, string path)
        {
            // Takes the text before the first ": " as the object path and keeps the line when that
            // path equals the given one or ends with "/" plus it. For example, with path "rang_t"
            // the line "X/leaders0/rang_t: #1" yields "#1", while "X/rang_tt: 5" and "Xrang_t: 5"
            // are skipped. Carriage returns are trimmed so they never end up in the values.
            return output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Contains(": "))
                .Where(l => { string p = l.Substring(0, l.IndexOf(": ")); return p == path || p.EndsWith("/" + path); })
                .Select(l => l.Substring(l.IndexOf(": ") + 2)).ToList();
        }

        [Fact]
        public void AccountSignsInWithVkJoinsGroupsAndSignsOutToANewGuest()
        {
            string data = NewPlayer(out string uid);
            var guest = Server(uid);
            // The two show commands, one after the VK sign-in and one after sign-out, give the two
            // header names compared below; buttonOk dismisses the notice before the group taps.
            string output = Harness.Play(Guest + "tap ProfileButton\nwait 1\ntap accountButton\nwait 1\ntap AuthorizationFrame/loginButton\nwait 10\nshow\n"
                + "tap buttonOk\ntap joinGroup1Button\ntap joinGroup2Button\nwait 1\ntap AuthorizationFrame/logoutButton\nwait 10\nshow\n", data);
            // Joining a group only plays the success sound; the header shows the VK user, then the new guest.
            var names = Texts(output, "MainMenu/NameTextMesh");
            // Server(uid) is read after the run, so the second expected name is that of the
            // account the device holds after sign-out.
            Assert.Equal(new[] { "Ivan Petrov", Server(uid).Name }, names);
            Assert.Equal("Готово! Теперь ваш прогресс в безопасности!", Texts(output, "Notification/notifyText")[0]);
            // After sign-out the uid maps to a guest account (type 0) that is a different object
            // from the guest captured before the run.
            Assert.Equal(0, Server(uid).AccType);
            Assert.NotSame(guest, Server(uid));
        }

        [Fact]
        public void FriendsListsTheVkFriendsAndAnInvitedOneShowsAlreadyPlaying()
        {
            // Only friend_1's invite is tapped before the show, so its label changes while
            // friend_0 still offers an invite.
            string output = Harness.Play(Vk + "tap ProfileButton\nwait 1\ntap friendsButton\nwait 1\ntap friend_1/invite_t\nwait 1\nshow\n", NewPlayer(out _));
            Assert.Equal(new[] { "Maria Sokolova" }, Texts(output, "group/friend_0/name_t"));
            Assert.Equal(new[] { "Sergei Volkov" }, Texts(output, "group/friend_1/name_t"));
            Assert.Equal(new[] { "Пригласить" }, Texts(output, "group/friend_0/invite_t"));
            Assert.Equal(new[] { "Уже играет" }, Texts(output, "group/friend_1/invite_t"));
        }

        [Fact]
        public void LeaderboardShowsTheTopAndTheRowsAroundThePlayer()
        {
            string data = NewPlayer(out string uid);
            // The "leaderboard top" account gets twice the player's score, so the expected order
            // puts it first and the player second; the #1 and #2 asserts rely on both scores being
            // above every other account's.
            lock (Accounts.Sync)
            {
                var top = Accounts.ByUid("leaderboard top");
                top.Name = "Top Toma";
                top.Score = 20000000;
                Accounts.ByUid(uid).Name = "Second Sasha";
                Accounts.ByUid(uid).Score = 10000000;
            }
            string output = Harness.Play(Guest + "tap leaderboardButton\nwait 5\nshow\n", data);
            Assert.Equal(new[] { "Top Toma" }, Texts(output, "LeaderboardFrame/leaders0/name_t"));
            Assert.Equal(new[] { "Second Sasha" }, Texts(output, "LeaderboardFrame/leaders1/name_t"));
            Assert.Equal(new[] { "10000000" }, Texts(output, "LeaderboardFrame/leaders1/score_t"));
            // The path matches every rank text on screen, so only the first two are checked.
            Assert.Equal(new[] { "#1", "#2" }, Texts(output, "rang_t").Take(2));
            // With the player second, the rows around the player (group/field_n) hold the same two
            // accounts.
            Assert.Equal(new[] { "Top Toma", "Second Sasha" }, Texts(output, "group/field_0/name_t").Concat(Texts(output, "group/field_1/name_t")));
        }

        [Fact]
        public void SettingsSwitchMusicSoundsBigTicketsOrientationAndTheLanguageOfTheTexts()
        {
            // This script runs once before and once after the settings change, so its two shows
            // give the sign-in hint first in Russian and then in English.
            const string account = "tap ProfileButton\nwait 1\ntap accountButton\nwait 1\nshow\n";
            string data = NewPlayer(out _);
            string output = Harness.Play(Guest + account + "tap settingsButton\nwait 1\ntap toggleMusicButton\ntap toggleSoundsButton\ntap toggleTicketsButton\n"
                + "tap portraitButton/Button\ntap enButton/Button\nwait 1\nshow\n" + account, data);
            // The settings frame appears only in the second show, so there is a single music text.
            Assert.Equal(new[] { "Выкл" }, Texts(output, "SettingsFrame/toggleMusicText"));
            Assert.Equal(new[] { "Войдите через социальную сеть, чтобы сохранить свой прогресс", "Sign in with social network account to keep your progress safe" },
                Texts(output, "AuthorizationFrame/hint"));
            // The prefs file is read after the run, which shows that each toggle was persisted and
            // not only displayed.
            var prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
            Assert.Equal(0, (int)prefs["MusicEnabled"]);
            Assert.Equal(0, (int)prefs["SoundEnabled"]);
            Assert.Equal(0, (int)prefs["isBigTicket"]);
            Assert.Equal("Portrait", (string)prefs["orientation"]);
            Assert.Equal("English", (string)prefs["language"]);
        }

        [Fact]
        public void StatisticsShowTheSavedSingleGameRecords()
        {
            // The record is stored as a JSON string under "model.score", so the prefs file holds
            // JSON inside JSON. Each totalConditionFirstCount entry appears in its own numbered
            // text, and bestFactor is shown with " %".
            var score = new JsonObject { ["bestScore"] = 1234, ["bestFactor"] = 150, ["totalCheckCount"] = 77, ["totalConditionFirstCount"] = new JsonArray(5, 3, 1) };
            string data = NewPlayer(out _, new JsonObject { ["model.score"] = score.ToJsonString() }.ToJsonString());
            string output = Harness.Play(Guest + "tap ProfileButton\nwait 1\ntap statisticsButton\nwait 1\nshow\n", data);
            Assert.Equal(new[] { "1234" }, Texts(output, "StatisticsFrame/bestScore"));
            Assert.Equal(new[] { "150 %" }, Texts(output, "StatisticsFrame/bestFactor"));
            Assert.Equal(new[] { "77" }, Texts(output, "StatisticsFrame/totalCheckCount"));
            Assert.Equal(new[] { "5", "3", "1" }, Enumerable.Range(0, 3).Select(i => Texts(output, "StatisticsFrame/totalConditionFirstCount" + i).Single()));
        }

        [Fact]
        public void BackAndEscapeGoBackAFrameAndEscapeAtTheStartAsksToExitWhoseOkQuits()
        {
            // Back leaves the account frame, the first Escape steps back to the starting frame,
            // and the second Escape there opens the exit question, whose OK is tapped before the
            // third show.
            string output = Harness.Play(Guest + "tap ProfileButton\nwait 1\ntap accountButton\nwait 1\ntap AuthorizationFrame/BackButton\nwait 1\n"
                + "key Escape\nwait 1\nshow\nkey Escape\nshow\ntap buttonOkTwo\nshow\n", NewPlayer(out _));
            // Only two of the three shows print the header, so the OK tap left the menu before the
            // last show.
            Assert.Equal(2, Texts(output, "MainMenu/NameTextMesh").Count);
            Assert.Equal(new[] { "Вы действительно хотите выйти?" }, Texts(output, "Notification/notifyText"));
        }
    }

    // The game in this process, for what the player's output cannot show: the frame on screen, the music, the store's
    // receipts (the paying store exists only here). One game a process: its tests run alone, one after another.
    public sealed class InProcessGame
    {
        /// <summary>
        /// Device id of the signed-in account, so tests can read that account on the server.
        /// </summary>
        public readonly string Uid;

        public InProcessGame()
        {
            string data = MenuAccountTests.NewPlayer(out Uid);
            // Points the player at a new player's data folder and at the shared server's HTTP and
            // Photon ports, with a 0.05-second step.
            global::Player.Program.Configure(new[] { "--data", data, "--server-http", Harness.Server.HttpPort.ToString(),
                "--server-photon", Harness.Server.PhotonPort.ToString(), "--step", "0.05" });
            global::Player.Scenes.Register();
            Engine.LoadScene(global::Player.Scenes.FirstLoading);
            // Taps guest sign-in every half second of game time, at most 60 times, until a
            // MenuController exists.
            for (int i = 0; i < 60 && Menu == null; i++)
            {
                Run("tap loginGuest", "wait 0.5");
            }
            // Reaching the menu is not enough: the fixture also waits until billing reports a
            // signed-in user.
            Until(() => Menu != null && Model.Authorization.Billing.IsLoggedIn);
            Run("wait 1");
        }

        /// <summary>
        /// Found afresh on every read, so it stays null until the menu scene has loaded.
        /// </summary>
        public MenuController Menu { get { return UnityEngine.Object.FindObjectOfType<MenuController>(); } }

        public void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Engine.Execute(command);
            }
        }

        public void Until(Func<bool> done)
        {
            // At most 100 half-second waits, then an assert on the condition, so a timeout fails
            // the test instead of passing silently.
            for (int i = 0; i < 100 && !done(); i++)
            {
                Engine.Execute("wait 0.5");
            }
            Assert.True(done());
        }

        public string Shown(string path)
        {
            // Takes the last matching text from a fresh show, which is the latest state when
            // several objects match the path.
            return MenuAccountTests.Texts(Engine.Show(), path).Last();
        }
    }

    // Runs alone, as the text tests do: the engine and the game's model exist once a process.
    [Collection("TextManager")]
    public class MenuInProcessTests : IClassFixture<InProcessGame>
    {
        readonly InProcessGame game;

        public MenuInProcessTests(InProcessGame game)
        {
            this.game = game;
        }

        [Fact]
        public void RulesOpenInTheirFrameAndItsBackButtonReturnsToTheThemes()
        {
            game.Run("tap rulesButton", "wait 1");
            var menu = game.Menu;
            Assert.Equal(RulesState.StateName, menu.CurrentStateName);
            Assert.Same(menu.RulesFrame, menu.GroupTab.CurrentTabFrame.CurrentFrame);
            Assert.True(Vector2.Distance(menu.GroupTab.CenterPoint.position, menu.RulesFrame.transform.position) < 0.01f);
            game.Run("tap RulesFrame/BackButton", "wait 1");
            Assert.Equal(ThemeSelectState.StateName, menu.CurrentStateName);
            Assert.True(Vector2.Distance(menu.GroupTab.CenterPoint.position, menu.ThemeSelectFrame.transform.position) < 0.01f);
        }

        [Fact]
        public void FreeCoinsShowTheAdWhichRewards25AndTheMusicResumes()
        {
            // Reads SoundManager's private musicPlayer field by reflection from the menu sound
            // manager, because the printed output does not show whether music is playing.
            var music = (AudioSource)typeof(SoundManager).GetField("musicPlayer", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(UnityEngine.Object.FindObjectOfType<MenuSoundManager>());
            Assert.True(music.isPlaying);
            double reward = 0;
            bool playingDuringAd = true;
            // The handler records the reward amount and whether music was playing at that moment;
            // it is detached right after the tap so it does not outlive this test on the shared
            // AdController.
            AdController.RewardedDelegate rewarded = (sender, r) => { reward = r.Amount; playingDuringAd = music.isPlaying; };
            AdController.Instance.Rewarded += rewarded;
            game.Run("tap freeCoinsButtons", "wait 0.5");
            AdController.Instance.Rewarded -= rewarded;
            Assert.Equal(25, reward);
            Assert.False(playingDuringAd);
            Assert.True(music.isPlaying);
        }

        [Fact]
        public void StorePacksAreAnsweredUnpaidAndOnlyAPaidReceiptRaisesTheBalance()
        {
            int silver;
            lock (Accounts.Sync)
            {
                silver = Accounts.ByUid(game.Uid).Silver;
            }
            var log = new StringWriter();
            var console = Console.Out;
            // Purchase failures are written to the console, so output is captured during the taps
            // and restored in finally even if a tap throws.
            Console.SetOut(log);
            try
            {
                // buySilverButtons0 is tapped twice because the first tap starts the store before
                // its packs are known, as OnlineTests notes for the quick-buy frame.
                game.Run("tap shopButton", "wait 1", "tap buySilverButtons0", "wait 0.5", "tap buySilverButtons0", "tap showGoldButton", "tap buyGoldButtons2", "wait 1");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Matches("OnPurchaseFailed: FAIL. Product: '[^']*2000silver'", log.ToString());
            Assert.Matches("OnPurchaseFailed: FAIL. Product: '[^']*120gold'", log.ToString());
            // Unpaid answers leave the displayed silver equal to the balance read before the taps.
            Assert.Equal(silver.ToString(), game.Shown("InfoBar/silverCoins_t"));

            // Only here does a store pay: it hands the game a purchase of the 2000 silver pack with its receipt.
            string receipt = JsonSerializer.Serialize(new
            {
                Store = "GooglePlay", TransactionID = "test-1",
                Payload = JsonSerializer.Serialize(new { json = JsonSerializer.Serialize(new { productId = "2000silver" }), signature = "test" })
            });
            // Hands ProcessPurchase a consumable built from a GooglePlay-shaped receipt for the
            // 2000silver pack; a Complete result must raise the silver by 2000 on screen and on
            // the server, and disable ads.
            var product = new Product(new ProductDefinition("2000silver", "2000silver", ProductType.Consumable), receipt);
            Assert.Equal(PurchaseProcessingResult.Complete, IAPComponent.Instance.ProcessPurchase(new PurchaseEventArgs(product)));
            // Polled through Until because the displayed balance updates some time after the
            // purchase is processed.
            game.Until(() => game.Shown("InfoBar/silverCoins_t") == (silver + 2000).ToString());
            lock (Accounts.Sync)
            {
                Assert.Equal(silver + 2000, Accounts.ByUid(game.Uid).Silver);
            }
            Assert.True(AdController.AdsDisabled);
        }
    }
}
