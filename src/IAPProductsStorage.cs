/*
 * Indexes products by Key in a dictionary and keeps bank products in a separate list in insertion
 * order. Lookups by key or by Facebook key go through the dictionary.
 */
using System.Collections.Generic;
using System.Linq;

public class IAPProductsStorage
{
    private Dictionary<string, IAPProduct> _dict = new Dictionary<string, IAPProduct>();
    private List<IAPProduct> _bankProducts = new List<IAPProduct>();

    /// <summary>
    /// A duplicate key is not indexed again, but the product is still appended to the bank list.
    /// </summary>
    public void AddBankProduct(IAPProduct iapProduct)
    {
        AddNewProductItem(iapProduct);
        _bankProducts.Add(iapProduct);
    }

    public void AddSpecialOfferProduct(IAPProduct iapProduct)
    {
        AddNewProductItem(iapProduct);
    }

    public IAPProduct GetItemByProductKey(string productKey)
    {
        if (_dict.ContainsKey(productKey))
        {
            return _dict[productKey];
        }
        return null;
    }
		
    public List<IAPProduct> GetBankProducts()
    {
        // Returns the internal list itself, so a caller's changes affect this storage.
        return _bankProducts;
    }

    public IEnumerable<IAPProduct> GetProducts()
    {
        return _dict.Values;
    }

    private void AddNewProductItem(IAPProduct iapProduct)
    {
        var productKey = iapProduct.Key;
        if (!_dict.ContainsKey(productKey))
        {
            _dict.Add(productKey, iapProduct);
        }
    }

    /// <summary>
    /// Scans products one by one and returns the first FBProduct whose FBKey matches exactly, or
    /// null.
    /// </summary>
    public FBProduct GetFbProductByFBKey(string fbKey)
    {
        return _dict.Values
            .Where(x => x is FBProduct)
            .FirstOrDefault(x => string.Compare((x as FBProduct).FBKey, fbKey) == 0) as FBProduct;
    }
}
