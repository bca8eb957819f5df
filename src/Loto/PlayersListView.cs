/*
 * Lays out six reusable lobby rows evenly down a box of the given height. It fills them with the
 * players in reverse order and marks the remaining rows as waiting slots.
 */
using UnityEngine;

namespace Loto {

	public class PlayersListView : MonoBehaviour {

		public Sprite EmptyTexture;

		[SerializeField]
		private PlayerLineView playerLinePrefab;
		[SerializeField]
		public float width;
		[SerializeField]
		public float height;

		public int MaxPlayers = 6;
		public Color TextColor = Color.white;

		private PlayerLineView[] lines = new PlayerLineView[6];

		public void SetLines(PhotonPlayer[] players, Sprite[] avatars, bool[] ready) {
			// Row i sits at height/2 - (i+1)*height/(MaxPlayers+1); e.g. height 7 and MaxPlayers 6
			// give 2.5 for the first row and -2.5 for the sixth.
			float gap = -height / (MaxPlayers + 1);
			float centerY = height / 2f;
			for (int i = 0; i < lines.Length; i++) {
				if (lines[i] == null) {
					lines[i] = Instantiate(playerLinePrefab, transform);
					lines[i].TextColor = TextColor;
				}
				if (i < players.Length) {
					lines [i].transform.localPosition = new Vector3(
						0,
						(centerY + gap * (i + 1))
					);
					// Uses the first word of the nickname and falls back to EmptyTexture for a
					// missing avatar. It reads avatars and ready with the same reversed index, so
					// both must be at least as long as players.
					lines[i].Init(players[players.Length - 1 - i].NickName.Split(' ')[0], avatars[players.Length - 1 - i] == null ? EmptyTexture : avatars[players.Length - 1 - i], ready[players.Length - 1 - i]);
				} else {
					lines[i].transform.localPosition = new Vector3(
						0,
						(centerY + gap * (i + 1))
					);
					lines[i].Init(TextManager.GetString("*WaitingForPlayer"), EmptyTexture, false, false);
				}
			}
		}

		public void UpdateHeight() {
			if (lines == null || lines[0] == null) {
				return;
			}
			float gap = -height / (MaxPlayers + 1);
			float centerY = height / 2f;
			for (int i = 0; i < lines.Length; i++) {
				lines[i].transform.localPosition = new Vector3(
					0,
					(centerY + gap * (i + 1))
				);
			}
		}
	}

}
