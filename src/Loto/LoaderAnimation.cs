/*
 * A spinning loading indicator: Play shows every assigned sprite and starts an endless linear
 * iTween rotation of this object about z, and Stop hides the sprites again.
 */
using UnityEngine;
using System.Collections;
namespace Loto { 
    public class LoaderAnimation : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer[] sprites;

        private void Enable(bool value)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].enabled = value;
            }
        }

        public void Play()
        {
            Enable(true);

            // The rotation is one full turn every 1.5 seconds, looping.
            Hashtable ht = iTween.Hash("z", 1f, "time", 1.5f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop);

            iTween.RotateBy(this.gameObject, ht);
        }

        public void Stop()
        {
            Enable(false);
        }
    }
}
