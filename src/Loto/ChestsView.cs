/*
 * Fills the fixed set of chest slots from the model's chest list. Clicks on non-empty chests are
 * raised as OnChestClick.
 */
using UnityEngine;
using Loto.Models;
using System;

namespace Loto
{
	public class ChestsView : MonoBehaviour
	{
		public ChestPlace[] Chests;

		private bool inited;

		public event Action<Chest> OnChestClick;

		public void Initialization() 
		{
			// Without a list nothing is set up, and inited stays false.
			if (Model.Chests.Chests == null)
				return;
			inited = true;
			for (int i = 0; i < this.Chests.Length; i++) {
				if (i < Model.Chests.Chests.Count) 
				{
					Chest chest = Model.Chests.Chests [i];
					Chests [i].Initialize (chest, chestCallback);
				} 
				else
				{
					// Slots beyond the list get an empty None chest and no click callback.
					Chests[i].Initialize(new Chest(0, ChestType.None, 0, 0), null);
				}
			}
		}
		private void Awake()
		{
			if (!this.inited) 
				this.Initialization ();
		}
		private void Chests_OnChestsUpdate (ChestModel obj)
		{
			this.Initialization ();
		}
		private void OnDestroy () 
		{
		}

		/// <summary>
		/// Clicks on empty slots are ignored. Otherwise the menu sound plays before the event is
		/// raised.
		/// </summary>
		private void chestCallback(ChestPlace sender) {
			if (sender.ChestModel.Type == ChestType.None)
				return;
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			this.OnChestClick.SafeInvoke(sender.ChestModel);	
		}	
	}
}
