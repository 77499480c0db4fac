/*
 * Quit confirmation opened from the paused level, listing each collecting goal with its current
 * progress. Play continues the session and closes the window. Close ends the level, with a
 * separate branch for sequence levels. With no hearts left, close may queue a special offer that
 * is shown once the garden loads.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;

public class UIQuitMatch3Window : UIBaseWindow
{
	public TMP_Text ContentText;
	public GameObject TaskItemTemplate;
	public Transform TaskItemsContainer;
	
	public override void OpenWindow()
	{
		base.OpenWindow();
		// The content text is visible only outside sequence mode.
		ContentText.gameObject.SetActive(LevelLoadController.SequenceMode == LevelSequenceMod.None);

		HUDController.ShowInventory();
		HUDController.HideHUD();
		HUDController.ShowAlice(false);
	}

	public override void CloseWindow()
	{
		foreach (Transform item in TaskItemsContainer)
		{
			Destroy(item.gameObject);
		}

		base.CloseWindow();
	}

	public override void TryCloseWindowByEscapeButton()
	{
		ButtonCloseAction();
	}

	public void ButtonPlayAction()
	{
		if (MonoSingleton<GameController>.HasInstance)
		{
			// The session resumes and the window closes only when a GameController instance
			// exists; otherwise the button does nothing.
			SessionAssistant.main.ContinueSession();

			CloseWindow();
		}

	}

	public void SetData(CollectLevelLogic.CollectingProgressData[] collectingData)
	{
		foreach (Transform item in TaskItemsContainer)
		{
			Destroy(item.gameObject);
		}

		foreach (CollectLevelLogic.CollectingProgressData data in collectingData)
		{
			// Unlike the fail windows, there is no id filter here, so every entry gets a row, and
			// collectedNow is shown instead of collected.
			GameObject task = Instantiate(TaskItemTemplate, TaskItemsContainer, false) as GameObject;

			task.GetComponent<UICollectTaskInfo>().SetIcon(data.id);

			task.GetComponent<UICollectTaskInfo>().SetData(data.collectedNow, data.need);
		}
	}

	public void ButtonCloseAction()
	{
		// Sequence levels skip fail analytics, session end and the retry window. They lower the
		// unlock count of the daily challenge being played, if there is one, then lose and quit
		// the level.
		if (LevelLoadController.SequenceMode != LevelSequenceMod.None)
		{
			CloseWindow();
			if (MonoSingleton<GameController>.Instance.DailyChallenges != null && 
                MonoSingleton<GameController>.Instance.DailyChallenges.GetCurrentPlayingChallenge() != null)
			{
				MonoSingleton<GameController>.Instance.DailyChallenges.GetCurrentPlayingChallenge().SubstractCurrentUnlockCount();
			}
			MonoSingleton<GameController>.Instance.LoseMatch3Level("window quit match3 seq level");
			MonoSingleton<GameController>.Instance.QuitMatch3Level();
			return;
		}
		SessionAssistant.logic.AnalyticsCollector.OnLevelFail();

		SessionAssistant.main.EndSession();

		MonoSingleton<GameController>.Instance.LoseMatch3Level("window quit match3 level");

		CloseWindow();

		// With at least one heart left, the retry window opens; otherwise the no-lives offer is
		// checked before quitting.
		if (MonoSingleton<GameController>.Instance.GetHearts() >= 1)
		{
			UITryLevelAgainWindow tryAgainWindow = UIMainController.Instance.GetWindow<UITryLevelAgainWindow>("TryLevelAgain");
			tryAgainWindow.SetData(MonoSingleton<GameController>.Instance.GetMatch3Level());
			tryAgainWindow.OpenWindow();
		}
		else
		{
			CheckForNoLivesSpecialOffer();
			MonoSingleton<GameController>.Instance.QuitMatch3Level();
		}
	}

	private void CheckForNoLivesSpecialOffer()
	{
		// The offer is queued only when hearts are zero and no booster exists.
		// ShowNoLivesSpecialOffer then runs through GameController's actions on garden load.
		if (MonoSingleton<GameController>.Instance.GetHearts() > 0)
			return;

		if (MonoSingleton<GameController>.Instance.IsAnyBoosterExists())
			return;

		MonoSingleton<GameController>.Instance.AddActionOnGardenLoad(ShowNoLivesSpecialOffer);
	}

	private void ShowNoLivesSpecialOffer()
	{
		MonoSingleton<GameController>.Instance.SpecialOffers.ShowRandomSpecialOffer(SpecialOfferLocation.NoLives);
	}
}
