/*
 * Talks to the billing server for login, profile refresh, unbinding, daily bonus, leaderboard and
 * store receipts, and turns the replies into events. Every request goes through the SendCommand
 * chain. A typed request is serialized and posted as UTF-8 from a coroutine, and the reply text is
 * deserialized into the typed response before the private handler runs. Handlers treat any status
 * other than "OK" as an error and pass that status to the matching error path. Successful login
 * and info replies are saved to player prefs as LastResponse, which also drives the avatar cache
 * and the next login request.
 */
using System;
using UnityEngine;
using System.Text;
using Loto.Data;
using System.Collections;
using Loto.Utility;
using Loto.Protocols;

namespace Loto.Models
{
    public class BillingModel
    {
        public delegate void OnLoggedBillingDelegate(AuthenticationProtocol.Response user);
        public delegate void OnInfoUpdateDelegate(AuthenticationProtocol.Response user);
        public delegate void OnLoginBillingErrorDelegate(string error);
        public delegate void OnUnbindingSuccessfulDelegate(string result);
        public delegate void OnUnbindingFailureDelegate(string result);
        public delegate void OnDailyBonusSuccessDelegate(DailyBonusProtocol.Response result);
        public delegate void OnDailyBonusErrorDelegate(string result);
        public delegate void OnLeaderboardSuccessDelegate(LeaderboardProtocol.Response result);
        public delegate void OnLeaderboardErrorDelegate(string result);

        /// <summary>
        /// avatarTexture and avatar cache the last downloaded picture; lastLoadedAvatar holds the
        /// avatar string that texture came from, so a change in LastResponse.avatar marks the cache
        /// stale.
        /// </summary>
        private Texture2D avatarTexture;
        private Sprite avatar;
        private string lastLoadedAvatar = string.Empty;
        /// <summary>
        /// Persisted under the "authentication.response" key with an empty response as default, so
        /// LastResponse survives restarts while IsLoggedIn does not.
        /// </summary>
        private PlayerPrefsClass<AuthenticationProtocol.Response> lastResponse
            = new PlayerPrefsClass<AuthenticationProtocol.Response>("authentication.response", new AuthenticationProtocol.Response());
        private Encoding encoding = new UTF8Encoding();

        public event OnLoggedBillingDelegate OnLoggedBilling;
        public event OnInfoUpdateDelegate OnInfoUpdate;
        public event OnLoginBillingErrorDelegate OnLoginBillingError;
        public event OnUnbindingSuccessfulDelegate OnUnbindingSuccessful;
        public event OnUnbindingFailureDelegate OnUnbindingFailure;
        public event OnDailyBonusSuccessDelegate OnDailyBonusSuccess;
        public event OnDailyBonusErrorDelegate OnDailyBonusError;
        public event OnLeaderboardSuccessDelegate OnLeaderboardSuccess;
        public event OnLeaderboardErrorDelegate OnLeaderboardError;

        public event Action<Sprite> OnGotAvatar;

        /// <summary>
        /// IsLoggedIn starts false each session even when a saved response from an earlier run
        /// exists; only a successful authentication reply sets it.
        /// </summary>
        public BillingModel()
        {
            IsLoggedIn = false;
        }

        /// <summary>
        /// Re-authenticates with the saved username and avatar from LastResponse; see
        /// GetFilledRequest.
        /// </summary>
        public void LoginBilling()
        {
            SendCommand<AuthenticationProtocol.Request, AuthenticationProtocol.Response>(
                GetFilledRequest(),
                OnResponseAuthentication,
                OnResponseAuthenticationError);
        }

        public void LoginBilling(AuthenticationProtocol.Request request)
        {
            SendCommand<AuthenticationProtocol.Request, AuthenticationProtocol.Response>(
                request,
                OnResponseAuthentication,
                OnResponseAuthenticationError);
        }

        public bool IsLoggedIn { get; private set; }

        /// <summary>
        /// The reply has the same shape as a login reply and replaces LastResponse, but its errors
        /// are reported through OnLoginBillingError.
        /// </summary>
        public void GetInfo()
        {
            var request = new GetInfoProtocol.Request();

            SendCommand<GetInfoProtocol.Request, AuthenticationProtocol.Response>(
                request,
                OnResponseUpdateInfo,
                OnResponseAuthenticationError);
        }

        /// <summary>
        /// Uses the string-callback overload, so the reply text is passed on raw rather than
        /// deserialized; on success the model logs in again with an empty request.
        /// </summary>
        public void Unbind()
        {
            var request = new UnbindProtocol.Request();

            SendCommand(
                request,
                OnResponseUnbindSuccess,
                OnResponseUnbindError);
        }

        /// <summary>
        /// On an "OK" reply the profile is refreshed with GetInfo before OnDailyBonusSuccess is
        /// raised.
        /// </summary>
        public void GetDailyBonus()
        {
            var request = new DailyBonusProtocol.Request();

            SendCommand<DailyBonusProtocol.Request, DailyBonusProtocol.Response>(
                request,
                onDailyBonusSuccess,
                onDailyBonusError
            );
        }

        /// <summary>
        /// Posted to the "lb" path instead of "billing", giving "{address}:{port}/lb/loto/".
        /// </summary>
        public void GetLeaderboard()
        {
            var request = new LeaderboardProtocol.Request();

            SendCommand<LeaderboardProtocol.Request, LeaderboardProtocol.Response>(
                request,
                onLeaderboardSuccess,
                onLeaderboardError,
                "lb"
            );
        }

        /// <summary>
        /// True when the stored avatar string differs from the one the cached texture came from, or
        /// when no sprite has been built yet.
        /// </summary>
        public bool AvatarNeedsUpdate()
        {
            return lastLoadedAvatar != LastResponse.avatar
                || avatar == null;
        }

        /// <summary>
        /// Returns the cached sprite at once, which may be stale or null while a download is under
        /// way; the fresh sprite arrives later through callback and OnGotAvatar. When nothing is
        /// stale, callback runs synchronously with the cached sprite and OnGotAvatar is not raised.
        /// </summary>
        public Sprite GetAvatar(Action<Sprite> callback = null)
        {
            if (lastLoadedAvatar != LastResponse.avatar || avatar == null)
            {
                // Covers both stale cases: if only the sprite is missing, GetAvatarTexture answers
                // synchronously from the cached texture, so the sprite is built within this same
                // call.
                GetAvatarTexture((texture) =>
                {
                    // An empty avatar string yields a null texture; the callback gets null and the
                    // old sprite is kept.
                    if (texture == null)
                    {
                        callback.SafeInvoke(null);
                        return;
                    }

                    // Uses the whole texture as the sprite rect, with a centered pivot.
                    avatar = Sprite.Create(
                        texture,
                        new Rect(0, 0, texture.width, texture.height),
                        new Vector2(0.5f, 0.5f));

                    callback.SafeInvoke(avatar);
                    OnGotAvatar.SafeInvoke(avatar);
                }
                );
            }
            else if (callback != null)
                callback(avatar);

            return avatar;
        }

        /// <summary>
        /// An empty avatar string means no picture: callback gets null and nothing loads. A changed
        /// string starts a coroutine download and returns the old cached texture right away; an
        /// unchanged string answers synchronously from the cache.
        /// </summary>
        public Texture2D GetAvatarTexture(Action<Texture2D> callback = null)
        {
            if (LastResponse.avatar == string.Empty)
            {
                if (callback != null)
                    callback(null);

                return null;
            }

            if (lastLoadedAvatar != LastResponse.avatar)
            {
                CoroutineRunner.RunCoroutine(Coroutines.LoadTexture(
                    LastResponse.avatar,
                    (Texture2D texture) =>
                    {
                        // Records the avatar string as read when the download finishes, which is
                        // what AvatarNeedsUpdate and GetAvatar compare against.
                        lastLoadedAvatar = LastResponse.avatar;
                        avatarTexture = texture;
                        callback.SafeInvoke(texture);
                    }
                ));
            }
            else if (callback != null)
                callback(avatarTexture);

            return avatarTexture;
        }

        /// <summary>
        /// Derived only from whether the saved response carries a non-empty avatar string.
        /// </summary>
        public bool LoggedInVK { get { return LastResponse.avatar != string.Empty; } }

        public AuthenticationProtocol.Response LastResponse
        {
            get { return lastResponse.Value; }
            // Each assignment also saves to player prefs, so login and info replies are persisted
            // immediately.
            private set
            {
                lastResponse.Value = value;
                lastResponse.Save();
            }
        }

        /// <summary>
        /// Reuses the saved username and avatar; the second and third arguments are sent as 0 and
        /// an empty string.
        /// </summary>
        private AuthenticationProtocol.Request GetFilledRequest()
        {
            return new AuthenticationProtocol.Request(
                LastResponse.username,
                0,
                string.Empty,
                LastResponse.avatar);
        }

        /// <summary>
        /// OnDailyBonusSuccess is raised before the GetInfo reply arrives, so LastResponse may
        /// still hold the values from before the bonus when listeners run.
        /// </summary>
        private void onDailyBonusSuccess(DailyBonusProtocol.Response response)
        {
            if (response.status != "OK")
            {
                Debug.Log("AuthenticationModel.Response - status: " + response.status);
                onDailyBonusError(response.status);
                return;
            }

            GetInfo();
            if (OnDailyBonusSuccess != null)
                OnDailyBonusSuccess(response);
        }

        private void onDailyBonusError(string error)
        {
            if (OnDailyBonusError != null)
                OnDailyBonusError(error);
        }

        private void onLeaderboardSuccess(LeaderboardProtocol.Response response)
        {
            if (response.status != "OK")
            {
                Debug.Log("AuthenticationModel.Response - status: " + response.status);
                onLeaderboardError(response.status);
                return;
            }

            if (OnLeaderboardSuccess != null)
                OnLeaderboardSuccess(response);
        }

        private void onLeaderboardError(string error)
        {
            if (OnLeaderboardError != null)
                OnLeaderboardError(error);
        }

        /// <summary>
        /// LastResponse is stored before the ad setting and OnLoggedBilling, so listeners reading
        /// LastResponse see the new reply. Ads are disabled when ad_enable is false.
        /// </summary>
        private void OnResponseAuthentication(AuthenticationProtocol.Response response)
        {
            if (response.status != "OK")
            {
                Debug.Log("AuthenticationModel.Response - status: " + response.status);
                OnResponseAuthenticationError(response.status);
                return;
            }

            IsLoggedIn = true;
            LastResponse = response;
            AdController.UpdateAdsDisabled(!LastResponse.ad_enable);
            if (OnLoggedBilling != null)
                OnLoggedBilling(response);
        }

        private void OnResponseAuthenticationError(string error)
        {
            if (OnLoginBillingError != null)
                OnLoginBillingError(error);
        }

        /// <summary>
        /// Same as OnResponseAuthentication except that IsLoggedIn is left unchanged.
        /// </summary>
        private void OnResponseUpdateInfo(AuthenticationProtocol.Response response)
        {
            if (response.status != "OK")
            {
                Debug.Log("AuthenticationModel.Response - status: " + response.status);
                OnResponseAuthenticationError(response.status);
                return;
            }

            LastResponse = response;
            AdController.UpdateAdsDisabled(!LastResponse.ad_enable);
            if (OnInfoUpdate != null)
                OnInfoUpdate(response);
        }

        /// <summary>
        /// After notifying listeners, logs in again with an empty username and avatar, so the next
        /// successful reply replaces LastResponse.
        /// </summary>
        private void OnResponseUnbindSuccess(string result)
        {
            Debug.Log("Unbinding: " + result);
            if (OnUnbindingSuccessful != null)
                OnUnbindingSuccessful(result);
            LoginBilling(new AuthenticationProtocol.Request(string.Empty, 0, string.Empty, string.Empty));
        }

        private void OnResponseUnbindError(string error)
        {
            Debug.Log("Unbinding: " + error);
            if (OnUnbindingFailure != null)
                OnUnbindingFailure(error);
        }

        #region Sending command

        /// <summary>
        /// Lowest level of the chain: queues the post on CoroutineRunner and returns immediately;
        /// callbacks fire later from the coroutine.
        /// </summary>
        public void SendCommand(
            string request,
            Action<string> successCallback = null,
            Action<string> errorCallback = null,
            string address = "billing")
        {
            CoroutineRunner.RunCoroutine(
                sendCommandCoroutine(request, successCallback, errorCallback, address)
            );
        }

        private IEnumerator sendCommandCoroutine(
            string data,
            Action<string> successCallback = null,
            Action<string> errorCallback = null,
            string address = "billing")
        {
            Debug.Log("cmd jsonString: " + data);

            // Sends to "{BillingAddress}:{BillingPort}/{address}/loto/", which with the default
            // address is ".../billing/loto/". Giving WWW a body makes this a POST.
            WWW wwwRequest = new WWW(
                string.Format("{0}:{1}/{2}/loto/",
                IPSettings.BillingAddress,
                IPSettings.BillingPort,
                address),
                encoding.GetBytes(data));

            // Suspends the coroutine until the request finishes.
            yield return wwwRequest;

            // A null error is the only success test; the reply body is handed over as text without
            // checking its content.
            if (wwwRequest.error == null)
            {
                Debug.Log("cmd request complete: " + wwwRequest.text);

                successCallback.SafeInvoke(wwwRequest.text);
            }
            else
            {
                Debug.Log("cmd request error: " + wwwRequest.error);

                errorCallback.SafeInvoke(wwwRequest.error);
            }
        }

        /// <summary>
        /// Serializes the request and forwards it to the string overload; the reply stays raw text.
        /// </summary>
        public void SendCommand<Request>(
            Request request,
            Action<string> successCallback = null,
            Action<string> errorCallback = null,
            string address = "billing")
            where Request : SerializableBase<Request>
        {
            SendCommand(request.Serialize(), successCallback, errorCallback, address);
        }

        /// <summary>
        /// Wraps successCallback so the reply text is deserialized into Response first;
        /// successCallback is called directly here, so it must be non-null.
        /// </summary>
        public void SendCommand<Request, Response>(
            Request request,
            Action<Response> successCallback,
            Action<string> errorCallback = null,
            string address = "billing")
            where Request : SerializableBase<Request>
            where Response : SerializableBase<Response>
        {
            SendCommand<Request>(request,
                (result) => successCallback(SerializableBase<Response>.Deserialize(result)),
                errorCallback,
                address);
        }

        /// <summary>
        /// The receipt string is parsed into its store name and payload, which are posted to
        /// "store/receipt".
        /// </summary>
        public void SendReceipt(string receipt)
        {
            var iap = StoreReceiptProtocol.IAP.Deserialize(receipt);
            var request = new StoreReceiptProtocol.Request(
                iap.Store,
                iap.Payload);

            SendCommand<StoreReceiptProtocol.Request, StoreReceiptProtocol.Response>(
                request,
                onResponseReceipt,
                onErrorReceipt,
                "store/receipt");
        }

        /// <summary>
        /// A non-"OK" status is only logged and raises no event. On success ads are disabled and
        /// the profile is refreshed.
        /// </summary>
        private void onResponseReceipt(StoreReceiptProtocol.Response response)
        {
            if (response.status != "OK")
            {
                Debug.LogFormat("OnResponseReceipt - status: {0}", response.status);
                return;
            }

            AdController.UpdateAdsDisabled(true);
            GetInfo();
        }

        /// <summary>
        /// Receipt transport errors are only logged.
        /// </summary>
        private void onErrorReceipt(string error)
        {
            Debug.LogFormat("request error: {0}", error);
        }

        #endregion
    }
}
