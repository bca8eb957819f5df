/*
 * Profile frame: shows level, experience, silver, gold, name and picture, and turns five menu
 * buttons into events that each play the menu sound. The numeric properties have no backing
 * fields; the text meshes are the storage. Values are written with ToString and read back with
 * int.Parse. SetValues writes all shown values at once. The picture setter rescales any new sprite
 * to the size of the sprite the renderer first held.
 */
using System;
using UnityEngine;

namespace Loto
{
    public class ProfileFrameView : FrameView
    {
        public event Action OnStorePressed;
        public event Action OnAccountPressed;
        public event Action OnFriendsPressed;
        public event Action OnDailyBonusPressed;
        public event Action OnStatisticsPressed; 

        /// <summary>
        /// The getters parse the label text, so they throw a FormatException if the text is not a
        /// plain integer.
        /// </summary>
        public int Lvl { get { return int.Parse(lvlText.text); } set { lvlText.text = value.ToString(); } }

        public int Exp { get { return int.Parse(expText.text); } set { expText.text = value.ToString(); } }

        public int Silver { get { return int.Parse(silverText.text); } set { silverText.text = value.ToString(); } }

        public int Gold { get { return int.Parse(goldText.text); } set { goldText.text = value.ToString(); } }

        public string Name { get { return nameText.text; } set { nameText.text = value; } }

        public Sprite ProfilePicture
        {
            get
            {
                return profilePictureRenderer.sprite;
            }
            set
            {
                // The first assignment records the renderer's starting sprite and scale. Later
                // assignments restore them or size new sprites against them.
                if (defaultPicture == null)
                {
                    defaultScale = profilePictureRenderer.transform.localScale;
                    defaultPicture = profilePictureRenderer.sprite;
                }

                // null puts back the starting sprite and scale.
                if (value == null)
                {
                    profilePictureRenderer.sprite = defaultPicture;
                    profilePictureRenderer.transform.localScale = defaultScale;
                }
                else
                {
                    profilePictureRenderer.sprite = value;

                    // The scale factors make the new sprite cover the starting sprite's world
                    // size. For example, a starting width of 1 and a new width of 2 give scale_x
                    // 0.5.
                    float scale_x = defaultPicture.bounds.size.x / value.bounds.size.x;
                    float scale_y = defaultPicture.bounds.size.y / value.bounds.size.y;

                    profilePictureRenderer.transform.localScale = new Vector3(defaultScale.x * scale_x, defaultScale.y * scale_y, defaultScale.z);
                }
            }
        }

        [SerializeField]
        private TextMesh lvlText;

        [SerializeField]
        private TextMesh expText;

        [SerializeField]
        private TextMesh silverText;

        [SerializeField]
        private TextMesh goldText;

        [SerializeField]
        private TextMesh nameText;

        [SerializeField]
        private SpriteRenderer profilePictureRenderer;
        /// <summary>
        /// Both are captured on the first ProfilePicture assignment, not in Init.
        /// </summary>
        private Vector3 defaultScale;
        private Sprite defaultPicture;

        [SerializeField]
        private ButtonView storeButton;

        [SerializeField]
        private ButtonView accountButton;

        [SerializeField]
        private ButtonView friendsButton;

        [SerializeField]
        private ButtonView dailyBonusButton;

        [SerializeField]
        private ButtonView statisticsButton;

        protected override void Init()
        {
            // base.Init binds the back button before the five menu buttons are wired.
            base.Init();
            storeButton.Initialization(onStorePressed);
            accountButton.Initialization(onAccountPressed);
            friendsButton.Initialization(onFriendsPressed);
            dailyBonusButton.Initialization(onDailyBonusPressed);
            statisticsButton.Initialization(onStatisticsPressed);
        }

        private void onStorePressed()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnStorePressed);
        }

        private void onAccountPressed()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnAccountPressed);
        }

        private void onFriendsPressed()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnFriendsPressed);
        }

        private void onDailyBonusPressed()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnDailyBonusPressed);
        }

        private void onStatisticsPressed()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnStatisticsPressed);
        }

        public void SetValues(
            int lvl, int exp, int silver, int gold, string name = "")
        {
            Lvl = lvl;
            Exp = exp;
            Silver = silver;
            Gold = gold;
            // Only an empty string leaves the shown name unchanged. Any other value, null
            // included, is written.
            if (name != string.Empty)
                Name = name;
        }

        public void SetValues(
            int lvl, int exp, int silver, int gold, string name, Sprite pic)
        {
            SetValues(lvl, exp, silver, gold, name);
            // The picture is applied after the text values, and passing null restores the starting
            // picture.
            ProfilePicture = pic;
        }
    }
}
