// Stand-in for the AdDeals plug-in: an interstitial factory whose ads load and show (closing) at once.
using System;

namespace AdDeals
{
    public enum AdType
    {
    }

    public enum InterstitialAdState
    {
        Loaded
    }

    public interface IInterstittialAd
    {
        event EventHandler CacheSuccess;
        event EventHandler CacheFailed;
        event EventHandler ShowFailed;
        event EventHandler Closed;
        InterstitialAdState State { get; }
        void Cache(AdType type);
        void Show();
    }

    public interface IInterstitialAdFactory
    {
        IInterstittialAd CreateAd();
    }

    public static class AdDealsBridge
    {
        public static IInterstitialAdFactory InterstitialAdFactory { get; private set; }

        public static void Init(string appId, string appKey)
        {
            InterstitialAdFactory = new Factory();
        }

        private class Factory : IInterstitialAdFactory
        {
            public IInterstittialAd CreateAd()
            {
                return new Ad();
            }
        }

        /// <summary>
        /// State is always Loaded, and Cache and Show raise CacheSuccess and Closed at once, never
        /// CacheFailed or ShowFailed; the real plug-in fetches and displays an ad first.
        /// </summary>
        private class Ad : IInterstittialAd
        {
            public event EventHandler CacheSuccess;
            public event EventHandler CacheFailed;
            public event EventHandler ShowFailed;
            public event EventHandler Closed;

            public InterstitialAdState State
            {
                get { return InterstitialAdState.Loaded; }
            }

            public void Cache(AdType type)
            {
                if (CacheSuccess != null)
                {
                    CacheSuccess(this, EventArgs.Empty);
                }
            }

            public void Show()
            {
                if (Closed != null)
                {
                    Closed(this, EventArgs.Empty);
                }
            }
        }
    }
}
