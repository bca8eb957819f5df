using Loto;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static void BuildMainMenu()
        {
            Engine.Build<MenuSoundManager>("MenuSounds");
            Engine.Build<MenuController>("MainMenu");
        }
    }
}
