/*
 * Exposes a native Android interstitial SDK, reached through AndroidJavaObject calls, as an
 * IMediatorAd. The constructor creates the Java object and initializes the networks. The object is
 * held in a static field, so the most recently constructed one is used by every instance and by
 * the static getElapsedSeconds.
 */
using System;
using UnityEngine;

namespace Loto
{
    public class AppChairMediator : IMediatorAd
    {
        private static AndroidJavaObject jo;

        public AppChairMediator()
        {
            initAdNetworksWithKey(1, false);
        }

        public string NameAd { get { return "AppChair"; } }

        public event AdEventHandler AdClosed;
        public event AdLoadErrorEventHandler AdLoadError;
        public event AdEventHandler AdReady;

        /// <summary>
        /// Always reports ready and loads nothing on Request, so AdMediator hands it over as ready
        /// on the first request.
        /// </summary>
        public bool IsReady()
        {
            return true;
        }

        public void Request()
        {

        }

        /// <summary>
        /// AdClosed is raised as soon as the native show call returns, so listeners treat the ad as
        /// closed at that point.
        /// </summary>
        public void Show()
        {
            showInterstitial();
            if (AdClosed != null)
                AdClosed.Invoke(this, EventArgs.Empty);
        }

        public bool IsInterstitialLoaded
        {
            get { return false; }
        }

        public static int getElapsedSeconds()
        {
            // Needs an AppChairMediator to have been constructed first, because jo is assigned
            // only in initAdNetworksWithKey.
            return jo.Call<int>("getElapsedSeconds");
        }

        private void initAdNetworksWithKey(int userId, bool shouldDisplayInitialAd)
        {
            jo = new AndroidJavaObject("com.tordetec.admediator.AdMediator");
            jo.Call("initAdNetworksWithKey", userId, shouldDisplayInitialAd);
        }

        private void showInterstitial()
        {
            jo.Call("showInterstitial", false);
        }

        private void showInterstitialExit()
        {
            jo.Call("showInterstitial", true);
        }

        private void cacheInterstitial()
        {
            jo.Call("cacheInterstitial");
        }

        private void showVideo()
        {
            jo.Call("showVideo");
        }

        private void showRewardVideo(string caller_object, string caller_method)
        {
            jo.Call("showRewardVideo", caller_object, caller_method);
        }

        private void showBannerAtTop()
        {

        }

        public static void showBannerAtBottom()
        {

        }

        private void showBanner(int x, int y)
        {

        }

        public static void hideBanner()
        {

        }
    }
}
