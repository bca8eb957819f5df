namespace Loto.Data
{
    /// <summary>
    /// Each winning place's share of the bank, in percent: first row, second row, whole ticket.
    /// </summary>
    public static class Win
    {
        public static float[] percents = { 20f, 30f, 50f };
    }
}
