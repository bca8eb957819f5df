/*
 * A button that stores its pressed state in downSprite's enabled flag, so the down sprite shows
 * while a finger holds it. downSprite must be assigned before any press or Initialization.
 */
using UnityEngine;

namespace Loto
{
    public class ButtonViewUpDown : ButtonView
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
    }
}
