using System.Collections;
using UnityEngine;

/// <summary>
/// Reports game errors (warnings, errors and exceptions caught by LogsReporter) to the game's
/// analytics server (GeneralSettings.mohicanAnalyticsUrl) as an "action" GameError form post.
/// Nothing is sent while that address is unset. It never logs itself: LogsReporter calls it from
/// the log handler, and a warning here would come straight back.
/// </summary>
public class SelladorAnalytics : SimpleMonoSingleton<SelladorAnalytics>
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void SendGameError(string error)
    {
        string url = ResourceManager.GetGeneralSettings().mohicanAnalyticsUrl;
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField("action", "GameError");
        form.AddField("deviceModel", SystemInfo.deviceModel);
        form.AddField("clientVersion", Application.version);
        form.AddField("error", error);
        StartCoroutine(PostCoroutine(url, form));
    }

    private IEnumerator PostCoroutine(string url, WWWForm form)
    {
        WWW www = new WWW(url, form.data);
        yield return www;
    }
}
