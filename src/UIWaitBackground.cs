/// <summary>
/// Adds nothing to UIBaseWindow; all its behavior is inherited.
/// </summary>
public class UIWaitBackground : UIBaseWindow
{
}
