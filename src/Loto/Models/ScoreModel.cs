using System;
using Loto.Data;
using Loto.Utility;

namespace Loto.Models
{
    /// <summary>
    /// Score model with calculations.
    /// He has his formula to calculate final score at the end of the game.
    /// </summary>
    [Serializable]
    public class ScoreModel : SerializableBase<ScoreModel>
    {
        #region Data
        // Amount of checks
        public int Checks;

        // Amout of row checks completed
        public int[] RowChecks;

        // Amount of tickets
        public int TicketCount;

        // First checks of rows
        public bool[] FirstChecks;

        // Game speed factor
        public int Factor;

        // Score
        private int score;

        // Point for check score
        private int checkScore = 2;

        // Multiplyer for completed rows
        private int rowMultiplier = 5;

        // Multiplyer for first row checks
        private int firstRowMultiplier = 2;
        #endregion

        #region Constructor
        public ScoreModel(int factor, int tickets,
            int checkScore = 2, int rowMultiplier = 5, int firstRowMultiplier = 2)
        {
            this.TicketCount = tickets;
            this.Factor = factor;
            this.checkScore = checkScore;
            this.rowMultiplier = rowMultiplier;
            this.firstRowMultiplier = firstRowMultiplier;

            RowChecks = new int[Ticket.rows];
            FirstChecks = new bool[Ticket.rows];
        }
        #endregion

        #region Methods
        public int GetCheckScore()
        {
            return Checks * checkScore;
        }

        public int GetRowScore(int row)
        {
            return checkScore * rowMultiplier * row * RowChecks[row - 1];
        }

        public int GetFirstRowScore(int row)
        {
            return checkScore * firstRowMultiplier * row *
                rowMultiplier * (FirstChecks[row - 1] ? 1 : 0);
        }
       
        /// <summary>
        /// Add check
        /// </summary>
        /// <returns>returns total score</returns>
        public int AddCheck()
        {
            Checks++;
            score += checkScore;
            return score;
        }

        /// <summary>
        /// Add row completed
        /// </summary>
        /// <param name="row"></param>
        /// <returns>returns total score</returns>
        public int AddRowChecked(int row)
        {
            RowChecks[row - 1]++;
            score += checkScore * rowMultiplier * row;
            return score;
        }

        /// <summary>
        /// Add first row check
        /// </summary>
        /// <param name="row"></param>
        /// <returns>returns total score</returns>
        public int AddFirstRowChecked(int row)
        {
            FirstChecks[row - 1] = true;
            score += checkScore * rowMultiplier * row * firstRowMultiplier;
            return score;
        }

        /// <returns>returns total score</returns>
        public int GetScore()
        {
            return score;
        }

        public decimal GetFactor()
        {
            return Factor * 0.01m;
        }

        public int GetFinalScore()
        {
            return Convert.ToInt32(Math.Round(score * GetFactor()));
        }
        #endregion
    }
}
