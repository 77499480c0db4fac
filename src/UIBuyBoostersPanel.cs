/*
 * Turns booster button presses into either a selection toggle for an owned booster or a purchase
 * flow. The ten button handlers all go through OnBoosterButtonClick, which first checks that the
 * GameController singleton exists and that the booster is unlocked. A forced buy, or a count of
 * zero, opens the "BuyBooster" window with the configured price. Its callback,
 * ProcessBuyPopupCallback, tries the purchase and selects the booster if it succeeds. If the
 * purchase fails, it opens the "BankPopup" and retries the purchase when that popup closes.
 * Selection toggles and the buy callback end by refreshing every listed element.
 */
using System.Collections.Generic;
using Match3Engine;
using TMPro;
using UnityEngine;

public class UIBuyBoostersPanel : MonoBehaviour
{
	[SerializeField]
	private List<UIBoosterElement> _boosterElements;

	public void SelectBoostTwoBombs()
	{
		OnBoosterButtonClick(BoosterType.TwoBombs);
	}

	public void SelectBoostLightning()
	{
		OnBoosterButtonClick(BoosterType.Lightning);
	}

	public void SelectBoostDynamite()
	{
		OnBoosterButtonClick(BoosterType.DynamiteAndLightning);
	}

	public void SelectBoostDepthBomb()
	{
		OnBoosterButtonClick(BoosterType.DepthBomb);
	}

	public void SelectBoostMegaBomb()
	{
		OnBoosterButtonClick(BoosterType.MegaBomb);
	}

	public void BuyBoostTwoBombs()
	{
		OnBoosterButtonClick(BoosterType.TwoBombs, buy: true);
	}

	public void BuyBoostLightning()
	{
		OnBoosterButtonClick(BoosterType.Lightning, buy: true);
	}

	public void BuyBoostDynamite()
	{
		OnBoosterButtonClick(BoosterType.DynamiteAndLightning, buy: true);
	}

	public void BuyBoostDepthBomb()
	{
		OnBoosterButtonClick(BoosterType.DepthBomb, buy: true);
	}

	public void BuyBoostMegaBomb()
	{
		OnBoosterButtonClick(BoosterType.MegaBomb, buy: true);
	}

	/// <summary>
	/// Clicks are ignored when there is no GameController or the booster is locked. With buy false,
	/// the owned count decides the path: Lightning with a count of 2 toggles selection, while a
	/// count of 0 opens the purchase window.
	/// </summary>
	public void OnBoosterButtonClick(BoosterType type, bool buy = false)
	{
		if (!MonoSingleton<GameController>.HasInstance || MonoSingleton<GameController>.Instance.IsBoosterLocked(type))
		{
			return;
		}
		if (buy || MonoSingleton<GameController>.Instance.GetBoosterCount(type) == 0)
		{
			// The lambda captures type so the callback knows which booster was bought. The popup
			// returns the chosen quantity in par.CustomData.
			UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster").SetData(type, ResourceManager.GetGameSettings().GetBoosterPrice(type)).OpenPopup(delegate(PopupCallbackParameters par)
			{
				ProcessBuyPopupCallback(type, par);
			});
			return;
		}
		if (MonoSingleton<GameController>.Instance.IsBoosterSelected(type))
		{
			MonoSingleton<GameController>.Instance.DeselectBooster(type);
		}
		else
		{
			MonoSingleton<GameController>.Instance.SelectBooster(type);
		}
		UpdateBoosters();
	}

	public void UpdateBoosters()
	{
		if (MonoSingleton<GameController>.HasInstance)
		{
			foreach (UIBoosterElement boosterElement in _boosterElements)
			{
				boosterElement.UpdateElement();
			}
		}
	}

	/// <summary>
	/// Returns the first serialized element whose boosterType matches, or null if none matches.
	/// </summary>
	public UIBoosterElement GetBoosterElementByType(BoosterType type)
	{
		foreach (UIBoosterElement boosterElement in _boosterElements)
		{
			if (boosterElement.boosterType == type)
			{
				return boosterElement;
			}
		}
		return null;
	}

	private void ProcessBuyPopupCallback(BoosterType booster, PopupCallbackParameters par)
	{
		if (!MonoSingleton<GameController>.HasInstance)
		{
			return;
		}
		// Any result other than Accepted buys nothing, but the elements are still refreshed below.
		if (par.CallbackType == PopupCallbackType.Accepted)
		{
			switch (booster)
			{
			case BoosterType.Lightning:
			case BoosterType.TwoBombs:
			case BoosterType.DynamiteAndLightning:
			case BoosterType.MegaBomb:
			case BoosterType.DepthBomb:
				// CustomData is cast to int as the quantity. A failed purchase sends the player to
				// the bank instead of selecting the booster.
				if (MonoSingleton<GameController>.Instance.TryBuyBoosters(booster, (int)par.CustomData, false))
				{
					MonoSingleton<GameController>.Instance.SelectBooster(booster);
				}
				else
				{
					ShowBankPopup(booster, (int)par.CustomData);
				}
				break;
			}
		}
		UpdateBoosters();
	}

	/// <summary>
	/// The bank popup's callback runs whatever its result and retries buying the same amount once.
	/// It selects the booster on success and does no element refresh of its own.
	/// </summary>
	private void ShowBankPopup(BoosterType boosterType, int amount)
	{
		UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup").OpenPopup(delegate(PopupCallbackParameters x)
		{
			if ((bool)MonoSingleton<GameController>.Instance && MonoSingleton<GameController>.Instance.TryBuyBoosters(boosterType, amount, false))
			{
				MonoSingleton<GameController>.Instance.SelectBooster(boosterType);
			}
		});
	}
}
