/*
 * While the screen is open, a UIUpdater keeps copying the location controller's loading progress
 * string into the label. The updater starts on open and stops on close. Any tick where
 * GameController has no Locations leaves the text unchanged.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIBundlesLoadingScreen : UIBaseWindow
{
	public TMP_Text progressTextElement;
	public UIUpdater progressTextUpdater;

	public override void OpenWindow()
	{
		progressTextUpdater.StartUpdater( UpdateProgressText );

		base.OpenWindow();
	}

	public override void CloseWindow()
	{
		progressTextUpdater.StopUpdater();

		base.CloseWindow();
	}

	void UpdateProgressText()
	{
		LocationController locations = GameController.Instance.Locations;
		if ( locations != null )
		{
			progressTextElement.text = locations.GetLoadingProgressString();
		}
	}
}
