/*
 * Fills the IMediatorAd interface without any ad network: the constructor ignores its arguments,
 * IsReady always returns false, Request and Show do nothing, and no event is raised.
 */
using UnityEngine;

public class VungleMediator : IMediatorAd
{
    public VungleMediator(string appid, string user = "", bool incentivized = false)
    { }

    public event AdEventHandler AdReady;
    public event AdLoadErrorEventHandler AdLoadError;
    public event AdEventHandler AdClosed;

    public bool Incentivized { get; set; }
    public string User { get; set; }
    public string NameAd { get { return "Vungle"; } }

    public bool IsReady()
    {
        return false;
    }

    public void Show()
    {
    }

    public void Request()
    { }
}
