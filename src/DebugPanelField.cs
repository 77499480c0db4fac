/*
 * A debug-panel row that displays one named parameter from DebugPanel.main. Start adds a
 * horizontal layout and builds a value text plus a bold title showing the GameObject's name, both
 * at size 14. Each Update copies the parameter's current value into the row. It removes the row
 * through DebugPanelViewport.RemoveField when the parameter is gone, its category is off, or it is
 * filtered as deflog.
 */
using UnityEngine;

using UnityEngine.UI;

public class DebugPanelField : MonoBehaviour {
	Text valueT;
	Text titleT;

	Color mColor = Color.white;
	public Color color {
		get {
			return mColor;
		}
		// Before Start the texts don't exist yet, so the colour is only stored; Start applies it
		// when it creates them.
		set {
			mColor = value;
			if (valueT != null) valueT.color = mColor;
			if (titleT != null) titleT.color = mColor;
		}
	}

	void Start () {
		var haLayout = gameObject.AddComponent<HorizontalLayoutGroup>();
		haLayout.padding = new RectOffset(5,5,0,0);
		haLayout.childForceExpandHeight = false;
		haLayout.childForceExpandWidth = false;
		haLayout.transform.localScale = new Vector3(1,1,1);

		titleT = new GameObject().AddComponent<Text>();
		titleT.transform.SetParent(transform);
		titleT.name = "Title";
		titleT.color = color;
		titleT.font = DebugPanelViewport.arial;
		titleT.text = name;
		titleT.fontStyle = FontStyle.Bold;
		titleT.fontSize = 14;
		titleT.transform.localScale = new Vector3(1,1,1);
		var titleLayout = titleT.gameObject.AddComponent<LayoutElement>();
		titleLayout.minWidth = 100;

		valueT = new GameObject().AddComponent<Text>();
		valueT.transform.SetParent(transform);
		valueT.name = "Value";
		valueT.color = color;
		valueT.fontSize = 14;
		valueT.font = DebugPanelViewport.arial;
		valueT.transform.localScale = new Vector3(1,1,1);
	}

	void Update () {
		// Skips frames before Start has created the value text.
		if (!valueT) return;
		if (DebugPanel.main.parameters.ContainsKey(name))
		{
			// When ignoreDefLog is on and the category counts as deflog, the inner check is
			// skipped and control falls through to removal.
			if (!(DebugPanel.main.ignoreDefLog && DebugPanel.IsDeflog(DebugPanel.main.parameters[name].category)))
			if (DebugPanel.main.categories[DebugPanel.main.parameters[name].category] == true)
			{
				valueT.text = DebugPanel.main.parameters[name].value;
				return;
			}
		}
		DebugPanelViewport.RemoveField(name);
	}
}
