/*
 * Shows one chest slot, either a chest sprite with its price and countdown or an empty label for
 * type None. Assigning ChestModel redraws the slot. Update ticks the countdown each frame, and
 * when it reaches zero it resets the model and redraws.
 */
using UnityEngine;
using Loto.Models;
using System;

namespace Loto
{
	public class ChestPlace : ButtonViewData<ChestPlace>
	{
		public SpriteRenderer ChestRenderer;
		public TextMesh TimeText;
		public TextMesh EmptyText;
		public TextMesh PriceText;
		public GameObject OpenText;
		public GameObject TimePanel;
		public Sprite GoldChest;
		public Sprite SilverChest;
		public Sprite BronzeChest;

		private Chest chestModel;
		/// <summary>
		/// The setter redraws at once, so it reads the new model's Type and Cost.
		/// </summary>
		public Chest ChestModel{ get { return chestModel; } set { chestModel = value; updateModel (); } }

		public void Initialize(Chest chestModel, Action<ChestPlace> callback)
		{
			if (callback != null)
				this.Initialization (callback);
			// The slot passes itself as callback data, so handlers receive the clicked ChestPlace.
			this.CallbackData = this;
			this.ChestModel = chestModel;
		}
		private void Start()
		{
		}
		/// <summary>
		/// Everything is turned on first. The None case then hides the chest, open text and timer,
		/// and shows the empty text.
		/// </summary>
		private void setType(ChestType type)
		{
			this.EmptyText.gameObject.SetActive (false);
			this.ChestRenderer.enabled = true;
			this.OpenText.SetActive (true);
			this.TimePanel.SetActive (true);
			switch (type) {
			case ChestType.Bronze:
				this.ChestRenderer.sprite = BronzeChest;
				break;
			case ChestType.Silver:
				this.ChestRenderer.sprite = SilverChest;
				break;
			case ChestType.Gold:
				this.ChestRenderer.sprite = GoldChest;
				break;
			case ChestType.None:
				this.OpenText.SetActive (false);
				this.ChestRenderer.enabled = false;
				this.EmptyText.gameObject.SetActive (true);
				this.TimePanel.SetActive (false);
				break;
			}
		}
		private void updateModel()
		{
			this.setType (this.ChestModel.Type);
			this.PriceText.text = this.ChestModel.Cost.ToString ();
		}

		/// <summary>
		/// Compares the model's Unix timestamp with the current UTC time and clamps past times to
		/// 0.
		/// </summary>
		private long SecondsRemaining()
		{
			return Math.Max(0, ChestModel.Timestamp - DateTimeUnixTimestamp.UnixTimestamp(DateTime.UtcNow));

		}

		private void Update()
		{
			if (ChestModel == null || ChestModel.Type == ChestType.None)
				return;

			long s = SecondsRemaining();
			if (s <= 0) 
			{ 
				// If the reset model still holds a chest, this frame shows 00:00:00 from the old
				// s.
				ChestModel.Reset ();
				updateModel ();

				if (ChestModel.Type == ChestType.None)
					return;
			}

			// Splits the seconds into two-digit hours, minutes and seconds, so 3725 s shows
			// 01:02:05.
			long h = s / 3600;
			s = s % 3600;
			long m = s / 60;
			long sec = s % 60;

			this.TimeText.text = string.Format ("{0}:{1}:{2}", h.ToString ("D2"), m.ToString ("D2"), sec.ToString ("D2"));
		}
	}
}
