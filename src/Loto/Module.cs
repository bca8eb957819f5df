namespace Loto
{
    public class Module
    {
        /// <summary>
        /// Photon event codes of the game's modules: gameplay carries the game's events to and from the server.
        /// </summary>
        public enum Event : byte
        {
            gameplay = 1
        }
    }
}
