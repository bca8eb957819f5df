/*
 * Runs two looping iTween animations on a pair of sprites. The ray sprite turns steadily about z
 * and the bonus sprite pulses in scale. Enabling the object or calling Show starts them. Disabling
 * it or calling Hide stops them, and Hide also deactivates both sprite objects.
 */
using UnityEngine;

namespace Loto
{
	public class AnimatedIconView : MonoBehaviour
	{
		public SpriteRenderer raySpriteRender;
		public SpriteRenderer bonusSpriteRender;

		private void OnEnable()
		{
			Animate(true);
		}

		private void OnDisable()
		{
			Animate(false);
		}

		public void Show()
		{
			raySpriteRender.gameObject.SetActive(true);
			bonusSpriteRender.gameObject.SetActive(true);
			Animate(true);
		}

		public void Hide()
		{
			Animate(false);
			raySpriteRender.gameObject.SetActive(false);
			bonusSpriteRender.gameObject.SetActive(false);
		}

		public void Animate(bool value)
		{
			if (value)
			{
				// A z amount of 1 is one full turn, done over 35 seconds with linear easing and
				// repeated.
				var hash = iTween.Hash("z", 1f, "time", 35f, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear);
				iTween.RotateBy(this.raySpriteRender.gameObject, hash);

				// Resetting to 1 first makes each pulse start from scale 1, not from where a
				// stopped tween left it.
				bonusSpriteRender.transform.localScale = Vector3.one;
				var bonusHash = iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1f), "time", 1f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInBounce);
				iTween.ScaleTo(this.bonusSpriteRender.gameObject, bonusHash);
			}
			else
			{
				iTween.Stop(this.raySpriteRender.gameObject);
				iTween.Stop(this.bonusSpriteRender.gameObject);
			}
		}
	}
}
