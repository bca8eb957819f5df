/*
 * Base class for menu frames. Awake calls the virtual Init, which subclasses override and extend
 * through base.Init. The back button, if one is set, raises BackButtonPressed.
 */
using UnityEngine;
using System;

namespace Loto
{
	public class FrameView : MonoBehaviour
	{
		public event Action BackButtonPressed;

		public int Index, TabIndex;
		public ButtonView BackButton;

		protected virtual void Init()
		{
			if (BackButton != null)
			{
				BackButton.Initialization(onBackButtonPressed);
			}
		}

		void Awake()
		{
			Init();
		}

		private void onBackButtonPressed()
		{
			DelegateExtension.SafeInvoke(BackButtonPressed);
		}

		public void Move(Transform from, Transform to)
		{
			// Snaps to the from position first, so the 0.6 s ease-out tween starts from there.
			transform.position = from.position;
			var param = iTween.Hash("position", to.position, "time", 0.6f, "easetype", iTween.EaseType.easeOutQuint);
			iTween.MoveTo(gameObject, param);
		}
	}
}
