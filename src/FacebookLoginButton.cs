/*
 * Forwards a login click to the scene loader's Facebook start, and on destroy unsubscribes the
 * background window's native-login callback from FacebookActions.OnFbLogin.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookLoginButton : MonoBehaviour
{
    void Awake()
    {
    }

    void Start()
    {

    }

    public void FacebookLogin()
    {
        MonoSingleton<SceneLoader>.Instance.StartFacebook();
    }

    void OnDestroy()
    {
        var windows = UIMainController.Instance.GetWindow<UIFacebookBackGround>("BackForFb");
        FacebookActions.OnFbLogin -= windows.CloseFbNativeLoginWindowCallBack;
    }
}
