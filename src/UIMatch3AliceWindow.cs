/*
 * Window holding happy and sad Alice elements; the flag picks which one ShowAlice or HideAlice
 * animates, and the other is left as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UIMatch3AliceWindow : UIBaseWindow
{
	public UITweenMoveAnimation HappyAliceTrans;
	public UITweenMoveAnimation SadAliceTrans;
	public void ShowAlice(bool happy)
	{
		if (happy) {
			HappyAliceTrans.ShowElement();
		} else {
			SadAliceTrans.ShowElement();
		}
	}
	public void HideAlice(bool happy)
	{
		if (happy) {
			HappyAliceTrans.HideElement();
		} else {
			SadAliceTrans.HideElement();
		}
	}
}
