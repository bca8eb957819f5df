using Loto;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static void BuildGame()
        {
            Engine.Build<GameSoundManager>("GameSounds");
            Engine.Build<GameController>("Game");
        }
    }
}
