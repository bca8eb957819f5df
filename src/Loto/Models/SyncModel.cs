/*
 * Extends the PlayerPrefs model with a server round trip: Sync sends an empty custom operation
 * under the subclass's event code and gotAnswer routes the reply. A pending flag keeps a single
 * request in flight. A missing or failed reply reloads local data and raises OnSyncError, while a
 * good reply goes to GotAnswer, marks the model synced, raises OnSynced and saves.
 */
using Loto.Network.Property;
using Loto.Utility;
using ExitGames.Client.Photon;

using System;

namespace Loto.Models
{
	public abstract class SyncModel<T> : PlayerPrefsModel<T> where T : SerializableBase<T>
	{
		public abstract CustomEvent.Code CustomEventCode { get; }

		public event System.Action<SyncModel<T>> OnSynced;

		public event System.Action<SyncModel<T>> OnSyncError;

		private bool isSynced = false;

		public bool IsSynced { get { return this.isSynced; } }

		private bool pending = false;

		/// <summary>
		/// Only clears the flag; nothing is sent.
		/// </summary>
		public void NeedSync()
		{
			this.isSynced = false;
		}

		public void Sync()
		{
			this.isSynced = false;
			// A request is already out, so this call sends nothing and that request's answer
			// settles the state.
			if (this.pending)
			{
				return;
			}
			this.pending = true;

			Hashtable data = new Hashtable();

			CoroutineRunner.RunCoroutine(
					PhotonNetwork.networkingPeer.SendCustomOperation((byte)this.CustomEventCode, data, 10f, this.gotAnswer)
				);
		}

		protected virtual void GotNoAnswer()
		{
		}

		protected virtual void GotAnswer(Hashtable answer)
		{
		}

		private void gotAnswer(Hashtable resultHash)
		{
			this.pending = false;
			// Key 0 of the reply carries the success flag.
			if (resultHash == null || !(bool)resultHash[(byte)0])
			{
				this.Load();
				this.GotNoAnswer();
				this.OnSyncError.SafeInvoke(this);
				this.isSynced = false;
				return;
			}

			this.GotAnswer(resultHash);

			this.isSynced = true;
			if (this.OnSynced != null)
			{
				OnSynced(this);
			}
			this.Save();
		}
	}
}
