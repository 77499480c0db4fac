/*
 * Parses a purchase receipt JSON string and keeps its TransactionID and Payload fields, logging
 * the Store, TransactionID and Payload values as it reads them.
 */
using SimpleJSON;
using UnityEngine;

public class AppStoreReceipt
{
	public AppStoreReceipt(string receiptString)
	{
		// Callers such as AppStorePaymentSystem.GetPayload catch any exception thrown while
		// building this object.
		JSONNode googlePlayReceiptJson = JSON.Parse(receiptString);
		string store = (string)googlePlayReceiptJson["Store"];
		UnityEngine.Debug.Log("Store: " + store);
	
		this.TransactionId = (string)googlePlayReceiptJson["TransactionID"];
		UnityEngine.Debug.Log("TransactionID: " + TransactionId);		
	   	
		this.Payload = (string) googlePlayReceiptJson["Payload"];
		UnityEngine.Debug.Log("Payload: " + Payload);	
	}
	
	public string Payload { get; private set; } 

	public string TransactionId { get; private set; }
}
