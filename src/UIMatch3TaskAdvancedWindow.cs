/*
 * Shows the pre-level task window. Its title, task rows, start-button text and reactions to open,
 * close and play all come from a BaseTaskWindowBehaviour. OpenWindow installs the default
 * behaviour and OpenWindowSequence the sequence one. Both rebuild the rows from a template,
 * refresh the booster panel and open the base window before the behaviour's open hook runs.
 * StartLevel lets the behaviour act and then closes through the base class, which bypasses this
 * class's close hook.
 */
using System;
using System.Collections.Generic;
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIMatch3TaskAdvancedWindow : UIBaseWindow
{
	private BaseTaskWindowBehaviour _currentBehaviour;

	[SerializeField]
	private TMP_Text _titleTextElement;

	[SerializeField]
	private RectTransform _levelTasksContainer;

	[SerializeField]
	private GameObject _levelTaskTemplate;

	[SerializeField]
	private UIBuyBoostersPanel _buyBoostersPanel;

	[SerializeField]
	private TMP_Text _startButtonTextElement;

	public override void OpenWindow()
	{
		OpenWindowWithBehaviour(new DefaultTaskWindowBehaviour());
	}

	/// <summary>
	/// Only this path runs the behaviour's close hook, which clears selected boosters and, in
	/// sequence mode, quits the level. StartLevel skips it on purpose, so starting a level keeps
	/// the chosen boosters.
	/// </summary>
	public override void CloseWindow()
	{
		if (_currentBehaviour != null)
		{
			_currentBehaviour.OnWindowClose();
		}
		base.CloseWindow();
	}

	public void OpenWindowSequence()
	{
		OpenWindowWithBehaviour(new SequenceTaskWindowBehaviour());
	}

	public void OnBoosterButtonClick(BoosterType type)
	{
		_buyBoostersPanel.OnBoosterButtonClick(type);
	}

	/// <summary>
	/// A behaviour must already be set by one of the open methods, otherwise _currentBehaviour is
	/// null.
	/// </summary>
	public void StartLevel()
	{
		_currentBehaviour.OnPlayButtonClick(this);
		base.CloseWindow();
	}

	public UIBoosterElement GetBoosterElement(BoosterType type)
	{
		return _buyBoostersPanel.GetBoosterElementByType(type);
	}

	public void UpdateBoosters()
	{
		_buyBoostersPanel.UpdateBoosters();
	}

	private void OpenWindowWithBehaviour(BaseTaskWindowBehaviour behaviour)
	{
		_currentBehaviour = behaviour;
		_titleTextElement.text = _currentBehaviour.GetTitleText();
		Dictionary<string, KeyValuePair<int, int>> currLevelTasks = _currentBehaviour.GetCurrLevelTasks();
		// Unity's Destroy is deferred to the end of the frame, so the old rows still exist as
		// children while the new ones are added.
		foreach (Transform item in _levelTasksContainer)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		if (currLevelTasks != null)
		{
			foreach (KeyValuePair<string, KeyValuePair<int, int>> levelTask in currLevelTasks)
			{
				GameObject taskObject = UnityEngine.Object.Instantiate(_levelTaskTemplate, _levelTasksContainer, worldPositionStays: false) as GameObject;
				UICollectTaskInfo taskInfo = taskObject.GetComponent<UICollectTaskInfo>();
				taskInfo.SetIcon(levelTask.Value.Key);
				// The key is a format string and Value.Value is the count. For example, the key
				// "Collect{0}apples" with count 5 becomes "Collect 5 apples", because the count is
				// padded with spaces.
				taskInfo.SetData(string.Format(levelTask.Key, " " + levelTask.Value.Value + " "), levelTask.Value.Value);
			}
		}
		_buyBoostersPanel.UpdateBoosters();
		_startButtonTextElement.text = behaviour.GetStartButtonText();
		base.OpenWindow();
		// The hook runs after the window is open, so a FUE window opened by the hook appears over
		// it.
		_currentBehaviour.OnWindowOpen(this);
	}

	/// <summary>
	/// This is called by name through Invoke from SequenceTaskWindowBehaviour, so renaming it
	/// breaks that string reference.
	/// </summary>
	private void StartLevelDelayed()
	{
		HUDController.ShowHUD();
		MonoSingleton<FieldCamera>.Instance.ShowField();
		MonoSingleton<GameController>.Instance.DailyChallenges.ShowFUE("dc_enter_match3", null);
	}
}
