/*
 * Closes the visible bank tutorial on click and records in purchase history that it was shown.
 */
using Assets.Scripts.Core;

public class UIFUEObjectOpenBank : UIFUEObject
{
    public void OnBankButtonClick()
    {
        if (!_fueWindow.IsWindowVisible())
            return;

        _fueWindow.CloseWindow();
        StorageController.Instance.IAPHistory.IsBankFUEShowed = true;
    }
}
