/*
 * A product for mobile stores that adds Google Play and iOS store ids and a Unity IAP product type
 * to the shared product data. Once MobileProductData is assigned, price and currency come from the
 * store's localized metadata instead of the base USD values.
 */
using SimpleJSON;
using UnityEngine.Purchasing;

public class IAPMobileProduct : IAPProduct
{
    public IAPMobileProduct(JSONNode jsonClass) : base(jsonClass)
    {
        GPKey = (string)jsonClass["gpProductId"];
        IOSKey = (string)jsonClass["iosProductId"];
        string productType = (string)jsonClass["productType"];

        // A missing or unknown type string leaves ProductType at its default enum value.
        switch (productType)
        {
            case "consumable":
                ProductType = UnityEngine.Purchasing.ProductType.Consumable;
                break;
            case "nonconsumable":
                ProductType = UnityEngine.Purchasing.ProductType.NonConsumable;
                break;
            case "subscription":
                ProductType = UnityEngine.Purchasing.ProductType.Subscription;
                break;
        }

        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            UnityEngine.Debug.Log(string.Format("key: '{0}' gpId: '{1}'", Key, GPKey));
        }
    }


    public IAPMobileProduct(ISpecialOfferProduct specialOfferProduct) : base(specialOfferProduct)
    {
        // Special offers set only the Google Play id; IOSKey stays null and the type is always
        // Consumable.
        GPKey = specialOfferProduct.GetMobileStoreKey();
        ProductType = UnityEngine.Purchasing.ProductType.Consumable;
    }

    public string GPKey { get; private set; }

    public string IOSKey { get; private set; }

    public UnityEngine.Purchasing.ProductType ProductType { get; private set; }

    /// <summary>
    /// Assigned from outside the class; IsProductInitialized stays false until then.
    /// </summary>
    public Product MobileProductData { get; set; }

    public override bool IsProductInitialized()
    {
        return MobileProductData != null;
    }

    public override string GetPrice()
    {
        return IsProductInitialized() ? MobileProductData.metadata.localizedPrice.ToString() : base.GetPrice();
    }

    public override string GetCurrency()
    {
        return IsProductInitialized() ? MobileProductData.metadata.isoCurrencyCode : base.GetCurrency();
    }
}
