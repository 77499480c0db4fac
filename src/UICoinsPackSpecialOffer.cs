/*
 * Adds the coin amount of the offer's coins reward to the texts that the base popup fills.
 */
using TMPro;
using UnityEngine;

public class UICoinsPackSpecialOffer : UISpecialOfferPopup
{
    [SerializeField] private TMP_Text _coinsTextElement;

    public override void UpdateElements()
    {
        base.UpdateElements();
        
        CoinsReward coinsReward = _specialOffer.RewardsList.GetCoinsReward();

        _coinsTextElement.text = coinsReward.GetAmount().ToString();

    }
}
