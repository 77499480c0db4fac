/*
 * Popup offering coins for a Facebook login: shows the reward from game settings, starts the login
 * with an internet check, or clears the pending callback when dismissed. A bool passed on opening
 * decides whether closing also fires the reminder callback.
 */
using UnityEngine;

public class UIFacebookloginPopUp : UIBaseWindow
{
    [SerializeField]
    private TMPro.TextMeshProUGUI _rewardMoneyLabel;

    private bool _needShowButton;

    public override void OpenWindow(object paramsData)
    {
        // Non-bool params leave the previous flag in place.
        if (paramsData is bool){
            _needShowButton = (bool) paramsData;
        }
        base.OpenWindow();
        _rewardMoneyLabel.text = ResourceManager.GetGameSettings().facebook_login_reward_coins.ToString();
    }

    public override void TryCloseWindowByEscapeButton()
    {
        ClickCloseButton();
    }

    public void FbLoginButtonAction()
    {
        FacebookActions.LoginToFbWithInternetChecking(FacebookActions.FbLoginRewardedType.RewardedCoins);
        CloseWindow();
    }

    public void ClickCloseButton()
    {
        FacebookActions.ClearInternalFbCallBack();
        CloseWindow();
    }

    public override void CloseWindow()
    {
        if (_needShowButton)
        {
            FacebookActions.CallFbReminderCb();
        }

        base.CloseWindow();
    }
}
