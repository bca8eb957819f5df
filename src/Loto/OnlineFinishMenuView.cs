/*
 * Results screen for online games, holding avatar and bonus views, a level bar and sprites for
 * rank, coin, experience and chest bonuses.
 */
using UnityEngine;

namespace Loto {

	public class OnlineFinishMenuView : GameMenuView {

		public AvatarFinish[] AvatarFinishViews;
		public FinishBonusView[] FinishBonuses;
		public LevelBarView LevelBar;

		public Sprite RankBonusSprite;
		public Sprite CoinsBonusSprite;
		public Sprite ExpBonusSprite;
		public Sprite ChestBonusSprite;

		private void Update() {
			if (!gameObject.activeInHierarchy) {
				return;
			}
			if (!Input.GetKeyDown(KeyCode.Escape)) {
				return;
			}
		}

	}

}
