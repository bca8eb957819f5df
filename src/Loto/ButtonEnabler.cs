/*
 * Greys out a button and turns off its clicks while no rewarded ad is loaded. Ad events only set
 * the Enabled flag. Update compares that flag with the state last applied and repaints the
 * sprites, texts and collider when they differ.
 */
using UnityEngine;
using GoogleMobileAds.Api;

namespace Loto
{
	public class ButtonEnabler : MonoBehaviour
	{
		public SpriteRenderer[] Sprites;
		public TextMesh[] Texts;
		public BoxCollider2D Collider;
		public Color EnableColor;
		public Color DisableColor;
		public bool Enabled;

		/// <summary>
		/// Holds the state setEnable last applied, so repainting happens only when Enabled changes.
		/// </summary>
		private bool reallyEnabled = true;


		private void Start(){
			Enabled = AdController.Instance.IsRewardedLoaded;
			if (this.Enabled != this.reallyEnabled)
				this.setEnable(this.Enabled);
			AdController.Instance.RewardedAdLoaded += Instance_RewardedAdLoaded;
			AdController.Instance.RewardedFailedToLoad += Instance_RewardedFailedToLoad;
		}

		/// <summary>
		/// Both a load and a failed load reread the loaded flag instead of assuming a value.
		/// </summary>
		private void Instance_RewardedFailedToLoad(object sender, AdFailedToLoadEventArgs e)
		{
			updateEnabled();
		}

		private void Instance_RewardedAdLoaded(object sender, System.EventArgs e)
		{
			updateEnabled();
		}

		private void updateEnabled()
		{
			Enabled = AdController.Instance.IsRewardedLoaded;	
		}

		private void setEnable(bool enable){
			for (int i = 0; i < Sprites.Length; i++) {
				Sprites [i].color = (enable) ? (EnableColor) : (DisableColor);
			}
			for (int i = 0; i < Texts.Length; i++) {
				Texts [i].color = (enable) ? (EnableColor) : (DisableColor);
			}
			Collider.enabled = enable;
			reallyEnabled = enable;
		}	

		private void Update(){
			if (Enabled != reallyEnabled)
				this.setEnable(this.Enabled);
		}

		/// <summary>
		/// Unsubscribing is skipped once the ad controller reports it has been destroyed.
		/// </summary>
		private void OnDestroy()
		{
			if (AdController.NotDestroyed)
			{
				AdController.Instance.RewardedAdLoaded -= Instance_RewardedAdLoaded;
				AdController.Instance.RewardedFailedToLoad -= Instance_RewardedFailedToLoad;
			}
		}
	}
}
