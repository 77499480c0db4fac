/*
 * Wraps Unity IAP as an IPaymentSystem, with subclasses supplying the payment method id, the
 * receipt payload, the platform name and the internal transaction id lookup.
 * InitializePaymentSystem registers products and starts UnityPurchasing, and OnInitialized stores
 * the store handles and links store products to local ones. BuyProduct shows a wait window and
 * starts a purchase. ProcessPurchase queues each delivered purchase and returns Pending, and the
 * queue is validated one item at a time on the game server. Success grants the product through
 * IapController and confirms it with the store. An error requeues the item, and a failure records
 * a refusal. Each stage logs a transaction event through the session tracker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;

public abstract class MobileStorePaymentSystem : IStoreListener, IPaymentSystem
{
    /// <summary>
    /// These status codes are sent with TransactionResult events: success on confirm, refused on a
    /// failed validation, user-cancelled or failed from OnPurchaseFailed, and pending from
    /// ProcessPurchase.
    /// </summary>
    private const int TXN_STATUS_SUCCESS = 1;
    private const int TXN_STATUS_REFUSED = 2;
    private const int TXN_STATUS_USER_CANCELED = 3;
    private const int TXN_STATUS_PENDING = 4;
    private const int TXN_STATUS_FAILED = 5;

    /// <summary>
    /// The store handles are static, so once any instance initializes, IsInitialized is true for
    /// every instance.
    /// </summary>
    private static IStoreController _mStoreController;
    private static IExtensionProvider _mStoreExtensionProvider;

    private bool _isProductsInitialized;
    private IapController _iapController;

    private bool _isPurchasesRestored;
    /// <summary>
    /// While this is true a server validation is in flight, and ValidateNext starts no other.
    /// </summary>
    private bool _isValidatingNow;

    private readonly Dictionary<string, Product> _mobileProducts = new Dictionary<string, Product>();
    /// <summary>
    /// Holds purchases awaiting server validation, in arrival order; an item that hits a validation
    /// error goes back to the tail.
    /// </summary>
    private readonly Queue<IAPPendingItem> _pendingItems = new Queue<IAPPendingItem>();

    public abstract int GetPaymentMethodId();
    protected abstract string GetPayload(string receiptString);
    protected abstract string GetPlatformName();
    protected abstract string GetInternalTxnId(string externalTxnId);

    public void InitializePaymentSystem(IapController iapController)
    {
        // The controller is assigned before the early return, so a repeat call rebinds it even
        // when the store is already initialized.
        _iapController = iapController;
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Only IAPMobileProduct entries are registered, each under its Key, with its iOS id for
        // the Apple store and its Google Play id for Google Play.
        foreach (var productItem in _iapController.ProductsStorage.GetProducts())
        {
            var testProduct = productItem as IAPMobileProduct;
            if (testProduct != null)
            {
                builder.AddProduct(testProduct.Key, testProduct.ProductType,
                    new IDs
                    {
                        {testProduct.IOSKey, AppleAppStore.Name},
                        {testProduct.GPKey, GooglePlay.Name}
                    });
            }
        }
        // Initialization is asynchronous; the outcome arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return _mStoreController != null && _mStoreExtensionProvider != null;
    }

    public void BuyProduct(IAPProduct iapProduct)
    {
        var productId = iapProduct.Key;
        try
        {
            if (IsInitialized())
            {
                var product = _mStoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    // The wait window opened here is closed by OnPurchaseFailed or by the
                    // validation callback.
                    var wait = UIMainController.Instance.GetWindow("WaitBackground");
                    wait.BringToTheForeground();
                    wait.OpenWindow();

                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", (product.definition.id)));
                    _mStoreController.InitiatePurchase(product);
                    // AddSendTxnEvent generates the internal transaction id for this Key, and
                    // later result events look it up with GetInternalId.
                    AddSendTxnEvent(iapProduct);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    public bool IsRestorePurchasesRequired()
    {
        // Always false, so callers are told a restore is never needed.
        return false;
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        _isPurchasesRestored = true;

        // The restore runs only on iPhone and macOS players, through the Apple extension.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            var wait = UIMainController.Instance.GetWindow("WaitBackground");
            wait.BringToTheForeground();
            wait.OpenWindow();

            Debug.Log("RestorePurchases started ...");
            var apple = _mStoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only closes the wait window and logs; Unity IAP delivers restored
            // transactions through ProcessPurchase.
            apple.RestoreTransactions((result) => {
                wait.CloseWindow();
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public IAPProduct CreateProductByStoreData(JSONNode jsonClass)
    {
        return new IAPMobileProduct(jsonClass);
    }

    public IAPProduct CreateProductBySpecialOffer(ISpecialOfferProduct specialOfferProduct)
    {
        return new IAPMobileProduct(specialOfferProduct);
    }

    #region Mobile Purchase Handlers

    public void ValidateNext()
    {
        // When a validation is busy, the item stays queued; the success path calls ValidateNext to
        // move on.
        if (_isValidatingNow)
        {
            return;
        }

        if (_pendingItems.Count > 0)
        {
            var item = _pendingItems.Dequeue();
            ValidatePendingItem(item);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("OnInitialized: PASS");
        }
        
        // The handles are stored first, which makes IsInitialized true before the controller is
        // notified.
        _mStoreController = controller;
        _mStoreExtensionProvider = extensions;

        IAPMobileProduct mobileIapProduct;
        foreach (var product in controller.products.all)
        {
            // Only products available to purchase are linked, so a local product whose store entry
            // is unavailable gets no MobileProductData.
            if (product.availableToPurchase)
            {
                var productId = product.definition.id;
                mobileIapProduct = _iapController.ProductsStorage.GetItemByProductKey(productId) as IAPMobileProduct;
                if (mobileIapProduct != null)
                {
                    mobileIapProduct.MobileProductData = product;
                }

            }
        }

        // The controller is notified only after every available product is linked.
        _iapController.OnPaymentSystemInitialized();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        var wait = UIMainController.Instance.GetWindow("WaitBackground");
        wait.CloseWindow();
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        
        // Only on iPhone with an Unknown reason does it show the lost-connection popup that waits
        // for IAP initialization.
        if (Application.platform == RuntimePlatform.IPhonePlayer && failureReason == PurchaseFailureReason.Unknown)
        {
            UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection").OpenPopupWaitForIAPInitialized(x => { });
        }

        var product1 = _iapController.ProductsStorage.GetItemByProductKey(product.definition.id);
        // A user cancel maps to status 3 and any other reason to 5, with an empty external id.
        AddTxnResultEvent(product1,
            failureReason == PurchaseFailureReason.UserCancelled
                ? TXN_STATUS_USER_CANCELED
                : TXN_STATUS_FAILED, string.Empty);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        var payload = GetPayload(args.purchasedProduct.receipt);
        if (payload == null)
        {
            // Returning Complete tells Unity IAP the purchase is finished, so it is not delivered
            // again and nothing is granted.
            Debug.LogErrorFormat("Purchase invalid. The client tries to deceive or something does wrong");
            return PurchaseProcessingResult.Complete;
        }

        var depositData = GetDepositData(args.purchasedProduct, payload);
        _pendingItems.Enqueue(new IAPPendingItem {Product = args.purchasedProduct, Payload = payload, DepositData = depositData });
        // The new item is validated at once unless another validation is in flight.
        ValidateNext();

        // The pending event is sent only when the store supplied a transaction id.
        if (!string.IsNullOrEmpty(args.purchasedProduct.transactionID))
        {
            var product = _iapController.ProductsStorage.GetItemByProductKey(args.purchasedProduct.definition.id);
            AddTxnResultEvent(product, TXN_STATUS_PENDING, args.purchasedProduct.transactionID);
        }

        // Pending keeps the store transaction open until ConfirmPendingPurchase in
        // ConfirmPurchase; Unity IAP redelivers purchases left pending.
        return PurchaseProcessingResult.Pending;
    }

    private JSONObject GetDepositData(Product product, string payload)
    {
        var iapProduct = _iapController.ProductsStorage.GetItemByProductKey(product.definition.id);
        // The server deposit holds the level, platform, escaped receipt, coin total (0 if the
        // product is not found locally), ISO currency and price as a float.
        var depositData = new JSONObject(JSONObject.Type.OBJECT);
        depositData.AddField("level", MonoSingleton<GameController>.Instance.GetMatch3Level());
        depositData.AddField("platform", GetPlatformName());
        depositData.AddFieldEscaped("receipt", payload);
        depositData.AddField("gold", iapProduct != null ? iapProduct.GetTotalCoinsValue() : 0);
        depositData.AddField("iso", product.metadata.isoCurrencyCode);
        depositData.AddField("amount", Convert.ToSingle(product.metadata.localizedPrice));

        return depositData;
    }

    private void ConfirmPurchase(Product product, bool test = false)
    {
        var iapProduct = _iapController.ProductsStorage.GetItemByProductKey(product.definition.id);
        var metaData = new MetaData
        {
            localizedPrice = product.metadata.localizedPrice.ToString(),
            currencyCode = product.metadata.isoCurrencyCode
        };

        // The product is granted before the store confirmation is sent.
        _iapController.OnProductPurchased(iapProduct, metaData);
        _mStoreController.ConfirmPendingPurchase(product);
        
        // The success event is skipped only for a test purchase in the Production environment; a
        // real purchase always sends it, and a test purchase sends it in any other environment.
        if (!test || ResourceManager.GetGeneralSettings().environment != GeneralSettings.Environment.Production)
        {
            AddTxnResultEvent(iapProduct, TXN_STATUS_SUCCESS, product.transactionID);
        }

        if (MonoSingleton<AnalyticsController>.HasInstance)
        {
            // A product missing from local storage is tracked with price 0 and 0 coins.
            var priceUSD = iapProduct != null ? iapProduct.PriceUSD : 0f;
            MonoSingleton<AnalyticsController>.Instance.TrackIAP(product, priceUSD,
                iapProduct != null ? iapProduct.GetCoinsValue() : 0, test);
        }
    }

    private void RefusePurchase(Product product)
    {
        var iapProduct = _iapController.ProductsStorage.GetItemByProductKey(product.definition.id);
        AddTxnResultEvent(iapProduct, TXN_STATUS_REFUSED, product.transactionID);
    }

#endregion

    private void ValidatePendingItem(IAPPendingItem item)
    {
        // Set before the server call and cleared first thing in its callback, so the next item can
        // start from inside the callback.
        _isValidatingNow = true;
        GameServer.Instance.ValidatePurchase(item.DepositData,
                (ValidationResult res) =>
                {
                    _isValidatingNow = false;
                    var wait = UIMainController.Instance.GetWindow("WaitBackground");
                    wait.CloseWindow();

                    // Success and SuccessTest confirm the purchase, start the next item and show
                    // the success popup. Error requeues the item and shows the error popup. Failed
                    // logs a refusal. Neither Error nor Failed calls ValidateNext, so the queue
                    // next advances on a later ProcessPurchase or an outside ValidateNext call.
                    switch (res)
                    {
                        case ValidationResult.Success:
                        case ValidationResult.SuccessTest:
                            ConfirmPurchase(item.Product, res == ValidationResult.SuccessTest);
                            ValidateNext();
                            UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection").OpenPopupIAPSuccessful(x => { });
                            break;
                        case ValidationResult.Error:
                            _pendingItems.Enqueue(item);
                            UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection").OpenPopupIAPValidationError(x => { });
                            break;
                        case ValidationResult.Failed:
                            RefusePurchase(item.Product);
                            break;
                    }
                });
    }

    private void AddSendTxnEvent(IAPProduct iapProduct)
    {
        var metaData = new MetaData
        {
            localizedPrice = iapProduct.GetPrice(),
            currencyCode = iapProduct.GetCurrency(),
            internalTxnId = _iapController.Internal.GenerateInternalId(iapProduct.Key)
        };

        // Send events carry status 0, since no result is known yet.
        GameServer.Instance.SessionTracker.AddIAPEvent(GameServerOfflineEventType.SendTransaction, iapProduct, metaData, 0);
    }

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
