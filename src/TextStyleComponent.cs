/*
 * Applies a text style to this object's TextMeshPro text, or to every TextMeshPro text beneath it,
 * on Awake when enabled or on demand. The style comes from the assigned reference if there is one,
 * otherwise from the named template in TextStyles/StylesTemplates. A second template name supplies
 * the inactive look.
 */
using TMPro;
using UnityEngine;

public class TextStyleComponent : MonoBehaviour
{
    public bool applyOnAwake;
    public bool applyToChilds;
    public string styleName;
    public TextStyleBase textStyle;

    [SerializeField]
    private string _notActiveStyleName;

    private TextStyleBase _cachedStyle;

    private void Awake()
    {
        if (applyOnAwake)
        {
            ApplyStyle();
        }
    }

    [ContextMenu("Apply Style")]
    public void ApplyStyle()
    {
        // No null check follows, unlike in ApplyNotActiveStyle, so the reference or the named
        // template must resolve.
        _cachedStyle = textStyle ?? ResourceManager.GetResource<TextStyleBase>("TextStyles/StylesTemplates", styleName);

        if (applyToChilds)
        {
            // GetComponentsInChildren includes this object's own text and skips inactive children.
            TMP_Text[] textElements = GetComponentsInChildren<TMP_Text>();
            for (int i = 0; i < textElements.Length; i++)
            {
                _cachedStyle.ApplyStyle(textElements[i]);
            }
        }
        else
        {
            // Without applyToChilds, the text must be on this same GameObject.
            _cachedStyle.ApplyStyle(GetComponent<TMP_Text>());
        }
    }

    [ContextMenu("Apply Not Active Style")]
    public void ApplyNotActiveStyle()
    {
        // An unknown name leaves the text unchanged.
        TextStyleBase style = ResourceManager.GetResource<TextStyleBase>("TextStyles/StylesTemplates", _notActiveStyleName);
        if (style != null)
        {
            if (applyToChilds)
            {
                TMP_Text[] textElements = GetComponentsInChildren<TMP_Text>();
                for (int i = 0; i < textElements.Length; i++)
                {
                    style.ApplyStyle(textElements[i]);
                }
            }
            else
            {
                style.ApplyStyle(GetComponent<TMP_Text>());
            }
        }
    }
}
