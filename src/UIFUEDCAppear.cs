/*
 * Tutorial step that points a circular mask at the daily challenge notification in the game
 * window. OnOpen finds that element, and Update keeps the mask on it while the game window is
 * opening or open. Clicking the icon closes the tutorial, moves the daily challenge tutorial to
 * the opened-window step and forwards the click to the notification.
 */
using UnityEngine;

public class UIFUEDCAppear : UIFUEObject
{
    public Transform circleMask;
    private UIChallengeNotificationElement _chNotificationElement;
    bool updatePosition;
    UIGameWindow gameUI;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);

        gameUI = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        // Without the game window, position tracking stays off.
        if (gameUI == null)
        {
            return;
        }

        _chNotificationElement = gameUI.notificationsPanel.challengesNotificationElement;
        if (_chNotificationElement != null)
        {
            updatePosition = true;
        }
    }

    public void Update()
    {
        if (updatePosition && _chNotificationElement != null)
        {
            if (gameUI.CurrentState == UIBaseWindow.WindowState.OpenAnimation ||
                gameUI.CurrentState == UIBaseWindow.WindowState.Opened)
            {
                circleMask.position = _chNotificationElement.transform.position;
            }
        }
    }

    public void OnIconClick()
    {
        _fueWindow.CloseWindow();

        GameController.Instance.DailyChallenges.ChangeFUEStep(DailyChallengeSystem.FUEsStep.OpenedDCWindow);

        if (_chNotificationElement != null)
        {
            _chNotificationElement.OnButtonClick();
        }

        updatePosition = false;
    }
}
