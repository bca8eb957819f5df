/*
 * Keeps the player's chests in two groups: those in the inventory, saved locally under a fixed key
 * and synced from the server, and a queue of pending chests not yet placed. A sync answer splits
 * the server's chest list by InInventory into the two groups. Opening or sending a chest issues a
 * custom network operation carrying the chest Id; its answer handler then moves or removes the
 * chest and raises events, and on timeout calls Sync to refetch state. UpdateChests drops chests
 * whose Timestamp has passed and runs after every successful load.
 */
using System.Linq;
using UnityEngine;
using Loto.Utility;
using Loto.Network.Property;
using System.Collections.Generic;

namespace Loto.Models
{
	public class ChestModel : SyncModel<ChestList>
	{
		public delegate void OpenChestSuccessDelegate(int collection, int item);
		public delegate void SendChestToInventorySuccessDelegate();
		public delegate void OperationErrorDelegate(bool timeout);

		public event OpenChestSuccessDelegate OnChestOpened;
		public event System.Action<ChestModel> OnChestsUpdate;
		public event System.Action<ChestModel> OnPendingChestsUpdate;

		public List<Chest> Chests
		{
			get
			{
				return base.data.Chests;
			}
			private set
			{
				base.data.Chests = value;
			}
		}

		public Queue<Chest> PendingChests { get; private set; }

		public override string PlayerPrefsKey
		{
			get
			{
				return "chests";
			}
		}

		public override CustomEvent.Code CustomEventCode
		{
			get
			{
				return CustomEvent.Code.GetChestsInfo;
			}
		}

		public CustomEvent.Code OpenChestEventCode
		{
			get
			{
				return CustomEvent.Code.OpenChest;
			}
		}

		public CustomEvent.Code SendToInventoryEventCode
		{
			get
			{
				return CustomEvent.Code.SendChestToInventory;
			}
		}

		public ChestModel()
		{
		}

		public override void InitDefault()
		{
			base.InitDefault();
			this.data = new ChestList();
		}

		public void SavePendingChests(string PendingChestsJson)
		{
			ChestList chestList = ChestList.Deserialize(PendingChestsJson);
			if (chestList == null || chestList.Chests == null)
			{
				return;
			}
			// Replaces the queue only when the JSON yields a list; otherwise the current queue
			// stays as it was.
			this.PendingChests = new Queue<Chest>(chestList.Chests);
		}

		public void SavePendingChests(IEnumerable<Chest> PendingChests)
		{
			this.PendingChests = new Queue<Chest>(PendingChests);
		}

		/// <summary>
		/// Drops the front chest whatever its Id, then notifies listeners.
		/// </summary>
		public void DequeuePendingChest()
		{
			this.PendingChests.Dequeue();
			this.OnPendingChestsUpdate.SafeInvoke(this);
		}

		/// <summary>
		/// Removes matching chests only from the front of the queue: with Ids 5,5,7 and id 5 both
		/// 5s go and 7 stays; with 7,5 and id 5 nothing is removed. Listeners are notified either
		/// way.
		/// </summary>
		public void DequeuePendingChest(int id)
		{
			while (this.PendingChests.Count > 0 && this.PendingChests.Peek().Id == id)
			{
				this.PendingChests.Dequeue();
			}
			this.OnPendingChestsUpdate.SafeInvoke(this);
		}

		public override bool Load()
		{
			bool loaded = base.Load();
			if (loaded)
			{
				this.UpdateChests();
			}
			return loaded;
		}

		/// <summary>
		/// Keeps chests whose Timestamp is now or later as a Unix timestamp; at now 1000 a chest
		/// stamped 999 is dropped and one stamped 1000 kept. The result is then saved and listeners
		/// notified.
		/// </summary>
		public void UpdateChests()
		{
			long ts = DateTimeUnixTimestamp.UnixTimestamp(System.DateTime.UtcNow);
			this.Chests = (
				from c in this.Chests
				where c.Timestamp >= ts
				select c
				).ToList<Chest>();
			this.Save();
			this.OnChestsUpdate.SafeInvoke(this);
		}

		protected override void GotAnswer(ExitGames.Client.Photon.Hashtable answer)
		{
			// Key 1 of the answer holds one JSON string per chest.
			string[] chests = (string[])answer[(byte)1];
			foreach(string chest in chests)
			{
				Debug.Log(chest);
			}
			Debug.Log(string.Format("Chests: {0}", chests.Length));
			// The query is deferred, so each of the two filters below deserializes the strings
			// again; the inventory list and the pending queue end up holding separate Chest
			// objects.
			IEnumerable<Chest> dsChests = 
				from s in chests
				select Chest.Deserialize(s);

			this.Chests = (
				from c in dsChests
				where c.InInventory
				select c
				).ToList<Chest>();

			this.PendingChests = new Queue<Chest>(
				from c in dsChests
				where !c.InInventory
				select c
			);

			Debug.Log(string.Format("Inventory Chests: {0}", Chests.Count));
			Debug.Log(string.Format("Pending Chests: {0}", PendingChests.Count));
			this.OnChestsUpdate.SafeInvoke(this);
			// Pending listeners hear only when at least one chest is pending.
			if (this.PendingChests.Count > 0)
			{
				this.OnPendingChestsUpdate.SafeInvoke(this);
			}
		}

		/// <summary>
		/// Refuses when four or more chests are already held, returning false without saving or
		/// notifying.
		/// </summary>
		protected bool AddToInventory(Chest chest)
		{
			if (this.Chests.Count >= 4)
			{
				return false;
			}
			this.Chests.Add(chest);
			this.Save();
			if (this.OnChestsUpdate != null)
			{
				this.OnChestsUpdate(this);
			}
			return true;
		}

		public bool RemoveFromInventory(Chest chest)
		{
			Debug.Log("REMOVING CHEST");
			bool isRemoved = this.Chests.Remove(chest);
			Debug.Log(isRemoved);
			if (isRemoved)
			{
				this.Save();
				this.OnChestsUpdate.SafeInvoke(this);
			}
			return isRemoved;
		}

		/// <summary>
		/// Sends the chest Id under key 0, passing waitTime as the operation's wait limit;
		/// openChestResult handles the answer.
		/// </summary>
		public void OpenChest(Chest Chest, OpenChestSuccessDelegate successCallback = null, OperationErrorDelegate errorCallback = null, float waitTime = 5f)
		{
			ExitGames.Client.Photon.Hashtable data = new ExitGames.Client.Photon.Hashtable();
			data[(byte)0] = Chest.Id;

			System.Action<ExitGames.Client.Photon.Hashtable> answer = delegate (ExitGames.Client.Photon.Hashtable h)
			{
				this.openChestResult(h, Chest, successCallback, errorCallback);
			};

			CoroutineRunner.RunCoroutine(
					PhotonNetwork.networkingPeer.SendCustomOperation((byte)this.OpenChestEventCode, data, waitTime, answer)
				);
		}

		private void openChestResult(ExitGames.Client.Photon.Hashtable resultHash, Chest chest, OpenChestSuccessDelegate successCallback, OperationErrorDelegate errorCallback)
		{
			// A null answer is treated as a timeout: Sync refetches state and errorCallback gets
			// true.
			if (resultHash == null)
			{
				this.Sync();
				if (errorCallback != null)
				{
					errorCallback(true);
				}
				return;
			}
			bool status = (bool)resultHash[(byte)0];
			string ids = (string)resultHash[(byte)1];
			// A false status or an empty id string is a refusal: Sync runs and errorCallback gets
			// false.
			if (!status || ids == string.Empty)
			{
				this.Sync();
				if (errorCallback != null)
				{
					errorCallback(false);
				}
				return;
			}

			// Key 1 holds underscore-separated numbers; the first two are passed on as collection
			// and item, so "3_17" gives collection 3 and item 17.
			int[] idsArray = (
				from s in ids.Split(new char[] { '_' })
				select int.Parse(s)
			).ToArray();

			// The chest leaves whichever group it came from, chosen by its InInventory flag.
			if (!chest.InInventory)
			{
				DequeuePendingChest(chest.Id);
			} else
			{
				RemoveFromInventory(chest);
			}

			if (successCallback != null)
			{
				successCallback(idsArray[0], idsArray[1]);
			}
			if (OnChestOpened != null)
			{
				OnChestOpened(idsArray[0], idsArray[1]);
			}
		}

		public void SendChestToInventory(Chest Chest, SendChestToInventorySuccessDelegate successCallback = null, OperationErrorDelegate errorCallback = null, float waitTime = 5f)
		{
			ExitGames.Client.Photon.Hashtable data = new ExitGames.Client.Photon.Hashtable();
			data[(byte)0] = Chest.Id;

			System.Action<ExitGames.Client.Photon.Hashtable> answer = delegate (ExitGames.Client.Photon.Hashtable h)
			{
				this.sendChestResult(h, Chest, successCallback, errorCallback);
			};

			CoroutineRunner.RunCoroutine(
					PhotonNetwork.networkingPeer.SendCustomOperation((byte)this.SendToInventoryEventCode, data, waitTime, answer)
				);
		}

		private void sendChestResult(ExitGames.Client.Photon.Hashtable resultHash, Chest chest, SendChestToInventorySuccessDelegate successCallback, OperationErrorDelegate errorCallback)
		{
			if (resultHash == null)
			{
				this.Sync();
				if (errorCallback != null)
				{
					errorCallback(true);
				}
				return;
			}
			// Success needs both key 0 and key 1 true; on a refusal no Sync runs, unlike the
			// timeout branch.
			bool status = (bool)resultHash[(byte)0] && (bool)resultHash[(byte)1];
			if (!status)
			{
				if (errorCallback != null)
				{
					errorCallback(false);
				}
				return;
			}

			DequeuePendingChest(chest.Id);
			// The flag is set before adding so the stored inventory copy records the chest as
			// held.
			chest.InInventory = true;
			AddToInventory(chest);

			if (successCallback != null)
			{
				successCallback();
			}
		}
	}
}
