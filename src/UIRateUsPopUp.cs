/*
 * Closes the rate-us popup, records and saves that the player clicked it, then hands off to
 * GameReminders.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class UIRateUsPopUp : UIBaseWindow
{
	public void ClickOkButton()
	{
		CloseWindow();
		MonoSingleton<StorageController>.Instance.Progress.EverClickRateUs = true;
		MonoSingleton<StorageController>.Instance.SaveAll(fromMatch3: false);
		GameReminders.RateUsProcess();
	}
}
