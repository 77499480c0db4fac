/*
 * Shows a coin-priced deal that returns lizards to the level, together with the collecting goals
 * and their progress. SetData builds the goal rows, sets the price label and returns the window so
 * calls can be chained. ButtonPlayAction spends the lostLizardDealPrice coins and applies a
 * ReturnLizards good of 5. If the coins can't be spent, it opens the bank popup instead.
 * ButtonCloseAction, which Escape also calls, records a fail, ends the session and loses the
 * level, then offers a retry or quits.
 */
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;

public class UILizardRunAwayWindow : UIBaseWindow
{
	public Transform TaskItemsContainer;
	public Transform BoostersContainer;
	public TMPro.TMP_Text CoinsCount;
	public GameObject TaskItemTemplate;

	public override void OpenWindow()
	{
		
		base.OpenWindow();
	}

	public override void CloseWindow()
	{
		// Goal rows are destroyed and the price label is reset to "0" on close, so the next
		// SetData starts from an empty list.
		foreach (Transform item in TaskItemsContainer)
		{
			Destroy(item.gameObject);
		}

		CoinsCount.text = "0";

		base.CloseWindow();
	}

	public override void TryCloseWindowByEscapeButton()
	{
		ButtonCloseAction();
	}

	public UILizardRunAwayWindow SetData(CollectLevelLogic.CollectingProgressData[] progress)
	{
		foreach (Transform item in TaskItemsContainer)
		{
			Destroy(item.gameObject);
		}

		foreach (CollectLevelLogic.CollectingProgressData data in progress)
		{
			// Entries with a negative id get no row.
			if (data.id >= 0)
			{
				GameObject task = Instantiate(TaskItemTemplate, TaskItemsContainer, false) as GameObject;
				task.GetComponent<UICollectTaskInfo>().SetIcon(data.id);

				task.GetComponent<UICollectTaskInfo>().SetData(data.collected, data.need);
			}

		}

		// The price shown is the same settings value that ButtonPlayAction later spends.
		CoinsCount.text = ResourceManager.GetGameSettings().lostLizardDealPrice.ToString();

		return this;
	}

	public void ButtonPlayAction()
	{
		if (MonoSingleton<GameController>.HasInstance)
		{			
			// The good is applied only when the coins were spent, and analytics is told the price
			// only after the window has closed.
			if (MonoSingleton<GameController>.Instance.TrySpendCoins(ResourceManager.GetGameSettings().lostLizardDealPrice))
			{
				SessionAssistant.logic.ApplyGoods(new ReturnLizards() { Count = 5 });
				CloseWindow();

				SessionAssistant.logic.AnalyticsCollector.OnReturnLizard(ResourceManager.GetGameSettings().lostLizardDealPrice);
			}
			else
			{
				// Without enough coins, the bank popup opens with an empty callback and this
				// window stays open for another try.
				UIBankPopup bankPopup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
				bankPopup.OpenPopup((x) =>
				{
				});
			}
		}
	}

	public void ButtonCloseAction()
	{
		SessionAssistant.logic.AnalyticsCollector.OnLevelFail();

		SessionAssistant.main.EndSession();

		MonoSingleton<GameController>.Instance.LoseMatch3Level("window lizard run away");

		CloseWindow();

		// The heart count is read after LoseMatch3Level has run. At least 1 heart opens the retry
		// window for the current level; otherwise the level is quit.
		if (MonoSingleton<GameController>.Instance.GetHearts() >= 1)
		{
			UITryLevelAgainWindow tryAgainWindow = UIMainController.Instance.GetWindow<UITryLevelAgainWindow>("TryLevelAgain");
			tryAgainWindow.SetData(MonoSingleton<GameController>.Instance.GetMatch3Level());
			tryAgainWindow.OpenWindow();
		}
		else
		{
			MonoSingleton<GameController>.Instance.QuitMatch3Level();
		}
	}
}
