/*
 * The base product model, built either from a store-data JSON entry or from a special offer. The
 * offer path also fills OfferVersion and PreviousKey and sets IsOfferProduct. Price and currency
 * default to PriceUSD and "USD", and subclasses may override them.
 */
using System.Linq;
using SimpleJSON;

public class IAPProduct
{
    public IAPProduct(JSONNode jsonClass)
    {
        Key = (string)jsonClass["productKey"];
        // Store-data products record purchase history under their own Key, while offers use a
        // separate history key.
        HistoryKey = Key;
        RewardsList = new RewardsList(jsonClass["rewards"].AsArray, "id");
        PriceUSD = jsonClass["price"].AsFloat;
        IsOfferProduct = false;
    }
    
    public IAPProduct(ISpecialOfferProduct specialOfferProduct)
    {
        Key = specialOfferProduct.GetProductKey();
        HistoryKey = specialOfferProduct.GetHistoryKey();
        RewardsList = specialOfferProduct.GetRewardList();
        PriceUSD = specialOfferProduct.GetUSDPrice();
        OfferVersion = specialOfferProduct.GetOfferVersion();
        IsOfferProduct = true;
        PreviousKey = specialOfferProduct.GetPreviousProductKey();
    }

    public string Key { get; private set; }

    public string HistoryKey { get; private set; }

    public RewardsList RewardsList { get; private set; }

    public float PriceUSD { get; private set; }

    public int OfferVersion { get; private set; }

    public bool IsOfferProduct { get; private set; }


    public string PreviousKey { get; private set; }

    public virtual bool IsProductInitialized()
    {
        return true;
    }

    public virtual string GetPrice()
    {
        return PriceUSD.ToString();
    }

    public virtual string GetCurrency()
    {
        return "USD";
    }

    public int GetCoinsValue()
    {
        CoinsReward reward = RewardsList.GetCoinsReward();
        // Counts only the reward returned by GetCoinsReward, whereas GetTotalCoinsValue sums
        // GetCoinsValue over every reward.
        return reward.GetAmount();
    }

    public int GetTotalCoinsValue()
    {
        return RewardsList.Rewards.Sum(x => x.GetCoinsValue());
    }
}
