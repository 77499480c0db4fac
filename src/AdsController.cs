/*
 * Keeps the rewarded-ad units fetched from the server, answers whether an ad can be shown for a
 * location, and runs the reward flow. The constructor creates the Supersonic provider and requests
 * units. The server callback parses the JSON into units and, when at least one exists, initializes
 * the provider. ShowAd records the unit and location and mutes audio. The provider later calls
 * OnAdClosed to unmute and OnAdViewed to grant the reward and count the view. Both the viewed and
 * the loaded paths end by notifying open windows so they refresh.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Core;

public class AdsController : IGameUnit {
    private bool _unitsLoaded = false;
	private Dictionary<string, AdUnit> _units = new Dictionary<string, AdUnit>();
    /// <summary>
    /// One args object is reused for every refresh notification that UpdateAds sends.
    /// </summary>
    private UIEventsArgs _cachedUIEventAtgs = new UIEventsArgs {
        eventType = UIEventType.AdsUpdated
    };

	public AdsController () {
		CurrentAdsProvider = MonoSingleton<SuperSonicAdsProvider>.CreateInstance(true);
        LoadActiveAdUnitsFromServer ();
	}

    public IAdsProvider CurrentAdsProvider {get; private set;}
    public AdUnit CurrentUnit { get; private set;}
    public AdLocation CurrentLocation { get; private set;}

    public bool IsAdAvailable (AdLocation location) {
        return IsProviderReady () && GetAvailableUnit (location) != null ;
    }

    public bool IsAdAvailable (AdLocation location, out AdUnit unit) {
        unit = null;
        if (IsProviderReady()) {
            unit = GetAvailableUnit(location);
            return unit != null;
        }

        return false;
    }

    public void LoadActiveAdUnitsFromServer() {
        // _unitsLoaded is set only when the server call succeeds, so a failed request is tried
        // again on the next level change.
        if (CurrentAdsProvider != null && !_unitsLoaded) {
            MonoSingleton<Assets.Scripts.Server.Server>.Instance.GetAdvertising(OnGotAdvertising);
        }
    }

    public void ShowAd(AdUnit unit, AdLocation location) {
        CurrentUnit = unit;
        CurrentLocation = location;
        // Audio stays muted until the provider's close callback reaches OnAdClosed.
        MonoSingleton<AudioManager>.Instance.Mute(true);
        CurrentAdsProvider.ShowAdvertising(AdType.RewardedVideo);
    }

    public void OnAdClosed() {
        MonoSingleton<AudioManager>.Instance.Mute(false);
    }

    public void OnAdViewed() {
        // Order matters here: the reward window reads CurrentUnit and CurrentLocation, so the unit
        // is cleared only after it, and the location is reset only after analytics has used it.
        if (CurrentUnit != null) {
            if (StorageController.HasInstance) {
                StorageController.Instance.Progress.AdsViews++;
                StorageController.Instance.Progress.AdsViewsCurrentDay++;
                StorageController.Instance.AdsHistory.AddView(CurrentLocation);
            }
            CurrentUnit.ReceiveRewardOnLocation(CurrentLocation);
            ShowUIRewardWindow();
            CurrentUnit = null;

            if (StorageController.HasInstance && AnalyticsController.HasInstance) {
                AnalyticsController.Instance.TrackWatchAd(CurrentLocation, StorageController.Instance.Progress.AdsViews);
            }
            CurrentLocation = AdLocation.None;
        }
        UpdateAds();
    }

    public void ShowUIRewardWindow() {
        UIRewardWindow window = UIMainController.Instance.GetWindow<UIRewardWindow>("RewardReceived");
        // Locations other than Default and NoLives open the popup without changing its reward.
        switch (CurrentLocation) {
            case AdLocation.Default:
                window.ChangeRewardPopUp(UIRewardType.Coins, CurrentUnit.GetCoinsAmount(), 0);
                break;
            case AdLocation.NoLives:
                window.ChangeRewardPopUp(UIRewardType.Lifes, 0, CurrentUnit.NoLivesReward.GetAmount());
                break;
        }
        window.OpenPopup((x) => {
        });
    }

    public void UpdateAds() {
        UIMainController.Instance.NotifyActiveWindows(_cachedUIEventAtgs);
    }

    public void OnGameStart() {
        
    }

    public void OnGameReset() {
    }

    public void OnLevelChanged(string levelName) {
        LoadActiveAdUnitsFromServer();
    }

    private AdUnit GetAvailableUnit(AdLocation location) {
        if (_units == null) {
            return null;
        }
        // Returns the first unit that accepts the location, or null when none does.
        return _units.Values.FirstOrDefault((x) => x.IsAvailable(location));
    }

    private bool IsProviderReady() {
        return CurrentAdsProvider != null && CurrentAdsProvider.IsAdAvailable(AdType.RewardedVideo);
    }

    private void OnGotAdvertising(bool success, string resp) {
        if (ResourceManager.GetGeneralSettings().DebugMode) {
            Debug.Log("OnGotAdvertising resp = " + resp);
        }
        if (success) {
            _unitsLoaded = true;
            // A parse failure is only logged. _unitsLoaded is already true, so no new request
            // follows, and any units added before the failure are kept.
            try {
                AddUnitsByJson(resp);
            } catch (Exception e) {
                Debug.LogError(e.Message);
            }
            if (CurrentAdsProvider != null && _units.Count > 0) {
                CurrentAdsProvider.InitializeProvider ();
            }
        }
        UpdateAds();
    }

    private void AddUnitsByJson(string jsonString) {
        _units = new Dictionary<string, AdUnit>();
        var jsoNode = SimpleJSON.JSONNode.Parse(jsonString);
        var array = jsoNode["data"] as SimpleJSON.JSONArray;
        // A data field that is not an array, or a duplicate unit Id, throws here, and
        // OnGotAdvertising catches it.
        for (int i = 0; i < array.Count; i++) {
            var unit = AdUnit.CreateAdUnitByJSON(array[i]);
            if (unit != null) {
                _units.Add(unit.Id, unit);
            }
        }
    }
}
