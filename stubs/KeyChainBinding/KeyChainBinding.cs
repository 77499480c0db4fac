// Stand-in for the iOS keychain plugin (KeyChainBinding): one app key with its data blob, kept in
// memory for the life of the process. Nothing is there until SetKeyChainData is called.
public static class KeyChainBinding
{
    private static string _appKey;
    private static string _data;

    public static void GetKeyChainData(out string appKey, out string data)
    {
        appKey = _appKey;
        data = _data;
    }

    public static void SetKeyChainData(string appKey, string data)
    {
        _appKey = appKey;
        _data = data;
    }

    public static void DeleteKeyChainData()
    {
        _appKey = null;
        _data = null;
    }
}
