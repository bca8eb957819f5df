// Stand-in for the game's server: chests and collections through Photon's custom operation 100.
using System;
using System.Linq;
using Loto.Models;
using Loto.Network.Property;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace GameServer
{
    /// <summary>
    /// Answers chest and collection requests for the caller's account under Accounts.Sync, after
    /// dropping expired chests; each answer is a Hashtable with the success flag under key 0 and a
    /// value under key 1. Opening a chest charges its silver cost and adds one random item from its
    /// type's pool.
    /// </summary>
    public sealed class CustomOperations : ICustomOperations
    {
        // Items a chest can hold, by ChestType (CollectionsModel.GetDescription: 0-2, 3-6, 7-10; 11 is won with four tickets).
        static readonly int[][] itemsOf = { new[] { 0, 1, 2 }, new[] { 3, 4, 5, 6 }, new[] { 7, 8, 9, 10 } };

        public Hashtable Handle(string userId, short code, Hashtable data)
        {
            lock (Accounts.Sync)
            {
                var a = Accounts.ByUid(userId);
                a.DropExpired();
                int id = data != null && data[(byte)0] != null ? Convert.ToInt32(data[(byte)0]) : 0;
                var chest = a.Chests.FirstOrDefault(c => c.Id == id);
                switch ((CustomEvent.Code)code)
                {
                    case CustomEvent.Code.GetChestsInfo:
                        return Answer(true, a.Chests.Select(c => c.Json()).ToArray());
                    case CustomEvent.Code.GetCollectionInfo:
                        return Answer(true, a.Items.SelectMany((items, c) => items.Select((n, i) => new { c, i, n }))
                            .Where(x => x.n > 0)
                            .Select(x => System.Text.Json.JsonSerializer.Serialize(new { Name = x.c + "_" + x.i, CompliteCount = x.n, IndexCollection = x.c }))
                            .ToArray());
                    case CustomEvent.Code.OpenChest:
                        if (chest == null || a.Silver < chest.Cost)
                        {
                            return Answer(false, string.Empty);
                        }
                        a.Silver -= chest.Cost;
                        a.Chests.Remove(chest);
                        var pool = itemsOf[(int)chest.Type];
                        int item = pool[Random.Shared.Next(pool.Length)];
                        a.Items[chest.Collection][item]++;
                        return Answer(true, chest.Collection + "_" + item);
                    case CustomEvent.Code.SendChestToInventory:
                        if (chest == null || chest.InInventory)
                        {
                            return Answer(false, false);
                        }
                        if (a.Kept.Count() >= Accounts.MaxKept)
                        {
                            // No room: the player chose to leave it, so the pending chest is dropped.
                            a.Chests.Remove(chest);
                            return Answer(true, false);
                        }
                        chest.InInventory = true;
                        return Answer(true, true);
                }
                return Answer(false, null);
            }
        }

        static Hashtable Answer(bool status, object value)
        {
            var h = new Hashtable();
            h[(byte)0] = status;
            if (value != null)
            {
                h[(byte)1] = value;
            }
            return h;
        }
    }
}
