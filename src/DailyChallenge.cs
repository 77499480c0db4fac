/*
 * Holds one challenge built from a JSON node plus an asset found by its id, and tracks a run
 * through a list of match-3 levels. Progress (state, unlocked level count, level-started flag, end
 * time) lives in a StorageController history item looked up by Id on every access; some accessors
 * create that item and others do nothing without it. A win goes through AddCurrentUnlockCount,
 * SetCurrentMatch3UnLockCount and CheckStatus, which marks the challenge Completed and grants the
 * reward once the count reaches the list length. A loss goes through SubstractCurrentUnlockCount
 * according to the challenge type. GetAvailability reports the first unmet condition, and expiry
 * is derived from EndTime.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.UI;
using Assets.Scripts.Quests;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;
using Match3;

public class DailyChallenge
{
    //general fields from json
    public string Id { get; private set; } 
    public DailyChallengeType Type { get; private set; }
    public BaseReward Reward { get; private set; } 
    public int MinMatch3Level { get; private set; }
    public int MaxMatch3Level { get; private set; }
    public int MinDailyLogins { get; private set; }
    public string CompletedQuestIdCondition { get; private set; }
    public string NeedfullBuildingIdCondition { get; private set; }
    public BaseRequirement Requirement { get; private set; }

    /// <summary>
    /// Reading returns None without creating a history item; writing creates one first, so an
    /// assigned state is always stored.
    /// </summary>
    public DailyChallengeState CurrentState
    {
        get
        {
            var progress = ChallengeProgress;
            return (progress != null) ? progress.CurrentState : DailyChallengeState.None;
        }
        set
        {
            var progress = GetOrCreateChallengeProgress();
            progress.CurrentState = value;
        }
    }
    /// <summary>
    /// Unix times from json "start" and "end"; they stay 0 when absent or not in yyyy-MM-dd form,
    /// and EndTime 0 marks an untimed challenge.
    /// </summary>
    public int StartTime { get; private set; }
    public int EndTime { get; private set; }
    public bool Expired { get; private set; }

    
    //leven fields are filled from assets
    private string[] match3Levels;

    private string iconPath;
    private string descriptionKey;

    private int startChallengeTime;

    /// <summary>
    /// Returns null when the id is empty, the asset is missing, the type is unknown or the reward
    /// type is not recognised, logging an error for all but the empty id. Requirement and dates are
    /// optional.
    /// </summary>
    public static DailyChallenge CreateSpecialOfferByJSON(JSONNode json)
    {
        string specialOfferId = json["id"];
        if (string.IsNullOrEmpty(specialOfferId))
            return null;

        DailyChallengeSO specialOfferSO = GameController.Instance.DailyChallenges.GetDailyChallengeSO(specialOfferId);
        if (specialOfferSO == null)
        {
            Debug.LogError("Challenge asset is absent");
            return null;
        }

        //Create DailyChallenge from json
        var so = new DailyChallenge();
        so.Id = specialOfferId;
        so.Type = DailyChallengeExtensions.GetCurrencyType((string)json["type"]);
        if (so.Type == DailyChallengeType.None)
        {
            Debug.LogError("Unknown challenge type");
            return null;
        }
        if (!so.AddRewardByJSON(json["reward"]))
        {
            Debug.LogError("Reward not found");
            return null;
        }

        //parse match3Unlock levels
        so.match3Levels = specialOfferSO.levels;
        so.descriptionKey = specialOfferSO.descriptionTextKey;
        so.iconPath = specialOfferSO.iconPath;

        so.CompletedQuestIdCondition = specialOfferSO.completedQuestId;
        so.NeedfullBuildingIdCondition = specialOfferSO.needfullBuildingId;
        // A bound of 0 means no bound in CheckMatch3Level.
        so.MinMatch3Level = json["minm3"].AsInt;
        so.MaxMatch3Level = json["maxm3"].AsInt;
        so.MinDailyLogins = json["daily"].AsInt;

        so.AddRequirementByJSON(json["requirement"]);

        DateTime resultStartTime;
        // A fixed culture and exact format keep parsing independent of the device locale.
        if (json["start"] != null
           && DateTime.TryParseExact((string)json["start"], "yyyy-MM-dd",
            _enUS, DateTimeStyles.None, out resultStartTime))
        {
            so.StartTime = DateTimeUtils.DateTimeToUnixTime(resultStartTime);
        }

        DateTime resultEndTime;
        if (json["end"] != null
            && DateTime.TryParseExact((string)json["end"], "yyyy-MM-dd",
             _enUS, DateTimeStyles.None, out resultEndTime))
        {
            so.EndTime = DateTimeUtils.DateTimeToUnixTime(resultEndTime);
        }

        return so;
    }

    private static CultureInfo _enUS = new CultureInfo("en-US");

    public DailyChallengeSO SO
    {
        get { return GameController.Instance.DailyChallenges.GetDailyChallengeSO(Id); }
    }

    public string DescriptionKey
    {
        get { return descriptionKey; }
    }

    public string IconPath
    {
        get { return iconPath; }
    }

    /// <summary>
    /// Does nothing when no history item exists. The started event fires only on the step from 0 to
    /// 1, so setting 1 again does not track it twice.
    /// </summary>
    public void SetCurrentMatch3UnLockCount(int count)
    {
        var progress = ChallengeProgress;
        if (progress != null)
        {
            if (progress.M3Index == 0 && count == 1)
            {
                AnalyticsController.Instance.TrackChallangeStarted(GameController.Instance.GetMatch3Level());
            }
            progress.M3Index = count;
        }
    }

    /// <summary>
    /// Creates a history item as a side effect, so even a read stores a zero-progress entry.
    /// </summary>
    public int GetCurrentMatch3UnlockCount()
    {
        var progress = GetOrCreateChallengeProgress();
        return (progress != null) ? progress.M3Index : 0;
    }

    /// <summary>
    /// Creates the item first so the count is not dropped, then sets the state straight from the
    /// count without granting a reward: with 4 levels, 4 gives Completed and 2 gives Progress, even
    /// over Failed.
    /// </summary>
    public void ApplyProgressMatch3UnlockCount(int count)
    {
        GetOrCreateChallengeProgress();
        SetCurrentMatch3UnLockCount(count);

        if (match3Levels == null)
            return;

        if (GetCurrentMatch3UnlockCount() >= Match3LevelListLength())
        {
            CurrentState = Match3.DailyChallengeState.Completed;
        }else{
            CurrentState = Match3.DailyChallengeState.Progress;
        }   
    }

    public void RecalculateExpired()
    {
        // With EndTime 100 the challenge counts as expired from time 100 on; EndTime 0 never
        // expires here.
        Expired = EndTime > 0 && EndTime <= DateTimeUtils.GetCurrentTime();
    }

    /// <summary>
    /// A Completed challenge keeps its state; Expired is set whatever EndTime is.
    /// </summary>
    public void ChallengeTimeIsUp()
    {
        if (CurrentState == DailyChallengeState.Progress)
        {
            CurrentState = DailyChallengeState.Failed;
        }
        Expired = true;
    }

    public bool IsTimedOffer()
    {
        return EndTime > 0;
    }

    /// <summary>
    /// Expects the history item to exist already; this does not create one.
    /// </summary>
    public void SaveEndTime()
    {
        ChallengeProgress.EndTime = EndTime;
    }

    /// <summary>
    /// With levels "12","15","20" and 1 unlocked, remaining gives [15, 20]. Each entry must parse
    /// as an integer.
    /// </summary>
    public int[] GetMatch3Levels(bool remaining = false)
    {
        int minLevel = 0;

        if (remaining)
            minLevel = GetCurrentMatch3UnlockCount();

        int[] levels = new int[match3Levels.Length - minLevel];
        for (int i = minLevel; i < match3Levels.Length; i++)
        {
            int value = Convert.ToInt32(match3Levels[i]);
            levels[i - minLevel] = value;
        }

        return levels;
    }

    public int Match3LevelListLength()
    {
        return (match3Levels != null) ? match3Levels.Length : 0;
    }

    public bool IsAvailable()
    {
        return GetAvailability() == DailyChallengeAvailabilty.Available;
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure wins, so an expired challenge whose level
    /// bound is unmet reports InsufficientM3Level.
    /// </summary>
    public DailyChallengeAvailabilty GetAvailability()
    {
        if (!CheckMatch3Level())
            return DailyChallengeAvailabilty.InsufficientM3Level;

        if (!CheckQuestCompleted())
            return DailyChallengeAvailabilty.QuestConditionNotFulfilled;

        if (!CheckBuildingRepaired())
            return DailyChallengeAvailabilty.BuildingAvailable;

        if (!CheckDailyLogins())
            return DailyChallengeAvailabilty.DailyLoginsLimitReached;

        if (Requirement != null && !Requirement.IsCompleted())
            return DailyChallengeAvailabilty.RequirementNotCompleted;

        if (Expired)
            return DailyChallengeAvailabilty.Expired;

        if (!CheckReward())
            return DailyChallengeAvailabilty.RewardNotAvailable;

        return DailyChallengeAvailabilty.Available;
    }

    /// <summary>
    /// Only a Progress or Failed challenge completes here; the state then becomes Completed, so a
    /// later call grants nothing more.
    /// </summary>
    public void CheckStatus()
    {
        if (match3Levels == null)
            return;

        if (GetCurrentMatch3UnlockCount() >= Match3LevelListLength())
        {
            if (CurrentState == DailyChallengeState.Progress
             || CurrentState == DailyChallengeState.Failed)
            {
                CurrentState = DailyChallengeState.Completed;
                TakeReward();
                var gameController = GameController.Instance;
                gameController.DailyChallenges.UpdateChallenges();
                AnalyticsController.Instance.TrackChallangeCompleted(gameController.GetMatch3Level());
            }
        }
    }

    /// <summary>
    /// Grants again on each call while IsReceivableFromDCh returns true; nothing here records that
    /// the reward was taken.
    /// </summary>
    public void CheckGotReward()
    {
        if (GetCurrentMatch3UnlockCount() >= Match3LevelListLength()
            && CurrentState == DailyChallengeState.Completed)
        {
            if (Reward == null)
                return;

            if (Reward.IsReceivableFromDCh())
            {
                TakeReward();
            }
        }
    }

    /// <summary>
    /// Analytics gets the entry at the count before the increment, the level just cleared: count 2
    /// reports match3Levels[2] with 2, then the count becomes 3. The count must be below the list
    /// length.
    /// </summary>
    public void AddCurrentUnlockCount()
    {
        int currentCount = GetCurrentMatch3UnlockCount();
        AnalyticsController.Instance.TrackChallangeLevelCompleted(match3Levels[currentCount], currentCount);
        ++currentCount;
        SetCurrentMatch3UnLockCount(currentCount);
        CheckStatus();

        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.LogFormat("AddCurrentUnlockCount- CurrentMatch3UnLockCount: {0}", currentCount);
        }
    }

    /// <summary>
    /// Row resets the count and keeps the state, ToFirstLoss resets it and marks Failed, and Normal
    /// or any other type changes nothing.
    /// </summary>
    public void SubstractCurrentUnlockCount()
    {
        switch (Type)
        {
            case DailyChallengeType.Row:
                SetCurrentMatch3UnLockCount(0);
                break;

            case DailyChallengeType.Normal:
                break;

            case DailyChallengeType.ToFirstLoss:
                SetCurrentMatch3UnLockCount(0);
                CurrentState = DailyChallengeState.Failed;
                break;
        }

        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.LogFormat("SubstractCurrentUnlockCount type: {0}. CurrentMatch3UnLockCount : {1}", Type, GetCurrentMatch3UnlockCount());
        }
    }

    /// <summary>
    /// Goes negative once EndTime has passed.
    /// </summary>
    public int GetSecondsLeft()
    {
        return EndTime - DateTimeUtils.GetCurrentTime();
    }

    /// <summary>
    /// True only on the call where the flag flips; an already expired challenge returns false, so
    /// callers react once.
    /// </summary>
    public bool CheckExpiredNow()
    {
        if (!Expired)
        {
            RecalculateExpired();
            return Expired;
        }

        return false;
    }

    public void StartMatch3Level(bool isStarted)
    {
        var progress = ChallengeProgress;
        if (progress != null)
        {
            progress.Match3LevelStarted = isStarted;

        }
    }

    public bool IsMatch3WasStarted()
    {
        var progress = ChallengeProgress;
        if (progress != null)
            return progress.Match3LevelStarted;
        return false;
    }

    /// <summary>
    /// Looked up on each access rather than cached, so it reflects the stored history as it is now.
    /// </summary>
    private DailyChallengeHistory.DailyChallengeHistoryItem ChallengeProgress
    {
        get
        {
            return StorageController.Instance.DCHistory.GetItemById(Id);
        }
    }

    /// <summary>
    /// A new item starts with zero values, this challenge's EndTime and a false flag.
    /// </summary>
    private DailyChallengeHistory.DailyChallengeHistoryItem GetOrCreateChallengeProgress()
    {
        var progress = ChallengeProgress;
        if (progress == null)
        {
            StorageController.Instance.DCHistory.AddDailyChallengehistoryItem(Id, 0, 0, EndTime, false);
        }
        return StorageController.Instance.DCHistory.GetItemById(Id);
    }

    private void TakeReward()
    {
        Reward.ReceiveReward();
    }

    /// <summary>
    /// The payload sits under a key named after the type, except customization, which reads
    /// "object" and "customization". An unrecognised type leaves Reward null, so the result is
    /// false.
    /// </summary>
    private bool AddRewardByJSON(JSONNode json)
    {
        string resourceType = json["type"];
        switch (resourceType)
        {
            case "dress":
                Reward = new DressReward(json["dress"]);
                break;

            case "animal":
                Reward = new AnimalReward(json["animal"]);
                break;

            case "coins":
                Reward = new CoinsReward(json["coins"].AsInt);
                break;

            case "boosts":
                Reward = new BoostsPackReward(ParseBoosterRewards(json["boosts"]));
                break;

            case "map":
                Reward = new BuildingReward(json["map"]);
                break;

            case "fy":
                Reward = new FYCurrencyReward(json["fy"].AsInt);
                break;

            case "customization":
                Reward = new CustomizationReward(json["object"], json["customization"]);
                break;

            case "quest":
                Reward = new QuestEnabledReward(json["quest"]);
                break;
        }

        return Reward != null;
    }

    /// <summary>
    /// Entries with unrecognised ids are dropped, so the list may be empty.
    /// </summary>
    private List<BoosterReward> ParseBoosterRewards(JSONNode json)
    {
        List<BoosterReward> list = new List<BoosterReward>();
        int length = json.Count;
        for (int i = 0; i < length; i++)
        {
            int count = json[i]["amount"].AsInt;
            switch (((string)json[i]["id"]))
            {
                case "lightning":
                    list.Add(new BoosterReward(BoosterType.Lightning, count));
                    break;

                case "hammer":
                    list.Add(new BoosterReward(BoosterType.Hammer, count));
                    break;

                case "twobombs":
                    list.Add(new BoosterReward(BoosterType.TwoBombs, count));
                    break;

                case "dynamiteandlightning":
                    list.Add(new BoosterReward(BoosterType.DynamiteAndLightning, count));
                    break;
            }
        }

        return list;
    }

    /// <summary>
    /// A node that is not an object, or an unknown type, leaves Requirement null, which
    /// GetAvailability treats as met.
    /// </summary>
    private void AddRequirementByJSON(JSONNode json)
    {
        if (json.AsObject == null)
            return;

        string type = json["type"];
        switch (type)
        {
            case "dress":
                Requirement = new DressRequirement(json["dress"]);
                break;

            case "animal":
                Requirement = new AnimalRequirement(json["animal"]);
                break;

            case "map":
                Requirement = new BuildingRequirement(json["map"]);
                break;

            case "customization":
                Requirement = new CustomizationRequirement(json["object"], json["customization"]);
                break;
        }
    }

    private bool CheckReward()
    {
        return Reward != null && Reward.IsReceivableFromDCh();
    }

    private bool CheckMatch3Level()
    {
        // With min 5 and max 0, level 7 passes and level 3 fails.
        int match3Level = StorageController.Instance.Progress.Match3Level;
        return (MinMatch3Level == 0 || match3Level >= MinMatch3Level)
                       && (MaxMatch3Level == 0 || match3Level <= MaxMatch3Level);
    }

    private bool CheckQuestCompleted()
    {
        // Only an empty id skips the check; a missing quest counts as not complete.
        if (string.Empty.Equals(CompletedQuestIdCondition))
            return true;

        Quest quest = QuestSystem.Instance.GetQuestByName(CompletedQuestIdCondition);
        if (quest == null || quest.Status != Quest.State.Complete)
            return false;

        return true;
    }

    private bool CheckBuildingRepaired()
    {
        // Only an empty id skips the check; the building must exist and be built.
        if (string.Empty.Equals(NeedfullBuildingIdCondition))

            return true;

        Building building = GameController.Instance.Locations.GetBuildingByName(NeedfullBuildingIdCondition);
        if (building == null || !building.IsBuilt())

            return false;

        return true;
    }

    private bool CheckDailyLogins()
    {
        return true;
    }
}
