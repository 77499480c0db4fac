using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a scene's windows: finds every UIBaseWindow under windowsRoot (active ones start open,
/// inactive ones closed), looks windows up by nameId, drives their animations every frame and
/// sends Back/Escape to the top open window that does not prevent it (an overlay such as the
/// level's tutorial root passes it on). One per scene; Instance is the live one.
/// </summary>
public class UIMainController : MonoBehaviour
{
    private static UIMainController _instance;

    public Transform windowsRoot;
    public Transform poolContainer;

    private readonly List<UIBaseWindow> _windows = new List<UIBaseWindow>();

    public static UIMainController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UIMainController>();
            }
            return _instance;
        }
    }

    public static bool HasInstance()
    {
        return Instance != null;
    }

    private void Awake()
    {
        _instance = this;
        if (windowsRoot == null)
        {
            windowsRoot = transform;
        }
        if (poolContainer == null)
        {
            poolContainer = transform;
        }
        RegisterWindows();
    }

    /// <summary>
    /// Windows added after Awake (by the scene or at run time) are registered here or on the
    /// first lookup that misses.
    /// </summary>
    private void Start()
    {
        RegisterWindows();
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void Update()
    {
        UIBaseWindow[] windows = _windows.ToArray();
        for (int i = 0; i < windows.Length; i++)
        {
            if (windows[i] != null)
            {
                windows[i].UpdateWindow();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UIBaseWindow top = GetTopWindow();
            if (top != null && top.IsWindowCompletelyOpen())
            {
                top.TryCloseWindowByEscapeButton();
            }
        }
    }

    public UIBaseWindow GetWindow(string nameId)
    {
        UIBaseWindow window = FindWindow(nameId);
        if (window == null)
        {
            RegisterWindows();
            window = FindWindow(nameId);
        }
        return window;
    }

    public T GetWindow<T>(string nameId) where T : UIBaseWindow
    {
        return GetWindow(nameId) as T;
    }

    public bool HasWindow(string nameId)
    {
        return GetWindow(nameId) != null;
    }

    /// <summary>
    /// Passes the event to every visible window.
    /// </summary>
    public void NotifyActiveWindows(UIEventsArgs args)
    {
        UIBaseWindow[] windows = _windows.ToArray();
        for (int i = 0; i < windows.Length; i++)
        {
            if (windows[i] != null && windows[i].IsWindowVisible())
            {
                windows[i].ReceiveUIEvents(args);
            }
        }
    }

    public void NotifySelectFriend()
    {
        NotifyActiveWindows(new UIEventsArgs { eventType = UIEventType.SelectFriend });
    }

    public void ShowQuitGameWindow()
    {
        UIQuitGamePopup quitGamePopup = GetWindow<UIQuitGamePopup>(UIConstants.WINDOW_QUIT_GAME);
        if (quitGamePopup != null && !quitGamePopup.IsWindowVisible())
        {
            quitGamePopup.OpenPopup(null);
        }
    }

    /// <summary>
    /// Adds a window to the lookup and initializes it once: CreateWindow, then open or closed.
    /// </summary>
    internal void RegisterWindow(UIBaseWindow window, bool opened)
    {
        if (_windows.Contains(window))
        {
            return;
        }
        if (string.IsNullOrEmpty(window.nameId))
        {
            window.nameId = window.gameObject.name;
        }
        _windows.Add(window);
        window.InitWindow(opened);
    }

    private void RegisterWindows()
    {
        Transform root = windowsRoot != null ? windowsRoot : transform;
        foreach (UIBaseWindow window in root.GetComponentsInChildren<UIBaseWindow>(true))
        {
            RegisterWindow(window, window.gameObject.activeSelf);
        }
    }

    private UIBaseWindow FindWindow(string nameId)
    {
        _windows.RemoveAll(x => x == null);
        for (int i = 0; i < _windows.Count; i++)
        {
            if (_windows[i].nameId == nameId)
            {
                return _windows[i];
            }
        }
        return null;
    }

    private UIBaseWindow GetTopWindow()
    {
        UIBaseWindow top = null;
        for (int i = 0; i < _windows.Count; i++)
        {
            UIBaseWindow window = _windows[i];
            if (window != null && window.IsWindowVisible() && !window._blockWindowEscape && (top == null || window.ForegroundOrder > top.ForegroundOrder))
            {
                top = window;
            }
        }
        return top;
    }
}
