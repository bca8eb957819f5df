/*
 * Holds game-wide state: the theme, the ticket-size preference, persisted offline settings, fixed
 * online settings, the running score and persisted statistics. After a game, UpdateStatistics
 * folds the current score into the stored statistics.
 */
using Loto.Instances;
using Loto.Utility;

namespace Loto.Models
{
    public class GameModel
    {
        public int CurrentTheme;

        private PlayerPrefsBool useBigTickets = new PlayerPrefsBool("isBigTicket", true);

        public bool UseBigTickets
        {
            get { return this.useBigTickets.Value; }
            set { this.useBigTickets.Value = value; }
        }

        public PlayerPrefsClass<GameSettings> Settings;
        public GameSettings OnlineSettings;
        public bool OnlineMode;

        public ScoreModel CurrentScore;
        public PlayerPrefsClass<StatisticsModel> Statistics;

        public GameModel()
        {
            Settings = new PlayerPrefsClass<GameSettings>(
                GameSettings.PlayerPrefsKey, new GameSettings(3, 3, 3));
            Statistics = new PlayerPrefsClass<StatisticsModel>(
                StatisticsModel.PlayerPrefsKey, new StatisticsModel());

            // This will correct incorrect PlayerPrefs values saved
            // on previous game versions
            Settings.Value.AdjustToIntervals();

            // GameSettings clamps on construction, so the player count of 1 here becomes 2.
            OnlineSettings = new GameSettings(1, 3, 3);
            
            // Saving right after the adjustment writes the clamped values back.
            Settings.Save();
        }

        public void UpdateStatistics()
        {
            if(CurrentScore == null)
                return;

            StatisticsModel statistics = Statistics.Value;

            // Best score and its factor are replaced together, and only on a strictly higher final
            // score.
            if(statistics.bestScore < CurrentScore.GetFinalScore())
            {
                statistics.bestFactor = CurrentScore.Factor;
                statistics.bestScore = CurrentScore.GetFinalScore();
            }

            statistics.totalCheckCount += CurrentScore.Checks;

            // For each of three conditions
            for(int i = 0; i < statistics.totalConditionFirstCount.Length; i++)
            {
                // Each true first-check flag adds one to the matching counter, so these counters
                // grow across games.
                statistics.totalConditionFirstCount[i] +=
                    CurrentScore.FirstChecks[i] ? 1 : 0;
            }

            Statistics.Value = statistics;
            Statistics.Save();
        }

    }
}
