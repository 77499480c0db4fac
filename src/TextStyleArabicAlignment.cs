/*
 * Text style that applies one serialized alignment when the current language is Arabic and another
 * otherwise.
 */
using UnityEngine;
using TMPro;

public class TextStyleArabicAlignment : TextStyleBase
{
    [SerializeField]
    private TextAlignmentOptions defaultAlignment;
    [SerializeField]
    private TextAlignmentOptions arabicAlignment;

    public override void ApplyStyle(TMP_Text textElement)
    {
        LanguageCode currentLanguage = Language.CurrentLanguage();
        if (LocalizationUtils.IsCurrentLanguageArabic())
        {
            textElement.alignment = arabicAlignment;
        }
        else
        {
            textElement.alignment = defaultAlignment;
        }
    }
}
