namespace Loto
{
    public class OnlineMenuState
    {
        /// <summary>
        /// The player's ready mark in the room (player property Key.Player.ready).
        /// </summary>
        public enum ReadyState : byte
        {
            Ready = (byte)Network.Property.Value.Ready.ready
        }
    }
}
