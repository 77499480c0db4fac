/*
 * Base asset for text styles; each subclass changes a TextMeshPro element in ApplyStyle.
 */
using TMPro;
using UnityEngine;

public abstract class TextStyleBase : ScriptableObject
{
    public abstract void ApplyStyle(TMP_Text textElement);
}
