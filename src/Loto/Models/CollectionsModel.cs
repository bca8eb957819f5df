/*
 * Tracks how many times each collection item has been obtained, with one collection per entry of
 * Game.visibleNames and twelve items in each, named "collection_item". A server answer is merged
 * into a fresh default layout and replaces the current data, while AddItem increments one item
 * locally and saves. A collection counts as collected once every item has a count above zero, and
 * GetCollectionsBonus weights those collections by per-collection multipliers.
 */
using System;
using UnityEngine;
using System.Linq;
using Loto.Utility;
using Loto.Data;
using ExitGames.Client.Photon;

namespace Loto.Models
{
    [Serializable]
    public class CollectionItem : SerializableBase<CollectionItem>
    {
        public string Name;
        public int CompliteCount;
        public int Id;
        public int IndexCollection;
    }

    [Serializable]
    public class Collection : SerializableBase<Collection>
    {
        public string Name;
        public int Index;
        public CollectionItem[] Items;
             
        /// <summary>
        /// Returns 1 only when the smallest item count is above zero, meaning every item was
        /// obtained at least once; an empty item array gives 0. Counts {2, 0, 1} have minimum 0 and
        /// give 0.
        /// </summary>
        public int IsCollected()
        {
            if (Items.Length < 1)
                return 0;
            int complitedAmount = Items.Select(i => i.CompliteCount).Min();
            return complitedAmount > 0 ? 1 : 0;
        }

        /// <summary>
        /// Counts distinct obtained items, ignoring duplicates: counts {2, 0, 1} give 2.
        /// </summary>
        public int NumCollected()
        {
            int sum = 0;
            for(int i = 0; i < Items.Length; i++)
            {
                sum += Items[i].CompliteCount>0 ? 1 : 0;
            }
            return sum;
        }     
    }

    [Serializable]
    public class Collections : SerializableBase<Collections>
    {
        public Collection[] collections;

        public Collections(Collection[] colls = null)
        {
            collections = colls;
        }
    }

    public class CollectionsModel : SyncModel<Collections>
    {
        public Collection[] Collections { get { return data.collections; } }

        public event Action OnCollectionChanged;

        public override string PlayerPrefsKey
        {
            get { return "collections"; }
        }
        public override Network.Property.CustomEvent.Code CustomEventCode
        {
            get { return Network.Property.CustomEvent.Code.GetCollectionInfo; }
        }

        #region IModel implementations
        public override void InitDefault()
        {
            data = GetDefaultCollection();
        }

        protected override void GotAnswer(Hashtable answer)
        {
            // The answer carries serialized items under key 1; each Name must read
            // "collection_item" with integer parts, as GetDefaultCollection produces.
            string[] items = (string[])answer[(byte)1];
            Debug.Log($"Items: {items.Length}");
            Collection[] defaultCollections = GetDefaultCollection().collections;
            CollectionItem[] syncedArray = items.Select(item => SerializableBase<CollectionItem>.Deserialize(item)).ToArray();
            for(int i = 0; i < syncedArray.Length; i++)
            {
                int[] name = syncedArray[i].Name.Split('_').Select(num => int.Parse(num)).ToArray();
                // Items pointing outside the default layout are skipped instead of failing the
                // whole merge.
                if(name[0] < 0 || name[0] >= defaultCollections.Length)
                {
                    continue;
                }
                if (name[1] < 0 || name[1] >= defaultCollections[name[0]].Items.Length)
                {
                    continue;
                }
                // Counts start from a fresh default, so any item missing from the answer ends at
                // zero; "2_5" with count 3 sets collection 2, item 5 to 3.
                defaultCollections[name[0]].Items[name[1]].CompliteCount = syncedArray[i].CompliteCount;
            }
            this.data = new Collections(defaultCollections);
            this.OnCollectionChanged.SafeInvoke();
        }
        #endregion

        public static string GetDescription(int collection, int item)
        {
            // Picks the source text by item index: 11 uses the four-ticket text, 0 to 2 the first
            // text, other items above 6 the third, and 3 to 6 keep the default.
            string source = TextManager.GetString("*ByWinning1");
            if (item == 11)
                source = TextManager.GetString("*ByWinning4Ticket");
            else if (item < 3)
                source = TextManager.GetString("*ByWinning0");
            else if (item > 6)
                source = TextManager.GetString("*ByWinning2");
            return $"{TextManager.GetString("*ThisItemCanBeAcquiredFrom")}{TextManager.GetString(Game.visibleNames[collection])}{source}";
        }

        //Create empty Collection 
        public Collections GetDefaultCollection()
        {
            Collections colls= new Collections();
            colls.collections = new Collection[Game.visibleNames.Length];
            for (int i = 0; i < Game.visibleNames.Length; i++)
            {
                colls.collections[i] = new Collection
                {
                    Name = Game.visibleNames[i],
                    Index = i,
                    Items = new CollectionItem[12]
                };
                // Every item starts with count 0 and the name "i_j" that GotAnswer later parses
                // back into indexes; Id stays at its default.
                for (int j = 0; j < colls.collections[i].Items.Length; j++)
                {
                    colls.collections[i].Items[j] = new CollectionItem
                    {
                        IndexCollection = i,
                        Name = $"{i}_{j}",
                        CompliteCount = 0,
                    };
                }
            }
            return colls;
        }

        public bool AddItem(int collection, int item)
        {
            // Invalid indexes return false with no save and no change event.
            if(collection < 0 || collection >= Collections.Length || item < 0 || item >= Collections[collection].Items.Length)
            {
                return false;
            }
            Collections[collection].Items[item].CompliteCount++;
            Save();
            OnCollectionChanged.SafeInvoke();
            return true;
        }

        public int GetCollectionsBonus(int[] Multipliers)
        {
            int bonus = 0;
            for(int i = 0; i < Collections.Length; i++)
            {
                // Multipliers needs at least one entry per collection; flags {1, 0, 1} with
                // multipliers {10, 20, 30} give 40.
                bonus += Collections[i].IsCollected() * Multipliers[i];
            }
            return bonus;
        }
    }
}
