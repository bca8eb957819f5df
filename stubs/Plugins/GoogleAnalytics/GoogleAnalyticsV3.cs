// Stand-in for the Google Analytics plug-in: LogEvent writes the event to the log.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public static GoogleAnalyticsV3 instance;

    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;

    private void Awake()
    {
        instance = this;
        // The game keeps this one instance (AnalyticsSingleton) for all its scenes.
        DontDestroyOnLoad(gameObject);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.LogFormat("[Analytics] {0}: {1} / {2} / {3}", eventCategory, eventAction, eventLabel, value);
    }
}
