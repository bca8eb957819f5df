namespace Loto.Data
{
    /// <summary>
    /// The themes, by index: Photon lobby name, visible name key, game scene and room bet.
    /// </summary>
    public static class Game
    {
        public static string[] names = { "classic", "village", "sea" };

        public static string[] visibleNames = { "*Classic", "*Village", "*Sea" };

        public static string[] sceneNames = { "game_classic", "game_village", "game_sea" };

        public static int[] bets = { 100, 500, 1000 };
    }
}
