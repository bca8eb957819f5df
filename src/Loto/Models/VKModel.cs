/*
 * Wraps the VK plugin for login, logout, user info, friend lists, invites and group joining,
 * reporting each outcome through its own event. Requests are built as API method URLs and issued
 * through VkApi.VkApiInstance.Call; the response callbacks parse the JSON with MiniJSON and raise
 * the matching success or error event. The logged-in flag is stored in PlayerPrefs so it outlives
 * the session; login and user-info success set it and logout clears it.
 */
using Loto.Utility;
using System.Collections.Generic;
using System.Linq;
using com.playGenesis.VkUnityPlugin;
using com.playGenesis.VkUnityPlugin.MiniJSON;
using System;

namespace Loto.Models
{
	public class VKModel
	{
		public delegate void OnLoggedOutVKDelegate();
		public event OnLoggedOutVKDelegate OnLoggedOutVK;

		public delegate void OnLoggedVKDelegate(string user_id);
		public event OnLoggedVKDelegate OnLoggedVK;

		public delegate void OnGotVKUserInfoDelegate(com.playGenesis.VkUnityPlugin.VKUser user);
		public event OnGotVKUserInfoDelegate OnGotVKUserInfo;

		public delegate void OnLoginVKErrorDelegate(System.Exception error);
		public event OnLoginVKErrorDelegate OnLoginVKError;

		public delegate void OnGetVKUserErrorDelegate(com.playGenesis.VkUnityPlugin.Error error);
		public event OnGetVKUserErrorDelegate OnGetVKUserError;

		public delegate void OnGotVKFriendsDelegate(List<com.playGenesis.VkUnityPlugin.VKUser> friends);
		public event OnGotVKFriendsDelegate OnGotVKFriends;

		public delegate void OnGetVKFriendsErrorDelegate(com.playGenesis.VkUnityPlugin.Error error);
		public event OnGetVKFriendsErrorDelegate OnGetVKFriendsError;

		public delegate void OnInviteVKFriendDelegate(com.playGenesis.VkUnityPlugin.VKRequest request);
		public event OnInviteVKFriendDelegate OnInviteVKFriend;

		public delegate void OnInviteVKFriendErrorDelegate(com.playGenesis.VkUnityPlugin.Error error);
		public event OnInviteVKFriendErrorDelegate OnInviteVKFriendError;

		public delegate void OnJoinVKGroupDelegate();
		public event OnJoinVKGroupDelegate OnJoinVKGroup;

		public delegate void OnJoinVKGroupErrorDelegate(com.playGenesis.VkUnityPlugin.Error error);
		public event OnJoinVKGroupErrorDelegate OnJoinVKGroupError;

		/// <summary>
		/// Backed by PlayerPrefs under a fixed key, default false.
		/// </summary>
		private PlayerPrefsBool isLoggedIn;
		public bool IsLoggedIn
		{
			get
			{
				return this.isLoggedIn.Value;
			}
			private set
			{
				this.isLoggedIn.Value = value;
			}
		}

		public VKModel()
		{
			this.isLoggedIn = new PlayerPrefsBool("authentication.isLogin", false);
		}

		public void Login()
		{
			// Removing before adding keeps the handler attached once even when Login is called
			// repeatedly.
			VkApi.VkApiInstance.LoggedIn -= this.onLoggedIn;
			VkApi.VkApiInstance.LoggedIn += this.onLoggedIn;
			VkApi.VkApiInstance.Login();
		}

		public void Logout()
		{
			VkApi.VkApiInstance.LoggedOut -= this.onLoggedOut;
			VkApi.VkApiInstance.LoggedOut += this.onLoggedOut;
			VkApi.VkApiInstance.Logout();
		}

		public void GetUserInfo()
		{
			// Goes ahead if either the plugin or the stored flag says logged in; otherwise reports
			// a locally built error without calling the API.
			if (!VkApi.VkApiInstance.IsUserLoggedIn && !IsLoggedIn)
			{
				if (OnGetVKUserError != null)
				{
					OnGetVKUserError(new Error() { error_code = "5", error_msg = "Not logged in" });
				}
				return;
			}
			// Asks for the current token's user with the photo_200 field.
			VKRequest r = new VKRequest()
			{
				url = "users.get?user_ids=" + VkApi.CurrentToken.user_id + "&fields=photo_200",
				CallBackFunction = this.OnGotUserInfo
			};

			VkApi.VkApiInstance.Call(r);
		}

		public void JoinVkGroup(string group)
		{
			// The group value is placed in the URL as given; HandleVkJoinGroup reports the
			// outcome.
			string url = string.Format("groups.join?group_id={0}", group);

			VKRequest r = new VKRequest()
			{
				url = url,
				CallBackFunction = HandleVkJoinGroup
			};

			VkApi.VkApiInstance.Call(r);
		}

		private void HandleVkJoinGroup(VKRequest r)
		{
			if (r.error != null)
			{
				if (OnJoinVKGroupError != null)
					OnJoinVKGroupError(r.error);
				return;
			}

			if (OnJoinVKGroup != null)
				OnJoinVKGroup();
		}

		private void onLoggedIn()
		{
			// Unsubscribes so the handler fires once per Login call; a failure here is reported
			// through OnLoginVKError, yet the login still counts as successful below.
			try
			{
				VkApi.VkApiInstance.LoggedIn -= this.onLoggedIn;
			}
			catch (System.Exception error)
			{
				Debug.Log(error.Message);
				if (OnLoginVKError != null)
				{
					OnLoginVKError(error);
				}
			}
			this.IsLoggedIn = true;
			if (OnLoggedVK != null)
			{
				OnLoggedVK(VkApi.CurrentToken.user_id);
			}
		}

		private void onLoggedOut()
		{
			// Unsubscribes so the handler fires once per Logout call; a failure here is only
			// logged.
			try
			{
				VkApi.VkApiInstance.LoggedOut -= this.onLoggedOut;
			}
			catch (System.Exception err)
			{
				Debug.Log(err.Message);
			}
			this.IsLoggedIn = false;

			if (this.OnLoggedOutVK != null)
			{
				this.OnLoggedOutVK();
			}
		}

		void OnGotUserInfo(VKRequest r)
		{
			if (r.error != null)
			{
				Debug.Log(r.error.error_msg);
				if (OnGetVKUserError != null)
				{
					OnGetVKUserError(r.error);
				}
				return;
			}
			Dictionary<string, object> dict = Json.Deserialize(r.response) as Dictionary<string, object>;
			// Here the response key holds a list of users; only the first is used, the one
			// GetUserInfo asked for.
			List<object> players = (List<object>)dict["response"];
			VKUser user = VKUser.Deserialize(players[0]);

			// A successful user lookup also marks the model logged in.
			this.IsLoggedIn = true;

			if (OnGotVKUserInfo != null)
			{
				OnGotVKUserInfo(user);
			}

		}

		public void GetFriends(int num)
		{
			// Any exception while building or issuing the request is reported through
			// OnGetVKFriendsError with a locally built message.
			try
			{
				VKRequest r = new VKRequest()
				{
					url = string.Format("apps.getFriendsList?user_id={0}&extended=1&type=invite&count={1}&fields=photo_50", VkApi.CurrentToken.user_id, num.ToString()),
					CallBackFunction = this.OnGetFriends
				};
				VkApi.VkApiInstance.Call(r);
			}
			catch
			{
				Debug.Log("GetFriends doesn't work");
				if (OnGetVKFriendsError != null)
				{
					OnGetVKFriendsError(new Error() { error_msg = "GetFriends doesn't work" });
				}
			}
		}

		void OnGetFriends(VKRequest r)
		{
			if (r.error != null)
			{
				if (OnGetVKFriendsError != null)
				{
					OnGetVKFriendsError(r.error);
				}
				Debug.Log(r.error.error_msg);
				return;
			}

			Dictionary<string, object> dict = Json.Deserialize(r.response) as Dictionary<string, object>;

			// Here the response is an object whose items list holds the users, unlike users.get
			// where response is the list itself.
			Dictionary<string, object> response = (Dictionary<string, object>)dict["response"];
			List<VKUser> friends = ((List<object>)response["items"]).Select(VKUser.Deserialize).ToList();
			if (OnGotVKFriends != null)
			{
				OnGotVKFriends(friends);
			}
		}
		
		/// <summary>
		/// Sends request of invitation to the specified user
		/// </summary>
		public void Invite(com.playGenesis.VkUnityPlugin.VKUser user, string invitationText)
		{
			// A null user sends nothing and raises no event.
			if (user != null)
			{
				// The invitation text is percent-escaped so spaces and ampersands in it cannot
				// break the query.
				string url = string.Format("apps.sendRequest?user_id={0}&text={1}&type=invite",
							   user.id, System.Uri.EscapeDataString(invitationText));
				Debug.Log(url);
				VKRequest subrequest = new VKRequest()
				{
					url = url,
					CallBackFunction = this.OnAppSendRequest
				};
				VkApi.VkApiInstance.Call(subrequest);
			}
		}

		/// <summary>
		/// Extracts the user identifier from URL.
		/// </summary>
		/// <returns>ID of the user</returns>
		public string ExtractUserIdFromUrl(string url)
		{
			// For "a?user_id=42&x=1" the tag starts at 2, the value at 10 and the '&' at 12,
			// giving length 2 and "42"; with no '&' after the tag the rest of the url is taken,
			// and with no tag the result is empty.
			string userIdTag = "user_id=";
			int userIdTagPos = url.IndexOf(userIdTag);
			if (userIdTagPos < 0)
				return string.Empty;
			int userIdEnd = url.IndexOf('&', userIdTagPos);
			return url.Substring(userIdTagPos + userIdTag.Length, (userIdEnd < 0 ? url.Length : userIdEnd) - userIdTagPos - userIdTag.Length);
		}

		/// <summary>
		/// A callback function for apps.sendRequest method
		/// </summary>
		void OnAppSendRequest(VKRequest r)
		{
			if (r.error != null)
			{
				Debug.Log("Invite error");
				Debug.LogFormat("{0}: {1}", r.error.error_code, r.error.error_msg);

				if (OnInviteVKFriendError != null)
				{
					OnInviteVKFriendError(r.error);
				}
				return;
			}

			// On success the raw response is logged and the request itself is handed to listeners.
			Debug.Log(r.response);

			if (OnInviteVKFriend != null)
			{
				OnInviteVKFriend(r);
			}
		}
	}
}
