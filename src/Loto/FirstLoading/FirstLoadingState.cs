/*
 * Handles startup login, starting a billing login from the constructor with a three-second
 * timeout. A billing error or timeout goes straight to the menu. A billing success goes to the
 * menu if VK is already logged in; otherwise it requests VK user info. Getting that info goes to
 * the menu, while an error shows the login buttons so LoginGuest or LoginVkontakte can be chosen.
 * Every handler removes both the success and error subscriptions of its pair, so only one outcome
 * of a request is acted on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Loto.Models;
using Loto.Protocols;
using UnityEngine;

namespace Loto.FirstLoading
{
    public class FirstLoadingState : State
    {
        public event Action OnGoToMenu;
        public event Action<bool> OnShowButtons;
        
        private int isLogin = 0;
        
        /// <summary>
        /// Seconds to wait for a billing reply.
        /// </summary>
        private int timeout = 3;

        /// <summary>
        /// Set by either billing handler so timeoutCheck does not raise OnGoToMenu a second time.
        /// </summary>
        private bool gotAnswerBeforeTimeout = false;

        public FirstLoadingState()
        {
            TextManager.TranslateAllFoundTexts();
            TryGetBillingAuthentication();
        }

        void TryGetBillingAuthentication()
        {
            // Started before LoginBilling so the timeout counts even if the reply comes at once.
            Utility.CoroutineRunner.RunCoroutine(timeoutCheck());

            Model.Authorization.Billing.OnLoginBillingError += OnLoginBillingError;
            Model.Authorization.Billing.OnLoggedBilling += OnLoggedBilling;

            Model.Authorization.Billing.LoginBilling();
        }

        void OnLoginBillingError(string error)
        {
            Model.Authorization.Billing.OnLoginBillingError -= OnLoginBillingError;
            Model.Authorization.Billing.OnLoggedBilling -= OnLoggedBilling;
            
            gotAnswerBeforeTimeout = true;
            
            OnGoToMenu.SafeInvoke();
        }

        void OnLoggedBilling(AuthenticationProtocol.Response user)
        {
            gotAnswerBeforeTimeout = true;

            Model.Authorization.Billing.OnLoginBillingError -= OnLoginBillingError;
            Model.Authorization.Billing.OnLoggedBilling -= OnLoggedBilling;
            
            // An existing VK session skips the user-info request.
            if (Model.Authorization.Billing.LoggedInVK)
            {
                OnGoToMenu.SafeInvoke();
            }
            else
            {
                Model.Authorization.VK.OnGetVKUserError += OnGetVKUserError;
                Model.Authorization.VK.OnGotVKUserInfo += OnGotVKUserInfo;

                Model.Authorization.VK.GetUserInfo();
            }
            
        }

        void OnGotVKUserInfo(com.playGenesis.VkUnityPlugin.VKUser user)
        {
            Debug.LogFormat("Got VK user info: {0}", user.nickname);

            // Hides buttons that an earlier VK error may have shown.
            OnShowButtons.SafeInvoke(false);
            
            Model.Authorization.VK.OnGetVKUserError -= OnGetVKUserError;
            Model.Authorization.VK.OnGotVKUserInfo -= OnGotVKUserInfo;
            
            OnGoToMenu.SafeInvoke();
        }

        void OnGetVKUserError(com.playGenesis.VkUnityPlugin.Error error)
        {
            Debug.LogFormat("Error while getting VK user info: {0}", error.error_msg);
            
            Model.Authorization.VK.OnGetVKUserError -= OnGetVKUserError;
            Model.Authorization.VK.OnGotVKUserInfo -= OnGotVKUserInfo;
            
            // Unlike billing failures, this stays in the state and lets the player choose how to
            // log in.
            OnShowButtons.SafeInvoke(true);
            Debug.Log("ERROR, SHOW BUTTONS");
        }
        
        IEnumerator timeoutCheck()
        {
            Debug.Log("Countdown to timeout");
            yield return new WaitForSeconds(timeout);
            // After a timeout the billing handlers are removed, so a late reply is ignored.
            if (!gotAnswerBeforeTimeout)
            {
                Debug.Log("Timeout");
                Model.Authorization.Billing.OnLoginBillingError -= OnLoginBillingError;
                Model.Authorization.Billing.OnLoggedBilling -= OnLoggedBilling;
                OnGoToMenu.SafeInvoke();
            }
        }

        public static string StateName { get { return "FirstLoadingState"; } }

        public override string Name { get { return StateName; } }


        public void LoginGuest()
        {
            OnShowButtons.SafeInvoke(false);
            OnGoToMenu.SafeInvoke();
        }

        public void LoginVkontakte()
        {
            // Handlers are added before Login so an immediate reply is still caught.
            Model.Authorization.VK.OnLoggedVK += OnLoggedVK;
            Model.Authorization.VK.OnLoginVKError += OnLoginVKError;
            
            Model.Authorization.VK.Login();
        }

        void OnLoginVKError(Exception error)
        {
            Debug.LogFormat("Error while logging into VK: {0}", error.Message);
            
            Model.Authorization.VK.OnLoggedVK -= OnLoggedVK;
            Model.Authorization.VK.OnLoginVKError -= OnLoginVKError;
            
            OnShowButtons.SafeInvoke(true);
        }

        void OnLoggedVK(string user_id)
        {
            Debug.Log("Logged in VK, getting user info");
            
            Model.Authorization.VK.OnLoggedVK -= OnLoggedVK;
            Model.Authorization.VK.OnLoginVKError -= OnLoginVKError;
            
            // A fresh VK login reuses the user-info path taken after billing success.
            Model.Authorization.VK.OnGetVKUserError += OnGetVKUserError;
            Model.Authorization.VK.OnGotVKUserInfo += OnGotVKUserInfo;

            Model.Authorization.VK.GetUserInfo();
        }
    }
}
