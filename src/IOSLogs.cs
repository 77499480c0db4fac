using UnityEngine;

public class IOSLogs : MonoSingleton<IOSLogs>
{
    private void Awake()
    {
        Application.logMessageReceived += LogToiOS; // += is needed so that we don't clear the log handlers registered elsewhere. So this instance becomes only one of a few handlers of Application.logMessageReceived
    }

    /// <summary>
    /// Empty, so the subscribed handler does nothing with the log.
    /// </summary>
    public static void LogToiOS(string logString, string stackTrace, LogType type)
    {
    }
}
