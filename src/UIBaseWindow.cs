using UnityEngine;

/// <summary>
/// Base of every window and popup. UIMainController registers each window once (CreateWindow),
/// then drives its open and close animations every frame; a window without an animation opens
/// and closes at once. A closed window's GameObject is inactive.
/// Child windows are the windows below this one in the hierarchy, popups (UIPopupWindow) left out;
/// SwitchChildWindow keeps at most the named one of them open.
/// </summary>
public class UIBaseWindow : MonoBehaviour
{
    public enum WindowState
    {
        Closed,
        Open,
        OpenAnimation,
        Opened,
        Close,
        CloseAnimation
    }

    /// <summary>
    /// Name the window is found by through UIMainController; left empty, the GameObject name is
    /// used when the window is registered.
    /// </summary>
    public string nameId;

    [SerializeField]
    protected UIBaseWindowAnimation windowAnimation;

    [SerializeField]
    private Transform _containerForPopups;

    protected internal bool _blockWindowEscape;

    private static int _foregroundCounter;

    public WindowState CurrentState { get; private set; }

    /// <summary>
    /// Order of the last open or BringToTheForeground; the highest visible one is the top window.
    /// </summary>
    internal int ForegroundOrder { get; private set; }

    /// <summary>
    /// Parent of the popups added with AddChildPopup; the window itself when none is set.
    /// </summary>
    public Transform ContainerForPopups
    {
        get
        {
            return _containerForPopups != null ? _containerForPopups : transform;
        }
    }

    /// <summary>
    /// Called once by UIMainController when it registers the window; an open window keeps its
    /// GameObject active, a closed one is deactivated.
    /// </summary>
    internal void InitWindow(bool opened)
    {
        CurrentState = opened ? WindowState.Opened : WindowState.Closed;
        if (opened)
        {
            ForegroundOrder = ++_foregroundCounter;
        }
        else
        {
            gameObject.SetActive(false);
        }
        CreateWindow();
    }

    protected virtual void CreateWindow()
    {
        if (windowAnimation == null)
        {
            windowAnimation = GetComponent<UIBaseWindowAnimation>();
        }
    }

    public virtual void OpenWindow()
    {
        if (CurrentState == WindowState.Opened || CurrentState == WindowState.OpenAnimation)
        {
            return;
        }
        SwitchState(WindowState.Open);
    }

    /// <summary>
    /// Opens with a parameter; windows that take one override this, the others just open.
    /// </summary>
    public virtual void OpenWindow(object paramsData)
    {
        OpenWindow();
    }

    public virtual void CloseWindow()
    {
        if (CurrentState == WindowState.Closed || CurrentState == WindowState.CloseAnimation)
        {
            return;
        }
        SwitchState(WindowState.Close);
    }

    /// <summary>
    /// Back or Escape on the top window; closes it unless escape is prevented.
    /// </summary>
    public virtual void TryCloseWindowByEscapeButton()
    {
        if (_blockWindowEscape)
        {
            return;
        }
        CloseWindow();
    }

    public virtual void ReceiveUIEvents(UIEventsArgs args)
    {
    }

    public void PreventWindowEscape(bool prevent)
    {
        _blockWindowEscape = prevent;
    }

    public bool IsWindowVisible()
    {
        return CurrentState != WindowState.Closed;
    }

    public bool IsWindowCompletelyOpen()
    {
        return CurrentState == WindowState.Opened;
    }

    public bool IsWindowCompletelyClosed()
    {
        return CurrentState == WindowState.Closed;
    }

    /// <summary>
    /// Draws the window above its siblings and makes it the top window for Escape.
    /// </summary>
    public void BringToTheForeground()
    {
        transform.SetAsLastSibling();
        ForegroundOrder = ++_foregroundCounter;
    }

    /// <summary>
    /// Open starts the open animation and Close the close animation; each ends in Opened or
    /// Closed once the animation has finished (see UpdateWindow).
    /// </summary>
    protected void SwitchState(WindowState state)
    {
        switch (state)
        {
            case WindowState.Open:
                gameObject.SetActive(true);
                ForegroundOrder = ++_foregroundCounter;
                if (windowAnimation != null)
                {
                    if (windowAnimation.IsAnimationPlaying())
                    {
                        windowAnimation.StopAnimation();
                    }
                    windowAnimation.PlayOpenAnimation();
                    CurrentState = WindowState.OpenAnimation;
                }
                else
                {
                    CurrentState = WindowState.Opened;
                }
                break;
            case WindowState.Close:
                if (windowAnimation != null && gameObject.activeInHierarchy)
                {
                    if (windowAnimation.IsAnimationPlaying())
                    {
                        windowAnimation.StopAnimation();
                    }
                    windowAnimation.PlayCloseAnimation();
                    CurrentState = WindowState.CloseAnimation;
                }
                else
                {
                    SwitchState(WindowState.Closed);
                }
                break;
            case WindowState.Closed:
                if (windowAnimation != null && CurrentState != WindowState.CloseAnimation)
                {
                    windowAnimation.HideImmediately();
                }
                CurrentState = WindowState.Closed;
                gameObject.SetActive(false);
                break;
            default:
                CurrentState = state;
                break;
        }
    }

    /// <summary>
    /// Called every frame by UIMainController.
    /// </summary>
    internal void UpdateWindow()
    {
        if (windowAnimation == null)
        {
            return;
        }
        windowAnimation.UpdateAnimation();
        if (CurrentState == WindowState.OpenAnimation && !windowAnimation.IsAnimationPlaying())
        {
            CurrentState = WindowState.Opened;
        }
        else if (CurrentState == WindowState.CloseAnimation && !windowAnimation.IsAnimationPlaying())
        {
            SwitchState(WindowState.Closed);
        }
    }

    /// <summary>
    /// Asks the parent window to make the named window its open child; string.Empty closes the
    /// open child. A window with no parent window closes itself and opens the named one.
    /// </summary>
    public void SwitchWindow(string windowNameId)
    {
        UIBaseWindow parent = GetParentWindow();
        if (parent != null)
        {
            parent.SwitchChildWindow(windowNameId);
            return;
        }
        if (windowNameId == nameId)
        {
            OpenWindow();
            return;
        }
        CloseWindow();
        if (!string.IsNullOrEmpty(windowNameId) && UIMainController.HasInstance())
        {
            UIBaseWindow window = UIMainController.Instance.GetWindow(windowNameId);
            if (window != null)
            {
                window.OpenWindow();
            }
        }
    }

    /// <summary>
    /// Closes every open child window except the named one, then opens the named one;
    /// string.Empty only closes. Open popups stay open.
    /// </summary>
    public void SwitchChildWindow(string windowNameId)
    {
        UIBaseWindow target = null;
        foreach (UIBaseWindow child in GetComponentsInChildren<UIBaseWindow>(true))
        {
            if (child == this || child is UIPopupWindow || child.GetParentWindow() != this)
            {
                continue;
            }
            if (!string.IsNullOrEmpty(windowNameId) && child.nameId == windowNameId)
            {
                target = child;
            }
            else if (child.IsWindowVisible())
            {
                child.CloseWindow();
            }
        }
        if (target == null && !string.IsNullOrEmpty(windowNameId) && UIMainController.HasInstance())
        {
            target = UIMainController.Instance.GetWindow(windowNameId);
        }
        if (target != null && target.CurrentState != WindowState.Opened && target.CurrentState != WindowState.OpenAnimation)
        {
            target.OpenWindow();
        }
    }

    /// <summary>
    /// Instantiates the popup prefab under ContainerForPopups and registers the copy, closed, so
    /// UIMainController finds it by the prefab's nameId.
    /// </summary>
    public T AddChildPopup<T>(T popupPrefab) where T : UIBaseWindow
    {
        T popup = Instantiate(popupPrefab, ContainerForPopups, false);
        UIMainController.Instance.RegisterWindow(popup, false);
        return popup;
    }

    private UIBaseWindow GetParentWindow()
    {
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            UIBaseWindow window = parent.GetComponent<UIBaseWindow>();
            if (window != null)
            {
                return window;
            }
        }
        return null;
    }
}
