/*
 * After the base class fills the texts, prices, timer and rewards, writes the offer's coin reward
 * amount as plain text.
 */
using Match3Engine;
using TMPro;
using UnityEngine;

public class UINewBankCoinsOfferElement : UINewBankOfferElement
{
	[SerializeField]
	private TMP_Text _coinsTextElement;

	public override void UpdateElements()
	{
		base.UpdateElements();
		CoinsReward coinsReward = base.SpecialOffer.RewardsList.GetCoinsReward();
		_coinsTextElement.text = coinsReward.GetAmount().ToString();
	}
}
