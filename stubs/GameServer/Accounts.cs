// Stand-in for the game's server: the accounts (balances, level, daily bonus, chests, collections), in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Loto.Models;

namespace GameServer
{
    public class OwnedChest
    {
        public int Id;
        public int Collection;
        public ChestType Type;
        public int Cost;
        public long Timestamp;     // unix seconds when it expires
        public bool InInventory;   // false: won online and pending

        public bool Expired { get { return Timestamp < Accounts.Now(); } }

        // The shape Loto.Models.Chest reads through JsonUtility (the enum as its number).
        public object Shape()
        {
            return new { Type = (int)Type, Timestamp, Cost, Id, InInventory };
        }

        public string Json()
        {
            return JsonSerializer.Serialize(Shape());
        }
    }

    public class Account
    {
        public int Id;
        public string Name = string.Empty;
        public string Avatar = string.Empty;
        public int AccType;
        public string AccId = string.Empty;
        public int Silver = Accounts.StartSilver;
        public int Gold = Accounts.StartGold;
        public int Exp;
        public int Level = 1;
        public int Score;
        public bool Paid;
        public int BonusDay;
        public DateTime? LastBonus;
        public readonly List<OwnedChest> Chests = new List<OwnedChest>();
        public readonly int[][] Items = Loto.Data.Game.visibleNames.Select(n => new int[Accounts.ItemsPerCollection]).ToArray();

        // Current level's and next level's total experience, as the menu's "Exp: a/b" reads them.
        public int[] Exps { get { return new[] { Accounts.LevelExp(Level), Accounts.LevelExp(Level + 1) }; } }

        public void AddExperience(int exp)
        {
            Exp += exp;
            while (Exp >= Accounts.LevelExp(Level + 1))
            {
                Level++;
            }
        }

        public IEnumerable<OwnedChest> Kept { get { return Chests.Where(c => c.InInventory); } }

        public void DropExpired()
        {
            Chests.RemoveAll(c => c.Expired);
        }

        // A chest won online: pending until the player opens or keeps it.
        public OwnedChest WinChest(ChestType type, int collection)
        {
            var chest = new OwnedChest
            {
                Id = ++Accounts.lastChestId, Collection = collection, Type = type,
                Cost = Accounts.ChestCost[(int)type], Timestamp = Accounts.Now() + Accounts.ChestLifetime
            };
            Chests.Add(chest);
            return chest;
        }

        public bool Collected(int collection)
        {
            return Items[collection].All(n => n > 0);
        }
    }

    public static class Accounts
    {
        public static readonly object Sync = new object();
        public const int StartSilver = 5000, StartGold = 50, MaxKept = 4, ItemsPerCollection = 12;
        public static readonly int[] ChestCost = { 200, 500, 1000 };   // by ChestType: Bronze, Silver, Gold
        public const long ChestLifetime = 24 * 3600;
        internal static int lastChestId;
        static readonly List<Account> all = new List<Account>();
        static readonly Dictionary<string, Account> byDevice = new Dictionary<string, Account>();

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        // Total experience that reaches a level (level 1 at 0, 2 at 100, 3 at 300, ...).
        public static int LevelExp(int level)
        {
            return 50 * (level - 1) * level;
        }

        // The account the device signs into; a new device gets a guest account.
        public static Account ByUid(string uid)
        {
            uid = uid ?? string.Empty;
            Account a;
            if (!byDevice.TryGetValue(uid, out a))
            {
                a = byDevice[uid] = NewGuest();
            }
            return a;
        }

        static Account NewGuest()
        {
            var a = new Account { Id = all.Count + 1 };
            a.Name = "Guest " + a.Id;
            all.Add(a);
            return a;
        }

        // Binds the device to the VK user's account: the device's guest account becomes it when the VK user is new.
        public static Account BindVk(string uid, string vkId, string name, string avatar)
        {
            var a = all.FirstOrDefault(x => x.AccType == 2 && x.AccId == vkId);
            if (a == null)
            {
                a = ByUid(uid);
                if (a.AccType != 0)
                {
                    a = NewGuest();
                }
                a.AccType = 2;
                a.AccId = vkId;
            }
            a.Name = string.IsNullOrEmpty(name) ? a.Name : name;
            a.Avatar = avatar ?? string.Empty;
            byDevice[uid ?? string.Empty] = a;
            return a;
        }

        // The device leaves its VK account; its next sign-in gets a new guest account (a repeated unbind changes nothing).
        public static void Unbind(string uid)
        {
            byDevice.Remove(uid ?? string.Empty);
        }

        // Place in the leaderboard by score, from 1.
        public static int Rank(Account a)
        {
            return Ranked().IndexOf(a) + 1;
        }

        public static List<Account> Ranked()
        {
            return all.OrderByDescending(x => x.Score).ThenBy(x => x.Id).ToList();
        }

        // The text of a ChestList as Loto.Models.ChestModel.SavePendingChests reads it.
        public static string ChestListJson(IEnumerable<OwnedChest> chests)
        {
            return JsonSerializer.Serialize(new { Chests = chests.Select(c => c.Shape()).ToArray() });
        }
    }
}
