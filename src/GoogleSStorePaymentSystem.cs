/*
 * Supplies the Android specifics for the shared mobile store flow: it reads the payload through
 * GoogleReceipt, names the platform "android", prefixes transaction ids with "gp." and reports
 * payment method 9.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class GoogleSStorePaymentSystem : MobileStorePaymentSystem
{
	protected override string GetPayload(string receiptString)
	{  			
		GoogleReceipt receipt = null;
		try
		{
			receipt = new GoogleReceipt(receiptString);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("TrackIOSPurchase parse receipt error: " + e);
		}

		// If the receipt fails to parse, the error is logged and null is returned.
		var payload = receipt != null ? receipt.Payload : null;
		var testMode = receipt != null && receipt.IsTestPurchase();
		return payload;
	}
	
	protected override string GetPlatformName()
	{
		return "android";
	}

	protected override string GetInternalTxnId(string externalTxnId)
	{
		return string.Format("gp.{0}", externalTxnId);
	}

	public override int GetPaymentMethodId()
	{
		return 9;
	}
}
