/*
 * Base for models whose data object is kept as JSON in PlayerPrefs under a key each subclass
 * supplies; the constructor loads it at once, and InitDefault provides data when nothing valid is
 * stored.
 */
using Loto.Utility;
using UnityEngine;

namespace Loto.Models
{
	public abstract class PlayerPrefsModel<T> where T : SerializableBase<T>
	{
		protected T data;
		public abstract string PlayerPrefsKey { get; }

		/// <summary>
		/// Calls the virtual Init, so subclass overrides of Init and Load run before the subclass
		/// constructor body.
		/// </summary>
		public PlayerPrefsModel()
		{
			this.Init();
		}

		public virtual void Init()
		{
			this.Load();
		}

		public virtual void InitDefault()
		{
		}

		public virtual void Save()
		{
			if (this.data == null)
			{
				this.InitDefault();
			}
			// InitDefault may leave data null, in which case nothing is written.
			if (this.data == null)
			{
				return;
			}
			PlayerPrefs.SetString(this.PlayerPrefsKey, this.data.Serialize());
		}

		public virtual bool Load()
		{
			bool loaded = true;
			this.data = SerializableBase<T>.Deserialize(PlayerPrefs.GetString(this.PlayerPrefsKey));
			if (this.data == null)
			{
				this.InitDefault();
				this.Save();
				loaded = false;
			}
			return loaded;
		}
	}
}
