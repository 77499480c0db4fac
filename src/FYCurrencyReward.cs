/// <summary>
/// Reward that only passes its amount to BaseReward and adds no behavior of its own.
/// </summary>
public class FYCurrencyReward : BaseReward
{
	public FYCurrencyReward(int amount)
		:base(amount)
	{ }
}
