/*
 * End-of-game statistics screen that turns a ScoreModel into text rows for checks, row conditions,
 * first-row bonuses, difficulty and total score. Its restart button raises OnRestartPressed.
 */
using System;
using Loto.Data;
using UnityEngine;
using Loto.Models;

namespace Loto {

	public class StatisticsMenuView : GameMenuView {

		[SerializeField]
		private ButtonView restartButton;
		[SerializeField]
		private InfoLineView check;
		[SerializeField]
		private InfoLineView[] conditions;
		[SerializeField]
		private InfoLineView[] firstConditions;
		[SerializeField]
		private InfoLineView difficulty;
		[SerializeField]
		private InfoLineView totalScore;

		public event Action OnRestartPressed;

		protected override void Init()
		{
			base.Init();
			restartButton.Initialization(callOnRestartPressed);
		}

		private void callOnRestartPressed() {
			OnRestartPressed.SafeInvoke();
		}

		public void ChangeButtonsEnabled(bool enabled) {
			restartButton.gameObject.SetActive(enabled);
			// exitButton comes from GameMenuView; both buttons are hidden or shown together.
			exitButton.gameObject.SetActive(enabled);
		}

		public void ShowStatistics(ScoreModel score) {
			int tickets = score.TicketCount;
			// Maximum possible checks: the ticket count times the length of Ticket.values[0].
			int all = tickets * Ticket.values[0].Length;
			check.Set(new string[] {
				InfoLineView.skipFlag,
				string.Format("{0}/{1}", score.Checks, all),
				score.GetCheckScore().ToString()
			});
			// Row i reads RowChecks[i] but asks the model for score i+1, so the score methods
			// count rows from 1; conditions must not be longer than RowChecks.
			for (int i = 0; i < conditions.Length; i++) {
				conditions[i].Set(new string[] { 
					InfoLineView.skipFlag,
					string.Format("{0}/{1}", score.RowChecks[i], tickets),
					score.GetRowScore(i+1).ToString() 
				});
			}
			for (int i = 0; i < firstConditions.Length; i++) {
				// A first-row line is shown only when FirstChecks[i] is set, so lines from an
				// earlier display are hidden again.
				if (!score.FirstChecks[i]) {
					firstConditions[i].Visible(false);
				} else {
					firstConditions[i].Visible(true);
					firstConditions[i].Set(new string[] { 
					InfoLineView.skipFlag,
					score.GetFirstRowScore(i+1).ToString()
					});
				}
			}
			difficulty.Set(new string[] { 
				InfoLineView.skipFlag,
				string.Format("{0}%", score.Factor), 
				string.Format("{0} * {1}", score.GetFactor(), score.GetScore()) 
			});
			totalScore.Set(new string[] { InfoLineView.skipFlag, score.GetFinalScore().ToString() });
		}
	}
}
