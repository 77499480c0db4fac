public class BoosterMailReward : MailRewardBase
{
    public BoosterType Type;

    public override void ReceiveReward()
    {
        MonoSingleton<GameController>.Instance.AddBooster(Type, Amount);
    }

    public override string GetUIPrefabName()
    {
        // The same prefab names as BoosterReward: the lowercase booster name.
        return Type.ToString().ToLower();
    }
}
