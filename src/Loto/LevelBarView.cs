/*
 * Shows a level number and an experience bar, and animates an experience gain that can span
 * several levels. The properties write straight to the bar and texts. AnimateProgress runs a
 * five-second iTween value tween; its per-frame callback adds the new gain, rolls over into
 * following levels using the per-level costs in levels, and redraws.
 */
using UnityEngine;

namespace Loto {

	public class LevelBarView : MonoBehaviour {

		[SerializeField]
		private ProgressBarView Bar;
		[SerializeField]
		private TextMesh ProgressText;
		[SerializeField]
		private TextMesh LevelText;

		private string levelText;

		private int currentExp;
		private int maxExp;
		private int level;

		private int startVal;
		private int startLvl;

		private int[] levels;

		public string LevelTextString {
			get {
				return levelText;
			}
			set {
				levelText = value;
				if (LevelText != null) {
					LevelText.text = value;
				}
			}
		}		

		public int CurrentExp {
			get {
				return currentExp;
			}
			set {
				currentExp = value;
				updateProgress();
			}
		}

		public int MaxExp {
			get {
				return maxExp;
			}
			set {
				maxExp = value;
				updateProgress();
			}
		}

		public int Level {
			get {
				return level;
			}
			set {
				level = value;
				LevelTextString = level.ToString();
			}
		}

		public void Initialization(int level, int exp, int maxExp) {
			// Set through the field so no redraw happens until CurrentExp is assigned below with
			// the new level in place.
			this.maxExp = maxExp;
			Level = level;
			CurrentExp = exp;
		}

		private void updateProgress() {
			if (MaxExp == 0) {
				return;
			}
			Bar.Progress = (float)CurrentExp / (float)MaxExp;
			ProgressText.text = string.Format("{0} / {1}", CurrentExp, MaxExp);
		}

		public void AnimateProgress(int delta, int[] levels) {
			this.levels = levels;
			startLvl = Level;
			startVal = 0;
			iTween.ValueTo(gameObject, iTween.Hash (
				"from", 0, 
				"to", delta, 
				"time", 5f, 
				"onupdatetarget", gameObject, 
				"onupdate", "tweenOnUpdateCallBack",
				"easetype", iTween.EaseType.easeInOutCubic));			
		}

		private int getExpToNextLevel(int level) {
			// Costs are indexed from the level held when the animation started: with k = level -
			// startLvl, the cost is levels[k+1] - levels[k]; outside the array a fixed 1000 is
			// used.
			if (level - startLvl + 1 >= levels.Length || level - startLvl < 0) {
				return 1000;
			}
			return levels[level - startLvl + 1] - levels[level - startLvl];
		}

		private void tweenOnUpdateCallBack (int newValue) {
			// The tween reports a running total from 0 to delta, so only the part gained since the
			// last callback is added. E.g. at 80 of 100, a total going 0 to 30 gives 110; the loop
			// takes 100, raises the level, leaves 10 and sets MaxExp to the next level's cost.
			CurrentExp = CurrentExp + newValue - startVal;
			while (CurrentExp >= 0 && CurrentExp >= getExpToNextLevel(Level)) {
				CurrentExp = CurrentExp - getExpToNextLevel(Level++);
				MaxExp = getExpToNextLevel(Level);
			}			
			startVal = newValue;
			updateProgress();

		}

	}

}
