/*
 * A purchasable mini pack inside a combined offer, filled from JSON with product keys and a USD
 * price like StoreSpecialOffer. It resolves its IAP products to build price labels and to buy.
 * Readiness and sold-out state come from the store product and the purchase history.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Server;
using SimpleJSON;

public class StoreSpecialOfferMiniPack : SpecialOfferMiniPack, ISpecialOfferProduct
{
    #region Properties

    public string ProductKey { get; set; }

    public string StoreKey { get; set; }

    public string PreviousProductKey { get; set; }

    public float Price { get; set; }

    #endregion

    #region JSON

    protected override void InitByJSON(JSONNode json, int offerVersion)
    {
        // The offer version is handed down from the combined offer and stored by the base class.
        base.InitByJSON(json, offerVersion);

        ProductKey = json["productKey"]["key"];
        // The platform type picks which store id is read from productKey.
        StoreKey = json["productKey"][ConstantsNetwork.GetPlatformType()];
        PreviousProductKey = json["previousProductKey"]["key"];
        // The price string is parsed with the invariant culture, so it does not depend on the
        // device locale.
        Price = System.Convert.ToSingle((string)json["productKey"]["$" + ConstantsNetwork.GetPlatformType()], System.Globalization.CultureInfo.InvariantCulture);
    }

    #endregion

    #region Public methods

    public override bool IsInitialized()
    {
        // Unlike StoreSpecialOffer, this checks only the store product, not IAP initialization or
        // one-time purchase.
        return GetIAPProduct().IsProductInitialized(); // То, что данный продукт был инициализирован из магазина
    }

    public override string GetLocalizedOldPriceText()
    {
        var iapProduct = GetPreviousIAPProduct();

        string originalPrice = iapProduct.GetPrice();
        string currency = iapProduct.GetCurrency();

        // Shows the price, then a space, then the currency, both as strings from the previous
        // product.
        return string.Format("{0} {1}", originalPrice, currency);
    }

    public override string GetLocalizedNewPriceText()
    {
        var iapProduct = GetIAPProduct();
        string originalPrice = iapProduct.GetPrice();
        string currency = iapProduct.GetCurrency();

        return string.Format("{0} {1}", originalPrice, currency);
    }

    public override void Use()
    {
        var storeItemInfo = MonoSingleton<IapController>.Instance.ProductsStorage.GetItemByProductKey(GetProductKey());
        // Buys through IapController using the product resolved from this pack's key.
        MonoSingleton<IapController>.Instance.BuyProductID(storeItemInfo);
    }

    public override bool IsSoldOut()
    {
        var iapProduct = GetIAPProduct();
        // Sold out once the product is in purchase history, with no one-time flag involved.
        return MonoSingleton<StorageController>.Instance.IAPHistory.IsProductPurchased(iapProduct);
    }

    #endregion

    #region Private methods

    private IAPProduct GetIAPProduct()
    {
        string productKey = GetProductKey();
        return MonoSingleton<IapController>.Instance.ProductsStorage.GetItemByProductKey(productKey);
    }

    private IAPProduct GetPreviousIAPProduct()
    {
        // The old price comes from the product named by PreviousProductKey.
        var productKey = PreviousProductKey;
        return MonoSingleton<IapController>.Instance.ProductsStorage.GetItemByProductKey(productKey);
    }

    #endregion

    #region ISpecialOfferProduct implementation

    public string GetProductKey()
    {
        return ProductKey;
    }

    public RewardsList GetRewardList()
    {
        return RewardsList;
    }

    public float GetUSDPrice()
    {
        return Price;
    }

    public string GetMobileStoreKey()
    {
        return StoreKey;
    }

    public string GetHistoryKey()
    {
        // History is keyed by the same product key that GetProductKey returns.
        return ProductKey;
    }

    public int GetOfferVersion()
    {
        return OfferVersion;
    }

    public string GetPreviousProductKey()
    {
        return PreviousProductKey;
    }

    #endregion
}
