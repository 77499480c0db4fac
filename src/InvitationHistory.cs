/// <summary>
/// Invite counters. AddInviteFriends adds to the total and, when the analytics singleton exists,
/// reports the old and new values. UpdateFBInviterId fills the inviter id from Facebook only while
/// it is empty. StoreInvitationReward counts rewards in a window that starts at the first one.
/// GetActualRewardDayCount zeroes the window once the current time passes its start by more than
/// 86400; for example, a start of 1000 and a current time of 87401 give 0.
/// </summary>
public class InvitationHistory
{
    public int FriendsInvited { get; set; }

    public string InviterSocialId { get; set; }

    public int RewardDayStartTime { get; set; }

    public int RewardDayCount { get; set; }

    public void AddInviteFriends(int amount)
    {
        var oldValue = FriendsInvited;
        FriendsInvited += amount;

        if (MonoSingleton<AnalyticsController>.HasInstance)
        {
            MonoSingleton<AnalyticsController>.Instance.TrackNewFriendsInvited(oldValue, FriendsInvited);
        }
    }

    public void UpdateFBInviterId()
    {
        if (string.IsNullOrEmpty(InviterSocialId))
        {
            InviterSocialId = FacebookActions.GetFBInviterId();
            if (!string.IsNullOrEmpty(InviterSocialId))
            {
                UnityEngine.Debug.Log("Update inviter social id = " + InviterSocialId);
            }
        }
    }

    public void StoreInvitationReward()
    {
        if (RewardDayCount == 0)
        {
            RewardDayStartTime = DateTimeUtils.GetCurrentTime();
        }
        RewardDayCount++;
    }

    public int GetActualRewardDayCount()
    {
        if (DateTimeUtils.GetCurrentTime() > RewardDayStartTime + 86400)
        {
            RewardDayStartTime = 0;
            RewardDayCount = 0;
        }
        return RewardDayCount;
    }
}
