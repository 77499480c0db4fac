/*
 * Start screen that launches the game and tracks the start, shows the app, build and bundle
 * versions, and can clear the local keychain. On creation it preloads the settings bundle and, in
 * its callback, activates the skin object whose name matches the current themed skin, or the
 * default one when loading failed or no theme is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIStartScreenWindow : UIBaseWindow
{
    public GameObject ResetButton;
    public GameObject CheatButton;
    public GameObject StartButton;
    public GameObject FacebookButton;
    public GameObject CoinsButton;
    public GameObject GameName;
    public GameObject Loading;
    [SerializeField] private GameObject _clearKeyChainButton;
    public Toggle EnableLogs;
    public TMP_Text versionTextElement;

    public List<SkinObject> SkinObjects;

    public void OnStartButtonClick()
    {
        SceneLoader.Instance.StartGame();
        AnalyticsController.Instance.TrackGameStarted();
    }

    protected override void CreateWindow()
    {
        // The skin is applied from the preload callback, which may run after the window has been
        // created.
        AssetBundlesLoader.Instance.PreLoadBundle("settings", SetGameSkin);
        base.CreateWindow();
        versionTextElement.text = GetVersionText();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
    }

    public void ClearKeyChain()
    {
        GlobalStorageController.Instance.LocalStorage.ClearKeyChain();
    }

    private string GetVersionText()
    {
        int majorBundleVersionInt = ResourceManager.GetGeneralSettings().MajorBundleVersionInt;
        // Produces text shaped like 1.2.3 (456) bv=7.
        return $"{Application.version} ({ResourceManager.GetGeneralSettings().GetBuildNumber()}) bv={majorBundleVersionInt}";
    }

    private void SetGameSkin(bool res)
    {
        string tematic_effect = ResourceManager.GetGameSettings().GetCurrentTematicSkinName();
        // In this fallback non-default objects are left as they are; with a theme, every object is
        // switched so only the matching name stays active.
        if (!res || tematic_effect.Equals(string.Empty))
        {
            foreach (var i in SkinObjects)
            {
                if (i.name.Equals("default"))
                    i.gObj.SetActive(true);
            }
            return;
        }
        foreach (var i in SkinObjects)
        {
            if (i.name.Equals(tematic_effect))
                i.gObj.SetActive(true);
            else
                i.gObj.SetActive(false);
        }
    }
}
