/// <summary>
/// Helpers over Language for texts that depend on a number or on the current language.
/// </summary>
public static class LocalizationUtils
{
    /// <summary>
    /// The text of key with "{0}" replaced by count.
    /// </summary>
    public static string GetPluralized(string key, string sheet, int count)
    {
        return string.Format(Language.Get(key, sheet), count);
    }

    public static bool IsCurrentLanguageArabic()
    {
        return Language.CurrentLanguage() == LanguageCode.AR;
    }
}
