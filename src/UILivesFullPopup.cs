/// <summary>
/// Adds nothing to UIPopupWindow; opened when hearts are already at their limit.
/// </summary>
public class UILivesFullPopup : UIPopupWindow
{
    public UILivesFullPopup() { }
}
