/*
 * Pause menu that turns continue and restart button presses into the OnContinuePressed and
 * OnRestartPressed events; either button may be left unassigned. InitGame hides restart in online
 * games and needs RestartButton set.
 */
using System;
using UnityEngine;

namespace Loto {

	public class PauseMenuView : GameMenuView {

		[SerializeField]
		private ButtonView ContinueButton;
		[SerializeField]
		private ButtonView RestartButton;

		public event Action OnContinuePressed;
		public event Action OnRestartPressed;

		protected override void Init() {
			base.Init();
			if (ContinueButton != null) {
				ContinueButton.Initialization(callOnContinuePressed);
			}
			if (RestartButton != null) {
				RestartButton.Initialization(callOnRestartPressed);
			}
		}

		private void callOnContinuePressed() {
			OnContinuePressed.SafeInvoke();
		}

		private void callOnRestartPressed() {
			OnRestartPressed.SafeInvoke();
		}

		public void InitGame(bool online) {
			if(online) {
				RestartButton.gameObject.SetActive(false);
			}
		}

	}

}
