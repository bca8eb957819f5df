// Stand-in for the AdColony SDK: configured zones are available at once and a V4VC video finishes rewarded at once.
using System.Collections.Generic;

public static class AdColony
{
    public delegate void AdColonyAdAvailabilityChangeDelegate(bool available, string zoneId);

    public delegate void AdColonyV4VCResultDelegate(bool success, string name, int amount);

    public static AdColonyAdAvailabilityChangeDelegate OnAdAvailabilityChange;

    public static AdColonyV4VCResultDelegate OnV4VCResult;

    private static readonly HashSet<string> zones = new HashSet<string>();

    public static void SetCustomID(string customId)
    {
    }

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        foreach (string zone in zoneIds)
        {
            zones.Add(zone);
            if (OnAdAvailabilityChange != null)
            {
                OnAdAvailabilityChange(true, zone);
            }
        }
    }

    public static bool IsV4VCAvailable(string zoneId)
    {
        return zones.Contains(zoneId);
    }

    public static bool ShowV4VC(bool popup, string zoneId)
    {
        if (!IsV4VCAvailable(zoneId))
        {
            return false;
        }
        if (OnV4VCResult != null)
        {
            // Succeeds at once with a fixed reward; the real SDK reports the zone's own reward
            // after the video, or failure.
            OnV4VCResult(true, "reward", 25);
        }
        return true;
    }
}
