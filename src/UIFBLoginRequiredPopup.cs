/*
 * Closes the popup, then does nothing if Facebook is already logged in. Otherwise a player who has
 * never logged in sees the sign-in window, and a returning player goes straight to the login flow
 * with an internet check and no reward.
 */
using Assets.Scripts.Core;
using UnityEngine.UI;

public class UIFBLoginRequiredPopup : UISimplePopupWindow
{
    public void OnFBLoginButtonClick()
    {
        CloseWindow();

        bool connectedToFb = FacebookActions.IsFacebookLoggedIn();

        if (!connectedToFb)
        {
            if (!StorageController.Instance.Progress.EverLoginToFacebook)
            {
                UIMainController.Instance.GetWindow("FacebookSignIn").OpenWindow();
            }
            else
            {
                FacebookActions.LoginToFbWithInternetChecking(FacebookActions.FbLoginRewardedType.None);
            }
        }
    }
}
