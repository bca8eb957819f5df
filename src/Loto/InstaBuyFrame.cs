/*
 * Drives an in-app purchase panel with gold and silver tabs. On Start, Init binds each buy button
 * to a handler that receives the button's array index. It also binds the back and tab buttons,
 * destroys the restore-purchases button and opens the gold tab. Silver button i buys consumable i,
 * while gold button i buys consumable i + 4.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Loto
{
	public class InstaBuyFrame : MonoBehaviour{

		[SerializeField]
		private ButtonView showGoldButton;

		[SerializeField]
		private ButtonView showSilverButton;

		[SerializeField]
		private GameObject silverPanel;

		[SerializeField]
		private GameObject goldPanel;

		[SerializeField]
		private ButtonViewUpDownInt[] buyGoldButtons;

		[SerializeField]
		private ButtonViewUpDownInt[] buySilverButtons;

		[SerializeField]
		private ButtonView restorePurchasesButton;

		[SerializeField]
		private ButtonView backButton;

		protected void Init() {
			for (int i = 0; i < this.buyGoldButtons.Length; i++) {
				buyGoldButtons [i].Initialization (callOnGoldButtonPressed, i);
			}
			for (int i = 0; i < this.buySilverButtons.Length; i++) {
				buySilverButtons [i].Initialization (callOnSilverButtonPressed, i);
			}
			// Back only deactivates this object, and Show reactivates it.
			backButton.Initialization (Hide);
			GameObject.Destroy (restorePurchasesButton.gameObject);
			restorePurchasesButton = null;
			showGoldButton.Initialization (ShowGold);
			showSilverButton.Initialization (ShowSilver);
			// Because ShowGold plays the menu sound, opening the frame also plays it once.
			ShowGold ();
		}

		public void Hide()
		{
			this.gameObject.SetActive (false);
		}

		public void Show()
		{
			this.gameObject.SetActive (true);
		}

		private void Start() {
			Init ();
		}

		private void showRewarded() {
			SoundManager.PlaySound(SoundManager.GetSoundPackage ().MenuButton);
			AdController.Instance.ShowAdRewarded();
		}

		private void callOnGoldButtonPressed(int i) {
			SoundManager.PlaySound(SoundManager.GetSoundPackage ().MenuButton);
			// Gold products sit after the silver ones in the consumable index, offset by 4, so
			// gold button 0 buys consumable 4.
			IAPComponent.Instance.BuyConsumable (i + 4);
		}


		private void callOnSilverButtonPressed(int i) {
			SoundManager.PlaySound(SoundManager.GetSoundPackage ().MenuButton);
			IAPComponent.Instance.BuyConsumable (i);
		}

		private void restorePurchases() {
			SoundManager.PlaySound(SoundManager.GetSoundPackage ().MenuButton);
			IAPComponent.Instance.RestorePurchases ();
		}

		public void ShowGold() {
			SoundManager.PlaySound(SoundManager.GetSoundPackage ().MenuButton);
			this.silverPanel.SetActive (false);
			this.goldPanel.SetActive (true);
		}

		public void ShowSilver() {
			SoundManager.PlaySound(SoundManager.GetSoundPackage ().MenuButton);
			this.silverPanel.SetActive (true);
			this.goldPanel.SetActive (false);
		}
	}
}
