/*
 * An int-payload button that shows downSprite while it is held and stores the pressed state in
 * that renderer's enabled flag.
 */
using UnityEngine;

namespace Loto
{
    public class ButtonViewUpDownInt : ButtonViewInt
    {
        [SerializeField]
        private Renderer downSprite;

        protected override bool isDown
        {
            get
            {
                return downSprite.enabled;
            }
            set
            {
                downSprite.enabled = value;
            }
        }

        protected override void Initialization()
        {
            base.Initialization();
            isDown = false;
        }

        protected override void onDown(Vector2 pos)
        {
            base.onDown(pos);
            // The pressed flag is set true here as well, after base.onDown returns.
            isDown = true;
        }

        protected override void onUp(Vector2 pos)
        {
            base.onUp(pos);
            // The base release path has already cleared the flag before it calls onUp; this keeps
            // the sprite hidden after onUp too.
            isDown = false;
        }
    }
}
