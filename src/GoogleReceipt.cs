/*
 * Parses a receipt made of three nested JSON layers. The outer receipt holds Store, TransactionID
 * and Payload; Payload is itself JSON with "json" and "signature"; and the "json" string holds the
 * purchase's orderId. Each value is logged as it is read.
 */
using UnityEngine;
using SimpleJSON;

public class GoogleReceipt
{
	public GoogleReceipt(string receiptString)
	{
		JSONNode googlePlayReceiptJson = JSONNode.Parse(receiptString);
		string store = (string)googlePlayReceiptJson["Store"];
		UnityEngine.Debug.Log("Store: " + store);

		TransactionId = (string)googlePlayReceiptJson["TransactionID"];
		UnityEngine.Debug.Log("TransactionID: " + TransactionId);

		Payload = (string)googlePlayReceiptJson["Payload"];
		UnityEngine.Debug.Log("Payload: " + Payload);

		JSONNode payloadJson = JSONNode.Parse(Payload);

		JSON = (string)payloadJson["json"];
		UnityEngine.Debug.Log("JSON: " + JSON);

		Signature = (string)payloadJson["signature"];
		UnityEngine.Debug.Log("Signature: " + Signature);

		// Parses the same string stored in JSON again to reach orderId.
		JSONNode purchase = JSONNode.Parse((string)payloadJson["json"]);
		OrderId = (string)purchase["orderId"];
		UnityEngine.Debug.Log("OrderId: " + OrderId);
	}

	public string Payload { get; private set; }
	public string JSON { get; private set; }
	public string Signature { get; private set; }
	public string TransactionId { get; private set; }
	public string OrderId { get; private set; }

	public bool IsTestPurchase()
	{
		// A purchase counts as a test when orderId is missing or empty.
		return string.IsNullOrEmpty(OrderId);
	}
}
