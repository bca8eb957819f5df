/*
 * Fades the SpriteRenderer's alpha to 1 or 0 over fadeTime seconds. It enables the renderer before
 * a fade in and disables it after a fade out. FadeIn and FadeOut must run as coroutines after
 * Awake has fetched the renderer.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Loto
{
    /// <summary>
    /// A full-screen cover whose sprite fades in (to opaque) and out (to transparent, then hidden).
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class FadeSprite : MonoBehaviour
    {
        [SerializeField]
        private float fadeTime = 0.3f;

        [NonSerialized]
        public SpriteRenderer spr;

        private void Awake()
        {
            spr = GetComponent<SpriteRenderer>();
        }

        public IEnumerator FadeIn()
        {
            spr.enabled = true;
            yield return fadeTo(1f);
        }

        public IEnumerator FadeOut()
        {
            yield return fadeTo(0f);
            spr.enabled = false;
        }

        private IEnumerator fadeTo(float alpha)
        {
            Color color = spr.color;
            float start = color.a;
            // A fade starts from the current alpha, so one begun midway continues smoothly. With
            // fadeTime 0.3 and 0.1 s frames, alpha steps 0, 1/3, 2/3. The assignment after the
            // loop then sets the exact target, which also covers a fadeTime of zero or less.
            for (float time = 0f; time < fadeTime; time += Time.deltaTime)
            {
                color.a = Mathf.Lerp(start, alpha, time / fadeTime);
                spr.color = color;
                yield return null;
            }
            color.a = alpha;
            spr.color = color;
        }
    }
}
