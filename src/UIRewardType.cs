/// <summary>
/// What the reward popup shows.
/// </summary>
public enum UIRewardType
{
    Coins,
    Lifes,
    Facebook
}
