/*
 * Holds a store product with its receipt payload and deposit data.
 */
using UnityEngine.Purchasing;

public class IAPPendingItem
{
	public IAPPendingItem()
	{
	}

	public Product Product { get; set; }
	public string Payload { get; set; }
	public JSONObject DepositData { get; set; }
}
