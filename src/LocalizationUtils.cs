/// <summary>
/// Helpers over Language for texts that depend on a number or on the current language.
/// </summary>
public static class LocalizationUtils
{
    /// <summary>
    /// The text of key for count, with "{0}" replaced by count. The plural form of the current
    /// language is looked up as key + "_" + form (zero, one, two, few, many, other); without that
    /// key the plain key is used. Example in Russian: count 3 reads "CollectJam_few".
    /// </summary>
    public static string GetPluralized(string key, string sheet, int count)
    {
        string pluralKey = key + "_" + GetPluralForm(count);
        string text = Language.Has(pluralKey, sheet) ? Language.Get(pluralKey, sheet) : Language.Get(key, sheet);
        return string.Format(text, count);
    }

    public static bool IsCurrentLanguageArabic()
    {
        return Language.CurrentLanguage() == LanguageCode.AR;
    }

    private static string GetPluralForm(int count)
    {
        int n = count < 0 ? -count : count;
        int n10 = n % 10;
        int n100 = n % 100;
        switch (Language.CurrentLanguage().ToString())
        {
            case "RU":
            case "UK":
                if (n10 == 1 && n100 != 11)
                {
                    return "one";
                }
                return n10 >= 2 && n10 <= 4 && (n100 < 12 || n100 > 14) ? "few" : "many";
            case "PL":
                if (n == 1)
                {
                    return "one";
                }
                return n10 >= 2 && n10 <= 4 && (n100 < 12 || n100 > 14) ? "few" : "many";
            case "CS":
                if (n == 1)
                {
                    return "one";
                }
                return n >= 2 && n <= 4 ? "few" : "other";
            case "AR":
                if (n == 0)
                {
                    return "zero";
                }
                if (n == 1)
                {
                    return "one";
                }
                if (n == 2)
                {
                    return "two";
                }
                if (n100 >= 3 && n100 <= 10)
                {
                    return "few";
                }
                return n100 >= 11 ? "many" : "other";
            case "FR":
            case "PT":
                return n <= 1 ? "one" : "other";
            case "JA":
            case "KO":
            case "ZH":
            case "TH":
            case "VI":
            case "ID":
            case "MS":
                return "other";
            default:
                return n == 1 ? "one" : "other";
        }
    }
}
