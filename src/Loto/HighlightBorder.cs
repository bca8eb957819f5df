/*
 * Moves and scales a border sprite to frame a HighlightedButtonView's BorderRect, either by tween
 * or instantly. In Update it snaps back onto the target whenever no tween is running and the
 * target has moved.
 */
using UnityEngine;

namespace Loto
{
    public class HighlightBorder : MonoBehaviour
    {
        public SpriteRenderer BorderSprite;

        HighlightedButtonView to;

        public void Move(HighlightedButtonView to, float time, iTween.EaseType easing)
        {
            this.to = to;

            // The scale makes the sprite's bounds match the rectangle; a 2 by 1 rectangle with 1
            // by 0.5 sprite bounds gives a scale of 2, 2.
            Vector3 borderScale = new Vector3(to.BorderRect.size.x / BorderSprite.sprite.bounds.size.x,
                to.BorderRect.size.y / BorderSprite.sprite.bounds.size.y,
                1);
            // BorderRect.position is an offset from the target's world position.
            Vector3 borderPos = to.transform.position + (Vector3)to.BorderRect.position;

            // With an inactive object or zero time, no tween is started and the values are set
            // directly.
            if (!gameObject.activeInHierarchy || time == 0)
            {
                transform.position = borderPos;
                transform.localScale = borderScale;
            }
            else
            {
                iTween.MoveTo(gameObject, iTween.Hash("position",
                        borderPos,
                        "time", time,
                        "easetype", easing
                        ));

                iTween.ScaleTo(gameObject, iTween.Hash("scale",
                        borderScale,
                        "time", time,
                        "easetype", easing
                        ));
            }
        }

        private void Update()
        {
            // This only runs once the tweens on this object have finished, and only position is
            // compared. It keeps the border on a target that moved afterwards.
            if (to != null && iTween.Count(gameObject) == 0 && transform.position != to.transform.position + (Vector3)to.BorderRect.position)
            {
                Move(to, 0, iTween.EaseType.linear);
            }
        }
    }
}
