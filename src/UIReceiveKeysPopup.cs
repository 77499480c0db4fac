/*
 * Continue closes this popup, then starts the match-3 level through the GameUI window's start
 * button handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;

public class UIReceiveKeysPopup : UIBaseWindow
{
    public void OnContinueButtonClick()
    {
        CloseWindow();
        UIGameWindow gameUI = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        gameUI.OnStartMatch3ButtonClick();
    }
}
