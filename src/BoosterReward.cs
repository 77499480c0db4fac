/// <summary>
/// A stack of one booster type: receiving adds the amount to GameController, and its coin value is
/// the amount times that booster's price in GameSettings, e.g. 3 boosters at 150 coins are worth
/// 450.
/// </summary>
public class BoosterReward : BaseReward
{
	private BoosterType _boosterType;

	public BoosterReward(BoosterType boosterType, int amount) : base(amount)
	{
		_boosterType = boosterType;
	}
	
	public BoosterType GetBoosterType()
	{
		return _boosterType;
    }
	
	public override string ToString()
	{
		return "BoosterReward";
	}
	
	public override void ReceiveReward()
	{
		MonoSingleton<GameController>.Instance.AddBooster(_boosterType, _amount);
	}

	public override string GetUIPrefabName()
	{
		// The prefab name is the lowercase enum name, e.g. Hammer gives "hammer", and offers use
		// "booster_hammer".
		return _boosterType.ToString().ToLower();
	}

	public override string GetUIPrefabNameSpecialOffers()
	{
		return "booster_" + _boosterType.ToString().ToLower();
	}

	public override int GetCoinsValue()
	{
		return _amount * ResourceManager.GetGameSettings().GetBoosterPrice(_boosterType);
	}

	public override string GetUITextForFriendInvitation()
	{
		var ret = base.GetUITextForFriendInvitation();
		// Adds an "x" to a shown count: amount 3 gives "3x", while amount 1 stays empty.
		return string.IsNullOrEmpty(ret) ? string.Empty : ret + "x";
	}
}
