// Stand-in for the Google Mobile Ads plug-in's types that src/ uses beside its own GoogleMobileAds pieces.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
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
}
