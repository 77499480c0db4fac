/*
 * Formats durations into localized timer text and replaces %name% placeholders in dialogue with
 * values the player entered earlier.
 */
using System.Text.RegularExpressions;

public static class TextUtils
{
    private static readonly Regex _dialogueRegex = new Regex(@"%(\w+)%");

    public static string SecondsToText(int seconds)
    {
        System.TimeSpan timeSpan = new System.TimeSpan(0, 0, seconds);
        // Picks the largest unit reached and shows it with the next unit down, so 3700 seconds is
        // 1 hour 1 minute and uses the hours format with (1, 1).
        if (timeSpan.TotalDays >= 1)
        {
            return string.Format(Language.Get("TimerFormat.Days", "Common"), timeSpan.Days, timeSpan.Hours);
        }
        else if (timeSpan.TotalHours >= 1)
        {
            return string.Format(Language.Get("TimerFormat.Hours", "Common"), timeSpan.Hours, timeSpan.Minutes);
        }
        else if (timeSpan.Minutes >= 1)
        {
            return string.Format(Language.Get("TimerFormat.Minutes", "Common"), timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            return string.Format(Language.Get("TimerFormat.Seconds", "Common"), timeSpan.Seconds);
        }
    }

    public static string ReplaceDialogueTextByUserInput(string dialogue)
    {
        return _dialogueRegex.Replace(dialogue, EvaluateUserInput);
    }

    private static string EvaluateUserInput(Match match)
    {
        string inputName = match.Groups[1].Value;

        string savedInput = MonoSingleton<GameController>.Instance.GetUserInput(inputName);

        // Without a saved value the placeholder name is kept without its percent signs, so "Hi
        // %hero%" becomes "Hi hero".
        return !string.IsNullOrEmpty(savedInput) ? savedInput : inputName;
    }
}
