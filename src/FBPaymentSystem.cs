/*
 * Runs Facebook canvas payments. BuyProduct opens the Facebook pay dialog and records send and
 * result transaction events, but rewards are granted only in CheckPaymentsOnServer. That method
 * reads payment records from the server and grants each completed, unseen payment once per item
 * quantity, then saves storage. Seen payment ids are kept in _payments. Payments in
 * WaitingForServer status are reported by GetConsumedOnClientPaymentIds and moved to
 * ConsumedOnServer by OnPaymentsConsumedOnServer. InitializePaymentSystem must run first, because
 * the other methods use _iapController.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using Facebook.Unity;
using SimpleJSON;

public class FBPaymentSystem : IPaymentSystem
{
	/// <summary>
	/// Set by InitializePaymentSystem and null until then; IsInitialized checks this field.
	/// </summary>
	private IapController _iapController;
		
	/// <summary>
	/// Payment ids this object has already granted, keyed by id, so a payment the server lists
	/// again is not rewarded twice.
	/// </summary>
	private Dictionary<string, FBPayment> _payments = new Dictionary<string, FBPayment>();

	public void InitializePaymentSystem(IapController iapController)
	{
		this._iapController = iapController;
		// Initialization is synchronous, so the controller is told right away.
		this._iapController.OnPaymentSystemInitialized();
	}

	public bool IsInitialized()
	{
		return _iapController != null;
	}

    public void BuyProduct(IAPProduct iapProduct)
    {
        // The product must be an FBProduct, because the as-cast yields null for any other type.
        var fbProduct = iapProduct as FBProduct;

        // The URL is the base URL + "fb/" + FBKey + ".html". GetProductIdFromUrl strips these
        // parts off again to get the FBKey back from server records.
        string url = ConstantsNetwork.GetBaseURL() + "fb/" + fbProduct.FBKey + ".html";
        FacebookDelegate<IPayResult> callback = result =>
        {
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                UnityEngine.Debug.Log("PAYMENT ERROR INFO = " + result.Cancelled + " " + (result.Error ?? "null") + " " + result.ErrorCode);
                UnityEngine.Debug.Log(result.RawResult);
            }

            // Schedules a server check in 3 seconds whatever the outcome; this callback grants no
            // rewards.
            GameServer.Instance.DelayedCheck(3f);

            // Result status codes sent: 5 on error, 3 on cancel, and 4 on success with Facebook's
            // payment_id as the external id.
            if (result.Error != null)
            {
                AddTxnResultEvent(iapProduct, 5, string.Empty);
            }
            else if (result.Cancelled)
            {
                AddTxnResultEvent(iapProduct, 3, string.Empty);
            }
            else
            {    
                AddTxnResultEvent(iapProduct, 4, result.ResultDictionary["payment_id"].ToString());
                _iapController.ShowThankForPurchaseWindow();
            }
        };

        FB.Canvas.Pay(url, "purchaseitem", quantity: 1, callback: callback);
        // Records the send event just after opening the dialog. This generates the internal id
        // that AddTxnResultEvent reads back later.
        AddSendTxnEvent(iapProduct);
    }

        public int GetPaymentMethodId()
	{
		return 1;
	}

		/// <summary>
		/// Lazily yields the ids of payments in WaitingForServer status.
		/// </summary>
		public IEnumerable<string> GetConsumedOnClientPaymentIds()
		{
				foreach (KeyValuePair<string, FBPayment> kv in _payments)
				{
						var payment = kv.Value;
						if (payment.Status == FBPaymentStatus.WaitingForServer)
						{
								yield return payment.Id;
						}
				}
		}

		/// <summary>
		/// Moves every WaitingForServer payment to ConsumedOnServer. Only the payment objects
		/// change, not the dictionary, so the loop can keep enumerating.
		/// </summary>
		public void OnPaymentsConsumedOnServer()
		{
				foreach (KeyValuePair<string, FBPayment> kv in _payments)
				{
						var payment = kv.Value;
						if (payment.Status == FBPaymentStatus.WaitingForServer)
						{
								payment.Status = FBPaymentStatus.ConsumedOnServer;
								if (ResourceManager.GetGeneralSettings().DebugMode)
								{
										UnityEngine.Debug.LogWarningFormat("FB payment proccessed on server (id: {0})", payment.Id);
								}
						}
				}
		}

		public void CheckPaymentsOnServer(JSONArray paymentsData)
		{
               // A null or empty array returns early and skips the save at the end.
               if (paymentsData == null)
                       return;
               if (paymentsData.Count == 0)
                       return;
               UnityEngine.Debug.Log(paymentsData.Count);   
               for (int i = 0; i < paymentsData.Count; ++i)
               {
               // Records whose status is not exactly "completed" are skipped.
               if (string.Compare((string)paymentsData[i]["status"], "completed") != 0)
                       continue;
               string id = (string)paymentsData[i]["id"];
               // Empty ids are skipped. AddPayment returns false for ids already in _payments, so
               // each payment id is granted at most once by this object.
               bool isNewPayment = !string.IsNullOrEmpty(id) && AddPayment(id);
               if (!isNewPayment)
                       continue;
               // A "test" value of 1 marks a test payment, which changes result events and logging
               // in OnProductPurchased.
               bool testing = paymentsData[i]["test"].AsInt == 1;
               JSONArray items = paymentsData[i]["items"].AsArray;
               for (int j = 0; j < items.Count; ++j)
               {
                       string productKey = GetProductIdFromUrl((string)items[j]["product"]);
                       int quantity = items[j]["quantity"].AsInt;
                       var iapProduct = _iapController.ProductsStorage.GetFbProductByFBKey(productKey);
                       if (ResourceManager.GetGeneralSettings().DebugMode)
                       {
                               UnityEngine.Debug.LogWarningFormat("FB payment received (id: {0}, product: {1}, quantity: {2})", productKey, iapProduct, quantity);
                       }
                       // Grants once per unit: a quantity of 3 calls OnProductPurchased three
                       // times with the same payment id.
                       for (int k = 0; k < quantity; ++k)
                               OnProductPurchased(iapProduct, id, testing);
                       }
               }
               // Saves once after all records, even when no new payment was found.
               StorageController.Instance.SaveAll(false);
	}

	private void OnProductPurchased(IAPProduct iapProduct, string paymentId, bool testing)
	{
		// Facebook prices are reported as PriceUSD with a fixed "USD" currency code.
		var localizedPrice = iapProduct.PriceUSD;
		var metaData = new MetaData
		{
			localizedPrice = localizedPrice.ToString(),
			currencyCode = "USD",
		};
		
		_iapController.OnProductPurchased(iapProduct, metaData);
		// Adds a result event with status 1 for real payments in any environment, and for test
		// payments only outside Production.
		if (!testing || ResourceManager.GetGeneralSettings().environment != GeneralSettings.Environment.Production)
		{
			AddTxnResultEvent(iapProduct, 1, paymentId);
		}
				
		var eventParameters = new Dictionary<string, object>
		{
			{ "fb_level", StorageController.Instance.Progress.Match3Level},
			{ "itemId", iapProduct.Key }
		};
		
		// Test payments skip Facebook purchase and app-event logging.
		if (!testing)
		{
			FB.LogPurchase(localizedPrice, "USD", eventParameters);
			try
			{
				// Uses the last character of Key as the pack suffix, so a key ending in "3" logs
				// "purchased_coint_pack_3". The empty catch drops failures such as an empty Key.
				var coinsPostfix = iapProduct.Key.Substring(iapProduct.Key.Length-1, 1);
				Dictionary<string, object> eventParams = eventParameters;
				FB.LogAppEvent("purchased_coint_pack_" + coinsPostfix, eventParameters: eventParams);
			}
			catch {}
		}			
		if (AnalyticsController.HasInstance)
		{
			AnalyticsController.Instance.TrackFBPurchase(iapProduct.Key, paymentId, localizedPrice, testing, iapProduct.GetCoinsValue());
		}
	}

	/// <summary>
	/// Inverts the URL built in BuyProduct by removing ".html", "fb/" and the base URL. Every
	/// occurrence is removed, not only the prefix and suffix.
	/// </summary>
	private string GetProductIdFromUrl(string url)
	{
		const string urlStartSuffix = ".html";
		const string urlEndStuffix = "fb/";
		string urlEndProtocol = ConstantsNetwork.GetBaseURL();
		return url
				.Replace(urlStartSuffix, string.Empty)
				.Replace(urlEndStuffix, string.Empty)
				.Replace(urlEndProtocol, string.Empty);
	}

	public bool IsRestorePurchasesRequired()
	{
		return false;
	}

	public void RestorePurchases()
	{
		
	}
		
	public IAPProduct CreateProductByStoreData(JSONNode jsonClass)
	{		
		return new FBProduct(jsonClass);
	}

	public IAPProduct CreateProductBySpecialOffer(ISpecialOfferProduct specialOfferProduct)
	{
		return new FBProduct(specialOfferProduct);
	}

	/// <summary>
	/// A new id is added with status ConsumedOnClient and the method returns true. A duplicate id
	/// returns false and is left unchanged.
	/// </summary>
	private bool AddPayment(string id)
	{	
		if (!_payments.ContainsKey(id))
		{			
			_payments.Add(id, new FBPayment(id));
			_payments[id].Status = FBPaymentStatus.ConsumedOnClient;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Generates and saves a fresh internal transaction id for this product key. Price and currency
	/// come from the product.
	/// </summary>
	private void AddSendTxnEvent(IAPProduct iapProduct)
	{
		var metaData = new MetaData
		{
			localizedPrice = iapProduct.GetPrice(),
			currencyCode = iapProduct.GetCurrency(),
			internalTxnId = _iapController.Internal.GenerateInternalId(iapProduct.Key),
		};

		GameServer.Instance.SessionTracker.AddIAPEvent(GameServerOfflineEventType.SendTransaction, iapProduct, metaData, 0);
	}

	/// <summary>
	/// Reuses the internal id stored by the latest AddSendTxnEvent for this key, or creates one if
	/// none is stored.
	/// </summary>
	private void AddTxnResultEvent(IAPProduct iapProduct, int txnStatus, string externalTxnId)
	{
		var metaData = new MetaData
		{
			localizedPrice = iapProduct.GetPrice(),
			currencyCode = iapProduct.GetCurrency(),
			internalTxnId = _iapController.Internal.GetInternalId(iapProduct.Key),
			externalTxnId = externalTxnId
		};

		GameServer.Instance.SessionTracker.AddIAPEvent(GameServerOfflineEventType.TransactionResult, iapProduct, metaData, txnStatus);
	}
}
