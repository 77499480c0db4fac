/*
 * Offers a fail deal once the player runs out of moves. It lists the collecting goals, picks a
 * deal from the settings' failDeals by fail count, and shows that deal's extra moves, booster
 * icons and coin price. ButtonPlayAction spends the price and applies the deal as an ExtraBundle;
 * without enough coins it opens the bank popup. ButtonCloseAction, which Escape also calls,
 * records a fail, ends the session, loses the level and opens the try-again window. SetData has to
 * run before ButtonPlayAction, because the purchase reads the deal that SetData stored.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;

public class UIOutOfMovesWindow : UIBaseWindow
{
	public Transform TaskItemsContainer;
	public Transform BoostersContainer;
	public TMP_Text CoinsCount;
	public TMP_Text MovesInBonusCount;
	public GameObject Plus;
	public GameObject TaskItemTemplate;
	public GameObject BoosterPrefab;
	public GameObject MovesPrefab;
	public int evenItemRotation;

	public Sprite BombIcon;	
	public Sprite DynamiteIcon;	
	public Sprite WarheadsIcon;	
	public Sprite LightningIcon;	
	public Sprite HammerIcon;

	/// <summary>
	/// Set by SetData and read by ButtonPlayAction when buying.
	/// </summary>
	private GameSettings.DealForFail _actualDeal;
	/// <summary>
	/// Booster counts of the current deal, keyed by type; rebuilt on each SetData call.
	/// </summary>
	private Dictionary<BoosterType, int> _boostersData;

	public override void OpenWindow()
	{
		base.OpenWindow();
		HUDController.HideHUD();
		HUDController.ShowAlice(false);

		if (MonoSingleton<AudioManager>.HasInstance)
			MonoSingleton<AudioManager>.Instance.PlayDefaultUISound(AudioClipType.GirlHmm);
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
	}

	public override void TryCloseWindowByEscapeButton()
	{
		ButtonCloseAction();
	}

	public UIOutOfMovesWindow SetData(CollectLevelLogic.CollectingProgressData[] progress, int failNumber)
	{
		foreach (Transform item in TaskItemsContainer)
		{
			Destroy(item.gameObject);
		}

		// The price label is blanked first and filled only for a positive price, so a free deal or
		// a missing deal table shows no number.
		CoinsCount.text = string.Empty;
		foreach (CollectLevelLogic.CollectingProgressData data in progress)
		{
			if (data.id >= 0)
			{
				GameObject task = Instantiate(TaskItemTemplate, TaskItemsContainer, false) as GameObject;
				task.GetComponent<UICollectTaskInfo>().SetIcon(data.id);

				task.GetComponent<UICollectTaskInfo>().SetData(data.collected, data.need);
			}
		}

		var deals = ResourceManager.GetGameSettings().failDeals;		
		if (deals != null)
		{
			// For example, with 3 deals a failNumber of 5 becomes 2 and -1 becomes 0, so fails
			// past the end of the table reuse the last deal.
			failNumber = Mathf.Clamp(failNumber, 0, deals.Length - 1);

			_actualDeal = deals[failNumber];
			_boostersData = new Dictionary<BoosterType, int>();
			_boostersData.Add(BoosterType.Bomb, _actualDeal.BombsCount);
			_boostersData.Add(BoosterType.Dynamite, _actualDeal.DynamiteCount);
			_boostersData.Add(BoosterType.Hammer, _actualDeal.HammerCount);
			_boostersData.Add(BoosterType.Warhead, _actualDeal.WarheadsCount);
			_boostersData.Add(BoosterType.Lightning, _actualDeal.LightningCount);

			foreach (Transform item in BoostersContainer)
			{
				Destroy(item.gameObject);
			}

			// The plus sign starts hidden and is turned on by the first booster with a positive
			// count, so it shows only when a booster is offered.
			Plus.SetActive(false);
			if (_actualDeal.moves > 0)
			{
				// For example, a deal with 5 moves shows "+5".
				MovesInBonusCount.text = "+" + _actualDeal.moves;
			}

			// Only boosters with a count above zero get an icon.
			foreach (var boostInfo in _boostersData.Where(b => b.Value > 0))
			{
				GameObject task = Instantiate(BoosterPrefab, BoostersContainer, false) as GameObject;
				var uiBoosterInFail = task.GetComponent<UIBoosterInFail>();
				// A count of 1 shows no label, and a count of 3 shows "3".
				uiBoosterInFail.Label.text = boostInfo.Value > 1 ? boostInfo.Value.ToString() : string.Empty;

				if (!Plus.activeSelf)
					Plus.SetActive(true);

				switch (boostInfo.Key)
				{
					case BoosterType.Bomb:
						uiBoosterInFail.Image.sprite = BombIcon;
						break;
					case BoosterType.Lightning:
						uiBoosterInFail.Image.sprite = LightningIcon;
						break;
					case BoosterType.Warhead:
						uiBoosterInFail.Image.sprite = WarheadsIcon;
						break;
					case BoosterType.Dynamite:
						uiBoosterInFail.Image.sprite = DynamiteIcon;
						break;
					case BoosterType.Hammer:
						uiBoosterInFail.Image.sprite = HammerIcon;
						break;
				}
			}

			if (_actualDeal.price > 0)
			{
				CoinsCount.text = _actualDeal.price.ToString();
			}
		}

		return this;
	}

	public void ButtonPlayAction()
	{
		if (MonoSingleton<GameController>.HasInstance)
		{
			if (MonoSingleton<GameController>.Instance.TrySpendCoins(_actualDeal.price))
			{
				// The bundle carries every count of the deal, zeros included, matching what
				// SetData displayed.
				ExtraBundle dealBundle = new ExtraBundle() 
				{ 
					MovesCount = _actualDeal.moves,
					BombsCount = _actualDeal.BombsCount,
					LightningCount = _actualDeal.LightningCount,
					DynamiteCount = _actualDeal.DynamiteCount,
					WarheadsCount = _actualDeal.WarheadsCount,
					HammerCount = _actualDeal.HammerCount
				};
				SessionAssistant.logic.ApplyGoods(dealBundle);

				HUDController.HideAlice(false);
				CloseWindow();

				SessionAssistant.logic.AnalyticsCollector.OnTurnsRefill(_actualDeal);
			}
			else
			{
				// Alice is hidden now and shown again in the bank popup's callback; this window
				// stays open so the player can retry.
				UIBankPopup bankPopup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
				bankPopup.OpenPopup((x) =>
				{
					HUDController.ShowAlice(false);
				});
				HUDController.HideAlice(false);
			}
		}
	}

	public void ButtonCloseAction()
	{
		SessionAssistant.logic.AnalyticsCollector.OnLevelFail();

		SessionAssistant.main.EndSession();

		MonoSingleton<GameController>.Instance.LoseMatch3Level("window out of moves");

		CloseWindow();

		// The try-again window opens here without the heart check that UILizardRunAwayWindow and
		// UIQuitMatch3Window make.
		UITryLevelAgainWindow tryAgainWindow = UIMainController.Instance.GetWindow<UITryLevelAgainWindow>("TryLevelAgain");
		tryAgainWindow.SetData(MonoSingleton<GameController>.Instance.GetMatch3Level());
		tryAgainWindow.OpenWindow();
	}
}
