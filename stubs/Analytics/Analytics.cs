// Stand-in for the AppsFlyer and Google Analytics v4 Unity plugins: each call prints a line instead of sending it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    static string appId;

    public static void setAppsFlyerKey(string key) { }
    public static void setAppID(string id) { appId = id; }
    public static void init(string key) { Player.Log("AppsFlyer: init " + appId); }
    public static void loadConversionData(string callbackObject) { }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string values = eventValues == null ? "" : string.Join(" ", eventValues.Select(p => p.Key + "=" + p.Value));
        Player.Log("AppsFlyer: " + eventName + " " + values);
    }
}

// The real tracker is a scene component; here one instance is always there.
public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Player.Log("GA: event " + eventCategory + " " + eventAction + " " + eventLabel + " " + value);
    }

    public void LogScreen(string title) { Player.Log("GA: screen " + title); }
}
