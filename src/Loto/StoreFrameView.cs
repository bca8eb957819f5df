/*
 * Base for store frames: its Init removes the restore-purchases button from the scene and clears
 * the reference, for every subclass that calls it.
 */
using UnityEngine;
using System;

namespace Loto
{
	public class StoreFrameView : FrameView {
		public event Action OnRestorePurchasesPressed;

		[SerializeField]
		private ButtonView restorePurchasesButton;

		protected override void Init ()
		{
			base.Init ();
			Destroy(restorePurchasesButton.gameObject);
			restorePurchasesButton = null;
		}

		private void callOnRestorePurchases() {
			OnRestorePurchasesPressed.SafeInvoke();
		}
	}
}
