/*
 * Closing this tutorial by its icon moves the daily challenge tutorial to the pre-win step.
 */
using UnityEngine;

public class UIFUEDCEnterMatch3 : UIFUEObject
{
    public Transform circleMask;

    public void OnIconClick()
    {
        _fueWindow.CloseWindow();

        GameController.Instance.DailyChallenges.ChangeFUEStep(DailyChallengeSystem.FUEsStep.PreWin);
    }
}
