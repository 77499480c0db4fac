/*
 * Popup announcing a newly unlocked booster; SetData adds that booster's icon prefab, loaded by
 * its enum name, under BoosterContainer and returns the window so OpenPopup can be chained.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIBoosterUnlockedWindow : UIPopupWindow
{
	public RectTransform BoosterContainer;
	public UIBoosterUnlockedWindow()
	{
	}
	public UIPopupWindow SetData(BoosterType boosterType)
	{
		var bt = Instantiate(ResourceManager.GetResource<RectTransform>("UI/Match3/Boosters/" + boosterType.ToString(), string.Empty));
		bt.SetParent(BoosterContainer, false);
		return this;
	}
	public void OnContinueButtonClick()
	{
		CloseWindow(new PopupCallbackParameters {CallbackType = PopupCallbackType.Accepted});
	}
}
