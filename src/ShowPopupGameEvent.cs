/*
 * Shows a popup window of type T: Start looks up the window and hands it to the callback, and the
 * event finishes once the window is missing or hidden.
 */
using System;

public class ShowPopupGameEvent<T> : BaseGameEvent where T : UIBaseWindow
{
    private string _popupName;
    private Action<T> _onStartAction;

    private T _window;
    private string _namePostfix;

    public ShowPopupGameEvent(string popupName, Action<T> onStartAction, GameEventsPriority priority = GameEventsPriority.Normal, string namePostfix = "") : base(priority)
	{
        _popupName = popupName;
        _onStartAction = onStartAction;
        _namePostfix = namePostfix;
	}

    public override string GetName()
	{
        // For popup Shop with no postfix, the name is window.Shop. and a postfix lets the same
        // popup be queued more than once.
        return string.Format("window.{0}.{1}", _popupName, _namePostfix);
	}

    public override void Start()
	{
        _window = UIMainController.Instance.GetWindow<T>(_popupName);

        if (_window != null && _onStartAction != null)
        {
            _onStartAction.Invoke(_window);
        }
	}

    public override bool IsCompleted()
	{
        return (_window == null || !_window.IsWindowVisible());
	}
}
