/*
 * Store frame with gold and silver panels: two tab buttons swap which panel is visible, and each
 * buy button reports its position in its array through OnGoldButtonPressed or
 * OnSilverButtonPressed. A further button asks AdController to show a rewarded ad.
 */
using UnityEngine;
using System;

namespace Loto
{
	public class TabbedStoreFrameView : StoreFrameView {
		public event Action<int> OnGoldButtonPressed, OnSilverButtonPressed;
		[SerializeField]
		private ButtonView showGoldButton, showSilverButton;

		[SerializeField]
		private GameObject silverPanel, goldPanel;

		[SerializeField]
		private ButtonViewUpDownInt[] buyGoldButtons, buySilverButtons;

		[SerializeField]
		private ButtonView showRewardedButton;

		protected override void Init() 
		{
			base.Init();

			showRewardedButton.Initialization(showRewarded);

			for(int i = 0; i < buyGoldButtons.Length; ++i) {
				// The loop index is bound to each button and comes back in the callback, so
				// listeners map it to an item by array order.
				buyGoldButtons[i].Initialization(callOnGoldButtonPressed, i);
			}

			for(int i = 0; i < buySilverButtons.Length; ++i) {
				buySilverButtons[i].Initialization(callOnSilverButtonPressed, i);
			}

			showGoldButton.Initialization(ShowGold);
			showSilverButton.Initialization(ShowSilver);
		}

		private void showRewarded() {
			SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
			AdController.Instance.ShowAdRewarded();
		}

		private void callOnGoldButtonPressed(int i) {
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			OnGoldButtonPressed.SafeInvoke(i);
		}
		private void callOnSilverButtonPressed(int i) {
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			OnSilverButtonPressed.SafeInvoke(i);
		}

		/// <summary>
		/// The panels are switched as a pair so only one is active; because this method is public,
		/// calls from code also play the click.
		/// </summary>
		public void ShowGold() {
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			silverPanel.SetActive(false);
			goldPanel.SetActive(true);
		}

		public void ShowSilver() {
			SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
			silverPanel.SetActive(true);
			goldPanel.SetActive(false);
		}
	}
}
