/// <summary>
/// Coin reward whose coin value equals its amount; receiving passes that amount to
/// GameController.AddRewardCoins.
/// </summary>
public class CoinsReward : BaseReward
{
	public CoinsReward(int amount) : base(amount)
	{
	}
    
	public override string ToString()
	{
		return "CoinsReward";
	}
	
	public override void ReceiveReward ()
	{
		MonoSingleton<GameController>.Instance.AddRewardCoins(_amount);
	}

	public override string GetUIPrefabName()
	{
		return "coins";
	}

	public override int GetCoinsValue()
	{
		return _amount;
	}
}
