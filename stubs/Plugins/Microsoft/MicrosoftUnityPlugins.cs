// Stand-in for the Microsoft.UnityPlugins ads bridge: an interstitial factory whose ads load and show (completing) at once.
using System;
using System.Collections.Generic;

namespace Microsoft.UnityPlugins
{
    public enum AdType
    {
        Interstitial
    }

    public enum InterstitialAdState
    {
        Loaded
    }

    public enum AdCallback
    {
        Ready,
        Error,
        Complete
    }

    public class AdErrorEventArgs
    {
        public int ErrorCode { get; private set; }
        public string ErrorMessage { get; private set; }
    }

    public interface IInterstittialAd
    {
        InterstitialAdState State { get; }
        void AddCallback(AdCallback type, Action<object> callback);
        void Request(string appId, string adUnitId, AdType type);
        void Show();
    }

    public interface IInterstitialAdFactory
    {
        IInterstittialAd CreateAd();
    }

    public static class MicrosoftAdsBridge
    {
        public static IInterstitialAdFactory InterstitialAdFactory { get; } = new Factory();

        private class Factory : IInterstitialAdFactory
        {
            public IInterstittialAd CreateAd()
            {
                return new Ad();
            }
        }

        /// <summary>
        /// Request ignores its ids and type and raises Ready at once, Show raises Complete at once,
        /// and Error never comes; the real bridge loads and shows an ad first.
        /// </summary>
        private class Ad : IInterstittialAd
        {
            private readonly Dictionary<AdCallback, Action<object>> callbacks = new Dictionary<AdCallback, Action<object>>();

            public InterstitialAdState State
            {
                get { return InterstitialAdState.Loaded; }
            }

            public void AddCallback(AdCallback type, Action<object> callback)
            {
                callbacks[type] = callback;
            }

            public void Request(string appId, string adUnitId, AdType type)
            {
                Raise(AdCallback.Ready);
            }

            public void Show()
            {
                Raise(AdCallback.Complete);
            }

            private void Raise(AdCallback type)
            {
                Action<object> callback;
                if (callbacks.TryGetValue(type, out callback))
                {
                    callback(this);
                }
            }
        }
    }
}
