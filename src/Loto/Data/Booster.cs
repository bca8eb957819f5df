namespace Loto.Data
{
    /// <summary>
    /// Booster prices, indexed by Value.Booster: torchlight, returnMiss, autoOneCheck, autoFiveCheck, addTicket.
    /// </summary>
    public static class Booster
    {
        public static int[] countCoins = { 50, 75, 30, 120, 150 };
    }
}
