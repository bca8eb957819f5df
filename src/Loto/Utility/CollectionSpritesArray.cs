using UnityEngine;

namespace Loto.Utility
{
    /// <summary>
    /// The item sprites of each collection (one SpriteArray per theme).
    /// </summary>
    public class CollectionSpritesArray : ScriptableObject
    {
        public SpriteArray[] CollectionsSprites;
    }
}
