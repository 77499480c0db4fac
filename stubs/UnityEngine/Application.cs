// Stand-in for the Unity engine: Application — the app's folder, platform (Android), version and language (set by the
// host), OpenURL (logged), Quit (ends the loop: Engine.Quit), and the log event that Debug raises.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

    public enum SystemLanguage { English }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "game-persistent-data");

        public static event LogCallback logMessageReceived;

        /// <summary>The app's own folder (PlayerPrefs and the game's files); the host sets it. Created when read.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_persistentDataPath); return s_persistentDataPath; }
            set { s_persistentDataPath = value; PlayerPrefs.Reset(); }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string absoluteURL => "";

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit() => Engine.Quit();

        public static void CaptureScreenshot(string filename, int superSize) => Debug.LogWarning("Application.CaptureScreenshot: nothing is rendered, no screenshot for " + filename);

        // Answers at once with an id made from SystemInfo.deviceUniqueIdentifier.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));
            delegateMethod(new Guid(hash).ToString(), true, "");
            return true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            foreach (var handler in logMessageReceived?.GetInvocationList() ?? new Delegate[0])
                try { ((LogCallback)handler)(condition, stackTrace, type); }
                catch (Exception e) { Console.WriteLine("Exception in a logMessageReceived handler: " + e); }
        }

        internal static void Reset() { logMessageReceived = null; }
    }
}
