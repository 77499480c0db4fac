/*
 * In-level settings panel: it syncs the sound and music toggles from AudioManager when enabled and
 * forwards toggle changes to both AudioManager and AudioAssistant. The close-level button starts
 * the Pause coroutine, guarded by isPaused. Pause locks input and waits until the session can
 * finish. It then pauses the session and hides the field, and either loads the garden or opens the
 * quit window filled with collecting progress.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;
using System.Collections.Generic;

public class UIMatch3SettingsPanel : MonoBehaviour
{
	public Toggle MuteSoundButton;
	public Toggle MuteMusicButton;

	/// <summary>
	/// True while Pause runs. It is set back to false only at the end of Pause's quit-window path.
	/// </summary>
	bool isPaused = false;
	private UIQuitMatch3Window window;

	private void OnEnable()
	{
		MuteSoundButton.isOn = MonoSingleton<AudioManager>.Instance.IsSoundOn();
		MuteMusicButton.isOn = MonoSingleton<AudioManager>.Instance.IsMusicOn();
	}

	public void OnButtonCloseMatch3Click()
	{
		// A new pause starts only when none is running and the quit window either was never
		// fetched or is not fully open.
		if (window == null)
		{
			if (!isPaused)
			{
				isPaused = true;
				StartCoroutine(Pause());
			}
		}

		else if (!isPaused && !window.IsWindowCompletelyOpen())
		{
			isPaused = true;
			StartCoroutine(Pause());
		}
	}

	private IEnumerator Pause()
	{
		ControlAssistant.LockInput();

		yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIFinish, 0.5f));

		// If the level completed while Pause was waiting, no pause or window follows.
		if (SessionAssistant.logic.IsComplete)
		{
			yield break;
		}

		SessionAssistant.main.PauseSession();

		yield return StartCoroutine(MonoSingleton<FieldCamera>.Instance.HideFieldRoutine());

		// Outside sequence mode, with no move made yet, the player is sent straight to the garden
		// without the quit window.
		if (LevelLoadController.SequenceMode == LevelSequenceMod.None && !SessionAssistant.logic.IsFirstMoveMaked)
		{
			MonoSingleton<SceneLoader>.Instance.LoadGarden();
			yield break;
		}

		window = UIMainController.Instance.GetWindow<UIQuitMatch3Window>("QuitMatch3PopUp");
		if (SessionAssistant.logic != null)
		{
			window.SetData(SessionAssistant.logic.Collecting);
		}
		window.OpenWindow();

		isPaused = false;
	}

	public void OnButtonMuteEffectAudioClick(bool value)
	{
		// Both audio systems get the same value so the two stay in step.
		MonoSingleton<AudioManager>.Instance.SwitchSound(value, true);
		AudioAssistant.SwitchSound(value);
	}

	public void OnButtonMuteMusicClick(bool value)
	{
		MonoSingleton<AudioManager>.Instance.SwitchMusic(value, true);
		AudioAssistant.SwitchMusic(value);
	}
}
