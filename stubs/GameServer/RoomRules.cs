// Stand-in for the game's server: the rules of an online lotto room (bank, close and start times, dealing, boosters, rows, results).
using System;
using IDictionary = System.Collections.IDictionary;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using ExitGames.Client.Photon;
using Loto.Data;
using Loto.Models;
using Loto.Network.Property;

namespace GameServer
{
    public sealed class RoomRules : IRoomRules
    {
        // From two ready players to the close, from the close to the start (ms); seconds per keg unless the room's
        // speed property is a float (the clients' Model.Game.OnlineSettings.speed is 3).
        public static int CloseMs = 15000, StartMs = 5000, GraceMs = 300;
        public static float StepSeconds = 3f;
        public static int TicketsPerPlayer = 3, PlayExp = 10, RowExp = 25;

        static readonly Random random = new Random();
        static readonly byte gameplay = (byte)Loto.Module.Event.gameplay;

        enum Phase { Waiting, Closing, Playing, Finished }

        sealed class State
        {
            public Phase Phase;
            public int Bank, CloseAt, StartAt, StepMs;
            public byte[] Kegs;
            public List<int> Pool;
            public readonly Dictionary<string, int> Bets = new Dictionary<string, int>();
            public readonly Dictionary<string, List<int>> Tickets = new Dictionary<string, List<int>>();
            public readonly Dictionary<string, int> Rows = new Dictionary<string, int>();
            public string[] Winners = new string[Ticket.rows];
        }

        static State Of(Room r)
        {
            return (State)(r.RulesState ?? (r.RulesState = new State()));
        }

        static int Now { get { return PhotonServer.ServerTimestamp; } }

        // Property tables keyed as the clients' NetworkComponent.GetFormatTable keys them: the byte code as a string.
        static Hashtable Props(params object[] keysAndValues)
        {
            var t = new Hashtable();
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                t[Convert.ToByte(keysAndValues[i]).ToString()] = keysAndValues[i + 1];
            }
            return t;
        }

        static object Get(object table, byte key)
        {
            var d = table as IDictionary;
            if (d == null)
            {
                return null;
            }
            return d.Contains(key.ToString()) ? d[key.ToString()] : d.Contains(key) ? d[key] : null;
        }

        static void SendBalance(Room r, RoomPlayer p)
        {
            var a = Accounts.ByUid(p.UserId);
            r.SetPlayerProperties(p, Props(Key.Player.balanceSilver, a.Silver, Key.Player.balanceGold, a.Gold));
        }

        public void OnCreated(Room r)
        {
            r.SetProperties(Props(Key.Room.bank, Of(r).Bank));
        }

        // The bet is taken once, when a player first joins; leaving for good before the close gives it back.
        public void OnJoined(Room r, RoomPlayer p)
        {
            var s = Of(r);
            if (s.Phase <= Phase.Closing && !r.IsOpen)
            {
                r.IsOpen = true;
                r.IsVisible = true;
            }
            lock (Accounts.Sync)
            {
                var a = Accounts.ByUid(p.UserId);
                int bet = Convert.ToInt32(Get(r.Properties, (byte)Key.Room.bet) ?? 0);
                if (!s.Bets.ContainsKey(p.UserId) && a.Silver >= bet)
                {
                    a.Silver -= bet;
                    s.Bets[p.UserId] = bet;
                    s.Bank += bet;
                    r.SetProperties(Props(Key.Room.bank, s.Bank));
                }
                SendBalance(r, p);
            }
        }

        public void OnLeft(Room r, RoomPlayer p)
        {
            var s = Of(r);
            int bet;
            if (s.Phase <= Phase.Closing && !r.Players.Contains(p) && s.Bets.Remove(p.UserId, out bet))
            {
                lock (Accounts.Sync)
                {
                    Accounts.ByUid(p.UserId).Silver += bet;
                }
                s.Bank -= bet;
                r.SetProperties(Props(Key.Room.bank, s.Bank));
            }
            if (!r.Players.Any(x => x.Active))
            {
                r.IsOpen = false;
                r.IsVisible = false;
                return;
            }
            Update(r);
        }

        public void OnPlayerPropertiesChanged(Room r, RoomPlayer p, Hashtable changed)
        {
        }

        public void OnEvent(Room r, RoomPlayer sender, byte code, object content)
        {
            var s = Of(r);
            if (code != gameplay || s.Phase != Phase.Playing || !s.Tickets.ContainsKey(sender.UserId))
            {
                return;
            }
            var condition = Get(content, (byte)Key.Player.condition) as string;
            var booster = Get(content, (byte)Key.Booster.name);
            if (condition != null)
            {
                Condition(r, s, sender, condition);
            }
            else if (booster != null)
            {
                Booster(r, s, sender, Convert.ToInt32(booster));
            }
        }

        public void Update(Room r)
        {
            var s = Of(r);
            var players = r.Players.Where(x => x.Active && s.Bets.ContainsKey(x.UserId)).ToList();
            int ready = players.Count(x => Convert.ToInt32(Get(x.Properties, (byte)Key.Player.ready) ?? 0) == (int)Value.Ready.ready);
            if (s.Phase == Phase.Waiting && ready >= 2)
            {
                s.Phase = Phase.Closing;
                s.CloseAt = Now + CloseMs;
                r.SetProperties(Props(Key.Room.timeClose, s.CloseAt));
            }
            else if (s.Phase == Phase.Closing && ready < 2)
            {
                s.Phase = Phase.Waiting;
                r.SetProperties(Props(Key.Room.timeClose, 0));
            }
            else if (s.Phase == Phase.Closing && Now >= s.CloseAt)
            {
                Deal(r, s, players);
            }
            else if (s.Phase == Phase.Playing && players.Count(x => s.Tickets.ContainsKey(x.UserId)) < 2)
            {
                Abandon(r, s);
            }
            else if (s.Phase == Phase.Playing && Now >= s.StartAt + (Ticket.KegCount + 1) * s.StepMs)
            {
                Finish(r, s);
            }
        }

        // The room closes; each player gets the room's kegs and its tickets, then the start time.
        static void Deal(Room r, State s, List<RoomPlayer> players)
        {
            r.IsOpen = false;
            r.IsVisible = false;
            s.Kegs = Enumerable.Range(1, Ticket.KegCount).OrderBy(x => random.Next()).Select(x => (byte)x).ToArray();
            s.Pool = Enumerable.Range(0, Math.Min(Ticket.values.Length, 256)).OrderBy(x => random.Next()).ToList();
            s.Tickets.Clear();
            s.Rows.Clear();
            s.Winners = new string[Ticket.rows];
            var speed = Get(r.Properties, (byte)Key.Room.Speed);
            s.StepMs = (int)((speed is float ? (float)speed : StepSeconds) * 1000);
            foreach (var p in players)
            {
                var tickets = s.Pool.Take(TicketsPerPlayer).ToList();
                s.Pool.RemoveRange(0, tickets.Count);
                s.Tickets[p.UserId] = tickets;
                r.RaiseEvent(gameplay, new Dictionary<byte, object>
                {
                    { (byte)Key.Event.closeRoom, true },
                    { (byte)Key.Event.kegs, s.Kegs },
                    { (byte)Key.Event.tickets, tickets.Select(x => (byte)x).ToArray() }
                }, new[] { p.ActorId });
            }
            s.Phase = Phase.Playing;
            s.StartAt = Now + StartMs;
            // The bank is told again at the close: the game's finish screen learns it only from a change after the room opens.
            r.SetProperties(Props(Key.Room.timeStart, s.StartAt, Key.Room.bank, s.Bank));
        }

        // Back to the room: the game cannot go on. The bank stays for the next game.
        static void Abandon(Room r, State s)
        {
            s.Phase = Phase.Waiting;
            s.Tickets.Clear();
            r.IsOpen = true;
            r.IsVisible = true;
            // The times are cleared first: back in the room, the game takes a start time long past for a bad room and leaves.
            r.SetProperties(Props(Key.Room.timeClose, 0, Key.Room.timeStart, 0));
            r.RaiseEvent(gameplay, new Dictionary<byte, object>
            {
                { (byte)Key.Event.closeRoom, false },
                { (byte)Key.Event.gameStatus, (byte)Value.GameStatus.abandonGame }
            }, null);
        }

        static int Drawn(State s)
        {
            return Math.Clamp((Now - s.StartAt + GraceMs) / s.StepMs, 0, Ticket.KegCount);
        }

        // A row condition (GameProtocol.ConditionInfo as JSON): index + 1 rows done on one of the player's tickets,
        // patterns[0..index] the rows' Pattern.values; each of their numbers must be among the kegs drawn so far.
        static void Condition(Room r, State s, RoomPlayer p, string json)
        {
            int ticket, index;
            int[] patterns;
            try
            {
                using (var doc = JsonDocument.Parse(json))
                {
                    var root = doc.RootElement;
                    ticket = root.GetProperty("ticketNr").GetInt32();
                    index = root.GetProperty("index").GetInt32();
                    patterns = root.GetProperty("patterns").EnumerateArray().Select(x => x.GetInt32()).ToArray();
                }
            }
            catch (Exception)
            {
                return;
            }
            var drawn = new HashSet<int>(s.Kegs.Take(Drawn(s)).Select(x => (int)x));
            var rows = patterns.Take(index + 1).Distinct().ToArray();
            if (!s.Tickets[p.UserId].Contains(ticket) || index < 0 || index >= Ticket.rows || rows.Length != index + 1
                || rows.Any(x => x < 0 || x >= Pattern.values.Length || Pattern.values[x].Any(c => !drawn.Contains(Ticket.values[ticket][c]))))
            {
                Console.WriteLine("Room {0}: condition of {1} refused: {2}", r.Name, p.NickName, json);
                return;
            }
            int best;
            if (!s.Rows.TryGetValue(p.UserId, out best) || index > best)
            {
                s.Rows[p.UserId] = index;
                r.SetPlayerProperties(p, Props(Key.Player.condition, (byte)index));
            }
            for (int i = 0; i <= index; i++)
            {
                if (s.Winners[i] == null)
                {
                    s.Winners[i] = p.UserId;
                    r.SetPlayerProperties(p, Props(Key.Player.winningCondition, (byte)i));
                }
            }
            if (s.Winners[Ticket.rows - 1] != null)
            {
                Finish(r, s);
            }
        }

        // Paid from the silver balance at Loto.Data.Booster's price; too little balance (or a second extra ticket)
        // gets no answer, only the true balance.
        static void Booster(Room r, State s, RoomPlayer p, int booster)
        {
            if (booster < 0 || booster >= Loto.Data.Booster.countCoins.Length)
            {
                return;
            }
            bool extra = booster == (int)Value.Booster.addTicket;
            var tickets = s.Tickets[p.UserId];
            lock (Accounts.Sync)
            {
                var a = Accounts.ByUid(p.UserId);
                int price = Convert.ToInt32(Loto.Data.Booster.countCoins[booster]);
                if (a.Silver < price || extra && (tickets.Count > TicketsPerPlayer || s.Pool.Count == 0))
                {
                    SendBalance(r, p);
                    return;
                }
                a.Silver -= price;
            }
            var answer = new Hashtable { { (byte)Key.Booster.name, (byte)booster } };
            if (extra)
            {
                tickets.Add(s.Pool[0]);
                s.Pool.RemoveAt(0);
                answer[(byte)Key.Booster.ticket] = (byte)tickets[tickets.Count - 1];
            }
            r.RaiseEvent(gameplay, new Dictionary<byte, object> { { (byte)Key.Event.booster, answer } }, new[] { p.ActorId });
            lock (Accounts.Sync)
            {
                SendBalance(r, p);
            }
        }

        // The bank is shared by Loto.Data.Win among the rows' winners (as OnlineFinishState computes each share); each
        // player gets experience (and the winners a chest of the room's theme), and its results as one event.
        static void Finish(Room r, State s)
        {
            s.Phase = Phase.Finished;
            float bank = s.Bank;
            bank *= 0.01f;
            int collection = Math.Max(0, Array.IndexOf(Game.names, r.Lobby));
            lock (Accounts.Sync)
            {
                var startRank = s.Tickets.Keys.ToDictionary(u => u, u => Accounts.Rank(Accounts.ByUid(u)));
                var started = s.Tickets.Keys.ToDictionary(u => u, u => new[] { Accounts.ByUid(u).Exp, Accounts.ByUid(u).Level });
                for (int i = 0; i < s.Winners.Length; i++)
                {
                    if (s.Winners[i] != null)
                    {
                        Accounts.ByUid(s.Winners[i]).Silver += Convert.ToInt32(Win.percents[i] * bank);
                    }
                }
                foreach (var uid in s.Tickets.Keys)
                {
                    var a = Accounts.ByUid(uid);
                    int gained = PlayExp + RowExp * s.Winners.Count(w => w == uid);
                    a.AddExperience(gained);
                    a.Score += gained;
                    int best = Array.LastIndexOf(s.Winners, uid);
                    if (best >= 0)
                    {
                        a.WinChest((ChestType)Math.Min(best, (int)ChestType.Gold), collection);
                    }
                }
                foreach (var uid in s.Tickets.Keys)
                {
                    var a = Accounts.ByUid(uid);
                    var p = r.Players.FirstOrDefault(x => x.UserId == uid);
                    if (p == null)
                    {
                        continue;
                    }
                    int level = started[uid][1];
                    var results = new Dictionary<byte, object>
                    {
                        { (byte)Key.Event.startRang, startRank[uid] },
                        { (byte)Key.Event.finishRang, Accounts.Rank(a) },
                        { (byte)Key.Event.startExp, started[uid][0] },
                        { (byte)Key.Event.finishExp, a.Exp },
                        { (byte)Key.Event.startLevel, level },
                        { (byte)Key.Event.finishLevel, a.Level },
                        { (byte)Key.Event.expLevels, Enumerable.Range(level, a.Level - level + 2).Select(Accounts.LevelExp).ToArray() }
                    };
                    if (s.Winners.Contains(uid))
                    {
                        results[(byte)Key.Event.chests] = Accounts.ChestListJson(a.Chests.Where(c => !c.InInventory && !c.Expired));
                    }
                    r.RaiseEvent(gameplay, results, new[] { p.ActorId });
                    SendBalance(r, p);
                }
            }
        }
    }
}
