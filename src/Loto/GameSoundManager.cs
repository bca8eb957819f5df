/*
 * Groups the in-game audio clips into one package and specializes the generic SoundManager base to
 * serve that package type.
 */
namespace Loto
{
    using UnityEngine;

    public class GameSoundPackage : SoundPackage
    {
        public AudioClip StartGame;
        public AudioClip EndGame;
        public AudioClip PlaceToken;
        public AudioClip MissedToken;
        public AudioClip NewBarrel;
        public AudioClip SmallVictory;
        public AudioClip Special;
    }

    public class GameSoundManager : SoundManager<GameSoundPackage>
    {
    }
}
