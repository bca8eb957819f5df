/*
 * The Sprite setter saves the renderer's sprite and scale on first use, then swaps sprites and
 * rescales against those saved values.
 */
using UnityEngine;

namespace Loto
{
    /// <summary>
    /// Shows a picture scaled to the size of the renderer's first sprite; null restores that sprite.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class AutoResizePicture : MonoBehaviour
    {
        private SpriteRenderer picture;
        private Sprite defaultPicture;
        private Vector3 defaultScale;

        public Sprite Sprite
        {
            set
            {
                // The defaults are taken at the first assignment, so changes to the sprite or
                // scale made before then become the baseline.
                if (picture == null)
                {
                    picture = GetComponent<SpriteRenderer>();
                    defaultPicture = picture.sprite;
                    defaultScale = transform.localScale;
                }

                picture.sprite = value == null ? defaultPicture : value;
                // Resetting first keeps repeated assignments from compounding, and a null or
                // zero-sized sprite ends at the saved scale.
                transform.localScale = defaultScale;
                if (value != null && defaultPicture != null && value.bounds.size.x > 0 && value.bounds.size.y > 0)
                {
                    // For example, a default sprite 2 units wide at x scale 1 and a new sprite 4
                    // wide give an x scale of 1 * 2 / 4 = 0.5.
                    transform.localScale = new Vector3(
                        defaultScale.x * defaultPicture.bounds.size.x / value.bounds.size.x,
                        defaultScale.y * defaultPicture.bounds.size.y / value.bounds.size.y,
                        defaultScale.z);
                }
            }
        }
    }
}
