/*
 * Supplies the iOS specifics for the shared mobile store flow: it takes the payload from the
 * receipt, names the platform "ios", prefixes external transaction ids with "gc." and reports
 * payment method 10.
 */
using System;
using UnityEngine;
using SimpleJSON;
using UnityEngine.Purchasing;

public class AppStorePaymentSystem : MobileStorePaymentSystem
{
	protected override string GetPayload(string receiptString)
	{  
		AppStoreReceipt receipt = null;
		try
		{
			receipt = new AppStoreReceipt(receiptString);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("TrackIOSPurchase parse receipt error: " + e);
		}

		// If the receipt fails to parse, the error is logged and null is returned instead of an
		// exception.
		var payload = receipt != null ? receipt.Payload : null;
		var testMode = !(ResourceManager.GetGeneralSettings().environment == GeneralSettings.Environment.Production);
		 
		return payload;
	}
	
	protected override string GetPlatformName ()
	{
		return "ios";
	}

	protected override string GetInternalTxnId(string externalTxnId)
	{
		return string.Format("gc.{0}", externalTxnId);
	}

	public override int GetPaymentMethodId ()
	{
		return 10;
	}
}
