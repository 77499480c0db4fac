/*
 * Coin reward whose payout is drawn at random each time it is received. The draw falls between the
 * mincoins and maxcoins attributes read from XML, and reading then continues in the base class.
 */
using System;
using System.Xml;
using UnityEngine;

public class RandomCoinsReward : BaseReward
{
    private int _minCoins, _maxCoins;

	public RandomCoinsReward(int amount)
		:base(amount)
	{
		
	}
	
	public override string ToString()
	{
		return "RandomCoinsReward";
	}

    public override void ReceiveReward() {
        // Integer Random.Range excludes its upper bound, so the added one makes maxcoins
        // reachable. With 10 and 20, payouts run from 10 through 20.
        int amount = UnityEngine.Random.Range(_minCoins, _maxCoins + 1);
        MonoSingleton<GameController>.Instance.AddRewardCoins(amount);
    }

    public override string GetUIPrefabName()
    {
        return "coins";
    }

    public override bool ReadAdditionalParamsFromXml(XmlReader subtree)
    {
        _minCoins = Convert.ToInt32(subtree.GetAttribute("mincoins"));
        // Convert.ToInt32 turns a missing (null) attribute into 0 and throws on non-numeric text.
        _maxCoins = Convert.ToInt32(subtree.GetAttribute("maxcoins"));
        return base.ReadAdditionalParamsFromXml(subtree);
    }
}
