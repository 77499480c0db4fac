// Stand-in for the UniClipboard plugin (system clipboard): keeps the text in memory.
public static class UniClipboard
{
    private static string _text = string.Empty;

    public static void SetText(string text)
    {
        _text = text;
    }
}
