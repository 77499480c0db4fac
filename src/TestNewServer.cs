/*
 * Test screen that stores the device's unique identifier and initializes the Facebook SDK on
 * start. Its two buttons either refresh services data on a new account object or log in to
 * Facebook.
 */
using UnityEngine;

public class TestNewServer : MonoBehaviour {

    public string deviceId;
    // Use this for initialization
    void Start()
    {
        deviceId = SystemInfo.deviceUniqueIdentifier;
        FacebookActions.InitFbSdk();
    }

    void OnGUI()
    {
        if (GUILayout.Button("Start game"))
        {
            var acc = new UserAccountData();
            acc.UpdateServicesData();
        }
        if (GUILayout.Button("Start with FB"))
        {
            
            // Each press subscribes the handler again, so after two presses one login logs the
            // result twice.
            FacebookActions.OnFbLogin += OnFBLogin;
            FacebookActions.LoginToFbWithInternetChecking(FacebookActions.FbLoginRewardedType.None);
        }
    }

    private void OnFBLogin(bool succes)
    {
        Debug.Log("OnFBLogin: " + succes);
    }

    private void OnLogin(string resp, string error)
    {
        if (!string.IsNullOrEmpty(error))
            Debug.LogError("OnLoginError: " + error);
        else
        {
            Debug.Log("OnLoginResponse: " + resp);
        }
    }
}
