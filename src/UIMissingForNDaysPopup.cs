/*
 * Adds nothing to UIMultiRewardPopup; its reward display comes from that class.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core.UI;
using TMPro;

public class UIMissingForNDaysPopup : UIMultiRewardPopup
{
    public UIMissingForNDaysPopup() { }
    
}
