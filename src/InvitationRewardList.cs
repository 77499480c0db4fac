/// <summary>
/// An immutable pairing of a friend-count threshold with the rewards that GetRewardList returns
/// once that threshold is reached.
/// </summary>
public class InvitationRewardList
{
    public InvitationRewardList(int users, RewardsList rewardsList)
    {
        Users = users;
        RewardsList = rewardsList;
    }

    public int Users { get; private set; }

    public RewardsList RewardsList { get; private set; }
}
