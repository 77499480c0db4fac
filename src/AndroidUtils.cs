/*
 * Caches Android-only device data. The advertising id arrives later through Unity's asynchronous
 * request, and the callback stores it. The install referrer is fetched once from a Java class and
 * kept for the rest of the run. GetAdvertisingId returns null until RequestAdvertisingIdAsync has
 * been called and its callback has fired.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public static class AndroidUtils
{
    private static bool _installReferrerReceived;
    private static string _installReferrer;
    private static string _advertisingId;

    private static Regex _osVersionRegex = new Regex(@"Android OS (\d+\.\d+(\.\d+)?)");

    public static string GetAdvertisingId()
    {
        return _advertisingId;
    }

    public static void RequestAdvertisingIdAsync()
    {
        Application.RequestAdvertisingIdentifierAsync(OnGetAdvertisingId);
    }

    public static string GetInstallReferrer()
    {
        // The flag is set before the Java call, so the lookup runs once per run, and a null result
        // is cached and returned as it is on later calls.
        if (!_installReferrerReceived)
        {
            _installReferrerReceived = true;
            AndroidJavaClass receiver = new AndroidJavaClass("com.caldebex.fyplugin.InstallReceiver");
            _installReferrer = receiver.CallStatic<string>("GetReferrerString") ;
        }
        
        Debug.LogFormat("GET INSTALL REFERRER {0}", _installReferrer ?? "null");
        return _installReferrer;
    }

    public static string GetAndroidOSVersion()
    {
        // Parses the version from SystemInfo.operatingSystem in the first format
        // e.g. "Android OS 4.3 / API-18 (JSS15Q/1406140101)" --> "4.3"
        
        string osString = SystemInfo.operatingSystem;
        Match match = _osVersionRegex.Match(osString);
        // Without a match, the raw operating-system string is returned unchanged.
        if (match.Success)
        {
            osString = match.Groups[1].Value;
        }
        return osString;
    }

    private static void OnGetAdvertisingId(string advertisingId, bool trackingEnabled, string errorMsg)
    {
        _advertisingId = advertisingId;
        Debug.LogFormat("ADVERTISING ID RECEIVED {0}, {1}, {2}", _advertisingId, trackingEnabled, errorMsg);
    }
}
