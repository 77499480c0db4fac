/*
 * Holds a label and an image reference for one booster entry, assigned elsewhere.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIBoosterInFail : MonoBehaviour
{
    public TextMeshProUGUI Label;
    public Image Image;
}
