/*
 * Maps Adjust analytics milestones, each identified by an event type plus an integer value such as
 * a level or day count, to tracking tokens, a server-side reason and a Facebook event name.
 * Entries come from the serialized array and are indexed into a dictionary on the first lookup, so
 * later changes to the array are not reflected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdjustAnalyticsSettings : ScriptableObject
{
    private const int SHIFT_VALUE = 16;

    public enum EventType
    {
        BecomeDepositor = 1,
        DayXRetention = 2,
        CompleteTutorial = 3,
        SessionsOnInstallDay = 4,
        ActiveDepositorUpToLevelX = 5,
        ReachLevelX = 6,
        RewardedVideoX = 7,
        MilestoneSecondsOnRD = 8,
        InvitedXFriends = 9
    }

    [Serializable]
    public class EventSettings
    {
        public EventType type;
        public int eventValue;
        public string iosToken;
        public string androidToken;
        public int s2sReason;
        public string fbEventName;
    }

    [SerializeField]
    private EventSettings[] _events;


    private Dictionary<int, EventSettings> _dict;


    public AdjustAnalyticsSettings()
    {
    }

    public EventSettings GetEventSettings(EventType type, int value = 0)
    {
        if (_dict == null)
        {
            CreateDictionary();
        }

        // The type goes into the high bits. ReachLevelX (6) with value 10 gives (6 << 16) + 10 =
        // 393226. Values from 0 to 65535 keep the keys of different types apart, and a key with no
        // entry returns null.
        int key = ((int)type << SHIFT_VALUE) + value;
        return _dict.ContainsKey(key) ? _dict[key] : null;
    }

    public IEnumerable<EventSettings> GetEventSettingsRange(EventType type, int from, int to)
    {
        if (_dict == null)
        {
            CreateDictionary();
        }

        // Scans every entry instead of using a keyed lookup, and yields those of the type whose
        // value lies in the inclusive range. Evaluation is deferred until the caller enumerates.
        foreach (var eventSettings in _dict.Values)
        {
            if (eventSettings.type == type && eventSettings.eventValue >= from && eventSettings.eventValue <= to)
            {
                yield return eventSettings;
            }
        }
    }

    public void TestAll()
    {
        for (int i = 0; i < _events.Length; i++)
        {
            string token = _events[i].iosToken;
            if (!string.IsNullOrEmpty(token))
            {
                var evt = new com.adjust.sdk.AdjustEvent(token);
                com.adjust.sdk.Adjust.trackEvent(evt);
                Debug.Log("Track " + token);
            }
        }
    }

    private void CreateDictionary()
    {
        _dict = new Dictionary<int, EventSettings>();
        for (int i = 0; i < _events.Length; i++)
        {
            var k = ((int)_events[i].type << SHIFT_VALUE) + _events[i].eventValue;
            // Add throws ArgumentException if two entries share both type and value.
            _dict.Add(k, _events[i]);
        }
    }
}
