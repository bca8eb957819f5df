/*
 * Fills one leaderboard row from a player record and shows an avatar cut from a shared texture.
 */
using Loto.Protocols;
using UnityEngine;
using UnityEngine.UI;

namespace Loto
{
	public class BoardFieldView : MonoBehaviour
	{
		public Text rang_t;
		public Text name_t;
		public Text score_t; 
		public Image avatar;
		
		internal void Initialization(LeaderboardProtocol.Player player)
		{
			rang_t.text = string.Format("#{0}",player.rank.ToString());
			name_t.text = player.username;
			score_t.text =  player.score.ToString();
		}

		/// <summary>
		/// rect is normalised and scaled by the texture size, so x 0.5 on a 256-pixel-wide texture
		/// starts at pixel 128. The pivot is the sprite centre.
		/// </summary>
		public void SetTexture(Texture2D texture, Rect rect)
		{
			this.avatar.enabled = true;
			this.avatar.sprite = Sprite.Create(
				texture,
				new Rect(
					rect.x * texture.width,
					rect.y * texture.height,
					rect.width * texture.width,
					rect.height * texture.height),
				new Vector2(0.5f, 0.5f));
		}
	}
} 
