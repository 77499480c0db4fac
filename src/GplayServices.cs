/*
 * Signs the player in to Google Play Games and remembers in PlayerPrefs whether the last sign-in
 * succeeded. `InitAndConnect` does nothing when already authenticated, and also skips automatic
 * calls unless the saved flag is true, so only a manual request can make the first connection. A
 * successful authentication sets the flag, and `Disconnect` signs out and clears it.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class GplayServices
{
    private const string CONNECTED_TO_GP_SAVE_KEY = "IsConnectedToGp";
    private static Action<bool> _callBack;
    

    private static bool Connected
    {
        get
        {
            return Social.Active.localUser.authenticated;
        }
    }

    public static void InitAndConnect(bool isManually = false, Action callBack = null)
    {
        if (Connected)
        {
            return;
        }

        bool isConnected;
        string state = PlayerPrefs.GetString(CONNECTED_TO_GP_SAVE_KEY);
        // A missing or unparsable saved value leaves `isConnected` false.
        bool.TryParse(state, out isConnected);
        if (!isConnected && !isManually)
        {
            return;
        }

        try
        {
            var config = new PlayGamesClientConfiguration.Builder()
                .RequireGooglePlus()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);

            PlayGamesPlatform.DebugLogEnabled = true;

            PlayGamesPlatform.Activate();

            PlayGamesPlatform.Instance.localUser.Authenticate(success =>
            {
                if (success)
                {
                    OnPlayerConnected();
                }
            });
        }
        catch (Exception)
        {
        }

        // Invoked once setup returns or throws, without getting the authentication result.
        if (callBack != null)
        {
            callBack();
        }
    }

    private static void OnPlayerDisconnected()
    {
        Debug.Log("connection to gps failed");
        PlayerPrefs.SetString(CONNECTED_TO_GP_SAVE_KEY, "false");
    }

    private static void OnPlayerConnected()
    {
        Debug.Log("connection to gps succes");
        PlayerPrefs.SetString(CONNECTED_TO_GP_SAVE_KEY, "true");
    }

    public static void Disconnect()
    {
        PlayGamesPlatform.Instance.SignOut();
        PlayerPrefs.SetString(CONNECTED_TO_GP_SAVE_KEY, "false");
    }
}
