/*
 * Shows one friend entry in an invite list. Initialization stores the user, fills in the full name
 * and a localized invite label, SetTexture shows an avatar cut from a shared texture, and the
 * invite click plays a menu sound and raises OnInviteClicked with the stored user.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;

namespace Loto
{
    public class FriendFieldView : MonoBehaviour
    {
        public Text name_t;
        public Text invite_t;
        public Image avatar;

        private VKUser user;

        internal void Initialization(VKUser user)
        {
            this.user = user;
            name_t.text = string.Format("{0} {1}", user.first_name, user.last_name);
            invite_t.text = TextManager.GetString("*Invite");
            invite_t.color = Color.yellow;
        }

        public VKUser GetUser()
        {
            return user;
        }

        public void SetTexture(Texture2D texture, Rect rect)
        {
            avatar.enabled = true;
            // rect is in normalized 0..1 units and is scaled by the texture size, so rect (0.5, 0,
            // 0.5, 0.5) on a 256x256 texture becomes the pixel rect (128, 0, 128, 128), with a
            // centred pivot.
            avatar.sprite = Sprite.Create(texture, new Rect(rect.x * texture.width, rect.y * texture.height, rect.width * texture.width, rect.height * texture.height), new Vector2(0.5f, 0.5f));
        }

        public event Action<VKUser> OnInviteClicked;

        public void OnClickInvite()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            // user stays null until Initialization has run.
            OnInviteClicked.SafeInvoke(user);
        }
    }
}
