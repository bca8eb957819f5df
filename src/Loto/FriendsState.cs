/*
 * Fills the friends frame with the player's VK friends and passes invite clicks on through
 * OnInviteFriend. initFriends always clears the list. It refetches only when logged in to VK, and
 * it runs at construction and on each VK login or logout. The friends-received handler is
 * subscribed per request and removed when a result arrives. Dispose also removes it in case a
 * request is still pending.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using com.playGenesis.VkUnityPlugin;

namespace Loto {
    public class FriendsState : MenuState<FriendsFrameView> {
        public static string StateName { get { return "FriendsState"; } }
        public override string Name { get { return StateName; } }

        public event Action<VKUser> OnInviteFriend;

        public FriendsState(FriendsFrameView frame)
        {
            this.SpecialFrame = frame;

            // The frame is initialised before initFriends first clears or fills it.
            SpecialFrame.Initialization();

            frame.OnInviteFriend += Frame_OnInviteFriend;
            initFriends();
            Model.Authorization.VK.OnLoggedVK += Model_Authorization_VK_OnLoggedVK;
            Model.Authorization.VK.OnLoggedOutVK += Model_Authorization_VK_OnLoggedOutVK;

        }

        void Model_Authorization_VK_OnLoggedOutVK()
        {
            initFriends();
        }

        void Model_Authorization_VK_OnLoggedVK(string user_id)
        {
            initFriends();
        }

        public override void Dispose()
        {
            base.Dispose();
            SpecialFrame.OnInviteFriend -= Frame_OnInviteFriend;
            Model.Authorization.VK.OnLoggedVK -= Model_Authorization_VK_OnLoggedVK;
            Model.Authorization.VK.OnLoggedOutVK -= Model_Authorization_VK_OnLoggedOutVK;
            Model.Authorization.VK.OnGotVKFriends -= Model_Authorization_VK_OnGotVKFriends;
        }

        void Frame_OnInviteFriend(VKUser obj)
        {
            OnInviteFriend.SafeInvoke(obj);
        }

        void initFriends()
        {
            SpecialFrame.RemoveFriends();
            if (Model.Authorization.VK.IsLoggedIn)
            {
                // Subscribing here rather than in the constructor limits this handler to results
                // for a request this state made.
                Model.Authorization.VK.OnGotVKFriends += Model_Authorization_VK_OnGotVKFriends;
                Model.Authorization.VK.GetFriends(30);
            }
        }

        /// <summary>
        /// The body is empty, so base.OnEnter is not called and entering keeps whatever list was
        /// last loaded.
        /// </summary>
        public override void OnEnter(State oldState)
        {

        }

        void Model_Authorization_VK_OnGotVKFriends(List<VKUser> friends)
        {
            // Unsubscribes first, so later friend results are ignored until initFriends subscribes
            // again.
            Model.Authorization.VK.OnGotVKFriends -= Model_Authorization_VK_OnGotVKFriends;
            SpecialFrame.ShowFriends(friends);
        }
    }
}
