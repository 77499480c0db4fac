/*
 * Base for every reward kind: it holds the amount and gives defaults that subclasses override,
 * namely receive nothing, worth zero coins and an amount text shown only above one.
 * CreateRewardByType is the factory that turns a RewardType and an amount into the matching
 * subclass.
 */
using System.Xml;

public abstract class BaseReward
{
    protected int _amount;
	
	/// <summary>
	/// A reward with nothing of this game's to give (the FY currency) receives nothing.
	/// </summary>
	public virtual void ReceiveReward()
	{
	}

	/// <summary>
	/// Rewards that are never shown as an item have no prefab.
	/// </summary>
	public virtual string GetUIPrefabName()
	{
		throw new System.NotSupportedException();
	}
	
	/// <summary>
	/// Rewards built this way, such as those keyed by an id, keep an amount of 0.
	/// </summary>
	public BaseReward() : this(0)
	{
	}
	
	public BaseReward(int amount)
	{
		_amount = amount;
	}
	
	public override string ToString()
	{
		return "BaseReward";
	}
	
	public int GetAmount()
	{
		return _amount;
	}

	public virtual int GetCoinsValue()
	{
		return 0;
	}

    public static BaseReward CreateRewardByType(RewardType rewardType, int amount)
    {
        // Each booster type maps to a BoosterReward carrying that BoosterType; any RewardType
        // value not listed here falls back to a CoinsReward of the same amount.
        switch (rewardType)
        {
            case RewardType.Coins:
                return new CoinsReward(amount);

            case RewardType.BoosterHammer:
                return new BoosterReward(BoosterType.Hammer, amount);

            case RewardType.BoosterTwoBombs:
                return new BoosterReward(BoosterType.TwoBombs, amount);

            case RewardType.BoosterLightning:
                return new BoosterReward(BoosterType.Lightning, amount);

            case RewardType.BoosterDynamiteAndLightning:
                return new BoosterReward(BoosterType.DynamiteAndLightning, amount);

            case RewardType.BoosterSwap:
                return new BoosterReward(BoosterType.Swap, amount);

            case RewardType.BoosterDepthBomb:
                return new BoosterReward(BoosterType.DepthBomb, amount);

            case RewardType.BoosterMegaBomb:
                return new BoosterReward(BoosterType.MegaBomb, amount);

            case RewardType.LivesRefill:
                return new LivesRefillReward(amount);

            case RewardType.OneLiveRefill:
                return new OneLiveRefillReward(amount);

            case RewardType.RandomCoins:
                return new RandomCoinsReward(amount);

            default:
                return new CoinsReward(amount);
        }
    }

    public virtual string GetUIPrefabNameSpecialOffers()
    {
        // Special-offer screens use the regular prefab unless a subclass gives a separate one.
        return GetUIPrefabName();
    }

    public virtual string GetUIText()
    {
        // An amount of 1 or less shows no number: 5 gives "5", while 1 and 0 give an empty string.
        return _amount > 1 ? _amount.ToString() : string.Empty;
    }

    public virtual bool ReadAdditionalParamsFromXml(XmlReader subtree)
    {
        // The default reads nothing from the subtree and reports success.
        return true;
    }

    public virtual bool IsReceivableFromDCh()
    {
        return true;
    }

    public virtual string GetUITextForFriendInvitation()
    {
        return GetUIText();
    }
}
