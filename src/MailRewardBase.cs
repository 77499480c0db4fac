/// <summary>
/// A reward carried by a mail; it is received when the mail is claimed.
/// </summary>
public abstract class MailRewardBase
{
    public int Amount;

    public abstract void ReceiveReward();

    /// <summary>
    /// Name of the reward item prefab under Resources/RewardPrefabs.
    /// </summary>
    public abstract string GetUIPrefabName();

    public virtual string GetUIText()
    {
        // As for BaseReward: an amount of 1 or less shows no number.
        return Amount > 1 ? Amount.ToString() : string.Empty;
    }
}
