using SimpleJSON;

/// <summary>
/// A store the game sells through: builds its products, buys them and reports its state to
/// IapController.
/// </summary>
public interface IPaymentSystem
{
    void InitializePaymentSystem(IapController iapController);

    bool IsInitialized();

    void BuyProduct(IAPProduct iapProduct);

    bool IsRestorePurchasesRequired();

    void RestorePurchases();

    IAPProduct CreateProductByStoreData(JSONNode jsonClass);

    IAPProduct CreateProductBySpecialOffer(ISpecialOfferProduct specialOfferProduct);

    int GetPaymentMethodId();
}
