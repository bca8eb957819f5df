/*
 * Sets a row of day markers to sprites that show progress up to one gold day.
 */
using UnityEngine;

namespace Loto
{
	public class BonusTrackerSmall : MonoBehaviour
	{
		public SpriteRenderer[] DaysRenderers;
		public Sprite ActiveSprite;
		public Sprite GoldSprite;
		public Sprite InactiveSprite;
		public void Initialization(int activeDay){
			// With activeDay 2, markers 0 and 1 get the active sprite, marker 2 the gold one, and
			// the rest the inactive one.
			for (int i = 0; i < DaysRenderers.Length; i++) {
				if (i < activeDay)
					DaysRenderers [i].sprite = ActiveSprite;
				else if (i == activeDay)
					DaysRenderers [i].sprite = GoldSprite;
				else
					DaysRenderers [i].sprite = InactiveSprite;
			}
		}	
	}
}
