/// <summary>
/// The game's analytics, sent through the Google Analytics plug-in given at start-up.
/// </summary>
public static class AnalyticsSingleton
{
    private static GoogleAnalyticsV3 analytics;

    public static void Init(GoogleAnalyticsV3 ga)
    {
        analytics = ga;
    }

    public static void LogScreen(string title)
    {
        LogEvent("Screen", title, string.Empty, 0);
    }

    public static void LogEvent(string category, string action, string label, long value)
    {
        if (analytics != null)
            analytics.LogEvent(category, action, label, value);
    }
}
