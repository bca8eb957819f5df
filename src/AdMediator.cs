/*
 * Rotates through a list of IMediatorAd networks to get one interstitial. A public Request marks a
 * request pending and asks the network at the current index to load. The first ready event from
 * any network while pending stores that ad. A load error from the current network, or the optional
 * WaitTime timeout, advances the index with wrap-around and asks the next network. Show plays the
 * stored ad once and clears it. The timeout runs as a coroutine on the supplied MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Loto;
using UnityEngine;
using Debug = Loto.Debug;

public class AdMediator
{
    private List<IMediatorAd> ads;
    /// <summary>
    /// Index of the network being asked; it is reset to 0 whenever an ad becomes ready, so the list
    /// order works as a priority order.
    /// </summary>
    private int current = 0;
    /// <summary>
    /// True from a public Request until an ad is handed over; while it is set, further Request
    /// calls are ignored.
    /// </summary>
    private bool requestPending = false;
    private bool showWhenReady = false;
    private IMediatorAd readyAd;
    public float WaitTime = 40;
    public bool AutoRotation = true;

    private MonoBehaviour monoBehaviour;
    private Coroutine waitCoroutine;

    public AdMediator(MonoBehaviour mono)
    {
        monoBehaviour = mono;
        if (ads == null)
            ads = new List<IMediatorAd>();
    }

    public IMediatorAd ReadyAd { get { return readyAd; } private set { readyAd = value; } }

    public event AdEventHandler AdReady;
    public event AdEventHandler AdClosed;
    public event AdLoadErrorEventHandler AdLoadError;

    public void Initialize(IEnumerable<IMediatorAd> ads)
    {
        this.ads = new List<IMediatorAd>(ads);
        foreach (var a in ads)
        {
            a.AdReady += Ad_AdReady;
            a.AdLoadError += Ad_AdLoadError;
            a.AdClosed += Ad_AdClosed;
        }
    }

    public void ClearAds()
    {
        ads.Clear();
    }

    public void AddAd(IMediatorAd ad)
    {
        if (ads == null)
            ads = new List<IMediatorAd>();
        ad.AdReady += Ad_AdReady;
        ad.AdLoadError += Ad_AdLoadError;
        ad.AdClosed += Ad_AdClosed;
        ads.Add(ad);
    }

    private void Ad_AdClosed(IMediatorAd sender, EventArgs e)
    {
        if (AdClosed != null)
            AdClosed.Invoke(sender, e);
    }

    /// <summary>
    /// Raises AdReady first, then either shows the ad at once when showWhenReady is set or keeps it
    /// in readyAd for a later Show.
    /// </summary>
    private void setReadyAd(IMediatorAd ad)
    {
        if (AdReady != null)
            AdReady.Invoke(ad, EventArgs.Empty);

        if (showWhenReady)
        {
            ad.Show();
            showWhenReady = false;
        }
        else
        {
            readyAd = ad;
        }
        current = 0;
    }

    private void Ad_AdLoadError(IMediatorAd sender, LoadErrorEventArgs e)
    {
        Debug.LogFormat("Error: {0} {1}", sender.NameAd, e.ErrorMessage);
        // Only an error from the network being waited on advances the rotation; errors from others
        // are only forwarded. IndexOf gives -1 for an ad no longer in the list, so its errors
        // never match.
        if (sender != null && requestPending && ads.IndexOf(sender) == current)
        {
            Debug.Log("Error stopping: " + sender.NameAd + "  " + e.ErrorMessage);
            stopWaitingRoutine();
            moveCurrent();
            request();
        }
        if (AdLoadError != null)
            AdLoadError.Invoke(sender, e);
    }

    private void Ad_AdReady(IMediatorAd sender, EventArgs e)
    {
        Debug.LogFormat("Ready: {0}", sender.NameAd);
        if (sender != null)
        {
            // Any listed network can satisfy a pending request, not only the current one; ready
            // events while nothing is pending are ignored.
            if (requestPending)
            {
                Debug.LogFormat("Ready show: {0}", sender.NameAd);
                requestPending = false;
                stopWaitingRoutine();
                setReadyAd(sender);
            }
        }
    }

    private void moveCurrent()
    {
        // Wraps around: with three ads, index 2 becomes 0.
        current = (current + 1) % ads.Count;
    }

    private IEnumerator waitRoutine()
    {
        yield return new WaitForSeconds(WaitTime);
        Debug.Log("Request end");
        // The request may have been satisfied or rotated during the wait, so only a request that
        // is still pending moves on.
        if (requestPending)
        {
            Debug.Log("Request show");
            moveCurrent();
            request();
        }
    }

    private void request()
    {
        Debug.Log("Request 2");
        if (ads.Count == 0)
            return;
        // An ad that is already loaded is handed over without a new load and without starting the
        // timeout.
        if (ads[current].IsReady())
        {
            Debug.Log("Request Show");
            Debug.Log(ads[current].GetType().ToString());
            requestPending = false;
            setReadyAd(ads[current]);
        }
        else
        {
            Debug.Log("Request");
            ads[current].Request();
            if (AutoRotation)
            {
                Debug.Log("Wait");
                // With AutoRotation off no timeout runs, so a network that never reports ready or
                // error leaves the request pending and blocks new requests.
                waitCoroutine = monoBehaviour.StartCoroutine(waitRoutine());
            }
        }
    }

    private void stopWaitingRoutine()
    {
        if (waitCoroutine != null)
        {
            monoBehaviour.StopCoroutine(waitCoroutine);
            waitCoroutine = null;
        }
    }

    public void Request()
    {
        Debug.Log("Request 1");
        Debug.LogFormat("Ads count: {0}", ads.Count.ToString());
        Debug.LogFormat("Request pending: {0}", requestPending.ToString());
        if (ads.Count == 0 || requestPending)
            return;
        requestPending = true;
        request();
    }

    public void Show()
    {
        if (readyAd != null)
        {
            showWhenReady = false;
            readyAd.Show();
            readyAd = null;
        }
    }

    public bool IsReady()
    {
        return readyAd != null && readyAd.IsReady();
    }
}
