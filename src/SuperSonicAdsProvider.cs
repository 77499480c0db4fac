/*
 * Wraps the Supersonic agent as the game's rewarded-video provider and relays its callbacks to the
 * game's ads controller. Init starts the agent and creates a GameObject carrying SupersonicEvents,
 * whose static events OnEnable subscribes to and OnDisable removes. InitializeProvider runs once
 * and starts rewarded video. Its success callback sets the flag that IsAdAvailable requires
 * alongside the agent's own availability. A rewarded callback grants the reward through
 * OnAdViewed, a close callback unmutes and refreshes, and availability changes trigger a refresh.
 */
using UnityEngine;
using Supersonic;

public class SuperSonicAdsProvider : MonoSingleton<SuperSonicAdsProvider>, IAdsProvider {

	private bool _initCalled = false;
	private bool _rewardedVideoInitialized = false;

	protected override void Init ()
	{
		base.Init ();
		// A new scene object holds the SupersonicEvents component, through which the agent's
		// callbacks arrive.
		var go = new GameObject ();
		go.AddComponent<SupersonicEvents>();
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("Supersonic.Agent.start");
		}
		Supersonic.Agent.start();
		Supersonic.Agent.reportAppStarted();
		SupersonicConfig.Instance.setClientSideCallbacks(true);
	}

	void OnEnable() {
		//rv events
		SupersonicEvents.onRewardedVideoInitSuccessEvent += onRewardedVideoInitSuccess;
		SupersonicEvents.onRewardedVideoInitFailEvent += onRewardedVideoInitFail;
		SupersonicEvents.onRewardedVideoAdOpenedEvent += onVideoRewardedVideoAdOpened;
		SupersonicEvents.onRewardedVideoAdRewardedEvent += onVideoRewardedVideoAdRewarded;
		SupersonicEvents.onRewardedVideoAdClosedEvent += onVideoRewardedVideoAdClosed;
		SupersonicEvents.onVideoAvailabilityChangedEvent += onVideoAvailabilityChanged;
		SupersonicEvents.onVideoStartEvent += onVideoStart;
		SupersonicEvents.onVideoEndEvent += onVideoEnd;
	}

	void OnDisable() {
		//rv events
		SupersonicEvents.onRewardedVideoInitSuccessEvent -= onRewardedVideoInitSuccess;
		SupersonicEvents.onRewardedVideoInitFailEvent -= onRewardedVideoInitFail;
		SupersonicEvents.onRewardedVideoAdOpenedEvent -= onVideoRewardedVideoAdOpened;
		SupersonicEvents.onRewardedVideoAdRewardedEvent -= onVideoRewardedVideoAdRewarded;
		SupersonicEvents.onRewardedVideoAdClosedEvent -= onVideoRewardedVideoAdClosed;
		SupersonicEvents.onVideoAvailabilityChangedEvent -= onVideoAvailabilityChanged;
		SupersonicEvents.onVideoStartEvent -= onVideoStart;
		SupersonicEvents.onVideoEndEvent -= onVideoEnd;
	}

	/************* Unity Methods *************/
	
	void OnApplicationPause(bool isPaused)  {
		// Forwards Unity's pause and resume to the agent.
		if(isPaused)       {
			Supersonic.Agent.onPause();
		} else {
			Supersonic.Agent.onResume();
		}     
	}
	

	/************* RewardedVideo API *************/

	void onRewardedVideoInitSuccess() {
		// Until this runs, IsAdAvailable returns false whatever the agent answers.
		_rewardedVideoInitialized = true;
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("SUPERSONIC::OnRewardedVideoInitSuccess");
		}
	}
	
	/// <summary>
	/// A failure only logs, which leaves the initialized flag false, and InitializeProvider will
	/// not retry because its guard is already set.
	/// </summary>
	void onRewardedVideoInitFail(SupersonicError error) {
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("SUPERSONIC::OnRewardedVideoInitFail " +  error.getDescription() + " " + error.getCode());
		}
	}

	void onVideoRewardedVideoAdOpened() {
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("SUPERSONIC::OnVideoRewardedVideoAdOpened");
		}
	}
	
	/************* RewardedVideo Delegate *************/

	void onVideoRewardedVideoAdRewarded(SupersonicPlacement placement) {
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("SUPERSONIC::OnVideoRewardedVideoAdRewarded " +
					  placement.getPlacementName() + " " +
					  placement.getRewardAmount() + " " +
					  placement.getRewardName());
		}
        // This rewarded callback is what grants the reward. Closing without it leaves the unit
        // unrewarded.
        MonoSingleton<GameController>.Instance.Ads.OnAdViewed();
	}
	
	void onVideoRewardedVideoAdClosed() {
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("SUPERSONIC::OnVideoRewardedVideoAdClosed");
		}
        // Unmute first, then ask open windows to refresh.
        MonoSingleton<GameController>.Instance.Ads.OnAdClosed();
        MonoSingleton<GameController>.Instance.Ads.UpdateAds();
	}
	
	void onVideoAvailabilityChanged(bool available) {
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("SUPERSONIC::OnVideoAvailabilityChanged " + available);
		}
        MonoSingleton<GameController>.Instance.Ads.UpdateAds();

	}

	void onVideoStart() {
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("SUPERSONIC::OnVideoStart");
		}
	}
	
	void onVideoEnd() {
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("SUPERSONIC::OnVideoEnd");
		}
	}

	public void InitializeProvider () {
		// Later calls return at once, so rewarded video is set up at most once per instance.
		if (_initCalled) {
			return;
		}
		_initCalled = true;
		// The device identifier is passed as the user id.
		string userID = SystemInfo.deviceUniqueIdentifier; 
		string appKey = ResourceManager.GetAdsSettings().SuperSonicAppKey;
		if (ResourceManager.GetGeneralSettings().DebugMode) {
			Debug.Log("Try to initialize supersonic rewarded video: " + userID + " " + appKey);
		}
		Supersonic.Agent.initRewardedVideo(appKey, userID);
		Supersonic.Agent.shouldTrackNetworkState(true);
	}

	public bool IsAdAvailable (AdType type) {
		// The type argument is not consulted, and the answer concerns rewarded video only.
		return _rewardedVideoInitialized && Supersonic.Agent.isRewardedVideoAvailable();
	}

	public void ShowAdvertising (AdType type) {
        Debug.Log("Is ad available " + Supersonic.Agent.isRewardedVideoAvailable());
		// The type argument is ignored here too. The reward and close events arrive later through
		// the callbacks above.
		Supersonic.Agent.showRewardedVideo();
	}
}
