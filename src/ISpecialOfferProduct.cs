/// <summary>
/// A special offer sold as a store product: its keys, rewards, price and history data.
/// </summary>
public interface ISpecialOfferProduct
{
    string GetProductKey();

    RewardsList GetRewardList();

    float GetUSDPrice();

    string GetMobileStoreKey();

    string GetHistoryKey();

    int GetOfferVersion();

    string GetPreviousProductKey();
}
