/*
 * Turns game milestones into analytics events configured in AdjustAnalyticsSettings and looked up
 * by event type and value. Each public Track method picks a type and passes a value such as a
 * level, day count or view count. A found entry may fire an Adjust event with its Android token, a
 * server event through GameServer with its reason and the current match-3 level, and a Facebook
 * app event; each fires only when its field is set. A missing entry sends nothing. Milestone
 * seconds and sign-ins count only on the registration day, and a depositor reaching a level also
 * fires the depositor-level event.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;

public class GameServerTracker
{
    #region Fields

    private List<GameServerOfflineEvent> _offlineEvents = new List<GameServerOfflineEvent>();

    #endregion

    #region Public Methods

    public GameServerTracker()
    {
    }

    public void TrackEvent(int reason)
    {
        // The server event body is {"reason": reason, "level": current match-3 level}.
        GameServer.Instance.TrackEvent(GetTrackEventPostData(reason, GameController.Instance.GetMatch3Level()));
    }

    public void TrackBecomeDepositor()
    {
        // Uses value 0, so this type's settings entry must have eventValue 0.
        TrackAdjustEvent(AdjustAnalyticsSettings.EventType.BecomeDepositor);
    }

    public void TrackRetention(int days)
    {
        TrackAdjustEvent(AdjustAnalyticsSettings.EventType.DayXRetention, days);
    }

    public void TrackLevelReached(int level)
    {
        TrackAdjustEvent(AdjustAnalyticsSettings.EventType.ReachLevelX, level);

        if (StorageController.Instance.IAPHistory.IsDepositor())
        {
            TrackAdjustEvent(AdjustAnalyticsSettings.EventType.ActiveDepositorUpToLevelX, level);
        }
    }

    public void TrackFriendsInvite(int prevValue, int nextValue)
    {
        var analytics = ResourceManager.GetAnalyticsSettings();
        var adjustSettings = analytics.GetAdjustSettings();

        // The range starts at prevValue + 1 so that thresholds already passed are not sent again.
        // Going from 2 to 5 invites fires the entries that exist with values 3, 4 and 5.
        var eventsSettings = adjustSettings.GetEventSettingsRange(AdjustAnalyticsSettings.EventType.InvitedXFriends, prevValue + 1, nextValue);
        foreach (var eventSettings in eventsSettings)
        {
            TrackAdjustEvent(eventSettings);
        }
    }

    public void TrackRewardedViedoWatched(int views)
    {
        TrackAdjustEvent(AdjustAnalyticsSettings.EventType.RewardedVideoX, views);
    }

    public void TrackMilestoneSeconds(int value)
    {
        var storage = StorageController.Instance;
        if (storage.Progress.IsRegistrationDayNow())
        {
            TrackAdjustEvent(AdjustAnalyticsSettings.EventType.MilestoneSecondsOnRD, value);
        }
    }

    public void TrackNewSignIn(int signInCount)
    {
        var storage = StorageController.Instance;
        if (storage.Progress.IsRegistrationDayNow())
        {
            TrackAdjustEvent(AdjustAnalyticsSettings.EventType.SessionsOnInstallDay, signInCount);
        }
    }

    #endregion

    #region Private Methods

    private void TrackAdjustEvent(AdjustAnalyticsSettings.EventType eventType, int eventValue = 0)
    {
        var analytics = ResourceManager.GetAnalyticsSettings();
        var adjustSettings = analytics.GetAdjustSettings();
        var eventSettings = adjustSettings.GetEventSettings(eventType, eventValue);
        if (eventSettings != null)
        {
            TrackAdjustEvent(eventSettings);
        }
    }

    private void TrackAdjustEvent(AdjustAnalyticsSettings.EventSettings eventSettings)
    {
        AdjustAnalyticsSettings.EventType type = eventSettings.type;
        int eventValue = eventSettings.eventValue;

        string androidToken = string.Empty;
        androidToken = eventSettings.androidToken;

        if (!string.IsNullOrEmpty(androidToken))
        {
            UnityEngine.Debug.LogWarningFormat("TRACK ADJUST EVENT {0} {1} {2}", type.ToString(), eventValue, androidToken);
            var evt = new com.adjust.sdk.AdjustEvent(androidToken);
            com.adjust.sdk.Adjust.trackEvent(evt);
        }

        // A reason of 0 means the entry has no server-side event.
        if (eventSettings.s2sReason != 0)
        {
            UnityEngine.Debug.LogWarningFormat("TRACK S2S EVENT {0} {1} {2}", type.ToString(), eventValue, eventSettings.s2sReason);
            TrackEvent(eventSettings.s2sReason);
        }

        string fbEventName = eventSettings.fbEventName;
        if (!string.IsNullOrEmpty(fbEventName))
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add(Facebook.Unity.AppEventParameterName.Level, GameController.Instance.GetMatch3Level());

            if (ResourceManager.GetGeneralSettings().DebugMode)
                UnityEngine.Debug.LogWarningFormat("TRACK FB EVENT {0} {1} {2}", type.ToString(), eventValue, fbEventName);
            Facebook.Unity.FB.LogAppEvent(fbEventName, parameters: parameters);
        }
    }

    private JSONObject GetTrackEventPostData(int reason, int userLevel)
    {
        var json = new JSONObject(JSONObject.Type.OBJECT);

        json.AddField("reason", reason);
        json.AddField("level", userLevel);

        return json;
    }
    #endregion
}
