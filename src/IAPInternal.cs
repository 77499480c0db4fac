/*
 * Declares a plain holder for product data and builds internal transaction ids. GenerateInternalId
 * stores each id in PlayerPrefs under "txn." plus the product key. GetInternalId returns that
 * stored id, or generates one if none is stored.
 */
using UnityEngine;

public class StoreProductData
{
    public string ProductKey;    
    public string GpKey;
    public string IosKey;                    
    public UnityEngine.Purchasing.ProductType ProductType;
    public RewardsList RewardsList;
    public float Price;
}

public class IAPInternal  
{
	public string GenerateInternalId (string productKey)
	{
		// The id has the shape "gp.<productKey>.<GetActualId>.<ms>". The store id here is always
		// "gp", whichever payment system calls it.
		string internalId = string.Format("{0}.{1}.{2}.{3}"
			, GetStoreId()
			, productKey
			, GameServer.Instance.GetActualId
			, DateTimeUtils.GetCurrentTimeInMs()
		);

		PlayerPrefs.SetString("txn." + productKey, internalId);
		PlayerPrefs.Save();

		return internalId;
	}

	public string GetInternalId(string productKey)
	{
		var internalId = PlayerPrefs.GetString("txn." + productKey);
		if(string.IsNullOrEmpty(internalId))
		{
			internalId = GenerateInternalId(productKey);
		}
		return internalId;
	}  

	private string GetStoreId()
	{
		return "gp";
	}
}
