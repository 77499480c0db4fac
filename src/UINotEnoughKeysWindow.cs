/*
 * Continue switches to the "TasksForLevelAdvanced" window, and close returns the GameUI window to
 * its default panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;

public class UINotEnoughKeysWindow : UIBaseWindow
{
	public void SetData(int levelNum)
	{
	}

	public void ButtonContinueAction()
	{
		SwitchWindow("TasksForLevelAdvanced");
	}
	
	public void ButtonCloseAction()
	{
		UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").ShowDefaultPanel();
	}

}
