/*
 * Renders one special offer in the bank. Texts come from the localized SpecialOfferSO, along with
 * prices, a discount percent, an optional countdown, and non-coin reward icons loaded from
 * "uibundle". Initialize with a different offer stores it and rebuilds everything through the
 * virtual UpdateElements, which subclasses extend. Passing the same offer again refreshes only the
 * texts and percents, leaving the timer and reward objects as they are. The old-price root,
 * percent root, timer and layout group may be left unassigned, and their parts are then skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Match3Engine;
using TMPro;
using UnityEngine;

public class UINewBankOfferElement : MonoBehaviour
{
	[SerializeField]
	private TMP_Text _titleTextElement;

	[SerializeField]
	private TMP_Text _descriptionTextElement;

	[SerializeField]
	private TMP_Text _buttonTextElement;

	[SerializeField]
	private GameObject _oldPriceElement;

	[SerializeField]
	private TMP_Text _oldPriceTextElement;

	[SerializeField]
	private TMP_Text _newPriceTextElement;

	[SerializeField]
	private GameObject _percentRoot;

	[SerializeField]
	private TMP_Text _percentTextElement1;

	[SerializeField]
	private TMP_Text _percentTextElement2;

	[SerializeField]
	private UIAdvancedLayoutGroup _rewardsLayourGroup;

	[SerializeField]
	private GameObject _timerElement;

	[SerializeField]
	private UIUpdater _timerUpdater;

	[SerializeField]
	private TMP_Text _timerTextElement;

	private UISpecialOfferReward[] _rewards = new UISpecialOfferReward[0];

	private List<GameObject> _layoutElements = new List<GameObject>();

	/// <summary>
	/// This is null until Initialize runs, and the buy button uses it directly.
	/// </summary>
	public SpecialOffer SpecialOffer;

	protected SpecialOfferSO _specialOfferSO;

	public void OnBuyButtonClick()
	{
		SpecialOffer.Use();
	}

	/// <summary>
	/// Offers are compared by reference, so an equal but distinct instance takes the full rebuild
	/// path.
	/// </summary>
	public void Initialize(SpecialOffer specialOffer, SpecialOfferSO specialOfferSO)
	{
		if (SpecialOffer == specialOffer)
		{
			UpdateTexts();
			UpdatePercentElements();
			return;
		}
		SpecialOffer = specialOffer;
		_specialOfferSO = specialOfferSO;
		UpdateElements();
	}

	public virtual void UpdateElements()
	{
		UpdateTexts();
		UpdatePercentElements();
		UpdateTimerElemets();
		UpdateRewardsElements();
	}

	private void UpdateTexts()
	{
		_titleTextElement.text = _specialOfferSO.GetLocalizedTitleText();
		_descriptionTextElement.text = _specialOfferSO.GetLocalizedDescriptionText();
		_buttonTextElement.text = _specialOfferSO.GetLocalizedButtonText();
		_oldPriceTextElement.text = SpecialOffer.GetLocalizedOldPriceText();
		_newPriceTextElement.text = SpecialOffer.GetLocalizedNewPriceText();
		if (_oldPriceElement != null)
		{
			StoreSpecialOffer storeSpecialOffer = SpecialOffer as StoreSpecialOffer;
			// The old price always shows for non-store offers. For store offers it shows only when
			// the USD price differs from the previous product's price, so 4.99 against 4.99 hides
			// it.
			_oldPriceElement.SetActive(storeSpecialOffer == null || storeSpecialOffer.GetUSDPrice() != storeSpecialOffer.GetPreviousIAPProduct().PriceUSD);
		}
	}

	private void UpdatePercentElements()
	{
		if (_percentRoot != null)
		{
			// A percent of zero or less hides the percent root, but both percent texts are still
			// written.
			_percentRoot.SetActive(SpecialOffer.Percent > 0);
		}
		_percentTextElement1.text = SpecialOffer.GetPercentText();
		_percentTextElement2.text = _specialOfferSO.GetLocalizedPercentText();
	}

	private void UpdateTimerElemets()
	{
		if (!(_timerElement != null))
		{
			return;
		}
		if (SpecialOffer.IsTimedOffer())
		{
			// The updater calls UpdateTimerText repeatedly while the offer is timed. A later
			// rebuild with an untimed offer stops it.
			_timerUpdater.StartUpdater(UpdateTimerText);
			_timerElement.SetActive(value: true);
			return;
		}
		_timerUpdater.StopUpdater();
		_timerElement.SetActive(value: false);
	}

	private void UpdateTimerText()
	{
		if (!SpecialOffer.Expired)
		{
			int secondsLeft = SpecialOffer.GetSecondsLeft();
			// Negative seconds leave the last text unchanged. Hours are not wrapped at 24, so
			// 90061 seconds displays as "25:01:01".
			if (secondsLeft >= 0)
			{
				TimeSpan timeSpan = new TimeSpan(0, 0, secondsLeft);
				int hours = (int)Math.Floor(timeSpan.TotalHours);
				_timerTextElement.text = $"{hours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
			}
		}
	}

	private void UpdateRewardsElements()
	{
		if (!(_rewardsLayourGroup != null))
		{
			return;
		}
		for (int i = 0; i < _layoutElements.Count; i++)
		{
			// DestroyImmediate removes the old icons at once, so the layout rebuild at the end
			// sees only the new ones.
			UnityEngine.Object.DestroyImmediate(_layoutElements[i].gameObject);
		}
		_layoutElements.Clear();
		// Coin rewards are excluded here because the coin subclasses display them separately.
		List<BaseReward> list = (from x in SpecialOffer.RewardsList.Rewards
			where !(x is CoinsReward)
			select x).ToList();
		_rewards = new UISpecialOfferReward[list.Count];
		foreach (BaseReward item in list)
		{
			string bundleAssetName = string.Format(_specialOfferSO.newRewardPrefabNameTemplate, item.GetUIPrefabNameSpecialOffers());
			GameObject bundleAssetByName = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("uibundle", bundleAssetName, true);
			// A missing prefab is skipped silently, so fewer icons than rewards can appear.
			if (!(bundleAssetByName == null))
			{
				GameObject rewardObject = UnityEngine.Object.Instantiate(bundleAssetByName, _rewardsLayourGroup.transform, worldPositionStays: false) as GameObject;
				if (rewardObject != null)
				{
					UISpecialOfferReward reward = rewardObject.GetComponent<UISpecialOfferReward>();
					AssetReferenceUtils.LoadAssets(reward.gameObject);
					reward.SetAmount(item.GetAmount());
					_layoutElements.Add(reward.gameObject);
				}
			}
		}
		_rewardsLayourGroup.RebuildLayout();
	}
}
