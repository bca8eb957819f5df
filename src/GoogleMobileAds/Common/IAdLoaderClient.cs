/*
 * Internal loader contract: LoadAd takes an AdRequest, and its outcome is reported through one of
 * two events, a loaded custom native template ad or a load failure.
 */
using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    internal interface IAdLoaderClient
    {
        // Adds a event handler for receiving native template ad loaded events.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Adds a event handler for receiving native template failed to load events.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Requests an ad using the provided ad request.
        void LoadAd(AdRequest request);
    }
}
