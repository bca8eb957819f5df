using Loto.Network.Property;

namespace Loto.Network
{
    /// <summary>
    /// Player custom property keys, as bytes (the codes in Key.Player).
    /// </summary>
    public static class PlayerProperty
    {
        public const byte silver = (byte)Key.Player.balanceSilver;
        public const byte gold = (byte)Key.Player.balanceGold;
    }
}
