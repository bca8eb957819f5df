/*
 * Shows saved game statistics: Init loads a StatisticsModel from PlayerPrefs, falling back to a
 * fresh model, and copies its fields into the text meshes.
 */
using UnityEngine;
using Loto.Models;
using Loto.Utility;

namespace Loto {
	public class StatisticsFrameView : FrameView {
		public TextMesh bestScore;
		public TextMesh bestFactor;
		public TextMesh totalCheckCount;
		public TextMesh[] totalConditionFirstCount;

		protected override void Init() {
			base.Init();
			PlayerPrefsClass<StatisticsModel> statistics = new PlayerPrefsClass<StatisticsModel>(StatisticsModel.PlayerPrefsKey, new StatisticsModel());
			
			SetValues(statistics.Value);
		}
		
		public void SetValues(StatisticsModel scoreResult) {
			bestScore.text = scoreResult.bestScore.ToString();
			bestFactor.text = string.Format("{0} %", scoreResult.bestFactor);
			totalCheckCount.text = scoreResult.totalCheckCount.ToString();
			// The loop follows the model's array length, so totalConditionFirstCount must hold at
			// least that many text meshes.
			for(int i = 0; i < scoreResult.totalConditionFirstCount.Length; ++i) {
				totalConditionFirstCount[i].text = scoreResult.totalConditionFirstCount[i].ToString();
			}
		}
	}
}
