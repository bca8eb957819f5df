/*
 * Speech-bubble announcer that fades a field sprite and its text in together, keeps them up for a
 * set time, then fades them out. show tweens alpha to 1, and on completion a coroutine waits
 * timeShowed before Hide fades back to 0. OnUpdateAlpha applies each tween value to both colours.
 * Initialization must run first, because it caches the colours the fades reuse.
 */
using System.Collections;
using UnityEngine;

namespace Loto {

	public class SpeakerView : MonoBehaviour {

		public float FadeDuration;
		public float ShowDuration;
		public SpriteRenderer field_s;
		public TextMesh comment_t;

		private Color colorAlphaField;
		private Color colorAlphaComment;
		private float timeShowed;

		public void Initialization(float fadeDuration, float showDuration) {
			FadeDuration = fadeDuration;
			ShowDuration = showDuration;
			colorAlphaField = field_s.color;
			colorAlphaComment = comment_t.color;
			timeShowed = 0f;
			Hide(true);
		}

		public void Cancel() {
			StopAllCoroutines();
			iTween.Stop(gameObject);
			Hide(true);
		}

		private void Hide(bool isFast = false) {
			if (isFast) {
				colorAlphaField.a = 0;
				colorAlphaComment.a = 0;
				field_s.color = colorAlphaField;
				comment_t.color = colorAlphaComment;
				return;
			}
			// The fade starts from the text's current alpha, so an interrupted fade continues from
			// where it stopped.
			Hashtable ht = iTween.Hash("from", colorAlphaComment.a, 
				"to", 0f, 
				"time", FadeDuration, 
				"onupdate", "OnUpdateAlpha",
				"easetype", iTween.EaseType.linear);
			iTween.ValueTo(gameObject, ht);
		}

		private void show(string message, float timeShowed) {
			StopAllCoroutines();
			comment_t.text = message;
			this.timeShowed = timeShowed;
			Hashtable ht = iTween.Hash("from", colorAlphaComment.a,
				"to", 1f,
				"time", FadeDuration,
				"onupdate", "OnUpdateAlpha",
				"oncomplete", "OnCompleteShow",
				"easetype", iTween.EaseType.linear);
			iTween.ValueTo(gameObject, ht);
		}

		/// <summary>
		/// iTween calls this method and OnCompleteShow by the names given in the hash, so renaming
		/// them breaks the fades.
		/// </summary>
		private void OnUpdateAlpha(float value)  {
			colorAlphaField.a = value;
			colorAlphaComment.a = value;
			field_s.color = colorAlphaField;
			comment_t.color = colorAlphaComment;
		}

		private void OnCompleteShow() {
			StartCoroutine(Showed());
		}

		private IEnumerator Showed() {
			yield return new WaitForSeconds(timeShowed);
			Hide();
		}

		public void AnnounceNewNumber(int number) {
			// Number keys are built as "*" plus the number; e.g. 42 looks up *42.
			show(TextManager.GetString(string.Format("*{0}", number)), ShowDuration);
		}

		public void AnnounceStartGame(float duration) {
			show(TextManager.GetString("*JUST DO IT!"), duration);
		}

		public void AnnounceStartGame() {
			AnnounceStartGame(ShowDuration);
		}

		public void OfferTicket(float duration) {
			show(TextManager.GetString("*BuyTicket?"), duration);
		}

		public void OfferTicket() {
			OfferTicket(ShowDuration);
		}

		public void AnnounceFinish(float duration) {
			show(TextManager.GetString("*Stop this!"), duration);
		}

	}

}
