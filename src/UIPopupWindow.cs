using System;
using UnityEngine;

public delegate void PopupCallback(PopupCallbackParameters popupCallbackParameters);

[Serializable]
public class PopupSetupParameters : EventArgs
{
    public string popupName;
}

public enum PopupCallbackType
{
    Denied,
    Accepted,
    Results,
    None
}

[Serializable]
public class PopupCallbackParameters : EventArgs
{
	public PopupCallbackType CallbackType = PopupCallbackType.None;
	public object CustomData;
}

/// <summary>
/// A popup holds one callback at a time; CloseWindow clears it, so any code that must call it after
/// closing needs its own copy.
/// </summary>
public class UIPopupWindow : UIBaseWindow
{
	protected Action<PopupCallbackParameters> _callback;

	public UIPopupWindow()
	{
	}

	public override void CloseWindow()
	{
		_callback = null;
        base.CloseWindow();
	}

    public virtual void OpenPopup(Action<PopupCallbackParameters> callback)
    {
        _callback = callback;
        this.OpenWindow();
    }

    public override void TryCloseWindowByEscapeButton()
    {
        if (_blockWindowEscape)
        {
            return;
        }

        CloseWindow(new PopupCallbackParameters()
        {
            CallbackType = PopupCallbackType.Denied
        });
    }

    /// <summary>
    /// The callback runs before the close, while _callback is still set; then it is cleared, so a
    /// popup's own CloseWindow does not run it again.
    /// </summary>
    protected void CloseWindow(PopupCallbackParameters popupCallbackParameters)
    {
        _callback?.Invoke(popupCallbackParameters);
        _callback = null;
        CloseWindow();
    }
}
