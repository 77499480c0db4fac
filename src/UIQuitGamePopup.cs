/*
 * Quit confirmation: Yes closes with Accepted and then quits the application, No closes with
 * Denied.
 */
using UnityEngine;

public class UIQuitGamePopup : UIPopupWindow
{
    
    public void OnYesButtonClick()
    {
        CloseWindow(new PopupCallbackParameters() {CallbackType = PopupCallbackType.Accepted});
        Application.Quit();
    }

    public void OnNoButtonClick()
    {
        CloseWindow(new PopupCallbackParameters() {CallbackType = PopupCallbackType.Denied});
    }
}
