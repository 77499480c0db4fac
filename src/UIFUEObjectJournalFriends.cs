/// <summary>
/// Force-opens the journal with escape blocked; the OnHistoryPhotosTabClick handler closes the
/// tutorial, re-enables escape and opens the journal friends tab.
/// </summary>
public class UIFUEObjectJournalFriends : UIFUEObject
{
	private UIQuestJournalWindow _journalWindow;

	public override void OnOpen(UIGameFUEWindow fueWindow)
	{
		base.OnOpen(fueWindow);
		_journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
		_journalWindow.PreventWindowEscape(true);
		var gameWindow =
			UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
		gameWindow.ForceOpenJournal();
	}

	public void OnHistoryPhotosTabClick()
	{
		_fueWindow.CloseWindow();

		_journalWindow.PreventWindowEscape(false);
		_journalWindow.OpenJournalFriendsTab(true);
	}

}
