// Stand-in for the AppsFlyer SDK (global class AppsFlyer): records every tracked event in AppsFlyer.Events
// (a test can read it). Nothing is sent anywhere.
using System.Collections.Generic;

public static class AppsFlyer
{
    public class TrackedEvent
    {
        public string Name;
        public Dictionary<string, string> Values;
    }

    public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();

    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setIsDebug(bool shouldEnable)
    {
    }

    public static void setAppID(string appleAppId)
    {
    }

    public static void setAndroidIdData(string androidId)
    {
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
