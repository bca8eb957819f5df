/*
 * Plays a chest-opening sequence. Init picks the closed sprite by chest type, restores the rays
 * and glow, and starts the rays spinning and the chest pulsing. Open works once per Init: it stops
 * those loops, shrinks away the rays and glow, and bumps the chest scale up and back. After
 * zoomTime it swaps in the opened sprite and flies the item out. When the item arrives,
 * showItemRays spins the item rays and starts sparkles that repeat while the chest stays opened
 * and active.
 */
using UnityEngine;
using Loto.Models;
using Loto.Utility;

namespace Loto
{
	public class ChestOpening : MonoBehaviour
	{
		public Sprite BronzeChest;
		public Sprite SilverChest;
		public Sprite GoldChest;
		public Sprite OpenedChest;
		public SpriteRenderer ChestRenderer;
		public SpriteRenderer ChestRays;
		public SpriteRenderer ChestGlow;
		public SpriteRenderer Item;
		public SpriteRenderer ItemRays;
		public Transform ItemPlace;
		public SpriteRenderer Sparkle;

		/// <summary>
		/// Sparkle clones are made on the first opening and reused by later ones.
		/// </summary>
		SpriteRenderer[] sparkles;

		/// <summary>
		/// Open sets this and Init clears it. It blocks repeat opens and ends the sparkle loop.
		/// </summary>
		private bool opened;
		private int sparklesNum = 2;
		private float fadeTime = 0.5f;
		private float openTime = 0.7f;
		private float zoomTime = 0.5f;
		public void Init(ChestType type)
		{
			// Any other type leaves the previous sprite in place.
			switch (type) {
			case ChestType.Bronze:
				this.ChestRenderer.sprite = this.BronzeChest;
				break;
			case ChestType.Silver:
				this.ChestRenderer.sprite = this.SilverChest;
				break;
			case ChestType.Gold:
				this.ChestRenderer.sprite = this.GoldChest;
				break;
			}
			this.Item.gameObject.SetActive (false);
			this.ItemRays.gameObject.SetActive (false);
			this.ChestRays.gameObject.SetActive (true);
			this.ChestGlow.gameObject.SetActive (true);
			// Restores the scales that the shrink tweens of an earlier opening reduced to 0.1.
			this.ChestGlow.transform.localScale = new Vector3 (1.440329f, 1.440329f, 1.440329f);
			this.ChestRays.transform.localScale = new Vector3 (2.262753f, 2.262753f, 2.262753f);

			animateRays (ChestRays.gameObject);
			animateItem (ChestRenderer.gameObject);

			opened = false;
		}
		private void animateRays(GameObject obj){
			var hash = iTween.Hash("z", 1f, "time", 35f, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear);
			iTween.RotateBy(obj, hash);
		}
		private void animateItem(GameObject obj){
			var hash = iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1f), "time", 1f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInBounce);
			iTween.ScaleTo(obj, hash);
		}
		private void ShowItem(){
			this.Item.gameObject.transform.localPosition = ItemPlace.localPosition;
			this.Item.gameObject.transform.localScale = Vector3.one;
			// The item moves from the chest position to ItemPlace. On completion, iTween calls
			// showItemRays on this object by name.
			iTween.MoveFrom (this.Item.gameObject, iTween.Hash (
				"position", this.ChestRenderer.transform.position,
				"time", openTime,
				"easetype", iTween.EaseType.easeOutQuart,
				"oncomplete", "showItemRays",
				"oncompletetarget", this.gameObject));
			iTween.ScaleFrom (this.Item.gameObject, iTween.Hash (
				"scale", new Vector3 (0.3f, 0.3f, 1f),
				"time", openTime,
				"easetype", iTween.EaseType.easeOutQuart));	
		}
		/// <summary>
		/// Completion target for the shrink tween below, reached by name with obj as the parameter.
		/// </summary>
		private void hide(GameObject obj)
		{
			obj.SetActive (false);
		}
		/// <summary>
		/// Shrinks obj to 0.1 over time, then deactivates it through the one-argument hide.
		/// </summary>
		private void hide(GameObject obj, float time, iTween.EaseType ease)
		{
			iTween.ScaleTo(obj, iTween.Hash(
				"scale", new Vector3(0.1f, 0.1f, 1f),
				"time", time,
				"easetype", ease,
				"oncomplete", "hide",
				"oncompletetarget", this.gameObject,
				"oncompleteparams", obj));
		}
		private void showItemRays()
		{
			initSparkles();
			animateSparkles ();
			ItemRays.gameObject.SetActive (true);
			ItemRays.gameObject.transform.localScale = new Vector3 (2.262753f, 2.262753f, 2.262753f);
			iTween.ScaleFrom (ItemRays.gameObject, iTween.Hash ("scale", new Vector3 (0.2f, 0.2f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeOutQuart));
			animateRays (ItemRays.gameObject);
		}
		public void Open(Sprite item)
		{
			if (this.opened)
				return;
			// Stopping the loops first keeps the pulse tween from fighting the zoom tweens below.
			iTween.Stop (ChestRays.gameObject);
			iTween.Stop (ChestRenderer.gameObject);

			Item.sprite = item;
			ChestRenderer.transform.localScale = Vector3.one;
			opened = true;
			hide (ChestRays.gameObject, fadeTime, iTween.EaseType.easeInBack);
			hide (ChestGlow.gameObject, fadeTime, iTween.EaseType.easeInQuart);
			// The two tweens chain by delay. The chest grows to 1.2 over zoomTime (0.5 s), then
			// returns to 1 over the next 0.5 s. The sprite swap lands at the 0.5 s midpoint.
			iTween.ScaleTo(ChestRenderer.gameObject, iTween.Hash("scale", new Vector3(1.2f,1.2f,1f), "time", zoomTime, "easeType", iTween.EaseType.easeOutQuart));
			iTween.ScaleTo(ChestRenderer.gameObject, iTween.Hash("scale", Vector3.one, "delay", zoomTime, "time", zoomTime,"easeType", iTween.EaseType.easeInQuart));	
			StartCoroutine(Coroutines.WaitAndDo(zoomTime, () => {
				ChestRenderer.sprite = OpenedChest;
				this.Item.gameObject.SetActive(true);
				ShowItem();
			}));
		}
		/// <summary>
		/// Only x and y come from the bounds, so the returned point has z 0.
		/// </summary>
		private Vector3 getRandomPos(Bounds bounds){
			return new Vector3(Random.Range(bounds.min.x, bounds.max.x), Random.Range(bounds.min.y, bounds.max.y));
		}
		/// <summary>
		/// On repeat openings the existing clones are reactivated instead of new ones being made.
		/// </summary>
		private void initSparkles()
		{
			if (sparkles != null) {
				for (int i = 0; i < sparklesNum; i++) {
					sparkles [i].gameObject.SetActive(true);
					sparkles [i].enabled = true;
				}
				return;
			}
			sparkles = new SpriteRenderer[sparklesNum];
			for (int i = 0; i < sparklesNum; i++) {
				sparkles [i] = Instantiate (Sparkle);
			}
		}
		/// <summary>
		/// Each cycle puts the sparkle at a random point in the item's bounds. It grows to full
		/// size over time (0.3–1 s) after a delay (0.1–3.5 s), shrinks back over the same time,
		/// then calls this method again. With delay 1 and time 0.5, it grows from 1 s to 1.5 s and
		/// shrinks from 1.5 s to 2 s.
		/// </summary>
		private void reanimateSparkle(GameObject sparkle)
		{
			if(!this.opened || !this.gameObject.GetActive())
				return;
			Vector3 scale = new Vector3 (0f, 0f, 1f);
			sparkle.transform.position = getRandomPos (Item.bounds);
			sparkle.transform.localScale = scale;
			// Rotate adds a random angle on top of the rotation left by earlier cycles.
			sparkle.transform.Rotate (0f, 0f, Random.value * 360f);
			float time = Random.Range (0.3f, 1f);
			float delay = Random.Range (0.1f, 3.5f);
			iTween.ScaleTo(sparkle, iTween.Hash(
				"delay", delay,
				"scale", Vector3.one,
				"time", time,
				"easetype", iTween.EaseType.easeOutQuart));
			iTween.ScaleTo(sparkle, iTween.Hash(
				"delay", time + delay,
				"scale", scale,
				"time", time,
				"easetype", iTween.EaseType.easeInQuart,
				"oncomplete", "reanimateSparkle",
				"oncompletetarget", this.gameObject,
				"oncompleteparams", sparkle.gameObject));
		}
		private void animateSparkles()
		{
			for (int i = 0; i < sparklesNum; i++) 
				reanimateSparkle (sparkles [i].gameObject );
		}
		/// <summary>
		/// Stopping the tweens also ends the self-repeating cycle, since no completion callback
		/// fires.
		/// </summary>
		public void StopSparkles()
		{
			if (sparkles == null)
				return;
			for (int i = 0; i < sparklesNum; i++) {
				iTween.Stop (sparkles[i].gameObject, true);
				sparkles[i].gameObject.SetActive(false);
				sparkles[i].enabled = false;
			}
		}
	}
}
