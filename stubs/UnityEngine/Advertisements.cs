// Stands in for Unity Ads: always ready, and showing an ad finishes at once.
using System;

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// Unity Ads also has Failed and Skipped, which no call here can produce.
    /// </summary>
    public enum ShowResult
    {
        Finished
    }

    public class ShowOptions
    {
        internal Action<ShowResult> callback;

        public Action<ShowResult> resultCallback { set { callback = value; } }

        public string gamerSid { set { } }
    }

    public static class Advertisement
    {
        static bool initialized;

        public static bool isSupported { get { return true; } }

        public static bool isInitialized { get { return initialized; } }

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
        }

        public static bool IsReady()
        {
            return true;
        }

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.callback != null)
            {
                options.callback(ShowResult.Finished);
            }
        }
    }
}

namespace UnityEngine.Advertisements.Android
{
    internal static class Placeholder
    {
    }
}
