/*
 * Shows a store offer's coins as the previous IAP product's amount plus a bonus badge for the
 * difference. For example, an offer of 1200 coins against a previous 1000 shows 1000 with a badge
 * of 200. The offer must be a StoreSpecialOffer for the previous product lookup.
 */
using Match3Engine;
using TMPro;
using UnityEngine;

public class UINewBankAdditionalCoinsOfferElement : UINewBankOfferElement
{
	[SerializeField]
	private TMP_Text _coinsTextElement;

	[SerializeField]
	private GameObject _goAdditionalCoinsReward;

	[SerializeField]
	private TMP_Text _additionalCoinsElement;

	public override void UpdateElements()
	{
		base.UpdateElements();
		CoinsReward coinsReward = base.SpecialOffer.RewardsList.GetCoinsReward();
		IAPProduct previousIAPProduct = (base.SpecialOffer as StoreSpecialOffer).GetPreviousIAPProduct();
		CoinsReward coinsReward2 = previousIAPProduct.RewardsList.GetCoinsReward();
		_coinsTextElement.text = coinsReward2.GetAmount().ToString();
		int amount = coinsReward.GetAmount() - coinsReward2.GetAmount();
		// When the two amounts are equal, the badge is hidden. A smaller offer would show a
		// negative difference.
		if (amount != 0)
		{
			_goAdditionalCoinsReward.SetActive(value: true);
			_additionalCoinsElement.text = (coinsReward.GetAmount() - coinsReward2.GetAmount()).ToString();
		}
		else
		{
			_goAdditionalCoinsReward.SetActive(value: false);
		}
	}
}
