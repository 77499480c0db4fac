// Stand-in for the localisation package's Language class (M2H-style): text by key and sheet in the
// current language. A sheet is the text asset Resources/Languages/<CODE>/<sheet> (a JSON object of
// key -> text, e.g. Assets/Resources/Languages/EN/Common.json), read once per language. A key
// without text answers the key itself. The current language starts as EN; languageFilter lists the
// languages the settings window offers (EN unless the host or a test sets more).
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public static class Language
{
    public static List<string> languageFilter = new List<string> { "EN" };

    private static LanguageCode _current = LanguageCode.EN;
    private static readonly Dictionary<string, Dictionary<string, string>> _sheets = new Dictionary<string, Dictionary<string, string>>();

    public static LanguageCode CurrentLanguage()
    {
        return _current;
    }

    public static void SwitchLanguage(LanguageCode code)
    {
        _current = code;
        _sheets.Clear();
    }

    public static void SwitchLanguage(string code)
    {
        SwitchLanguage((LanguageCode)Enum.Parse(typeof(LanguageCode), code, true));
    }

    public static string Get(string key, string sheet)
    {
        string text;
        return GetSheet(sheet).TryGetValue(key, out text) ? text : key;
    }

    public static bool Has(string key, string sheet)
    {
        return GetSheet(sheet).ContainsKey(key);
    }

    private static Dictionary<string, string> GetSheet(string sheet)
    {
        Dictionary<string, string> texts;
        if (_sheets.TryGetValue(sheet, out texts))
        {
            return texts;
        }
        texts = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>("Languages/" + _current + "/" + sheet);
        if (asset != null)
        {
            JSONClass entries = JSON.Parse(asset.text).AsObject;
            if (entries != null)
            {
                foreach (KeyValuePair<string, JSONNode> entry in entries)
                {
                    texts[entry.Key] = entry.Value;
                }
            }
        }
        _sheets[sheet] = texts;
        return texts;
    }
}
