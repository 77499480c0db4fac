namespace Assets.Scripts.Core.UI
{
    /// <summary>
    /// Whether a daily challenge can be played now, or the first reason it cannot.
    /// </summary>
    public enum DailyChallengeAvailabilty
    {
        Available,
        InsufficientM3Level,
        QuestConditionNotFulfilled,
        BuildingAvailable,
        DailyLoginsLimitReached,
        RequirementNotCompleted,
        Expired,
        RewardNotAvailable
    }
}
