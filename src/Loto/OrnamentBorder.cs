/*
 * Tiles the sprite of a template SpriteRenderer along one axis to fill a length of Width. The
 * tiles are child objects, and the template itself is hidden. FillRenderers picks a whole number
 * of tiles and stretches each one slightly so they meet exactly. It reuses existing children,
 * creates missing ones and destroys extras. It also runs in edit mode, so destruction chooses
 * between Destroy and DestroyImmediate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Loto
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(SpriteRenderer))]
    public class OrnamentBorder : MonoBehaviour
    {
        public SpriteRenderer BaseRenderer;

        public bool IsVertical;
        [SerializeField] [Range(1f, 100f)] public float Width = 10f;
        private List<SpriteRenderer> renderers;

        [SerializeField] private bool drawGizmo;

        private bool inited;

        private void Awake()
        {
            Init();
        }

        public void Init()
        {
            if (inited)
            {
                return;
            }

            if (BaseRenderer == null)
            {
                BaseRenderer = GetComponent<SpriteRenderer>();
            }
            renderers = new List<SpriteRenderer>();
            BaseRenderer.enabled = false;
            inited = true;
            FillRenderers();
        }

        public void FillRenderers()
        {
            if (!inited)
            {
                Init();
            }
            if (renderers == null)
            {
                renderers = new List<SpriteRenderer>();
            }

            if (BaseRenderer == null)
            {
                BaseRenderer = GetComponent<SpriteRenderer>();
            }

            BaseRenderer.enabled = false;
            // The sprite's extent along the tiling axis: Y when vertical, X otherwise.
            float spriteWidth = IsVertical ? BaseRenderer.sprite.bounds.size.y : BaseRenderer.sprite.bounds.size.x;
            float width = Width/spriteWidth;
            // Example: Width 10 and a sprite 3 wide give 3.33, rounded to 3 tiles of 3.33 each,
            // scaled by 1.11 and centered at 1.67, 5 and 8.33. Math.Round rounds halves to even,
            // so 2.5 gives 2.
            int renderersCount = (int) Math.Round(width);
            float partWidth = Width / renderersCount;
            float startPos = partWidth * 0.5f;
            float scale = partWidth / spriteWidth;

            // Drops entries whose objects were destroyed elsewhere, which Unity reports as null.
            renderers = renderers.Where(r => r != null).ToList();
            for (int i = 0; i < renderersCount; i++) {
                if (i >= renderers.Count)
                {
                    GameObject rObject = new GameObject(string.Format("border_{0}", i));
                    rObject.transform.SetParent(transform);
                    renderers.Add(rObject.AddComponent<SpriteRenderer>());
                }
                // Each tile copies the template's color, flipping, sorting and sprite, so edit the
                // template and call FillRenderers again to restyle the border.
                renderers[i].color = BaseRenderer.color;
                renderers[i].flipX = BaseRenderer.flipX;
                renderers[i].flipY = BaseRenderer.flipY;
                renderers[i].sortingLayerID = BaseRenderer.sortingLayerID;
                renderers[i].sortingOrder = BaseRenderer.sortingOrder;
                renderers[i].transform.localRotation = Quaternion.identity;

                renderers[i].sprite = BaseRenderer.sprite;

                // Only the tiling axis is stretched; the other axis keeps scale 1.
                renderers[i].transform.localScale = new Vector3(IsVertical ? 1 : scale, IsVertical ? scale : 1, 1);
                float currentPosition = i * partWidth;
                renderers[i].transform.localPosition = new Vector3(IsVertical ? 0 : startPos + currentPosition,
                    IsVertical ? startPos + currentPosition : 0, 0);
            }

            // Tiles past the needed count are destroyed and then removed from the list.
            for (int i = renderersCount; i < renderers.Count; i++)
            {
                universalDestroy(renderers[i].gameObject);
            }
            renderers.RemoveRange(renderersCount, renderers.Count - renderersCount);

        }

        /// <summary>
        /// Destroy cannot be used outside play mode, so edit-mode calls use DestroyImmediate.
        /// </summary>
        private void universalDestroy(GameObject go)
        {
            if (Application.isPlaying)
            {
                Destroy(go);
            }
            else
            {
                DestroyImmediate(go);
            }
        }

        /// <summary>
        /// Destroys every child of this object, not only the tiles, and empties the list.
        /// </summary>
        public void ClearChildren()
        {
            List<GameObject> children = new List<GameObject>();
            foreach (Transform child in transform)
            {
                children.Add(child.gameObject);
            }

            children.ForEach(child => universalDestroy(child));
            renderers.Clear();
        }
    }
}
