using Loto.Network.Property;

namespace Loto.Network
{
    /// <summary>
    /// Room custom property keys, as bytes (the codes in Key.Room).
    /// </summary>
    public static class RoomProperty
    {
        public const byte speed = (byte)Key.Room.Speed;
    }
}
