/*
 * Text style that sets the font for the current language, or a default font for languages without
 * an entry, through a lookup built lazily from the serialized list.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class TextStyleLocalizedFontAsset : TextStyleBase
{
    [System.Serializable]
    public struct LanguageFontAsset
    {
        public LanguageCode languageCode;
        public TMP_FontAsset fontAsset;
    }

    public TMP_FontAsset defaultFontAsset;
    public List<LanguageFontAsset> languageFontAssets;


    [System.NonSerialized]
    private Dictionary<LanguageCode, LanguageFontAsset> _dict;

    public override void ApplyStyle(TMP_Text textElement)
    {
        textElement.font = GetFontAssetByLanguageCode(Language.CurrentLanguage());
    }

    private TMP_FontAsset GetFontAssetByLanguageCode(LanguageCode languageCode)
    {
        if (_dict == null)
        {
            // ToDictionary throws on a duplicate language code before _dict is assigned, so every
            // later call tries again and throws again.
            _dict = languageFontAssets.ToDictionary(x => x.languageCode);
        }
        // A matching entry with no font assigned sets a null font, not the default.
        return _dict.ContainsKey(languageCode) ? _dict[languageCode].fontAsset : defaultFontAsset;
    }
}
