/*
 * Shows one lobby row: an avatar sprite, a player name and a ready marker that swaps between a
 * ready and a not-ready sprite. Init sets all four parts in order. The avatar, name and ready
 * setters skip unassigned renderers, while ReadySignalVisible and TextColor expect theirs to be
 * present.
 */
using UnityEngine;

namespace Loto {

	public class PlayerLineView : MonoBehaviour {

		[SerializeField]
		private SpriteRenderer avatarSpriteRenderer;
		[SerializeField]
		private TextMesh nameText;
		[SerializeField]
		private SpriteRenderer readySignalRenderer;
		[SerializeField]
		private Sprite readySignal;
		[SerializeField]
		private Sprite notReadySignal;

		/// <summary>
		/// Ready is kept in its own field so it reads back even when no marker renderer is
		/// assigned.
		/// </summary>
		private bool ready;
		private bool visible = true;

		public void Init(string name, Sprite avatar, bool ready, bool showReady = true) {
			PlayerName = name;
			Avatar = avatar;
			Ready = ready;
			ReadySignalVisible = showReady;
		}

		public Sprite Avatar {
			get {
				if (avatarSpriteRenderer != null) {
					return avatarSpriteRenderer.sprite;
				}
				return null;
			}
			set {
				if (avatarSpriteRenderer != null) {
					avatarSpriteRenderer.sprite = value;
				}
			}
		}

		public string PlayerName {
			get {
				if (nameText != null) {
					return nameText.text;
				}
				return null;
			}
			set {
				if (nameText != null) {
					nameText.text = value;
				}
			}
		}

		public bool Ready {
			get {
				return ready;
			}
			set {
				ready = value;
				if (readySignalRenderer != null) {
					readySignalRenderer.sprite = ready ? readySignal : notReadySignal;
				}
			}
		}

		public bool Visible {
			get {
				return visible;
			}
			set {
				visible = value;
				// Hiding deactivates the whole row object, so the row and its children stop
				// rendering.
				gameObject.SetActive(visible);
			}
		}

		public bool ReadySignalVisible {
			get {
				return readySignalRenderer.enabled;
			}
			set {
				readySignalRenderer.enabled = value;
			}
		}

		public Color TextColor {
			get {
				return nameText.color;
			}
			set {
				nameText.color = value;
			}
		}
	}
}
