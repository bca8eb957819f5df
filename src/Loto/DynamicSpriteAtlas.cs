/*
 * Packs textures added at run time into one atlas texture and hands out sprites cut from it by
 * slot index. AddTexture fills a freed slot or appends a new one, repacks every texture and raises
 * OnRepackagedTextures. After that, GetSprite rebuilds any cached sprite whose packed rectangle
 * has moved. RemoveTexture only frees the slot for reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Loto
{
    public class DynamicSpriteAtlas
    {
        List<Texture2D> textures;
        Sprite[] sprites;
        Texture2D atlas;
        Rect[] rects;
        /// <summary>
        /// Slots released by RemoveTexture are reused first in, first out. For example, after
        /// adding A at 0 and B at 1 and then removing 0, the next texture goes to slot 0.
        /// </summary>
        Queue<int> free;

        /// <summary>
        /// The rectangle each cached sprite was built from; when it differs from rects, that sprite
        /// is stale.
        /// </summary>
        Rect[] oldRects;

        public event System.Action OnRepackagedTextures;

        /// <summary>
        /// Returns index for assigning it later
        /// </summary>
        /// <param name="texture"></param>
        /// <returns></returns>
        public int AddTexture(Texture2D texture)
        {
            int index;

            if (free.Count == 0)
            {
                index = textures.Count;
                textures.Add(texture);
            }
            else
            {
                index = free.Dequeue();
                textures[index] = texture;
            }

            // Every texture in the list is packed with one pixel of padding, including those in
            // freed slots. This means the rectangles of all slots can change on each add.
            rects = atlas.PackTextures(textures.ToArray(), 1);

            if (sprites == null)
            {
                sprites = new Sprite[rects.Length];
            }

            if (sprites.Length != rects.Length)
            {
                Array.Resize(ref sprites, rects.Length);
            }

            if (oldRects == null)
            {
                oldRects = new Rect[rects.Length];
            }

            if (oldRects.Length != rects.Length)
            {
                Array.Resize(ref oldRects, rects.Length);
            }

            // Drops the cached sprite for this slot so that GetSprite builds it from the new
            // texture.
            sprites[index] = null;

            OnRepackagedTextures.SafeInvoke();

            return index;
        }

        public void RemoveTexture(int i)
        {
            if (i < 0)
            {
                return;
            }

            free.Enqueue(i);
            // Zeroing the stored rectangle forces a rebuild the next time this index is read.
            // Negative indices are ignored above.
            oldRects[i] = new Rect();
        }

        public Sprite GetSprite(int i)
        {
            if (sprites[i] == null || oldRects[i] != rects[i])
            {
                // PackTextures returns rectangles as fractions of the atlas, so they are scaled to
                // pixels here. For example, x 0.5 and width 0.25 on a 512-wide atlas give x 256
                // and width 128. The pivot is the centre.
                sprites[i] = Sprite.Create(atlas,
                    new Rect(rects[i].x * atlas.width, rects[i].y * atlas.height, rects[i].width * atlas.width, rects[i].height * atlas.height),
                    new Vector2(0.5f, 0.5f));

                oldRects[i] = rects[i];
            }

            return sprites[i];
        }

        public DynamicSpriteAtlas()
        {
            free = new Queue<int>();

            atlas = new Texture2D(512, 512);
            textures = new List<Texture2D>();
        }
    }
}
