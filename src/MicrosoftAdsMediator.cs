/*
 * Adapts a Microsoft Ads interstitial to IMediatorAd. The ad object can be created only once the
 * bridge factory exists. The constructor tries at once; otherwise a caller runs one of the
 * WaitForFactoryInit coroutines to try again. Until creation succeeds, Request and Show do nothing
 * and IsReady is false. Ready, error and complete callbacks become AdReady, AdLoadError and
 * AdClosed.
 */
using Microsoft.UnityPlugins;
using System;
using System.Collections;
using UnityEngine;

public class MicrosoftAdsMediator : IMediatorAd
{
    private IInterstittialAd ad;

    public MicrosoftAdsMediator(string appId, string adUnitId, AdType adType)
    {
        AppId = appId;
        AdUnitId = adUnitId;
        ad = null;
        AdType = adType;
        InitAd();
    }

    public event AdEventHandler AdReady;
    public event AdLoadErrorEventHandler AdLoadError;
    public event AdEventHandler AdClosed;

    public string AppId { get; private set; }
    public string AdUnitId { get; private set; }
    public AdType AdType { get; set; }
    public string NameAd { get { return "MicrosoftAds"; } }

    public bool IsFactoryInited { get { return MicrosoftAdsBridge.InterstitialAdFactory != null; } }

    public IEnumerator WaitForFactoryInit()
    {
        yield return new WaitWhile(() => !IsFactoryInited);
        InitAd();
    }

    /// <summary>
    /// Tries only once, after a fixed delay; if the factory is still missing, the ad stays
    /// uncreated.
    /// </summary>
    public IEnumerator WaitForFactoryInit(float time)
    {
        yield return new WaitForSeconds(time);
        InitAd();
    }

    public void InitAd()
    {
        // The null check makes repeated calls do nothing further: only the first call made while a
        // factory exists creates the ad.
        if (IsFactoryInited && ad == null)
        {
            ad = MicrosoftAdsBridge.InterstitialAdFactory.CreateAd();
            ad.AddCallback(AdCallback.Ready, OnAdReady);
            ad.AddCallback(AdCallback.Error, OnAdError);
            ad.AddCallback(AdCallback.Complete, OnAdCompleted);
        }
    }

    private void OnAdCompleted(object obj)
    {
        if (AdClosed != null)
            AdClosed.Invoke(this, EventArgs.Empty);
    }

    private void OnAdError(object obj)
    {
        // The callback payload is cast to AdErrorEventArgs, and its code is passed on converted
        // with ToString.
        AdErrorEventArgs data = (AdErrorEventArgs)obj;
        if (AdLoadError != null)
            AdLoadError.Invoke(this, new LoadErrorEventArgs(data.ErrorCode.ToString(),data.ErrorMessage));
    }

    private void OnAdReady(object obj)
    {
        if (AdReady != null)
            AdReady.Invoke(this, EventArgs.Empty);
    }

    public void Request()
    {
        if (ad == null)
            return;
        ad.Request(AppId, AdUnitId, AdType);
    }

    public bool IsReady()
    {
        return ad != null && ad.State == InterstitialAdState.Loaded;
    }

    public void Show()
    {
        if (ad == null || ad.State != InterstitialAdState.Loaded)
            return;
        ad.Show();
    }

    public IInterstittialAd GetAd()
    {
        return ad;
    }
}
