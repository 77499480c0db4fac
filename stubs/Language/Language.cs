// Stand-in for the localisation package's Language class (M2H-style): text by key and sheet in the
// current language. A sheet is the text asset Resources/Languages/<CODE>/<sheet> (a JSON object of
// key -> text, e.g. Assets/Resources/Languages/EN/Common.json), read once per language. A key
// without text answers the key itself. The current language is the one last switched to, kept in
// PlayerPrefs across starts (EN until then); languageFilter lists the languages whose texts ship
// (the folders under Resources/Languages), which the settings window offers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public static class Language
{
    private const string PrefsKey = "Language";
    private static readonly Dictionary<string, Dictionary<string, string>> _sheets = new Dictionary<string, Dictionary<string, string>>();

    public static List<string> languageFilter =>
        Directory.GetDirectories(Path.Combine(Engine.AssetsRoot, "Resources", "Languages")).Select(Path.GetFileName).OrderBy(code => code).ToList();

    public static LanguageCode CurrentLanguage()
    {
        return (LanguageCode)Enum.Parse(typeof(LanguageCode), PlayerPrefs.GetString(PrefsKey, "EN"));
    }

    public static void SwitchLanguage(LanguageCode code)
    {
        PlayerPrefs.SetString(PrefsKey, code.ToString());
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
        string path = "Languages/" + CurrentLanguage() + "/" + sheet;
        if (_sheets.TryGetValue(path, out texts))
        {
            return texts;
        }
        texts = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>(path);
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
        _sheets[path] = texts;
        return texts;
    }
}
