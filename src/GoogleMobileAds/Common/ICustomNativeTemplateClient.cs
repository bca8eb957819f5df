/*
 * Internal wrapper over a custom native template ad: assets are addressed by string name and
 * returned as text or raw image bytes, and clicks and impressions are recorded through it.
 */
using System.Collections.Generic;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines a wrapper interface for the native Custom Native Template Ad functionality
    internal interface ICustomNativeTemplateClient
    {
        string GetTemplateId();
        byte[] GetImageByteArray(string key);
        List<string> GetAvailableAssetNames();
        string GetText(string key);
        void PerformClick(string assetName);
        void RecordImpression();
    }
}
