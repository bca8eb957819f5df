/*
 * ScriptableObject asset that only holds a serialized array of sprites.
 */
using UnityEngine;

namespace Loto.Utility
{
    public class SpriteArray : ScriptableObject
    {
        public Sprite[] sprites;
    }
}
