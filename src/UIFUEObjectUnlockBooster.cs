/*
 * Tutorial step on the match-3 task window that blocks its escape and masks the element of the
 * configured booster type. Clicking closes the tutorial, unblocks escape and forwards the booster
 * click to the task window.
 */
using UnityEngine;

public class UIFUEObjectUnlockBooster : UIFUEObject
{
    public BoosterType boosterType;
    public Transform circleMask;
    private UIMatch3TaskAdvancedWindow _match3TaskWindow;
    private UIBoosterElement _boosterElement;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        _match3TaskWindow = UIMainController.Instance.GetWindow<UIMatch3TaskAdvancedWindow>("TasksForLevelAdvanced");
        _match3TaskWindow.PreventWindowEscape(true);
        _boosterElement = _match3TaskWindow.GetBoosterElement(boosterType);
        if (_boosterElement != null)
        {
            circleMask.position = _boosterElement.transform.position;
        }

        // The mask is placed before the base open runs.
        base.OnOpen(fueWindow);
    }

    public void OnBoosterButtonClick()
    {
        _fueWindow.CloseWindow();
        _match3TaskWindow.PreventWindowEscape(false);
        _match3TaskWindow.OnBoosterButtonClick(boosterType);
    }

    void Update()
    {
        // The mask follows the element only during the window's opening animation and then stays
        // at its last position.
        if (_match3TaskWindow != null && _boosterElement != null && _match3TaskWindow.CurrentState == UIBaseWindow.WindowState.OpenAnimation)
        {
            circleMask.position = _boosterElement.transform.position;
        }
    }
}
