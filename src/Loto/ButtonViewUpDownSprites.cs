/*
 * A button that swaps several renderers at once between parallel arrays of up sprites and down
 * sprites to show the pressed state.
 */
using UnityEngine;

namespace Loto
{
    public class ButtonViewUpDownSprites : ButtonView
    {
        [SerializeField]
        private SpriteRenderer[] spriteRenderers;
        [SerializeField]
        public Sprite[] upSprites;
        [SerializeField]
        public Sprite[] downSprites;

        protected override bool isDown
        {
            get
            {
                // Only the first renderer is checked, so spriteRenderers and downSprites each need
                // at least one entry.
                return spriteRenderers[0].sprite == downSprites[0];
            }
            set
            {
                var sprites = value ? downSprites : upSprites;
                // Sprites are matched by index, so both sprite arrays need at least as many
                // entries as spriteRenderers; any extra sprites are ignored.
                for (int i = 0; i < spriteRenderers.Length; ++i)
                {
                    spriteRenderers[i].sprite = sprites[i];
                }
            }
        }

        protected override void Initialization()
        {
            base.Initialization();
            isDown = false;
        }
    }
}
