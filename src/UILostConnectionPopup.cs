/// <summary>
/// Each method opens this simple popup with the caller's callback and two strings from Language.Get
/// in the "Predefined" group: a message key and a button key. The methods differ only in those
/// keys.
/// </summary>
public class UILostConnectionPopup : UISimplePopupWindow
{
    /// <summary>
    /// Paired with the TryAgain button key, as is OpenPopupFirstLoad.
    /// </summary>
    public void OpenPopupCheckConnection(System.Action<PopupCallbackParameters> callback)
    {
        // Open popup with needed nets
        OpenPopup(callback,
            Language.Get("LostConnectionPopup.CheckConnection", "Predefined"),
            Language.Get("LostConnectionPopup.TryAgain", "Predefined")
            );
    }

    public void OpenPopupFirstLoad(System.Action<PopupCallbackParameters> callback)
    {
        // Open popup with needed nets
        OpenPopup(callback,
            Language.Get("LostConnectionPopup.FirstLoad", "Predefined"),
            Language.Get("LostConnectionPopup.TryAgain", "Predefined")
        );
    }
    
    /// <summary>
    /// This method and the ones after it use the OK button key instead of TryAgain.
    /// </summary>
    public void OpenPopupCheckConnectionFB(System.Action<PopupCallbackParameters> callback)
    {
        // Open popup with needed nets
        OpenPopup(callback,
            Language.Get("LostConnectionPopup.CheckConnectionFB", "Predefined"),
            Language.Get("LostConnectionPopup.OK", "Predefined")
        );
    }

    public void OpenPopupWaitForIAPInitialized(System.Action<PopupCallbackParameters> callback)
    {
        // Open popup with needed nets
        OpenPopup(callback,
            Language.Get("LostConnectionPopup.IAPInitFailed", "Predefined"),
            Language.Get("LostConnectionPopup.OK", "Predefined")
        );
    }

    public void OpenPopupIAPValidationError(System.Action<PopupCallbackParameters> callback)
    {
        // Open popup with needed nets
        OpenPopup(callback,
            Language.Get("LostConnectionPopup.IAPValidation", "Predefined"),
            Language.Get("LostConnectionPopup.OK", "Predefined")
        );
    }

    /// <summary>
    /// Uses this popup for a success message whose key comes from the CommonPopup group.
    /// </summary>
    public void OpenPopupIAPSuccessful(System.Action<PopupCallbackParameters> callback)
    {
        // Open popup with needed nets
        OpenPopup(callback,
            Language.Get("CommonPopup.IAPSuccessful", "Predefined"),
            Language.Get("LostConnectionPopup.OK", "Predefined")
        );
    }

    public void OpenPopupActionRequireNetwork(System.Action<PopupCallbackParameters> callback)
    {
        OpenPopup(callback,
            Language.Get("CommonPopup.NeedInternet", "Predefined"),
            Language.Get("LostConnectionPopup.OK", "Predefined")
        );
    }

}
