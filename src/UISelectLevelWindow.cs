using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using Match3Engine;

public class UISelectLevelWindow : UIBaseWindow
{
	public int LevelsCount = 0;
	public GameObject LevelButtonTemplate;
	public Transform ChildsContainer;

	public override void OpenWindow()
	{
		// Buttons are made in a coroutine once LevelLoadController exists, checking every frame; it starts once the
		// window is open (active).
		base.OpenWindow();
		StartCoroutine(WaitToLevelLoaderInit());
	}

	private IEnumerator WaitToLevelLoaderInit()
	{
		while (!MonoSingleton<LevelLoadController>.HasInstance)
			yield return 0;

		// Buttons are added on every open and are never removed here, so each reopen adds another
		// LevelsCount buttons.
		for (int i = 0; i < LevelsCount; i++)
		{
			var newButton = Instantiate(LevelButtonTemplate);
			newButton.transform.parent = ChildsContainer;
			newButton.GetComponent<Button>().onClick.AddListener(GetAction(i));
			// Labels start at 0, matching the index passed to LoadLevel.
			newButton.GetComponentInChildren<TMP_Text>().text = i.ToString();
		}
	}

	private UnityAction GetAction(int levelNum)
	{
		// Returning the lambda from a method captures a copy of levelNum, not the shared loop
		// variable i.
		return () => StartLevel(levelNum);
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
	}

	public void StartLevel(int levelNum)
	{
		LevelLoadController.LoadLevel(levelNum);
		MonoSingleton<FieldCamera>.Instance.ShowField();
		CloseWindow();
	}
}
