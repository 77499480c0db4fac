/*
 * Info popup whose text panel can be shown with a string looked up in the Match3 localization
 * table, or hidden again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIGameInfoWindow : UIPopupWindow
{
	public RectTransform textPanel;
	public TMP_Text textElement;
	public UIGameInfoWindow()
	{
	}
	public void ShowTextBox(string localizationTextKey)
	{
		textPanel.gameObject.SetActive(true);
		textElement.text = Language.Get(localizationTextKey, "Match3");
	}
	public void HideTextBox()
	{
		textPanel.gameObject.SetActive(false);
	}
}
