using System;
using System.Collections;
using UnityEngine;

namespace Loto.Utility
{
    public static class Coroutines
    {
        public static IEnumerator WaitAndDo(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action();
        }

        /// <summary>
        /// Downloads an image; the callback gets the texture, or null when the download failed.
        /// </summary>
        public static IEnumerator LoadTexture(string url, Action<Texture2D> callback)
        {
            WWW request = new WWW(url);
            yield return request;
            callback(string.IsNullOrEmpty(request.error) ? request.texture : null);
        }
    }
}
