/*
 * Switches between the online and offline info groups, keeping exactly one active, and shows the
 * score.
 */
using UnityEngine;

namespace Loto
{
	public class CoinsPanel : MonoBehaviour
	{
		[SerializeField]
		private GameObject onlineInfo;
		[SerializeField]
		private GameObject offlineInfo;

		public TextMesh SilverText;
		public TextMesh GoldText;
		public TextMesh BankText;
        public TextMesh ScoreText;

		public void ShowOnlineInfo()
		{
			this.ShowInfo(true);
		}
		public void ShowOfflineInfo()
		{
			this.ShowInfo(false);
		}

		public void ShowInfo(bool online)
		{
			this.onlineInfo.SetActive(online);
			this.offlineInfo.SetActive(!online);
		}

        public void UpdateScore(int score, bool animate = false)
        {
            this.ScoreText.text = score.ToString();

            // An animated update pops the text to 1.2 scale and lets it settle back to 1 over 0.6
            // s with an elastic ease.
            if (animate)
            {
                this.ScoreText.transform.localScale = new Vector2(1.2f, 1.2f);
                iTween.ScaleTo(this.ScoreText.gameObject,
                    iTween.Hash("scale", Vector3.one, "time", 0.6f, "easetype", iTween.EaseType.easeOutElastic));
            }
        }
	}
}
