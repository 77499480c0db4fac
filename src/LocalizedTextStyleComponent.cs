/*
 * Reapplies the inherited text style on enable and on each language switch.
 */
using UnityEngine;
using TMPro;

public class LocalizedTextStyleComponent : TextStyleComponent, ILocalize {

    public void OnLanguageSwitch()
    {
        ApplyStyle();
    }

    private void OnEnable()
    {
        ApplyStyle();
    }
}
