// Stand-in for the Google Mobile Ads plug-in's types that src/ uses beside its own GoogleMobileAds pieces, and the banner.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; private set; }
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    // The banner loads at once; showing and hiding only change whether it is shown.
    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public bool IsShown { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Show();
        }

        public void Show()
        {
            IsShown = true;
        }

        public void Hide()
        {
            IsShown = false;
        }

        public void Destroy()
        {
            IsShown = false;
        }
    }
}
