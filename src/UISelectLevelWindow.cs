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
	private List<GameObject> levelButtons = new List<GameObject>();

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

		// Buttons from a previous open are removed before LevelsCount new ones are added.
		foreach (var oldButton in levelButtons)
			if (oldButton != null)
				Destroy(oldButton);
		levelButtons.Clear();

		for (int i = 0; i < LevelsCount; i++)
		{
			var newButton = Instantiate(LevelButtonTemplate);
			levelButtons.Add(newButton);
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
