/*
 * Hooks the game into DevToDev push notifications at Start. Incoming pushes, opened pushes and
 * token failures are only logged; a received push token is also passed to analytics when the
 * controller exists.
 */
using DevToDev;
using System.Collections.Generic;
using UnityEngine;

public class RemoteNotifications : MonoSingleton<RemoteNotifications>
{
    private void Start()
    {
        DevToDev.PushManager.PushReceived = PushReceived;
        DevToDev.PushManager.PushOpened = PushOpened;
        DevToDev.PushManager.PushTokenFailed = OnPushTokenFailed;
        DevToDev.PushManager.PushTokenReceived = OnPushTokenReceived;
        // Handlers are assigned before pushes are enabled, so they are in place for the first
        // event.
        DevToDev.PushManager.PushNotificationsEnabled = true;
    }

    private void PushReceived(IDictionary<string, string> pushAdditionalData)
    {
        Debug.Log("RemoteNotifications::PushReceived");
        Debug.Log("data:");
        // Each extra key and value of the push is logged on its own line.
        foreach (var data in pushAdditionalData)
        {
            Debug.Log("  " + data.Key + ": " + data.Value);
        }
    }
    private void PushOpened(PushMessage pushMessage, ActionButton actionButton)
    {
        Debug.Log("RemoteNotifications::PushOpened");
    }
    private void OnPushTokenFailed(string error)
    {
        Debug.Log("RemoteNotifications::OnPushTokenFailed " + error);
    }
    private void OnPushTokenReceived(string pushToken)
    {
        Debug.Log("RemoteNotifications::OnPushTokenReceived " + pushToken);
        if(AnalyticsController.HasInstance)
            AnalyticsController.Instance.TrackPNToken(pushToken);
    }
}
