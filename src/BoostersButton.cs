/*
 * Toggles the booster buttons: a click shows them when HUDController reports them hidden and hides
 * them otherwise.
 */
using UnityEngine;

public class BoostersButton : MonoBehaviour
{
    public void OnButtonClickAction()
    {
        if (!HUDController.IsBoosterButtonsShown)
        {
            HUDController.ShowBoosterButtons();
        }
        else
        {
            HUDController.HideBoosterButtons();
        }
    }
}
