/*
 * Defines the Facebook product, which adds an FBKey to the shared product data. Also defines a
 * static helper that runs a separate Facebook canvas purchase for a ProductItem. The helper grants
 * rewards and calls Server.SaveMoney directly in the callback, and only when the raw result's
 * response status is "completed".
 */
using Assets.Scripts.Server;
using Facebook.Unity;
using SimpleJSON;

public class FBProduct : IAPProduct
{
    public FBProduct(JSONNode jsonClass) : base(jsonClass)
    {
        // Products from store data use their own Key as FBKey, while special offers use the
        // offer's mobile store key.
        FBKey = this.Key;
    }

    public FBProduct(ISpecialOfferProduct specialOfferProduct) : base(specialOfferProduct)
    {
        FBKey = specialOfferProduct.GetMobileStoreKey();
    }

    public string FBKey { get; set; }
}

public static class FbPayments
{
    public static void BuyProduct(ProductItem data)
    {
        // Uses an "opengraph/" path keyed by ProductKey, not the "fb/" path that FBPaymentSystem
        // builds.
        string url = ConstantsNetwork.GetBaseURL() + "opengraph/" + data.LocalProductData.ProductKey + ".html";
        UnityEngine.Debug.Log(url);
        FacebookDelegate<IPayResult> callback = result =>
        {
            if (!result.Cancelled && result.Error == null)
            {
                bool sucsess = false;
                JSONNode jMessage = JSON.Parse(result.RawResult);
                JSONClass jResponse = jMessage["response"].AsObject;
                if (string.Compare((string)jResponse["status"], "completed") == 0)
                {
                    sucsess = true;
                }
                if (!sucsess)
                    return;
                data.LocalProductData.RewardsList.ReceiveAllRewards();
                float localizedPrice = data.LocalProductData.Price;
                Server.Instance.SaveMoney(data.LocalProductData.ProductKey, data.LocalProductData.Price.ToString(), "USD", localizedPrice.ToString());
            }
        };

        FB.Canvas.Pay(url, "purchaseitem", quantity: 1, callback: callback);
    }
}
