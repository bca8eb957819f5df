/*
 * Enables sprites 0 through val and hides the rest. For example, val 2 shows three sprites and a
 * negative val hides them all.
 */
using UnityEngine;

namespace Loto
{
    public class MultipleIconView : MonoBehaviour
    {
        public SpriteRenderer[] Sprites;

        public void SetValue(int val)
        {
            for (int i = 0; i < Sprites.Length; i++)
            {
                Sprites[i].enabled = i <= val;
            }
        }
    }
}
