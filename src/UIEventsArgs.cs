/// <summary>
/// Event that UIMainController.NotifyActiveWindows passes to the visible windows.
/// </summary>
public class UIEventsArgs
{
    public UIEventType eventType;
}
