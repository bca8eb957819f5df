/*
 * Menu frame for sign-in actions. Init runs from the base class's Awake and binds four buttons to
 * private handlers. Each handler plays the menu button sound, then raises the matching public
 * event for a controller to handle. SwitchButton sets which of the login and logout buttons is
 * visible.
 */
using System;
using UnityEngine;

namespace Loto
{
    public class AuthorizationFrameView : FrameView
    {
        public event Action OnLoginPressed;
        public event Action OnLogoutPressed;
        public event Action OnJoinGroup1Pressed;
        public event Action OnJoinGroup2Pressed;

        [SerializeField]
        private ButtonViewUpDown loginButton;

        [SerializeField]
        private ButtonViewUpDown logoutButton;

        [SerializeField]
        private ButtonView joinGroup1Button;

        [SerializeField]
        private ButtonView joinGroup2Button;

        protected override void Init()
        {
            // Calling the base first keeps the back button wired, because FrameView.Init does that
            // binding.
            base.Init();

            loginButton.Initialization(callOnLoginPressed);
            logoutButton.Initialization(callOnLogoutPressed);

            joinGroup1Button.Initialization(callOnJoinGroup1Pressed);
            joinGroup2Button.Initialization(callOnJoinGroup2Pressed);
        }

        /// <summary>
        /// The sound is played before the event is raised, so it starts whatever the subscribers
        /// then do with the frame.
        /// </summary>
        private void callOnLoginPressed()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnLoginPressed);
        }

        private void callOnLogoutPressed()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnLogoutPressed);
        }

        private void callOnJoinGroup1Pressed()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnJoinGroup1Pressed);
        }

        private void callOnJoinGroup2Pressed()
        {
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.MenuButton);
            DelegateExtension.SafeInvoke(OnJoinGroup2Pressed);
        }

        public void SwitchButton(bool showLogout)
        {
            // Exactly one of the two buttons ends up active: true shows logout and hides login,
            // and false does the reverse.
            loginButton.gameObject.SetActive(!showLogout);
            logoutButton.gameObject.SetActive(showLogout);
        }
    }
}
