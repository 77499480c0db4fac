/// <summary>
/// The invite button opens main-scene friend invites, then closes the window.
/// </summary>
public class UIInviteFriendsWindow : UIBaseWindow
{
	public void InviteFriendsButtonAction()
	{
		FacebookActions.TryOpenInviteFriends(InvitationType.MainScene);
		CloseWindow();
	}

	public void ButtonCloseAction()
	{
		CloseWindow();
	}
}
