/*
 * Shows the coin reward configured for updating the game. Claiming it stores the configured
 * Android version as the player's current one, adds the coins and closes the window.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Assets.Scripts.Core;

public class UIGameUpdatedPopUp : UIBaseWindow
{
    public TextMeshProUGUI rewardCoins;
    public override void OpenWindow()
    {
        base.OpenWindow();
        rewardCoins.text = ResourceManager.GetGameSettings().rewardForUpdateGame.ToString();
    }

    public void GetRewardForUpdateGame()
    {
        // The version is recorded before the coins are added.
        GameController.Instance.GetProgress().CurrentAndroidVersion = ResourceManager.GetGameSettings().actualAndroidVersion;
        GameController.Instance.AddRewardCoins(ResourceManager.GetGameSettings().rewardForUpdateGame);
        CloseWindow();
    }
}
