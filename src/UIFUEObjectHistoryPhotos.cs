/// <summary>
/// Opens the journal with escape blocked, moves to stage 1 and opens the history photos tab on the
/// tab click, and re-enables escape before closing when the close button is pressed.
/// </summary>
public class UIFUEObjectHistoryPhotos : UIFUEObject
{
	private UIQuestJournalWindow _journalWindow;
	
	public override void OnOpen(UIGameFUEWindow fueWindow)
	{
		base.OnOpen(fueWindow);

		_journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
		_journalWindow.PreventWindowEscape(true);
		var gameWindow =
			UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
		gameWindow.OpenJournal();
	}

	public void OnHistoryPhotosTabClick()
	{
		SwitchStage(1);
		_journalWindow.OpenHistoryPhotosTab(true);
	}

	public void OnCloseButtonClick()
	{
		_journalWindow.PreventWindowEscape(false);
		_fueWindow.CloseWindow();
	}
}
