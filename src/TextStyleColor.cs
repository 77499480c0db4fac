/*
 * Text style that sets a TextMeshPro element's color to a serialized value.
 */
using TMPro;
using UnityEngine;

public class TextStyleColor : TextStyleBase
{
    public Color color;

    public override void ApplyStyle(TMP_Text textElement)
    {
        textElement.color = color;
    }
}
