namespace Loto.Data
{
    /// <summary>
    /// The daily bonus by day in a row, and the bonus each completed collection adds to it.
    /// </summary>
    public static class DailyBonus
    {
        public static int[] silverCoinsCount = { 100, 200, 300, 400, 500, 750, 1000 };

        public static int[] goldCoinsCount = { 0, 0, 1, 1, 2, 3, 5 };

        public static int[] collectionsBonusSilver = { 50, 100, 150 };

        public static int[] collectionsBonusGold = { 1, 2, 3 };
    }
}
