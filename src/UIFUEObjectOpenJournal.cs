/*
 * Two-step journal tutorial: the journal button moves to stage 1 and opens the journal with escape
 * blocked, and the start-quest button closes the tutorial, re-enables escape and completes the
 * first quest element. The journal is fetched only in the first handler, and the second relies on
 * it having run.
 */
using UnityEngine;

public class UIFUEObjectOpenJournal : UIFUEObject
{
    private UIQuestJournalWindow _journalWindow;

    public void OnJournalButtonClick()
    {
        SwitchStage(1);

        _journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        _journalWindow.PreventWindowEscape(true);
        var gameWindow =
            UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        gameWindow.OpenJournal();
    }

    public void OnStartQuestButtonClick()
    {
        // Ignores the click while the tutorial window is hidden.
        if(!_fueWindow.IsWindowVisible())
            return;

        _fueWindow.CloseWindow();
        _journalWindow.PreventWindowEscape(false);

        var qelement = _journalWindow.questsContainer.GetFirstQuestElement();
        if (qelement != null)
        {
            qelement.OnButtonCompleteClick();
        }
    }
}
