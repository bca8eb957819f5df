/*
 * Adapts an AdDeals interstitial to IMediatorAd so AdMediator can rotate it with other networks.
 * The constructor initializes the bridge, creates one ad, attaches handlers and starts caching at
 * once, and later loads go through Request. Cache success becomes AdReady, cache or show failure
 * becomes AdLoadError, and closing becomes AdClosed.
 */
using AdDeals;
using System;
using UnityEngine;

public class AdDealsMediator : IMediatorAd
{
    private IInterstittialAd ad;

    public AdDealsMediator(string appId, string appKey, AdType type)
    {
        Debug.Log("AdDealsFactory: " + (AdDealsBridge.InterstitialAdFactory == null));
        AdDealsBridge.Init(appId, appKey);
        ad = AdDealsBridge.InterstitialAdFactory.CreateAd();
        // Handlers are attached before the first Cache call so that a result raised from that call
        // still reaches them.
        ad.CacheSuccess += Ad_CacheSuccess;
        ad.CacheFailed += Ad_CacheFailed;
        ad.ShowFailed += Ad_ShowFailed;
        ad.Closed += Ad_Closed;
        AdType = type;
        ad.Cache(AdType);
    }

    public event AdEventHandler AdReady;
    public event AdLoadErrorEventHandler AdLoadError;
    public event AdEventHandler AdClosed;

    public AdType AdType { get; set; }
    public string NameAd { get { return "AdDeals"; } }

    private void Ad_Closed(object sender, EventArgs e)
    {
        if (AdClosed != null)
            AdClosed.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A failed show is reported through the same load-error event, with an empty code and message,
    /// so a mediator treats it like a failed load.
    /// </summary>
    private void Ad_ShowFailed(object sender, EventArgs e)
    {
        if (AdLoadError != null)
            AdLoadError.Invoke(this, new LoadErrorEventArgs());
    }

    private void Ad_CacheFailed(object sender, EventArgs e)
    {
        if (AdLoadError != null)
            AdLoadError.Invoke(this, new LoadErrorEventArgs());
    }

    private void Ad_CacheSuccess(object sender, EventArgs e)
    {
        if (AdReady != null)
            AdReady.Invoke(this, EventArgs.Empty);
    }

    public bool IsReady()
    {
        return ad.State == AdDeals.InterstitialAdState.Loaded;
    }

    public void Show()
    {
        ad.Show();
    }

    public void Request()
    {
        ad.Cache(AdType);
    }

    public IInterstittialAd GetAd()
    {
        return ad;
    }
}
