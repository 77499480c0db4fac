/*
 * Tutorial step that places a mask over the first mail notification in the game window when it
 * opens. Clicking the mail closes the tutorial and forwards the click to that notification, if one
 * was found.
 */
using UnityEngine;

public class UIFUEObjectNewMail : UIFUEObject
{
    public Transform circleMask;
    UIMailNotificationElement _mailNotificationElement;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        var w = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        var panel = w.notificationsPanel;

        _mailNotificationElement = panel.GetFirstMailNotification();
        if (_mailNotificationElement != null)
        {
            circleMask.position = _mailNotificationElement.transform.position;
        }
    }

    public void OnMailClick()
    {
        _fueWindow.CloseWindow();
        if(_mailNotificationElement != null)
        {
            _mailNotificationElement.OnButtonClick();
        }
    }
}
