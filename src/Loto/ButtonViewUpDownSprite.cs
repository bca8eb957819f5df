/*
 * A button that swaps one SpriteRenderer between an up sprite and a down sprite to show the
 * pressed state. The state is read back by comparing the current sprite with downSprite.
 */
using UnityEngine;

namespace Loto
{
    public class ButtonViewUpDownSprite : ButtonView
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;
        [SerializeField]
        public Sprite upSprite;
        [SerializeField]
        public Sprite downSprite;

        protected override bool isDown
        {
            get
            {
                // If upSprite and downSprite are the same asset, this reports pressed in both
                // states.
                return spriteRenderer.sprite == downSprite;
            }
            set
            {
                spriteRenderer.sprite = value ? downSprite : upSprite;
            }
        }

        protected override void Initialization()
        {
            base.Initialization();
            isDown = false;
        }
    }
}
