/*
 * Describes one game configuration, made of player count, ticket count and speed, and lists the
 * allowed values of each in static tables. The constructor clamps values into those ranges, and
 * CalculateDifficulty turns a configuration into a single score.
 */
using Loto.Instances;
using Loto.Utility;
using System;

namespace Loto.Models
{
    [Serializable]
    public class GameSettings : SerializableBase<GameSettings>
    {
        public static readonly int[] IntervalPlayers =
            new int[] { 2, 3, 4, 5, 6 };
        public static readonly int[] IntervalTickets =
            new int[] { 1, 2, 3, 4 };
        public static readonly float[] IntervalSpeed =
            new float[] { 4, 3.5f, 3, 2.5f, 2, 1.5f };

        public static readonly string PlayerPrefsKey =
            "settings";

        public int playersCount;
        public int ticketsCount;
        public float speed;

        public GameSettings(int playersCount = 3, int ticketsCount = 3, 
            float gameSpeed = 3)
        {
            this.playersCount = playersCount;
            this.ticketsCount = ticketsCount;
            speed = gameSpeed;
            AdjustToIntervals();
        }

        /// <summary>
        /// Calculate current game difficulty.
        /// </summary>
        public int CalculateDifficulty()
        {
            // Each setting adds a base plus a step for every interval above its minimum, and speed
            // steps go down by 0.5 from 4. For 3 players, 3 tickets and speed 3 this gives 12 + 60
            // + 45 = 117; the minimum of 2, 1 and 4 gives 41.
            int result = (playersCount - IntervalPlayers[0]) * 6 + 6;
            result += (ticketsCount - IntervalTickets[0]) * 20 + 20;
            result += Convert.ToInt32((IntervalSpeed[0] - speed) * 2) * 15 + 15;
            return result;
        }

        /// <summary>
        /// Adjust current settings on bounds of intervals.
        /// </summary>
        public void AdjustToIntervals()
        {
            // Values are only clamped to the first and last entries, not snapped to listed ones,
            // so a speed of 3.2 is kept.
            if(playersCount < IntervalPlayers[0])
                playersCount = IntervalPlayers[0];
            if(playersCount > IntervalPlayers[IntervalPlayers.Length - 1])
                playersCount = IntervalPlayers[IntervalPlayers.Length - 1];

            if(ticketsCount < IntervalTickets[0])
                ticketsCount = IntervalTickets[0];
            if(ticketsCount > IntervalTickets[IntervalTickets.Length - 1])
                ticketsCount = IntervalTickets[IntervalTickets.Length - 1];

            if(speed > IntervalSpeed[0])
                speed = IntervalSpeed[0];
            if(speed < IntervalSpeed[IntervalSpeed.Length - 1])
                speed = IntervalSpeed[IntervalSpeed.Length - 1];
        }
    }
}
