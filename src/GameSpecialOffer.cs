/*
 * A special offer paid in game coins, with old and new prices read from JSON strings. Use spends
 * the price and grants all rewards, or opens the bank popup when coins fall short and shows this
 * offer again when that popup calls back.
 */
using System;
using Assets.Scripts.Core;
using SimpleJSON;

public class GameSpecialOffer : SpecialOffer
{
    public int PreviousPrice
    {
        get;
        set;
    }

    public int Price
    {
        get;
        set;
    }

    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);

        // Convert.ToInt32 turns a null string into 0 and throws FormatException on non-numeric
        // text.
        PreviousPrice = Convert.ToInt32((string) json["previousPrice"]);
        Price = Convert.ToInt32((string) json["price"]);
    }

    public override string GetLocalizedOldPriceText()
    {
        return PreviousPrice.ToString();
    }

    public override string GetLocalizedNewPriceText()
    {
        return Price.ToString();
    }

    public override void Use()
    {
        if (MonoSingleton<GameController>.Instance.TrySpendCoins(Price))
        {
            this.RewardsList.ReceiveAllRewards();
            // Saved right after the rewards are granted, so the spent coins and the received
            // rewards are stored together.
            MonoSingleton<StorageController>.Instance.SaveAll(false);

            if (MonoSingleton<AnalyticsController>.HasInstance)
            {
                MonoSingleton<AnalyticsController>.Instance.TrackSpecialOfferPurchase(this);
            }
        }

        else
        {
            UIBankPopup bank = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
            bank.OpenPopup(OnBankPopupCallback);
        }
    }

    private void OnBankPopupCallback(PopupCallbackParameters parameters)
    {
        // Runs for any popup result, not only after coins were bought.
        MonoSingleton<GameController>.Instance.SpecialOffers.ShowSpecialOffer(this, true);
    }
}
