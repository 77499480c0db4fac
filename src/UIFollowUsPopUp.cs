/*
 * Follow-us popup: on OK it records the click in progress, adds the coins read from settings when
 * the popup opened, opens the page in a new tab, then shows the reward popup and closes.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class UIFollowUsPopUp : UIBaseWindow
{
    [SerializeField]
    private TMPro.TMP_Text _rewardLabel;

    private int _rewardCoins;

    public override void OpenWindow()
    {
        base.OpenWindow();
        _rewardCoins = ResourceManager.GetGameSettings().follow_us_reward_value;
        _rewardLabel.text = _rewardCoins.ToString();
    }

    public void ActionButtonOkClick()
    {
        StorageController.Instance.Progress.EverClickFollowUs = true;
        GameController.Instance.AddRewardCoins(_rewardCoins);
        AppUtils.OpenLinkInNewTab("https://www.facebook.com/ExampleGamePage/", true);
        UIRewardWindow rewardPopUp = UIMainController.Instance.GetWindow<UIRewardWindow>("RewardReceived");
        rewardPopUp.ChangeRewardPopUp(UIRewardType.Coins, _rewardCoins, 0);
        rewardPopUp.OpenPopup(x => {});
        CloseWindow();
    }
}
