/*
 * A reminder popup whose Invite action asks FacebookActions to open the friend invite flow, tagged
 * ReminderBetweenLevels, and then closes itself.
 */
using Assets.Scripts.Core.UI;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIInvitePopup : UIPopupWindow {
    
	public UIInvitePopup()
	{
	}

	public override void OpenWindow()
	{
		base.OpenWindow();
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
	}

	public void Invite()
	{
		FacebookActions.TryOpenInviteFriends(InvitationType.ReminderBetweenLevels);
		this.CloseWindow();
	}
}
