/*
 * Plays single games through a live player session and checks the game's rules on its own classes.
 * GameTests starts a guest with chosen settings and walks the menu into a single game. It then
 * reads show dumps and the log, tapping every ticket cell that shows a keg in the history until
 * the end statistics appear. Finally it compares the score lines, the saved PlayerPrefs and the
 * menu's statistics. GameRuleTests builds the game classes directly, with small subclasses
 * exposing non-public members and reflection filling private fields. It checks marking, winners,
 * timers, announcements, the score formula and saved statistics, restoring Engine.DataFolder and
 * Engine.FixedStep in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Loto.Data;
using Loto.Models;
using UnityEngine;
using Xunit;

namespace Loto.Tests
{
    // The single game in the game scene, reached from the menu's single-player settings, played through the player.
    public class GameTests
    {
        // A new player (today's bonus taken) with these single-game settings, in the game scene, stepping a batch at a time.
        static Live Enter(int players, int tickets, float speed, JsonObject prefs = null)
        {
            prefs ??= new JsonObject();
            // The settings pref is itself a JSON string inside the prefs object, so it is
            // serialised once here and again with the whole prefs.
            prefs["settings"] = new JsonObject { ["playersCount"] = players, ["ticketsCount"] = tickets, ["speed"] = speed }.ToJsonString();
            var live = new Live(MenuAccountTests.NewPlayer(out _, prefs.ToJsonString()));
            // Guest sign-in, then the single-player menu, its play button and the settings frame's
            // play button, in that order. Waiting for the first history keg confirms that drawing
            // has begun.
            live.Do("wait 3", "tap loginGuest", "wait 3", "tap singleplayerButton", "wait 0.5", "tap PlayButton", "wait 1",
                "tap SinglePlayerSettingsFrame/playButton");
            live.Until("history/keg_0");
            return live;
        }

        // Taps the cells of each keg as it comes out (the history also shows the one just gone out of reach), until the
        // end statistics are shown; returns the numbers tapped.
        static List<int> PlayToTheEnd(Live live, bool mark = true)
        {
            var seen = new HashSet<int>();
            var tapped = new List<int>();
            string shown;
            while (!(shown = live.Do("wait 1", "show")).Contains("statistics/totalScore"))
            {
                // seen.Add runs before mark is tested, so every keg is recorded on its first sight
                // even when mark is false and nothing is tapped. ToList runs that filter once
                // before any tap.
                foreach (int keg in Numbers(shown, "history/keg_\\d+/NumberTextMesh").Where(k => seen.Add(k) && mark).ToList())
                {
                    foreach (string cell in Cells(shown, keg))
                    {
                        live.Do("tap " + cell);
                        // A number found on several tickets is added once per cell tapped.
                        tapped.Add(keg);
                    }
                }
            }
            return tapped;
        }

        static IEnumerable<int> Numbers(string shown, string path)
        {
            // Matches lines ending in /path: number, where the path may itself be a regular
            // expression such as keg_\d+.
            return Regex.Matches(shown, "/" + path + ": (\\d+)").Select(m => int.Parse(m.Groups[1].Value));
        }

        // The buttons of the ticket cells showing that number.
        static IEnumerable<string> Cells(string shown, int number)
        {
            // The number must be followed by the line end, so 5 does not match a cell showing 50.
            // The capture is the cell's path from its ticket, and /button is added to make the
            // object to tap.
            return Regex.Matches(shown, "/((?:firstTicket|ticket_\\d+)/(?:firstCell|cell_\\d+))/numberTextMesh: " + number + "\\r?\\n")
                .Select(m => m.Groups[1].Value + "/button");
        }

        static string Text(string shown, string path)
        {
            // The latest line for that path in the dump, or null when the path is absent.
            return MenuAccountTests.Texts(shown, path).LastOrDefault();
        }

        static JsonNode Prefs(Live live, string key)
        {
            // PlayerPrefs.json maps keys to strings; a string holding JSON is parsed a second
            // time, and a missing key gives null.
            string value = (string)JsonNode.Parse(File.ReadAllText(Path.Combine(live.Data, "PlayerPrefs.json")))[key];
            return value == null ? null : JsonNode.Parse(value);
        }

        [Fact]
        public void SingleGameDealsDrawsMarksScoresAndEndsWithItsStatisticsSaved()
        {
            // The monthly dialog was seen today (the test after a game has it).
            using var live = Enter(2, 1, 1.5f, new JsonObject { ["feedback.date"] = DateTime.Now.ToBinary().ToString() });
            string start = live.Do("show");
            // The human's first ticket, read from its cells and sorted, must equal some ticket of
            // the table sorted the same way.
            var ticket = Regex.Matches(start, "firstTicket/\\w+/numberTextMesh: (\\d+)").Select(m => int.Parse(m.Groups[1].Value)).OrderBy(n => n);
            Assert.Contains(Ticket.values, t => t.OrderBy(n => n).SequenceEqual(ticket));
            var tapped = PlayToTheEnd(live);
            string end = live.Do("show");
            string log = live.Output;

            // Kegs came out in the order of the bag the game drew, each shown in the history and by the speaker.
            var bag = Regex.Match(log, "\\n((?:\\d+, ){89}\\d+)\\r?\\n").Groups[1].Value.Split(", ").Select(int.Parse).ToArray();
            // The logged bag is a line of 89 "n, " items and one last number; sorted, it must be
            // exactly 1 to 90.
            Assert.Equal(Enumerable.Range(1, 90), bag.OrderBy(n => n));
            Assert.Contains("speaker/comment_t: ", start);

            // Taps marked the cells (one the game ran past between two commands is refused); the score counts the marks and
            // rows, and the end statistics multiply it by the difficulty (2 players, 1 ticket, 1.5 s).
            var marked = Regex.Matches(log, "Checked cell: value (\\d+),").Select(m => int.Parse(m.Groups[1].Value)).ToList();
            Assert.NotEmpty(marked);
            // xUnit's Subset takes the superset first: every marked number was tapped, while a
            // tapped one may be missing from the marks.
            Assert.Subset(tapped.ToHashSet(), marked.ToHashSet());
            int checks = marked.Count;
            // 15 is the number count of a single ticket: three rows of five.
            Assert.Equal(checks + "/15", Text(end, "statistics/check/textMeshs1"));
            // Two players, one ticket and 1.5 s give a difficulty of 116%, shown as the factor
            // 1.16 before the raw score.
            Assert.Equal("116%", Text(end, "statistics/difficulty/textMeshs1"));
            int score = int.Parse(Text(end, "coinsPanel/offlineInfo/ScoreText"));
            Assert.Equal("1.16 * " + score, Text(end, "statistics/difficulty/textMeshs2"));
            var lines = new[] { "check/textMeshs2" }.Concat(Enumerable.Range(0, 3).SelectMany(r => new[] { "conditions" + r + "/textMeshs2", "firstConditions" + r + "/textMeshs1" }));
            // The raw score is the check points plus, for each of the three row counts, the row
            // points and the first-row points. A line absent from the dump counts as 0.
            Assert.Equal(score, lines.Sum(line => int.Parse(Text(end, "statistics/" + line) ?? "0")));
            // Computed in decimal so the product is exact before rounding: a raw score of 40, for
            // example, gives 46.4, shown as 46.
            int total = (int)Math.Round(score * 1.16m);
            Assert.Equal(total.ToString(), Text(end, "statistics/totalScore/textMeshs1"));

            // Someone's ticket is full: that avatar shows all three rows.
            Assert.Matches("(firstAvatar|firstAvatar\\(Clone\\))/states2 \\[sprite\\]", end);

            // Saved, and the menu's statistics show them.
            Assert.Equal(total, (int)Prefs(live, "model.score")["bestScore"]);
            Assert.Equal(checks, (int)Prefs(live, "model.score")["totalCheckCount"]);
            live.Do("wait 4", "tap statistics/exitButton");
            live.Until("MainMenu/NameTextMesh");
            // The profile's statistics frame must show the same best score and check count.
            string stats = live.Do("tap ProfileButton", "wait 1", "tap statisticsButton", "wait 1", "show");
            Assert.Equal(total.ToString(), Text(stats, "StatisticsFrame/bestScore"));
            Assert.Equal(checks.ToString(), Text(stats, "StatisticsFrame/totalCheckCount"));
        }

        [Fact]
        public void PauseStopsTheKegsAndContinuesRestartsOrExitsToTheMenu()
        {
            using var live = Enter(3, 1, 1.5f);
            // Escape opens the pause menu, and the kegs in view must not change over four more
            // seconds.
            string paused = live.Do("wait 2", "key Escape", "wait 0.5", "show");
            Assert.Contains("pauseMenu/ContinueButton [sprite]", paused);
            var kegs = Numbers(paused, "keg_\\d+/NumberTextMesh").ToList();
            Assert.Equal(kegs, Numbers(live.Do("wait 4", "show"), "keg_\\d+/NumberTextMesh"));

            string resumed = live.Do("tap ContinueButton", "wait 4", "show");
            Assert.DoesNotContain("pauseMenu/", resumed);
            // Continue closes the pause menu and drawing resumes, so more kegs are in view.
            Assert.True(Numbers(resumed, "keg_\\d+/NumberTextMesh").Count() > kegs.Count);

            // Each game start logs one "Avas length" line, so one extra after Restart shows
            // exactly one new game.
            int games = Regex.Matches(live.Output, "Avas length").Count;
            live.Do("tap pauseButton/Button", "wait 1", "tap RestartButton");
            live.Until("Avas length");
            Assert.Equal(games + 1, Regex.Matches(live.Output, "Avas length").Count);

            // Escape pauses the restarted game as well; its exit button leads back to the main
            // menu.
            live.Do("key Escape", "wait 1", "tap pauseMenu/exitButton");
            live.Until("MainMenu/NameTextMesh");
        }

        [Fact]
        public void AfterTheFirstGameTheFeedbackDialogLeadsToTheAdAndAfterTheNextTheAdAlone()
        {
            // Six players with four tickets each, and no taps, so the human marks nothing while
            // computer players finish the game.
            using var live = Enter(6, 4, 1.5f);
            PlayToTheEnd(live, false);
            string end = live.Do("show");
            // Nobody marked the human's tickets; computer players did theirs and one of them filled a ticket.
            Assert.DoesNotContain("Game/firstAvatar/states", end);
            Assert.Matches("firstAvatar\\(Clone\\)/states2 \\[sprite\\]", end);
            // The first game's end asks for feedback, and no interstitial has been shown yet.
            Assert.Equal("Нравится играть в Лото?", Text(end, "notification/notifyText"));
            Assert.DoesNotContain("Show Interstitial", live.Output);
            // Cancel on the question leads to a request to write in, and its OK button shows the
            // interstitial.
            Assert.Contains("Пожалуйста, напишите нам", live.Do("tap notification/buttonCancel", "wait 0.5", "show"));
            Assert.Contains("[Analytics] Show Interstitial True", live.Do("tap notification/buttonOk", "wait 0.5"));
            // The feedback date is saved as DateTime.ToBinary and must come from this run.
            Assert.True(DateTime.Now - DateTime.FromBinary((long)Prefs(live, "feedback.date")) < TimeSpan.FromMinutes(5));

            live.Do("wait 4", "tap statistics/restartButton");
            live.Until("Avas length");
            PlayToTheEnd(live, false);
            string again = live.Do("wait 4", "show");
            // The second game's end asks nothing, since the dialog was seen today, but the
            // interstitial is shown again, making two in the log.
            Assert.Null(Text(again, "notification/notifyText"));
            Assert.Equal(2, Regex.Matches(live.Output, "\\[Analytics\\] Show Interstitial True").Count);
        }

        [Fact]
        public void TheGameLaysItselfOutForTheOrientationSettingsChose()
        {
            using var live = Enter(2, 2, 4f);
            // The CENTER ONLY log line reads False in the default orientation. It must turn True
            // once portrait is chosen in the settings, with Portrait saved under the orientation
            // pref.
            Assert.Contains("CENTER ONLY: False", live.Output);
            live.Do("tap pauseButton/Button", "wait 1", "tap pauseMenu/exitButton");
            live.Until("MainMenu/NameTextMesh");
            live.Do("tap settingsButton", "wait 1", "tap portraitButton/Button", "wait 1", "tap SettingsFrame/BackButton",
                "wait 1", "tap singleplayerButton", "wait 0.5", "tap PlayButton", "wait 1", "tap SinglePlayerSettingsFrame/playButton");
            Assert.Contains("CENTER ONLY: True", live.Until("CENTER ONLY"));
            Assert.Equal("Portrait", (string)JsonNode.Parse(File.ReadAllText(Path.Combine(live.Data, "PlayerPrefs.json")))["orientation"]);
        }

        [Fact]
        public void ThreeQuickTapsOnTheDebugButtonTurnTheLogOffAndOn()
        {
            using var live = Enter(2, 1, 1.5f);
            // Three taps sent in one batch count as quick.
            string[] taps = { "tap DebugSwitchButton/Button", "tap DebugSwitchButton/Button", "tap DebugSwitchButton/Button" };
            Assert.Contains("Debug log turning off", live.Do(taps));
            // While the log is off, no "Game step" line appears; three more quick taps bring them
            // back.
            Assert.DoesNotContain("Game step", live.Do("wait 3"));
            Assert.Contains("Debug log turned on", live.Do(taps));
            Assert.Contains("Game step", live.Do("wait 3"));
        }

        [Fact]
        public void AMissedNumberIsMarkedMissedAndItsCellRefused()
        {
            using var live = Enter(2, 2, 1.5f);
            // Until waits, one second at a time, for a "Missed number" line in the log.
            string missed = live.Until("Missed number: ", "wait 1");
            int number = int.Parse(Regex.Match(missed, "Missed number: (\\d+)").Groups[1].Value);
            string shown = live.Do("show");
            string cell = Cells(shown, number).First();
            // The first cell holding the missed number must show its missed mark. A tap on it must
            // check nothing, and no score line appears.
            Assert.Contains(cell.Replace("/button", "/missedRenderer [sprite]"), shown);
            string refused = live.Do("tap " + cell, "wait 0.2", "show");
            Assert.DoesNotContain("Checked cell", refused);
            Assert.Null(Text(refused, "coinsPanel/offlineInfo/ScoreText"));
        }
    }

    // The rules under the game, on its own classes.
    [Collection("TextManager")]
    public class GameRuleTests
    {
        /// <summary>
        /// Sets the game's bag and its current index, so kegs[0] to kegs[drawn - 1] count as drawn.
        /// </summary>
        sealed class Window : GameState
        {
            public void Draw(int[] kegs, int drawn)
            {
                bag = kegs;
                currentIndex = drawn - 1;
            }
        }

        /// <summary>
        /// A local player whose row events are collected in Rows; Mark checks a number on every
        /// ticket that holds it, and Complete reports a row count directly.
        /// </summary>
        sealed class Marker : LocalPlayer
        {
            public readonly List<int> Rows = new List<int>();

            public Marker(AvatarView avatar = null)
            {
                AvatarView = avatar;
                OnRowChecked += (p, rows, t) => Rows.Add(rows);
            }

            public bool Mark(int number)
            {
                int[] at = findNumber(number);
                // findNumber gives, per ticket, the number's cell index or a negative value.
                // Count, unlike Any, runs tryCheckNumber on every ticket holding the number, and
                // Mark is true if any of them accepted it.
                return Enumerable.Range(0, at.Length).Count(t => at[t] >= 0 && tryCheckNumber(at[t], t)) > 0;
            }

            public void Complete(int rows)
            {
                CallOnRowChecked(rows, 0);
            }
        }

        [Fact]
        public void OnlyTheLastHistorySizeKegsCanBeMarkedAndFullRowsAreCounted()
        {
            var ticket = Ticket.values[0];
            // The bag opens with ticket 0's 15 numbers in its order, followed by the other 75.
            var kegs = ticket.Concat(Enumerable.Range(1, 90).Except(ticket)).ToArray();
            var game = new Window();
            var player = new Marker();
            player.Init(new[] { 0 }, game.CheckNumber);

            // With seven kegs drawn (kegs[0] to kegs[6]), only the last five, kegs[2] to kegs[6],
            // can be marked. kegs[1] is already out of reach, and kegs[7] has not been drawn.
            game.Draw(kegs, 7);
            Assert.False(game.CheckNumber(kegs[1]));
            Assert.True(game.CheckNumber(kegs[2]));
            Assert.True(game.CheckNumber(kegs[6]));
            Assert.False(game.CheckNumber(kegs[7]));
            // The player checks through game.CheckNumber, so it refuses kegs[1] as well.
            Assert.False(player.Mark(kegs[1]));

            // Each number marked as it is drawn: a row of five, then two, then three full rows.
            player = new Marker();
            player.Init(new[] { 0 }, game.CheckNumber);
            for (int i = 0; i < ticket.Length; i++)
            {
                // One keg drawn and marked at a time, so the rows fill at the 5th, 10th and 15th
                // number.
                game.Draw(kegs, i + 1);
                Assert.True(player.Mark(ticket[i]));
            }
            Assert.Equal(new[] { 1, 2, 3 }, player.Rows);
        }

        static T Field<T>(object target, string name)
        {
            // Reads an instance field by name, public or not. A name that does not exist makes
            // GetField return null, and the call then throws.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        /// <summary>
        /// Gives the avatar one state renderer and one point per row, set into its private states
        /// and points fields before Initialization.
        /// </summary>
        static AvatarView Avatar(List<GameObject> made)
        {
            var avatar = Engine.Build<AvatarView>("avatar").GetComponent<AvatarView>();
            made.Add(avatar.gameObject);
            var states = new SpriteRenderer[Ticket.rows];
            var points = new Transform[Ticket.rows];
            for (int i = 0; i < Ticket.rows; i++)
            {
                states[i] = new GameObject("state").AddComponent<SpriteRenderer>();
                points[i] = new GameObject("point").transform;
                states[i].transform.SetParent(avatar.transform);
                points[i].SetParent(avatar.transform);
            }
            typeof(AvatarView).GetField("states", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(avatar, states);
            typeof(AvatarView).GetField("points", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(avatar, points);
            avatar.Initialization("player", null);
            return avatar;
        }

        // The mark an avatar shows for that row count: the first to reach it gets gold, the later ones silver.
        static string Mark(AvatarView avatar, int row)
        {
            var shown = Field<SpriteRenderer[]>(avatar, "states")[row].sprite;
            return shown == Field<Sprite>(avatar, "stateGold") ? "gold" : shown == Field<Sprite>(avatar, "stateSilver") ? "silver" : null;
        }

        [Fact]
        public void TheFirstToCompleteEachRowCountIsItsWinnerAndAFullTicketEndsTheGame()
        {
            var made = new List<GameObject>();
            string folder = Engine.DataFolder;
            Engine.DataFolder = Harness.NewData();
            try
            {
                // The sound manager and the four views are built as scene objects and recorded in
                // made, so finally destroys them.
                made.Add(Engine.Build<GameSoundManager>("sounds"));
                var views = new[] { typeof(TimerView), typeof(HistoryView), typeof(SpeakerView), typeof(CoinsPanel) }
                    .Select(t => Engine.Build(t.Name, t)).ToArray();
                made.AddRange(views);
                var game = new LocalGameState();
                game.InitViews(views[0].GetComponent<TimerView>(), views[1].GetComponent<HistoryView>(), views[2].GetComponent<SpeakerView>(),
                    views[3].GetComponent<CoinsPanel>());
                // The human player is made without running its constructor, so all its fields stay
                // at their defaults. It only takes the first place and is never marked.
                var human = (HumanPlayer)RuntimeHelpers.GetUninitializedObject(typeof(HumanPlayer));
                var players = new[] { new Marker(Avatar(made)), new Marker(Avatar(made)), new Marker(Avatar(made)) };
                var finished = new List<Player[]>();
                game.OnGameFinished += winners => finished.Add(winners);
                // Bag 1 to 90 in order, the human first and then the three markers.
                game.Init(Enumerable.Range(1, 90).ToArray(), new Player[] { human }.Concat(players).ToArray(), human);
                game.StartGame();
                // Row count 1 is reached first by player 0 and then player 1; row count 2 first by
                // player 1 and then player 0. Each count's first gets gold and the later one
                // silver.
                players[0].Complete(1);
                players[1].Complete(1);
                players[1].Complete(2);
                players[0].Complete(2);
                Assert.Equal(("gold", "silver"), (Mark(players[0].AvatarView, 0), Mark(players[1].AvatarView, 0)));
                Assert.Equal(("silver", "gold"), (Mark(players[0].AvatarView, 1), Mark(players[1].AvatarView, 1)));
                Assert.Null(Mark(players[2].AvatarView, 0));
                Assert.Empty(finished);

                // Player 2's full ticket ends the game at once. The stage becomes Finished, the
                // timer stops, and the winners list the first player of each row count: players 0,
                // 1 and 2.
                players[2].Complete(3);
                Assert.Equal(GameState.GameStage.Finished, game.CurrentStage);
                Assert.False(game.MainTimer.IsRunning);
                Assert.Equal(new Player[] { players[0], players[1], players[2] }, finished.Single());
                // A later full ticket does not finish the game again; it only gets the silver mark
                // for three rows.
                players[0].Complete(3);
                Assert.Single(finished);
                Assert.Equal(("gold", "silver"), (Mark(players[2].AvatarView, 2), Mark(players[0].AvatarView, 2)));
            }
            finally
            {
                made.ForEach(UnityEngine.Object.DestroyImmediate);
                Engine.DataFolder = folder;
            }
        }

        [Fact]
        public void AGameTheTimerEndedFinishesOnceThoughAPlayerFillsItsTicketAfterwards()
        {
            string folder = Engine.DataFolder;
            float step = Engine.FixedStep;
            Engine.DataFolder = Harness.NewData();
            // A fixed step, so each Engine.Step advances game time by a set amount instead of the
            // real time between frames.
            Engine.FixedStep = 0.5f;
            try
            {
                // The game scene as the player builds it, a single game.
                Model.Game.OnlineMode = false;
                global::Player.Scenes.Register();
                Engine.LoadScene(Loto.Data.Game.sceneNames[0]);
                Engine.Step();
                var controller = UnityEngine.Object.FindObjectOfType<GameController>();
                var game = Field<LocalGameState>(controller, "game");
                int finished = 0;
                Player[] winners = null;
                game.OnGameFinished += w => { finished++; winners = w; };
                var rowChecked = typeof(Player).GetMethod("CallOnRowChecked", BindingFlags.Instance | BindingFlags.NonPublic);
                // The first-row win count before this game, so the check below can show it rose by
                // exactly one.
                int firstRows = Model.Game.Statistics.Value.totalConditionFirstCount[0];

                // The human fills a row first; the timer ends the game after the next keg with no ticket full.
                rowChecked.Invoke(game.Player, new object[] { 1, 0 });
                var timer = (TimerView)game.MainTimer;
                timer.Play(timer.StepDuration, timer.CurrentStep + 1);
                // At most 100 steps, which is 50 s of game time at 0.5 s each, to reach the end.
                for (int i = 0; i < 100 && game.CurrentStage != GameState.GameStage.Finished; i++)
                {
                    Engine.Step();
                }
                Assert.Equal(1, finished);
                Assert.Equal(EndStatisticsState.StateName, controller.CurrentStateName);

                // A computer player's late marks fill its ticket: no winner, no second end, statistics counted once.
                var computer = game.Players.First(p => p != game.Player);
                rowChecked.Invoke(computer, new object[] { 3, 0 });
                Engine.Step();
                Assert.Equal(1, finished);
                // Winners are one per row count: the human for one row, and nobody for two or
                // three, since the game had already ended.
                Assert.Equal(new Player[] { game.Player, null, null }, winners);
                Assert.Equal(firstRows + 1, Model.Game.Statistics.Value.totalConditionFirstCount[0]);
            }
            finally
            {
                Engine.DataFolder = folder;
                Engine.FixedStep = step;
            }
        }

        // Frames for that long in real time (the timers measure real time).
        static void RunFor(int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                Engine.Step();
                System.Threading.Thread.Sleep(5);
            }
            // One more step after the time is up, so whatever fell due at the very end is handled.
            Engine.Step();
        }

        [Fact]
        public void TimersCountOnAcrossSyncsRestartFromStepZeroAndARunStartedAnewEndsOnlyAtItsOwnEnd()
        {
            var made = new List<GameObject>();
            try
            {
                // The room's countdown: each Sync carries on the count; a second StartTimer replaces the first run.
                made.Add(Engine.Build<NetworkCountdownTimerComponent>("countdown"));
                var countdown = made[0].GetComponent<NetworkCountdownTimerComponent>();
                // The count ends 5000 ms of server time from now and steps every 100 ms. About
                // 1050 ms of running should put Step near 10, and the range 8 to 11 allows for
                // frame timing.
                countdown.StartTimer(PhotonNetwork.ServerTimestamp + 5000, 100);
                RunFor(350);
                countdown.Sync();
                RunFor(350);
                countdown.Sync();
                RunFor(350);
                Assert.InRange(countdown.Step, 8, 11);
                int finished = 0;
                countdown.OnFinish += () => finished++;
                countdown.StartTimer(PhotonNetwork.ServerTimestamp + 200, 50);
                countdown.StartTimer(PhotonNetwork.ServerTimestamp + 700, 50);
                // The second StartTimer replaces the first. At 450 ms the first run's 200 ms end
                // has passed without firing; by 850 ms the second run's 700 ms end has fired
                // OnFinish once and stopped the timer.
                RunFor(450);
                Assert.Equal((0, true), (finished, countdown.IsRunning));
                RunFor(400);
                Assert.Equal((1, false), (finished, countdown.IsRunning));

                // The online game's keg timer: a restart counts from step zero again.
                made.Add(Engine.Build<StopwatchTimerView>("stopwatch"));
                var stopwatch = made[1].GetComponent<StopwatchTimerView>();
                stopwatch.Restart(0.02f, 100);
                stopwatch.Play();
                System.Threading.Thread.Sleep(100);
                // After 100 ms of play SyncStep must report true, and a second Restart sets
                // CurrentStep back to 0.
                Assert.True(stopwatch.SyncStep());
                stopwatch.Restart(0.02f, 100);
                Assert.Equal(0, stopwatch.CurrentStep);
            }
            finally
            {
                made.ForEach(UnityEngine.Object.DestroyImmediate);
            }
        }

        [Fact]
        public void APlayerOnTheKeptTicketStartsWithBlankCellsAndTheDestroyedOneMarksNoMore()
        {
            var made = new List<GameObject>();
            try
            {
                made.Add(Engine.Build<GameSoundManager>("sounds"));
                made.Add(Engine.Build<TicketView>("firstTicket"));
                made.Add(Engine.Build<ScrollView>("ticketsScroll"));
                var ticket = made[1].GetComponent<TicketView>();
                var scroll = made[2].GetComponent<ScrollView>();
                scroll.rect = new Rect(-12f, -60f, 24f, 60f);
                var item = made[1].AddComponent<ScrollableComponent>();
                item.GameObject = made[1];
                var card = new GameObject("card").AddComponent<SpriteRenderer>();
                card.sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
                card.transform.SetParent(ticket.transform, false);
                item.Renderer = card;
                Field<List<ScrollableComponent>>(scroll, "items")[0] = item;
                // Every number counts as drawn, so any pressed cell can be checked.
                LocalPlayer.CheckNumberDelegate drawn = number => true;
                var marked = new List<string>();
                made.Add(Engine.Build<AvatarView>("firstAvatar"));
                var avatar = made[made.Count - 1].GetComponent<AvatarView>();
                var first = new HumanPlayer(ticket, avatar, scroll, "first");
                first.OnNumberChecked += (p, n, t) => marked.Add("first");
                first.Init(new[] { 0 }, drawn, true);
                Press(ticket.Cells[0]);
                first.NumberMissed(Ticket.values[0][1]);
                // Pressing cell 0 checks it, and reporting the ticket's second value as missed
                // marks cell 1 missed.
                Assert.Equal((true, true), (ticket.Cells[0].IsChecked, ticket.Cells[1].IsMissed));
                first.Destroy();

                // The next game's player takes the same ticket view: no mark is left, and only it marks a pressed cell.
                var next = new HumanPlayer(ticket, avatar, scroll, "next");
                next.OnNumberChecked += (p, n, t) => marked.Add("next");
                next.Init(new[] { 0 }, drawn, true);
                // The next player's Init must clear the marks the first one left on the shared
                // ticket view.
                Assert.DoesNotContain(ticket.Cells, c => c.IsChecked || c.IsMissed);
                Press(ticket.Cells[2]);
                // After Destroy the first player no longer reacts, so the later press is reported
                // by the next player only.
                Assert.Equal(new[] { "first", "next" }, marked);
                Assert.Equal(1, next.GetCheckedCellsNumber());
            }
            finally
            {
                made.ForEach(UnityEngine.Object.DestroyImmediate);
            }
        }

        [Fact]
        public void ANewAnnouncementStaysUpItsWholeTimeThoughAnEarlierOnesWaitEnds()
        {
            var speakerObject = Engine.Build<SpeakerView>("speaker");
            float step = Engine.FixedStep;
            Engine.FixedStep = 0.05f;
            try
            {
                var speaker = speakerObject.GetComponent<SpeakerView>();
                speaker.Initialization(0.1f, 1f);
                speaker.AnnounceNewNumber(1);
                // The second announcement comes 0.9 s after the first. 0.6 s later, 1.5 s after
                // the first, its text is still fully opaque, although the first one's wait would
                // have ended by then.
                Engine.Wait(0.9f);
                speaker.AnnounceNewNumber(2);
                Engine.Wait(0.6f);
                Assert.Equal(1f, speaker.comment_t.color.a);
                Engine.Wait(1f);
                // 1.6 s after the second announcement its text has faded fully.
                Assert.Equal(0f, speaker.comment_t.color.a);
            }
            finally
            {
                Engine.FixedStep = step;
                UnityEngine.Object.DestroyImmediate(speakerObject);
            }
        }

        static void Press(TicketCellView cell)
        {
            // Presses a cell as a tap would, by calling the callback of its private button.
            Field<ButtonView>(cell, "button").CallCallback();
        }

        [Fact]
        public void TheScoreAddsChecksRowsAndFirstRowsAndTheDifficultyFactorsIt()
        {
            // Six players, four tickets and 1.5 s give the factor 200 checked below.
            var score = new ScoreModel(new GameSettings(6, 4, 1.5f).CalculateDifficulty(), 4);
            Assert.Equal(2, score.AddCheck());
            Assert.Equal(4, score.AddCheck());
            // 2 per check, then +10 for one full row, +20 for being first to it, and +30 for three
            // rows: 64 in all.
            Assert.Equal(4 + 10, score.AddRowChecked(1));
            Assert.Equal(14 + 20, score.AddFirstRowChecked(1));
            Assert.Equal(34 + 30, score.AddRowChecked(3));
            Assert.Equal((2, 4, 200), (score.Checks, score.GetCheckScore(), score.Factor));
            Assert.Equal(new[] { true, false, false }, score.FirstChecks);
            // 64 at a factor of 200% gives 128.
            Assert.Equal(128, score.GetFinalScore());
            // The end statistics' lines add up to the score.
            Assert.Equal(score.GetScore(), score.GetCheckScore() + Enumerable.Range(1, 3).Sum(r => score.GetRowScore(r) + score.GetFirstRowScore(r)));
        }

        [Fact]
        public void StatisticsKeepTheBestScoreAndAddUpChecksAndFirstRowsAcrossGames()
        {
            string folder = Engine.DataFolder;
            Engine.DataFolder = Harness.NewData();
            try
            {
                var model = new GameModel();
                // The first game: one check and the first one-row win at a factor of 150.
                model.CurrentScore = new ScoreModel(150, 2);
                model.CurrentScore.AddCheck();
                model.CurrentScore.AddFirstRowChecked(1);
                model.UpdateStatistics();
                model.CurrentScore = new ScoreModel(50, 2);
                model.CurrentScore.AddCheck();
                model.CurrentScore.AddCheck();
                model.CurrentScore.AddFirstRowChecked(2);
                model.UpdateStatistics();

                // (2 + 20) * 150% = 33 stays the best over (4 + 40) * 50% = 22; a new model (the next start) reads them back.
                var kept = new GameModel().Statistics.Value;
                // 3 checks in total, one from the first game and two from the second; the best
                // factor is kept with the best score.
                Assert.Equal((33, 150, 3), (kept.bestScore, kept.bestFactor, kept.totalCheckCount));
                // First wins are counted per row count: one for one row, one for two, none for
                // three.
                Assert.Equal(new[] { 1, 1, 0 }, kept.totalConditionFirstCount);
            }
            finally
            {
                Engine.DataFolder = folder;
            }
        }
    }
}
