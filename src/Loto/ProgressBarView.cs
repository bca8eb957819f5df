/*
 * Draws a fill amount by scaling the bar sprite along x and moving its end cap to the matching x.
 */
using UnityEngine;

namespace Loto {

	public class ProgressBarView : MonoBehaviour {

		[SerializeField] private SpriteRenderer Bar;
		[SerializeField] public SpriteRenderer BarEnd;

		private float progress;
		public float MaxX;
		public float MaxScale;


		public float Progress {
			get {
				return progress;
			}
			set {
				progress = value;
				// Only values above 1 are clamped; e.g. 0.5 with MaxX 4 and MaxScale 2 places the
				// end at x 2 and scales the bar to 1.
				if (progress > 1) {
					progress = 1;
				}
				UpdateSprites();
			}
		}

		private Vector3 changeX(Vector3 v, float x) {
			return new Vector3(x, v.y, v.z);
		}

		public void UpdateSprites() {
			BarEnd.transform.localPosition = changeX(BarEnd.transform.localPosition, Progress * MaxX);
			Bar.transform.localScale = changeX(Bar.transform.localScale, Progress * MaxScale);
		}
	}
}
