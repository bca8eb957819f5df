/*
 * SetNumber writes the value as text and then pops the keg sprite with an elastic scale animation.
 */
using UnityEngine;

namespace Loto {
    public class AutoCheckInfoView : MonoBehaviour
    {
        public SpriteRenderer kegSpriteRender;
        public SpriteRenderer raySpriteRender;
        public TextMesh countTextMesh;

        public void SetNumber(int value)
        {
            countTextMesh.text = value.ToString();

            AnimationChange();
        }

        private void AnimationChange()
        {
            // Snapping up to 0.55 first means every change visibly shrinks back to the 0.4 resting
            // size over 0.7 seconds.
            kegSpriteRender.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
            iTween.ScaleTo(kegSpriteRender.gameObject, iTween.Hash(
                "scale", new Vector3(0.4f, 0.4f, 1f),
                "time", 0.7f,
                "oncompletetarget", this.gameObject,
                "easetype", iTween.EaseType.easeOutElastic));
        }
    }
}
