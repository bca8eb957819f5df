/*
 * Runs a local match: Init subscribes to every player's row events and to the base player's number
 * checks, turns them into score through Model.Game.CurrentScore shown on the coins panel, and
 * records the first player to reach each row count as a winner. The game ends once someone
 * completes Ticket.rows rows. InitViews must supply the coins panel before any check arrives,
 * since both handlers use it.
 */
using UnityEngine;
using Loto.Data;

namespace Loto
{
    public class LocalGameState : GameState
    {        
        CoinsPanel coinsPanel;
        int maximumRowChecked = 0;

        public LocalGameState() : base()
        {
           
        }

        public static string StateName { get { return "LocalGameState"; } }

        public override string Name
        {
            get { return StateName; }
        }

        public override void Init(int[] kegs, Player[] players, HumanPlayer humanPlayer)
        {
            base.Init(kegs, players, humanPlayer);
            // Reset so that each new game starts with no row count claimed.
            maximumRowChecked = 0;
            for(int i = 0; i < players.Length; ++i)
            {
                players[i].OnRowChecked += PlayerRowChecked;
            }

            player.OnNumberChecked += Player_OnNumberChecked;
        }

        public void InitViews(ITimer timer, HistoryView history, SpeakerView speaker, CoinsPanel coinsPanel)
        {
            base.InitViews(timer, history, speaker);
            this.coinsPanel = coinsPanel;
        }

        private void Player_OnNumberChecked(Player Sender, int number, int ticketNumber)
        {
            coinsPanel.UpdateScore(Model.Game.CurrentScore.AddCheck(), false);
        }

        private void PlayerRowChecked(Player sender, int rowNumber, int ticketNumber)
        {
            // A row count is first only if it beats every count reported so far and the game is
            // still running. For example, with the highest count at 1, a report of 2 makes the
            // sender winner 1.
            bool first = rowNumber > maximumRowChecked && CurrentStage != GameStage.Finished;
            sender.AvatarView.SetState(rowNumber - 1, first);
            if (sender == player)
            {
                // Both score calls run, and when the row is first the panel shows the first-row
                // amount instead of the plain row amount.
                int addScore = Model.Game.CurrentScore.AddRowChecked(rowNumber);
                if (first)
                    addScore = Model.Game.CurrentScore.AddFirstRowChecked(rowNumber);
                coinsPanel.UpdateScore(addScore, true);
            }
            if (first)
            {
                maximumRowChecked = rowNumber;
                winners[rowNumber - 1] = sender;
                // Reaching all rows finishes the game and stops the main timer.
                if (maximumRowChecked == Ticket.rows)
                {
                    callOnGameFinished();
                    mainTimer.Stop();
                }                
            }
        }
    }
}
