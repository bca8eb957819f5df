/*
 * Lists the menu audio clips and specializes the generic SoundManager base to serve this menu
 * package.
 */
namespace Loto
{
    using UnityEngine;

    public class MenuSoundPackage : SoundPackage
    {
        public AudioClip DailyBonus;
        public AudioClip Success;
        public AudioClip Fail;
        public AudioClip NavButton;
    }

    public class MenuSoundManager : SoundManager<MenuSoundPackage>
    {
    }
}
