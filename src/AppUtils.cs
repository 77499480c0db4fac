/*
 * Helpers used across the game for error reporting, opening links and email, reading the page
 * query string, device and OS information, timestamps and screen settings. Most calls go straight
 * to Unity's Application, SystemInfo and Screen. The advertising id and install referrer come from
 * AndroidUtils, with a second source for the advertising id when Android's is empty.
 */
using System;
using System.Text.RegularExpressions;
using Facebook.Unity;
using Match3Engine;
using UnityEngine;

public static class AppUtils
{
    private static Regex _osVersionRegex = new Regex(@"\d+\.\d+(\.\d+)?");
    
    public static void LogToUnityServer(string s)
    {
        // Wrapping the text in an Exception sends it through the same logging channel as real
        // exceptions.
        Debug.LogException(new Exception(s));
    }

    public static void LogToUnityServerWithLevel(string s)
    {
        LogToUnityServer(s + string.Format(" levelNum:{0}", LevelLoadController.LoadedLevelNum));
    }

    public static void OpenLinkInNewTab(string url, bool isfbLink = false)
    {
        if (isfbLink == true)
        {
            // When the Facebook Android app is installed, a page URI opens in the app; otherwise
            // the given url opens as a normal link.
            if (CheckPackageAppIsPresent("com.facebook.katana"))
            {
                Application.OpenURL("fb://page/YOUR_FACEBOOK_PAGE_ID");
            }
            else
            {
                Application.OpenURL(url);
            }
        }
        else
        {
            Application.OpenURL(url);
        }
    }
    
    public static string GetQueryString()
    {
        int start = Application.absoluteURL.IndexOf("?");
        // Splits on '?' and takes the part after the first one, so "page?a=1&b=2" gives "a=1&b=2"
        // and any text after a second '?' is dropped; returns empty when there is no '?'.
        return start != -1 ? Application.absoluteURL.Split("?"[0])[1] : string.Empty;
    }

    public static void SendEmail(string email, string subject, string body)
    {
        string mailto = string.Format("mailto:{0}?subject={1}&body={2}", email, EscapeURL(subject), EscapeURL(body));
        Application.OpenURL(mailto);
    }

    public static string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+","%20");
    }

    public static void ShowInviteButton()
    {
    }

    public static void ShowFacebookIdInWeb()
    {
    }

    public static void ShowInternalIdInWeb(string id)
    {
    }

    private static bool CheckPackageAppIsPresent(string package)
    {
        // Walks each installed package through the current activity's PackageManager and compares
        // names one by one, returning true at the first equal name.
        var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        var packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        var packages = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);

        int size = packages.Call<int>("size");
        for(int counter = 0; counter < size; counter++)
        {
            var element = packages.Call<AndroidJavaObject>("get", counter);
            string obj = element.Get<string>("packageName");

            if(obj.CompareTo(package) == 0)
            {
                return true;
            }
        }
        return false;
    }
    
    public static string GetActualUserId(bool forAuth)
    {
        return GameServer.Instance.GetActualId;
    }
    
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public static long GetCurrentUnixTimestampMillis()
    {
        TimeSpan timeSpan = DateTime.UtcNow - UnixEpoch;
        return (long) timeSpan.TotalMilliseconds;
    }
    
    public static string GetDeviceModel()
    {
        return SystemInfo.deviceModel;
    }

    public static string GetOperatingSystem()
    {
        return SystemInfo.operatingSystem;
    }

    public static string GetAdvertisingId()
    {
        string id = AndroidUtils.GetAdvertisingId();
        // Falls back to the second advertiser-id source when Android's cached id is null or empty,
        // for example before its callback has fired.
        return !string.IsNullOrEmpty(id) ? id : Supersonic.Agent.getAdvertiserId();
    }

    public static string GetInstallReferrer()
    {
        return AndroidUtils.GetInstallReferrer();
    }

    public static string GetMobileOSVersion()
    {
        string osString = SystemInfo.operatingSystem;
        Match match = _osVersionRegex.Match(osString);
        if (match.Success)
        {
            // Group 0 is the first dotted number anywhere in the string, not only after "Android
            // OS", so "OS 10.0.1 build" gives "10.0.1"; with no match the raw string is returned.
            osString = match.Groups[0].Value;
        }
        return osString;
    }

    public static void EnableScreenSleep(bool value)
    {
        // true restores the system's sleep timeout, false keeps the screen always on.
        Screen.sleepTimeout = value ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
    }

    public static string GetScreenResolutionString()
    {
        return string.Format("{0} x {1}", Screen.currentResolution.width, Screen.currentResolution.height);
    }
}
