/// <summary>
/// A component that refreshes its texts when the language is switched.
/// </summary>
public interface ILocalize
{
    void OnLanguageSwitch();
}
