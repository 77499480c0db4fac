/*
 * Lets the player choose between the local save and the server save. SetType sets the texts and
 * the skin, and SetMainData stores both saves and shows their coins and levels. Each Select method
 * opens the confirmation popup with the matching save. Only an Accepted result calls
 * SelectCallBack and closes the resolver; any other result leaves it open for another choice.
 */
using System;
using TMPro;
using UnityEngine;

public class UISavesResolver : UIPopupWindow
{
    public TMP_Text titleText;
    public TMP_Text descText;

    public TMP_Text currentLevelText;
    public TMP_Text currentCoinsText;

    public TMP_Text serverLevelText;
    public TMP_Text serverCoinsText;

    [SerializeField] private GameObject _defaultSkin;
    [SerializeField] private GameObject _fbSkin;
    
    /// <summary>
    /// Receives true for the current local save and false for the server save. It is invoked
    /// without a null check, so it must be assigned before a choice is confirmed.
    /// </summary>
    public Action<bool> SelectCallBack;

    /// <summary>
    /// Set by SetMainData, which must run before either Select method passes these saves to
    /// SetData.
    /// </summary>
    SavesMainData _localMainData;
    SavesMainData _serverMainData;

    public void SetType(BaseResolverBehaviour behaviour, bool fbSkin)
    {
        titleText.text = Language.Get(behaviour.GetTitleTextKey(), "Predefined");
        descText.text = Language.Get(behaviour.GetDescTextKey(), "Predefined");

        if (fbSkin) {
            SetFBSkin();
        } else {
            SetDefaultSkin();
        }
    }

    public void SetMainData(SavesMainData local, SavesMainData server)
    {
        _localMainData = local;
        _serverMainData = server;

        currentCoinsText.text = local.coins.ToString();
        currentLevelText.text = local.level.ToString();
        serverCoinsText.text = server.coins.ToString();
        serverLevelText.text = server.level.ToString();
    }

    public void SelectCurrentGame()
    {
        UIResolveConfirmationPopup window = UIMainController.Instance.GetWindow<UIResolveConfirmationPopup>("ResolveConfirmation");
        // SetData runs after OpenPopup, so the texts are filled on the already opened window.
        window.OpenPopup(OnConfirmCurrentGame);
        window.SetData(_localMainData);
    }

    public void SelectServerSaves()
    {
        UIResolveConfirmationPopup window = UIMainController.Instance.GetWindow<UIResolveConfirmationPopup>("ResolveConfirmation");
        window.OpenPopup(OnConfirmServerSaves);
        window.SetData(_serverMainData);
    }

    private void SetDefaultSkin()
    {
        _defaultSkin.gameObject.SetActive(true);
        _fbSkin.gameObject.SetActive(false);
    }

    private void SetFBSkin()
    {
        _defaultSkin.gameObject.SetActive(false);
        _fbSkin.gameObject.SetActive(true);
    }

    private void OnConfirmCurrentGame(PopupCallbackParameters parameters)
    {
        if (parameters.CallbackType == PopupCallbackType.Accepted) {
            SelectCallBack.Invoke(true);
            CloseWindow();
        }
    }

    private void OnConfirmServerSaves(PopupCallbackParameters parameters)
    {
        if (parameters.CallbackType == PopupCallbackType.Accepted) {
            SelectCallBack.Invoke(false);
            CloseWindow();
        }
    }
}
