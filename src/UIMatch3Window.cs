/*
 * In match-3, Escape triggers the settings panel's close action only while the HUD exists and its
 * pause button is interactable.
 */
using UnityEngine;

public class UIMatch3Window : UISimpleWindow 
{
    [SerializeField] private UIMatch3SettingsPanel _settingsPanel;
    
    public override void TryCloseWindowByEscapeButton()
    {
        if (MonoSingleton<HUDController>.HasInstance &&
            MonoSingleton<HUDController>.Instance.PauseButton.interactable)
        {
            _settingsPanel.OnButtonCloseMatch3Click();
        }
    }
}
