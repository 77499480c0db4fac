// Stand-in for the AppsFlyer SDK (global class AppsFlyer): keeps the settings it is given and records
// every tracked event in AppsFlyer.Events (a test can read it). Nothing is sent anywhere.
using System.Collections.Generic;

public static class AppsFlyer
{
    public class TrackedEvent
    {
        public string Name;
        public Dictionary<string, string> Values;
    }

    public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();

    public static string DevKey { get; private set; }

    public static string AppId { get; private set; }

    public static string AndroidId { get; private set; }

    public static bool IsDebug { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setIsDebug(bool shouldEnable)
    {
        IsDebug = shouldEnable;
    }

    public static void setAppID(string appleAppId)
    {
        AppId = appleAppId;
    }

    public static void setAndroidIdData(string androidId)
    {
        AndroidId = androidId;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Events.Add(new TrackedEvent
        {
            Name = eventName,
            Values = eventValues == null ? new Dictionary<string, string>() : new Dictionary<string, string>(eventValues)
        });
    }
}
