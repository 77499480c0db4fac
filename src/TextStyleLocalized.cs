/*
 * Text style that applies a list of other styles chosen by the current language, with a default
 * list for languages that have no entry. The language lookup is built on first use and not
 * serialized. Later edits to languageTextStyles do not reach the cached lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextStyleLocalized : TextStyleBase
{
    [System.Serializable]
    public struct LanguageTextStyles
    {
        public LanguageCode languageCode;
        public TextStyleBase[] textStyles;
    }

    public TextStyleBase[] defaultTextStyles;
    public List<LanguageTextStyles> languageTextStyles;

    [System.NonSerialized]
    private Dictionary<LanguageCode, LanguageTextStyles> _dict;


    public override void ApplyStyle(TMPro.TMP_Text textElement)
    {
        TextStyleBase[] styles = GetTextStylesByLanguageCode(Language.CurrentLanguage());
        for (int i = 0; i < styles.Length; i++)
        {
            // Null slots are skipped, so an empty inspector entry does nothing.
            if (styles[i] == null)
            {
                continue;
            }
            styles[i].ApplyStyle(textElement);
        }
    }

    /// <summary>
    /// Get text styles array by language code, if null return the default array
    /// </summary>
    /// <param name="languageCode"></param>
    /// <returns></returns>
    private TextStyleBase[] GetTextStylesByLanguageCode(LanguageCode languageCode)
    {
        if (_dict == null)
        {
            _dict = new Dictionary<LanguageCode, LanguageTextStyles>();
            for (int i = 0; i < languageTextStyles.Count; i++)
            {
                var textStyle = languageTextStyles[i];
                // Add throws on a duplicate language code. That leaves _dict non-null and partly
                // filled, so later calls skip the rebuild.
                _dict.Add(textStyle.languageCode, textStyle);
            }
        }
        // Example: with entries for two languages, any third language gets defaultTextStyles.
        return _dict.ContainsKey(languageCode) ? _dict[languageCode].textStyles : defaultTextStyles;
    }
}
