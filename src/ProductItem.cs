/*
 * Wraps the local StoreProductData given to the constructor, together with a write-only store
 * Product. Price and currency are read from that Product's metadata, so MobileProductData must be
 * set before GetPrice or GetCurrency is called.
 */
using UnityEngine.Purchasing;

public class ProductItem
{

    private Product _mobileProductData;
    private StoreProductData _localProductData;

    public ProductItem(StoreProductData localProductData)
    {
        _localProductData = localProductData;
    }

    public Product MobileProductData
    {
        set { _mobileProductData = value; }
    }

    public StoreProductData LocalProductData
    {
        get { return _localProductData; }
    }

    public string GetPrice()
    {
        return _mobileProductData.metadata.localizedPrice.ToString();
    }

    public string GetCurrency()
    {
        return _mobileProductData.metadata.isoCurrencyCode;
    }
}
