/*
 * A special offer bought through the app store. It reads its product keys and USD price from JSON
 * and resolves the matching IAP products for price labels and purchase. Its location check adds
 * store conditions: IAP must be initialized, the product must be purchasable, and a one-time offer
 * must not have been bought yet. The previous product key names another product whose store price
 * is shown as the old price.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Server;
using SimpleJSON;

public class StoreSpecialOffer : SpecialOffer, ISpecialOfferProduct
{
    #region Properties

    public string ProductKey { get; set; }

    public string StoreKey { get; set; }

    public string PreviousProductKey { get; set; }

    public float Price { get; set; }

    #endregion

    #region JSON

    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);

        // productKey holds a generic key plus a store id per platform, and the platform type picks
        // the field.
        ProductKey = json["productKey"]["key"];
        StoreKey = json["productKey"][ConstantsNetwork.GetPlatformType()];
        // Inside productKey, the price sits under the platform name prefixed with $; a non-numeric
        // value makes Convert.ToSingle throw.
        PreviousProductKey = json["previousProductKey"]["key"];
        // The price string is parsed with the invariant culture, so it does not depend on the
        // device locale.
        Price = System.Convert.ToSingle((string)json["productKey"]["$" + ConstantsNetwork.GetPlatformType()], System.Globalization.CultureInfo.InvariantCulture);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Shows the store price, then a space, then the currency; price 4.99 and currency USD give
    /// "4.99 USD".
    /// </summary>
    public override string GetLocalizedOldPriceText()
    {
        var iapProduct = GetPreviousIAPProduct();

        var originalPrice = iapProduct.GetPrice();
        var currency = iapProduct.GetCurrency();

        return string.Format("{0} {1}", originalPrice, currency);
    }

    public override string GetLocalizedNewPriceText()
    {
        var iapProduct = GetIAPProduct();

        var originalPrice = iapProduct.GetPrice();
        var currency = iapProduct.GetCurrency();

        return string.Format("{0} {1}", originalPrice, currency);
    }

    public override void Use()
    {
        // Buys through IapController by resolving the product key in its storage.
        var storeItemInfo = MonoSingleton<IapController>.Instance.ProductsStorage.GetItemByProductKey(GetProductKey());
        MonoSingleton<IapController>.Instance.BuyProductID(storeItemInfo);
    }

    public override bool IsAvailableOnLocation(SpecialOfferLocation location)
    {
        if (!base.IsAvailableOnLocation(location))
        {
            return false;
        }
        // Store prices and purchasability are unknown before IAP is initialized, so the offer
        // stays hidden until then.
        if (!MonoSingleton<IapController>.Instance.IsInitialized())
        {
            return false;
        }


        var iapProduct = GetIAPProduct(); // получаем свой продукт в IAPContoller по его продуктовому ключу
        
        if (!iapProduct.IsProductInitialized()) // проверка на то, что продукт может покупаться с магазина
        {
            return false;
        }
        // проверка на то, что этот продукт еще не покупался,
        // и есть флаг на то, что его можно покупать лишь один раз.
        if (OneTimePurchase && MonoSingleton<StorageController>.Instance.IAPHistory.IsProductPurchased(iapProduct))
        {
            return false;
        }
        return true;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Resolves the product named by PreviousProductKey, which supplies the old price text.
    /// </summary>
    public IAPProduct GetPreviousIAPProduct()
    {
        var productKey = PreviousProductKey;
        return MonoSingleton<IapController>.Instance.ProductsStorage.GetItemByProductKey(productKey);
    }

    private IAPProduct GetIAPProduct()
    {
        string productKey = GetProductKey();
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
        // Returns the price parsed from JSON, not the localized store price.
        return Price;
    }

    public string GetMobileStoreKey()
    {
        return StoreKey;
    }

    public string GetHistoryKey()
    {
        // Purchase history uses the same product key that GetProductKey returns.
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
