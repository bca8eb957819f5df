using Loto.Protocols;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Loto
{
    public class LeaderFieldView : MonoBehaviour
    {
        public TextMesh name_t;
        public TextMesh score_t;
        public Image avatar;

        public Texture2D emptyTexture;

        internal void Initialization(LeaderboardProtocol.Player player)
        {
            name_t.text = player.username;
            score_t.text = player.score.ToString();

            StartCoroutine(LoadAvatar(player.avatar));
        }

        IEnumerator LoadAvatar(string url)
        {
            // Only an exact empty string takes this shortcut. The sprite covers the whole texture
            // with a centred pivot.
            if (url == string.Empty)
            {
                avatar.sprite = Sprite.Create(emptyTexture, new Rect(0, 0, emptyTexture.width, emptyTexture.height), new Vector2(0.5f, 0.5f));
                yield break;
            }

            var www = new WWW(url);

            // Suspends the coroutine until the download finishes.
            yield return www;

            // A null error and an empty error string both count as success.
            if (www.error == null || www.error == string.Empty)
            {
                Texture2D texture = www.texture;
                avatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                avatar.sprite = Sprite.Create(emptyTexture, new Rect(0, 0, emptyTexture.width, emptyTexture.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
}
