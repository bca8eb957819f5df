/*
 * Spins a sprite endlessly with iTween and shows a caption; StopRotation ends every tween on that
 * sprite, not only the named rotation.
 */
using System.Collections;
using UnityEngine;

namespace Loto {

	public class LoadingRotationView : MonoBehaviour {

		[SerializeField]
		private TextMesh text;

		[SerializeField]
		private SpriteRenderer rotatingRenderer;

		public void StartRotation() {
			Hashtable param = iTween.Hash(
				"name", "rotation",
				"z", -1f,
				"speed", 50f,
				"looptype", iTween.LoopType.loop,
				"easetype", iTween.EaseType.linear);
			iTween.RotateBy(rotatingRenderer.gameObject, param);
		}

		public void StopRotation() {
			iTween.Stop(rotatingRenderer.gameObject);
		}

		public string Text {
			get {
				return text.text;
			}
			set {
				text.text = value;
			}
		}

	}

}
