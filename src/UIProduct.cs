/*
 * Bank shop entry that is built once its product is assigned. It shows an icon loaded from a
 * Resources asset reference named by the product key, the coin amount, and the price with
 * currency. If a bank special offer exists for that key, a discount block replaces the plain
 * price. Clicking buys the offer's product when one was found, and otherwise buys the product
 * itself.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIProduct : UIObject<IAPProduct>
{
	public Image iconImage;
	public TMP_Text coinsTextElement;
	public TMP_Text priceTextElement;

    [SerializeField]
    private UIProductDiscount _productDiscount;

    private StoreSpecialOffer _storeSpecialOffer;

	protected override void OnOriginSet()
	{
		iconImage.sprite = Resources.Load<AssetReferenceSO>("UI/BankSprites/" + Origin.Key).asset as Sprite;
		// Using a space as the group separator with N0 formats 1500000 coins as 1 500 000.
		var nfi = new NumberFormatInfo { NumberGroupSeparator = " " };
		coinsTextElement.text = Origin.RewardsList.GetCoinsReward().GetAmount().ToString("N0", nfi);
		string productPrice = Origin.GetPrice() + " ";
        string currency = Origin.GetCurrency();

        priceTextElement.text = productPrice + currency;

        _storeSpecialOffer = MonoSingleton<GameController>.Instance.SpecialOffers.GetBankSpecialOffer(Origin.Key);

        UpdateDiscount();
	}

	public void OnButtonClick()
	{
        // The offer is looked up only once, when the origin is set, so a purchase uses that offer
        // even if the offers have changed since.
        if (_storeSpecialOffer != null)
        {
            var product = MonoSingleton<IapController>.Instance.ProductsStorage.GetItemByProductKey(_storeSpecialOffer.GetProductKey());
            MonoSingleton<IapController>.Instance.BuyProductID(product);
        }
        else
        {
            MonoSingleton<IapController>.Instance.BuyProductID(Origin);
        }
    }

    private void UpdateDiscount()
    {
        var storeSpecialOffer = MonoSingleton<GameController>.Instance.SpecialOffers.GetBankSpecialOffer(Origin.Key);

        if (storeSpecialOffer != null)
        {
            _productDiscount.gameObject.SetActive(true);
            _productDiscount.SetDiscount(storeSpecialOffer);
            priceTextElement.gameObject.SetActive(false);
        }
        else
        {
            _productDiscount.gameObject.SetActive(false);
            priceTextElement.gameObject.SetActive(true);
        }
    }
}
