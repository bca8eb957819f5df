/*
 * Drives the authorization menu by wiring the frame's join-group, login and logout buttons to the
 * VK wrapper in Model.Authorization and reacting to its logged-in, logged-out, user-info and
 * group-join events. The loggingIn and loggingOut flags record that this screen started the
 * action. Sounds, notifications and the billing unbind therefore happen only for a login or logout
 * begun here, not for VK events raised by other code. A login is confirmed by a follow-up
 * user-info request, and whichever result handler runs detaches both. Dispose removes the
 * constructor's subscriptions and any pending group-join handler.
 */
using Loto.Authorization;
using Loto.Models;
using Loto.States;
using Loto.Utility;
using UnityEngine;

namespace Loto
{
    public class AuthorizationState : MenuState<AuthorizationFrameView>
    {
        public static string StateName
        {
            get { return "AuthorizationState"; }
        }
        public override string Name
        {
            get { return StateName; }
        }

        /// <summary>
        /// Identifiers handed to JoinVkGroup by the two join-group buttons.
        /// </summary>
        public const string Group1 = "VK_GROUP_ID_1";
        public const string Group2 = "VK_GROUP_ID_2";

        /// <summary>
        /// Set by the logout button and cleared by the logged-out handler, so only a logout started
        /// from this screen plays the success sound and unbinds billing.
        /// </summary>
        bool loggingOut;
        /// <summary>
        /// Set by the login button and kept true through the user-info request; cleared by
        /// whichever of OnGotVKUserInfo or OnGetVKUserError runs first.
        /// </summary>
        bool loggingIn;

        public AuthorizationState(AuthorizationFrameView frame)
        {
            SpecialFrame = frame;
            // The initial button state is read from Billing.LoggedInVK, while OnEnter and the VK
            // handlers later read VK.IsLoggedIn.
            SpecialFrame.SwitchButton(Model.Authorization.Billing.LoggedInVK);
            SpecialFrame.OnJoinGroup1Pressed += AuthorizationFrame_OnJoinGroup1Pressed;
            SpecialFrame.OnJoinGroup2Pressed += AuthorizationFrame_OnJoinGroup2Pressed;
            SpecialFrame.OnLoginPressed += AuthorizationFrame_OnLoginPressed;
            SpecialFrame.OnLogoutPressed += AuthorizationFrame_OnLogoutPressed;
            Model.Authorization.VK.OnLoggedVK += Model_Authorization_VK_OnLoggedVK;
            Model.Authorization.VK.OnLoggedOutVK += Model_Authorization_VK_OnLoggedOutVK;
        }

        public override void Dispose()
        {
            base.Dispose();
            SpecialFrame.OnJoinGroup1Pressed -= AuthorizationFrame_OnJoinGroup1Pressed;
            SpecialFrame.OnJoinGroup2Pressed -= AuthorizationFrame_OnJoinGroup2Pressed;
            SpecialFrame.OnLoginPressed -= AuthorizationFrame_OnLoginPressed;
            SpecialFrame.OnLogoutPressed -= AuthorizationFrame_OnLogoutPressed;
            Model.Authorization.VK.OnLoggedVK -= Model_Authorization_VK_OnLoggedVK;
            Model.Authorization.VK.OnLoggedOutVK -= Model_Authorization_VK_OnLoggedOutVK;
            // The group-join handler is attached only while a join request is pending; removing a
            // handler that is not attached has no effect in C#, so this is harmless when nothing
            // is pending.
            Model.Authorization.VK.OnJoinVKGroup -= Model_Authorization_VK_OnJoinVKGroup;
        }
        
        private void Model_Authorization_VK_OnLoggedOutVK()
        {
            // The button is refreshed on every logout, whoever started it.
            SpecialFrame.SwitchButton(Model.Authorization.VK.IsLoggedIn);
            
            if (loggingOut)
            {
                loggingOut = false;
                SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.Success);
                Model.Authorization.Billing.Unbind();
            }
        }

        public override void OnEnter(State oldState)
        {
            base.OnEnter(oldState);
            // Re-syncs the login/logout button on every entry, since the login status can change
            // while another state is active.
            SpecialFrame.SwitchButton(Model.Authorization.VK.IsLoggedIn);
        }

        private void Model_Authorization_VK_OnLoggedVK(string user_id)
        {
            SpecialFrame.SwitchButton(Model.Authorization.VK.IsLoggedIn);
            
            // The handlers are attached before GetUserInfo is called so its result is not missed;
            // they stay attached only until one of them runs.
            if (loggingIn)
            {
                
                Model.Authorization.VK.OnGetVKUserError += OnGetVKUserError;
                Model.Authorization.VK.OnGotVKUserInfo += OnGotVKUserInfo;
                Model.Authorization.VK.GetUserInfo();
            }
        }

        private void OnGotVKUserInfo(com.playGenesis.VkUnityPlugin.VKUser user)
        {
            // Both handlers are detached so one request produces one reaction; the next login
            // re-attaches them.
            Model.Authorization.VK.OnGetVKUserError -= OnGetVKUserError;
            Model.Authorization.VK.OnGotVKUserInfo -= OnGotVKUserInfo;
            
            if (loggingIn)
            {
                loggingIn = false;
                SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.Success);
                ShowNotification(TextManager.GetString("*Success! Now your game progress is safe!"),
                    NotificationType.Ok);
            }
        }

        private void OnGetVKUserError(com.playGenesis.VkUnityPlugin.Error error)
        {
            Model.Authorization.VK.OnGetVKUserError -= OnGetVKUserError;
            Model.Authorization.VK.OnGotVKUserInfo -= OnGotVKUserInfo;
            
            // When loggingIn is false the error is dropped silently, with no log, sound or
            // notification.
            if (loggingIn)
            {
                Debug.LogFormat("VK get user error: {0}", error.error_msg);
                loggingIn = false;
                SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.Fail);
                ShowNotification(TextManager.GetString("*Oops, Something went wrong! Please try again later"),
                    NotificationType.Ok);
            }
        }
        
        private void AuthorizationFrame_OnLogoutPressed()
        {
            loggingOut = true;
            Model.Authorization.VK.Logout();
        }

        private void AuthorizationFrame_OnLoginPressed()
        {
            loggingIn = true;
            Model.Authorization.VK.Login();
        }
        
        private void AuthorizationFrame_OnJoinGroup2Pressed()
        {
            // Removing before adding keeps at most one subscription, so repeated presses before
            // the join completes do not stack handlers and play the sound several times.
            Model.Authorization.VK.OnJoinVKGroup -= Model_Authorization_VK_OnJoinVKGroup;
            Model.Authorization.VK.OnJoinVKGroup += Model_Authorization_VK_OnJoinVKGroup;
            Model.Authorization.VK.JoinVkGroup(Group2);
        }

        private void Model_Authorization_VK_OnJoinVKGroup()
        {
            
            // One-shot: the handler detaches itself on the first join notification.
            Model.Authorization.VK.OnJoinVKGroup -= Model_Authorization_VK_OnJoinVKGroup;
            SoundManager<MenuSoundPackage>.PlaySound(SoundManager<MenuSoundPackage>.Sounds.Success);
        }

        private void AuthorizationFrame_OnJoinGroup1Pressed()
        {
            Model.Authorization.VK.OnJoinVKGroup -= Model_Authorization_VK_OnJoinVKGroup;
            Model.Authorization.VK.OnJoinVKGroup += Model_Authorization_VK_OnJoinVKGroup;
            Model.Authorization.VK.JoinVkGroup(Group1);
            
        }
    }
}
