using UnityEngine;

namespace Loto
{
    /// <summary>
    /// The clips a scene's sound manager plays; each scene's package adds its own clips.
    /// </summary>
    public class SoundPackage : MonoBehaviour
    {
        public AudioClip MenuButton;
    }
}
