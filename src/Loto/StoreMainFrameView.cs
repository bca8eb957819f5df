/*
 * Main store frame with four buttons, each of which plays the menu click and then raises its own
 * event so listeners can open the matching store section.
 */
using UnityEngine;
using System;

namespace Loto
{
	public class StoreMainFrameView : StoreFrameView {
		public event Action OnGoldButtonPressed, OnSilverButtonPressed, OnBonusButtonPressed, OnVIPButtonPressed;

		[SerializeField]
		private ButtonViewUpDown showGoldButton, showSilverButton, showBonusButton, showVIPButton;

		protected override void Init() 
		{
			// Base Init runs first, so the restore-purchases button is removed here too before the
			// four section buttons are wired.
			base.Init();
			showGoldButton.Initialization(callOnGoldButtonPressed);
			showSilverButton.Initialization(callOnSilverButtonPressed);
			showBonusButton.Initialization(callOnBonusButtonPressed);
			showVIPButton.Initialization(callOnVIPButtonPressed);
		}

		private void callOnGoldButtonPressed() {
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			OnGoldButtonPressed.SafeInvoke();
		}
		private void callOnSilverButtonPressed() {
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			OnSilverButtonPressed.SafeInvoke();
		}
		private void callOnBonusButtonPressed() {
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			OnBonusButtonPressed.SafeInvoke();
		}
		private void callOnVIPButtonPressed() {
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			OnVIPButtonPressed.SafeInvoke();
		}
	}
}
