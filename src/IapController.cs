/*
 * A singleton that owns the in-app purchase setup and passes purchases on to the active payment
 * system. Init creates the id helper, a GoogleSStorePaymentSystem and product storage, then loads
 * bank products from the product data file. InitializePaymentSystem then adds special offers and
 * starts the payment system, which calls back OnPaymentSystemInitialized. Payment systems call
 * OnProductPurchased to grant rewards, record history and notify open windows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using SimpleJSON;
using DG.Tweening;
using Assets.Scripts.Core;

public class IapController : MonoSingleton<IapController>
{
    /// <summary>
    /// Static flag set once the payment system reports ready; this class never resets it.
    /// </summary>
    public static bool IsInit;

    public IAPProductsStorage ProductsStorage { get; private set; }
    public IPaymentSystem PaymentSystem { get; private set; }
    public bool IsProductsInitialized { get; private set; }
    public IAPInternal Internal { get; private set; }

    protected override void Init()
    {
        base.Init();
        Internal = new IAPInternal();
        // PaymentSystem must exist before ReadProductsData, which asks it to create the products.
        PaymentSystem = new GoogleSStorePaymentSystem();
        ProductsStorage = new IAPProductsStorage();
        ReadProductsData();
    }

    public void InitializePaymentSystem()
    {
        ReadSpecialOffers();
        PaymentSystem.InitializePaymentSystem(this);

    }

    private void ReadProductsData()
    {

        var productDataText = ResourceManager.GetProductData();
        JSONNode parsedPricesSet = new JSONNode();
        parsedPricesSet = JSON.Parse(productDataText.text);

        // Set before the loop, whether or not any product is read.
        IsProductsInitialized = true;

        // Each entry in the "ProductsData" array becomes a product of the payment system's type
        // and is added as a bank product.
        for (int i = 0; i < parsedPricesSet["ProductsData"].Count; ++i)
        {
            JSONClass item = parsedPricesSet["ProductsData"][i].AsObject;
            var newProduct = PaymentSystem.CreateProductByStoreData(item);

            ProductsStorage.AddBankProduct(newProduct);
        }
    }

    private void ReadSpecialOffers()
    {
        var specialOffers = GameController.Instance.SpecialOffers.GetSpecialOffersProducts();
        foreach (var offersProduct in specialOffers)
        {
            var newProduct = PaymentSystem.CreateProductBySpecialOffer(offersProduct);
            ProductsStorage.AddSpecialOfferProduct(newProduct);
        }
    }

    public bool IsInitialized()
    {
        return PaymentSystem.IsInitialized();
    }

    public void BuyProductID(IAPProduct iapProduct)
    {
        PaymentSystem.BuyProduct(iapProduct);
    }

    public void RestorePurchases()
    {
        PaymentSystem.RestorePurchases();
    }

    public void OnPaymentSystemInitialized()
    {
        IsInit = true;
        GameController.Instance.SpecialOffers.UpdateSpecialOfferNotificationOnDefaultLocation();
        // Turns on the server's periodic checks with argument 20.
        GameServer.Instance.EnableAutoChecker(20);
    }


    public List<IAPProduct> GetAvaliableProducts()
    {
        return ProductsStorage.GetBankProducts();
    }

    /// <summary>
    /// One event args instance is reused for every purchase notification.
    /// </summary>
    private UIEventsArgs _cachedUIEventAtgs = new UIEventsArgs
    {
        eventType = UIEventType.ProductPurchased
    };

    public void OnProductPurchased(IAPProduct iapProduct, MetaData metaData)
    {
        // A null product is ignored, such as an unknown Facebook key arriving from a server
        // record.
        if (iapProduct == null)
            return;

        iapProduct.RewardsList.ReceiveAllRewards();

        Debug.Log(iapProduct.Key + " buy succes");
        StorageController.Instance.IAPHistory.AddNewPurchase(iapProduct.HistoryKey, iapProduct.PriceUSD, iapProduct.OfferVersion);
        GameController.Instance.SpecialOffers.UpdateSpecialOfferNotificationOnDefaultLocation();
        UIMainController.Instance.NotifyActiveWindows(_cachedUIEventAtgs);
    }

    public void ShowThankForPurchaseWindow()
    {
        WebGLUtils.AppFocus();
        var bankPopup = UIMainController.Instance.GetWindow("BankPopup");
        // The bank popup is closed first, but only if it is open.
        if (bankPopup.CurrentState == UIBaseWindow.WindowState.Opened)
        {
            bankPopup.CloseWindow();
        }
        var thanksNotification = UIMainController.Instance.GetWindow("ThankForPurchase");
        thanksNotification.OpenWindow();
        // Closes the thanks window after 20 seconds with a DOTween delayed call.
        DOVirtual.DelayedCall(20, () => { thanksNotification.CloseWindow(); });

    }
}
