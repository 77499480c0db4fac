// Stand-in for the Supersonic (ironSource) rewarded-video ad SDK: an ad stand-in.
// Supersonic.Agent.initRewardedVideo(appKey, userId) reports, on the next frame, through the static
// events of SupersonicEvents: init success and availability true (an empty app key reports init
// failure instead). While initialised a rewarded video is always available. showRewardedVideo plays
// it at once on the next frame: opened, video start, video end, rewarded (with Agent.Placement, a
// setting: name "DefaultRewardedVideo", reward "Virtual Item" x1) and closed. Showing before init does
// nothing. getAdvertiserId answers Agent.AdvertiserId (a setting; the all-zero id of a device with ad
// tracking limited by default).
using System;
using StandIns;
using UnityEngine;

namespace Supersonic
{
    public static class Agent
    {
        public static SupersonicPlacement Placement = new SupersonicPlacement("DefaultRewardedVideo", "Virtual Item", 1);

        public static string AdvertiserId = "00000000-0000-0000-0000-000000000000";

        static bool s_rewardedVideoReady;

        public static void start()
        {
        }

        // The app-start report goes to the ad network's servers; nothing here receives it.
        public static void reportAppStarted()
        {
        }

        public static void initRewardedVideo(string appKey, string userId)
        {
            NextFrame.Post(() =>
            {
                if (string.IsNullOrEmpty(appKey))
                {
                    SupersonicEvents.InitFailed(new SupersonicError(1, "Init failed: missing app key"));
                    return;
                }
                s_rewardedVideoReady = true;
                SupersonicEvents.InitSucceeded();
            });
        }

        public static void shouldTrackNetworkState(bool track)
        {
        }

        public static bool isRewardedVideoAvailable()
        {
            return s_rewardedVideoReady;
        }

        public static void showRewardedVideo()
        {
            if (!s_rewardedVideoReady)
            {
                return;
            }
            var placement = Placement;
            NextFrame.Post(() => SupersonicEvents.VideoPlayed(placement));
        }

        public static void onPause()
        {
        }

        public static void onResume()
        {
        }

        public static string getAdvertiserId()
        {
            return AdvertiserId;
        }
    }

    // The game adds this component to an object; the events are static.
    public class SupersonicEvents : MonoBehaviour
    {
        public static event Action onRewardedVideoInitSuccessEvent;
        public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
        public static event Action onRewardedVideoAdOpenedEvent;
        public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
        public static event Action onRewardedVideoAdClosedEvent;
        public static event Action<bool> onVideoAvailabilityChangedEvent;
        public static event Action onVideoStartEvent;
        public static event Action onVideoEndEvent;

        internal static void InitFailed(SupersonicError error)
        {
            onRewardedVideoInitFailEvent?.Invoke(error);
        }

        internal static void InitSucceeded()
        {
            onRewardedVideoInitSuccessEvent?.Invoke();
            onVideoAvailabilityChangedEvent?.Invoke(true);
        }

        internal static void VideoPlayed(SupersonicPlacement placement)
        {
            onRewardedVideoAdOpenedEvent?.Invoke();
            onVideoStartEvent?.Invoke();
            onVideoEndEvent?.Invoke();
            onRewardedVideoAdRewardedEvent?.Invoke(placement);
            onRewardedVideoAdClosedEvent?.Invoke();
        }
    }

    public class SupersonicConfig
    {
        public static readonly SupersonicConfig Instance = new SupersonicConfig();

        public void setClientSideCallbacks(bool status)
        {
        }
    }

    public class SupersonicError
    {
        readonly int _code;
        readonly string _description;

        public SupersonicError(int code, string description)
        {
            _code = code;
            _description = description;
        }

        public int getCode()
        {
            return _code;
        }

        public string getDescription()
        {
            return _description;
        }
    }

    public class SupersonicPlacement
    {
        readonly string _placementName;
        readonly string _rewardName;
        readonly int _rewardAmount;

        public SupersonicPlacement(string placementName, string rewardName, int rewardAmount)
        {
            _placementName = placementName;
            _rewardName = rewardName;
            _rewardAmount = rewardAmount;
        }

        public string getPlacementName()
        {
            return _placementName;
        }

        public string getRewardName()
        {
            return _rewardName;
        }

        public int getRewardAmount()
        {
            return _rewardAmount;
        }
    }
}
