/*
 * Persisted totals under "model.score": the best final score with its factor, total checks, and
 * three first-condition counters that the constructor allocates.
 */
using Loto.Data;
using Loto.Utility;
using System;

namespace Loto.Models
{
    [Serializable]
    public class StatisticsModel : SerializableBase<StatisticsModel>
    {
        public static readonly string PlayerPrefsKey = "model.score";

        public int bestScore;
        public int bestFactor;
        public int totalCheckCount;
        public int[] totalConditionFirstCount;

        public StatisticsModel()
        {
            totalConditionFirstCount = new int[3];
        }
    }
}
