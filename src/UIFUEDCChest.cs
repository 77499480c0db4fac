/*
 * Tutorial step that keeps a circular mask on the game window's magic box button while that window
 * is opening or open. Both the icon click and CloseFUE close the tutorial and set the daily
 * challenge tutorial to the closed-chest step, but only the icon click stops the tracking.
 */
using UnityEngine;

public class UIFUEDCChest : UIFUEObject
{
    public Transform circleMask;
    bool updatePosition;
    UIGameWindow gameUI;

    public override void OnOpen(UIGameFUEWindow fueWindow)
    {
        base.OnOpen(fueWindow);
        gameUI = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        updatePosition = true;
    }

    public void Update()
    {
        if (updatePosition && gameUI.MagicBoxButton != null)
        {
            if (gameUI.CurrentState == UIBaseWindow.WindowState.OpenAnimation ||
                gameUI.CurrentState == UIBaseWindow.WindowState.Opened)
            {
                circleMask.position = gameUI.MagicBoxButton.transform.position;
            }
        }
    }

    public void OnIconClick()
    {
        _fueWindow.CloseWindow();

        GameController.Instance.DailyChallenges.ChangeFUEStep(DailyChallengeSystem.FUEsStep.ClosedChestPopUp);
        updatePosition = false;
    }

    public void CloseFUE()
    {
        _fueWindow.CloseWindow();

        GameController.Instance.DailyChallenges.ChangeFUEStep(DailyChallengeSystem.FUEsStep.ClosedChestPopUp);
    }
}
