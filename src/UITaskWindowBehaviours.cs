/*
 * Supplies the two modes of the task window. The default mode titles the window with the current
 * match-3 level, runs any scheduled booster FUE on open, starts the match-3 scene on play, and
 * clears boosters and restores the HUD on close. The sequence mode titles the window with the
 * position in the sequence, loads the current level on play and schedules the window's
 * StartLevelDelayed for 0.3 seconds later. Closing in sequence mode quits the level.
 */
using System.Collections.Generic;
using Match3Engine;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class BaseTaskWindowBehaviour
{
	public abstract string GetTitleText();

	public abstract Dictionary<string, KeyValuePair<int, int>> GetCurrLevelTasks();

	public abstract string GetStartButtonText();

	public abstract void OnPlayButtonClick(UIMatch3TaskAdvancedWindow w);

	public virtual void OnWindowOpen(UIMatch3TaskAdvancedWindow w)
	{
	}

	public virtual void OnWindowClose()
	{
	}
}
public class DefaultTaskWindowBehaviour : BaseTaskWindowBehaviour
{
	public override string GetTitleText()
	{
		int match3Level = MonoSingleton<GameController>.Instance.GetMatch3Level();
		return string.Format(Language.Get("TasksForLevelWindow.TitleFmt", "Common"), match3Level);
	}

	public override Dictionary<string, KeyValuePair<int, int>> GetCurrLevelTasks()
	{
		int match3Level = MonoSingleton<GameController>.Instance.GetMatch3Level();
		return LevelLoadController.GetLevelTasks(match3Level);
	}

	public override void OnWindowOpen(UIMatch3TaskAdvancedWindow w)
	{
		CheckForFUE(w);
	}

	public override void OnWindowClose()
	{
		if (MonoSingleton<GameController>.HasInstance)
		{
			MonoSingleton<GameController>.Instance.ClearSelectedBoosters();
		}
		if (UIMainController.Instance.HasWindow("GameUI"))
		{
			UIGameWindow window = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
			if (window != null)
			{
				window.ShowHUD();
			}
		}
	}

	public override string GetStartButtonText()
	{
		return Language.Get("TasksForLevelWindow.Play", "Common");
	}

	public override void OnPlayButtonClick(UIMatch3TaskAdvancedWindow w)
	{
		// Play starts a scene only when no SessionAssistant.main exists. Otherwise this does
		// nothing and the window simply closes.
		if (SessionAssistant.main == null)
		{
			if (MonoSingleton<SceneLoader>.Instance == null)
			{
				// Without a SceneLoader, the scene is loaded directly by name.
				SceneManager.LoadScene("Match3Scene");
			}
			else
			{
				MonoSingleton<SceneLoader>.Instance.TryStartMatch3();
			}
		}
	}

	private void CheckForFUE(UIMatch3TaskAdvancedWindow w)
	{
		string fue;
		// The scheduled FUE is cleared before it is shown so it is not shown again the next time
		// the window opens.
		if (MonoSingleton<GameController>.Instance.FUE.IsBoosterFUEScheduled(out fue))
		{
			MonoSingleton<GameController>.Instance.FUE.ClearScheduledFUE(fue);
			UIGameFUEWindow window = UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE");
			window.OpenWindow();
			window.LoadFUE(fue, null);
			w.UpdateBoosters();
		}
	}
}
public class SequenceTaskWindowBehaviour : BaseTaskWindowBehaviour
{
	public override string GetTitleText()
	{
		// The arguments are the sequence position and length. With 2 and 5, a format such as
		// "Level {0}/{1}" gives "Level 2/5".
		return string.Format(Language.Get("PopupTitle.LevelSeq", "Match3"), LevelLoadController.CurrSequenceNum, LevelLoadController.CurrSequenceLength);
	}

	public override Dictionary<string, KeyValuePair<int, int>> GetCurrLevelTasks()
	{
		return LevelLoadController.GetCurrLevelTasks();
	}

	public override void OnWindowClose()
	{
		// Unlike the default mode, this uses the GameController without checking that it exists.
		// Closing without playing quits the sequence level.
		MonoSingleton<GameController>.Instance.ClearSelectedBoosters();
		MonoSingleton<GameController>.Instance.QuitMatch3Level();
	}

	public override string GetStartButtonText()
	{
		return Language.Get("TasksForLevelWindow.Play", "Common");
	}

	public override void OnPlayButtonClick(UIMatch3TaskAdvancedWindow w)
	{
		LevelLoadController.LoadCurrLevel();
		// The delayed start is triggered by the string name of the window's private method, 0.3
		// seconds after the level is loaded.
		w.Invoke("StartLevelDelayed", 0.3f);
	}
}
