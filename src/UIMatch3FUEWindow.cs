/*
 * Hosts tutorial overlay objects and a text box for the first-use stages of a level. Overlay
 * objects are loaded by name from Resources under "FUEPrefabs/", placed under fueObjectsRoot and
 * cached in a dictionary, so each name is instantiated once. UnloadFUE destroys every cached
 * object and closes the window. The text box shows a string from the "FUE" localization table.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;

public class UIMatch3FUEWindow : UIBaseWindow
{
	public Transform fueObjectsRoot;
	public RectTransform textPanel;
	public TMP_Text textElement;

	/// <summary>
	/// Created overlay objects keyed by prefab name; only ClearFUEObjects empties it.
	/// </summary>
	private Dictionary<string, UIFUEObject> _fueObjects = new Dictionary<string, UIFUEObject>();

	public void LoadFUE(string stageName)
	{
	}

	public void UnloadFUE(string stageName)
	{
		ClearFUEObjects();
		CloseWindow();
	}

	public void ShowTextBox(string localizationTextKey)
	{
		textPanel.gameObject.SetActive(true);
		textElement.text = Language.Get(localizationTextKey, "FUE");
	}

	public void HideTextBox()
	{
		textPanel.gameObject.SetActive(false);
	}

	public override void TryCloseWindowByEscapeButton()
	{
		//do nothing, because this window closes only during the FUE level.
	}

	private UIFUEObject GetFUEGO(string fueObjectName)
	{
		// A missing name is created first, so the lookup below always finds its key.
		if (!_fueObjects.ContainsKey(fueObjectName))
		{ 
			CreateFUEGO(fueObjectName);
		}
		return _fueObjects[fueObjectName];
	}

	private void CreateFUEGO(string fueObjectName)
	{
		GameObject fueGOPrefab = Resources.Load<GameObject>("FUEPrefabs/" + fueObjectName);
		UIFUEObject fueGO = Instantiate(fueGOPrefab).GetComponent<UIFUEObject>();
		fueGO.transform.SetParent(fueObjectsRoot, false);
		_fueObjects.Add(fueObjectName, fueGO);

		// Turning the root off and on again re-runs OnDisable and OnEnable on its active children
		// after each new object is added.
		SetRootDirty();
	}

	private void ClearFUEObjects()
	{
		foreach (var fueObject in _fueObjects.Values)
		{
			Destroy(fueObject.gameObject);
		}

		// The cache is cleared after destroying, so later lookups create fresh objects instead of
		// returning destroyed ones.
		_fueObjects.Clear();
	}

	private void SetRootDirty()
	{
		fueObjectsRoot.gameObject.SetActive(false);
		fueObjectsRoot.gameObject.SetActive(true);
	}
}
