/*
 * Fills an end-of-round player card with the avatar, first name, text and one visible line sprite.
 * The avatar is rescaled so that new sprites keep its displayed size.
 */
using UnityEngine;

namespace Loto { 
    public class AvatarFinish : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer[] Lines;

        [SerializeField]
        private TextMesh Text;
        [SerializeField]
        private TextMesh NameText;
        [SerializeField]
        private SpriteRenderer Avatar;

        public void Initialization(Sprite avatar, string name, string text, int line)
        {
            SetSprite(avatar);
            Text.text = text;
            NameText.text = name.Split(' ')[0];
            for (int i = 0; i < Lines.Length; i++)
            {
                // An out-of-range line value hides every line.
                Lines[i].enabled = line == i;
            }
        }

        public void SetSprite(Sprite sprite)
        {
            if (Avatar.sprite == sprite)
            {
                return;
            }
            // The scale is the current world size divided by the new sprite's size, so 2 units
            // shown and a 4-unit sprite give 0.5.
            Avatar.transform.localScale = new Vector3(Avatar.bounds.size.x / sprite.bounds.size.x, Avatar.bounds.size.y / sprite.bounds.size.y, 1);
            Avatar.sprite = sprite;
        }
    }
}
