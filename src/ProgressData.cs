/*
 * Holds the player's progress state: currencies, match-3 level, streaks, prompt counters,
 * timestamps from DateTimeUtils.GetCurrentTime and per-id collections. The constructor seeds a new
 * player from game settings. A few methods update counters or answer time-based questions.
 */
using System.Collections.Generic;
using static SocialServices;
using UnityEngine;

public class ProgressData
{
    public ProgressData()
    {
        // A new player starts with full hearts, no coins, the starting keys stored as Stars, and
        // level 1.
        Hearts = ResourceManager.GetGameSettings().maxHearts;
        Coins = 0;
        Stars = ResourceManager.GetGameSettings().KeysOnStart;
        Match3Level = 1;
        Mails = new List<string>();
        Boosters = new Dictionary<BoosterType, int>();
        // Save and creation times start equal, and SignInCount starts at 1 for this first session.
        SaveTime = DateTimeUtils.GetCurrentTime();
        CreateTime = DateTimeUtils.GetCurrentTime();
        SignInCount = 1;
    }

    public int Hearts { get; set; }
    public int Coins { get; set; }
    public int Stars { get; set; }

    public int Match3Level { get; set; }
    public bool Match3LevelStarted { get; set; }
    public bool WaitingForNextHeart { get; set; }
    public int NextHeartRecoveryTime { get; set; }

    public List<string> Mails { get; set; }
    public int SaveTime { get; set; }

    public int WinningStreak { get; set; }
    public int LosingStreak { get; set; }
    public bool UsedMessegesEver { get; set; }

    public int InviteFriendsAttemtsCount { get; set; }
    public int LastLevelWithInviteFriends { get; set; }
    public int LastLevelWithFacebookReminder { get; set; }

    public int LastLevelWithRateUs { get; set; }
    public int RateUsAttempts { get; set; }

    public int FollowUsAttempts { get; set; }
    public int LastLevelWithFollowUs { get; set; }

    public int FacebookReminderAttemtsCount { get; set; }
    public int LevelsInRowWithOutFail { get; set; }
    public int LastLevelCompleted { get; set; }
    public int CurrentAndroidVersion { get; set; }
    public int CurrentIOSVersion { get; set; }
    public bool EverLoginToFacebook { get; set; }
    public bool EverClickFollowUs { get; set; }
    public bool EverClickRateUs { get; set; }
    public bool FbRewardReceived { get; set; }
    public bool InviteeChecked { get; set; }
    public int CreateTime { get; set; }
    public float PlayDuration { get; set; }
    public int SignInCount { get; set; }
    public int AdsViews { get; set; }
    public int M3LevelReached { get; set; }
    public int Retention { get; set; }
    public int LastUpdateTime { get; set; }
    public int CoinsSpendCurrentDay { get; set; }
    public int AdsViewsCurrentDay { get; set; }
    public int FriendsInvited { get; set; }

    public Dictionary<BoosterType, int> Boosters = new Dictionary<BoosterType, int>();
    public Dictionary<AchievementIds, bool> CompletedAchievements = new Dictionary<AchievementIds, bool>();
    public string InviterSocialId { get; set; }

    public Dictionary<string, int> BoostsUsedCounter = new Dictionary<string, int>();
    public List<string> ScheduledFUEs = new List<string>();
    /// <summary>
    /// Ids of progress fixes already applied. ProgressFixator checks and appends here so that each
    /// fix runs once.
    /// </summary>
    public List<string> ProgressFixes = new List<string>();

    public void AddSignInCount()
    {
        // Incremented before tracking, so analytics receives the new count, for example 2 on the
        // second sign-in.
        SignInCount++;
        if (AnalyticsController.HasInstance)
            AnalyticsController.Instance.TrackNewSignIn(SignInCount);
    }

    public bool IsRegistrationDayNow()
    {
        // True for the first 86400 seconds after CreateTime: for a player created at T, it is true
        // until T + 86399.
        return DateTimeUtils.GetCurrentTime() < CreateTime + 24*60*60;
    }

    public void SetCompletedAchievementValue(AchievementIds id, bool value)
    {
        // Overwrites an existing entry or adds a new one, so setting false still keeps the key
        // present.
        if (CompletedAchievements.ContainsKey(id))
        {
            CompletedAchievements[id] = value;
            return;
        }

        CompletedAchievements.Add(id, value);
    }

    public void ResetCurrentDayValues()
    {
        // Only the two per-day counters reset; totals such as AdsViews are left alone.
        CoinsSpendCurrentDay = 0;
        AdsViewsCurrentDay = 0;
    }
}
