/*
 * On scene start, requests social sign-in with false, logs a warning in debug mode and starts the
 * asynchronous advertising-id request.
 */
using static SocialServices;
using UnityEngine;

public class Entry : MonoBehaviour
{
    void Start()
    {
        SocialServicesPlatform.Authenticate(false);

        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.LogWarning("Main menu scene loaded");
        }

        AndroidUtils.RequestAdvertisingIdAsync();
    }
}
