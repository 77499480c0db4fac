/// <summary>
/// A mail's coins reward: grants Amount as reward coins and is shown with the "coins" prefab.
/// </summary>
public class CoinsMailReward : MailRewardBase
{
    public int Coins
    {
        get { return Amount; }
    }

    public override void ReceiveReward()
    {
        MonoSingleton<GameController>.Instance.AddRewardCoins(Coins);
    }

    public override string GetUIPrefabName()
    {
        return "coins";
    }
}
