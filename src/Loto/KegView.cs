/*
 * Shows one drawn barrel as a sprite plus a number text mesh, which are shown, hidden and layered
 * as a pair. The barrel is animated with iTween toward a target transform's position and scale.
 * IndexPoint records which target point the barrel was last sent to.
 */
using System.Collections;
using UnityEngine;

namespace Loto {

    public class KegView : MonoBehaviour {

		public SpriteRenderer KegSpriteRender;
        public TextMesh NumberTextMesh;
        public int IndexPoint;

        private MeshRenderer numberTextMeshRenderer;

        /// <summary>
        /// Looks up the text mesh's renderer once and caches it, so the setters below can reach it
        /// without repeated component lookups.
        /// </summary>
        private MeshRenderer getNumberTextMeshRenderer() {
            if (numberTextMeshRenderer == null) {
                numberTextMeshRenderer = NumberTextMesh.GetComponent<MeshRenderer>();
            }
            return numberTextMeshRenderer;
        }

        public bool IsActive {
            get {
                return KegSpriteRender.enabled;
            }
            set {
                KegSpriteRender.enabled = value;
                getNumberTextMeshRenderer().enabled = value;
            }
        }

        public int Number {
            set {
                NumberTextMesh.text = value.ToString();
            }
        }

        public int Layer {
            get {
                return KegSpriteRender.sortingOrder;
            }
            set {
                KegSpriteRender.sortingOrder = value;
                // The number is drawn one sorting order above the sprite so it stays on top; e.g.
                // Layer 4 puts the text at 5.
                getNumberTextMeshRenderer().sortingOrder = value + 1;
            }
        }

        public void Move(Transform end, float time, int indexPoint, iTween.EaseType easing = iTween.EaseType.easeOutExpo) {
            this.IndexPoint = indexPoint;
            // Stops any running tweens on the barrel first, so a new move does not compete with an
            // earlier move or scale.
            iTween.Stop(this.gameObject);
            Hashtable ht = iTween.Hash("position", end.position, "time", time, "easetype", easing);
            iTween.MoveTo(this.gameObject, ht);
            iTween.ScaleTo(this.gameObject, end.localScale, time);
        }

        public void Scale(Vector3 toVal, float time) {
            iTween.ScaleTo(this.gameObject, toVal, time);
        }

        public void Scale(Vector3 toVal, float time, float delay, iTween.EaseType easing = iTween.EaseType.linear) {
            Hashtable ht = iTween.Hash("scale", toVal, "delay" , delay, "time", time, "easetype", easing);
            iTween.ScaleTo(this.gameObject, ht);
        }
    }
}
