/*
 * Offered after a single level is lost. Opening refreshes the booster panel, shows only the
 * inventory, and plays the losing music and sounds. Retry reloads the same level if the player has
 * a heart; otherwise it closes and sends the player to the more-lives popup, which reopens this
 * window quietly. Closing, directly or by the escape button, drops the selected boosters and
 * leaves the match-3 level.
 */
using UnityEngine;
using DG.Tweening;
using Match3Engine;
using TMPro;

public class UITryLevelAgainWindow : UIBaseWindow
{
    public TMP_Text LevelNum;
    
    [SerializeField]
    private UIBuyBoostersPanel _buyBoostersPanel;

    public override void OpenWindow()
    {
        base.OpenWindow();
        
        _buyBoostersPanel.UpdateBoosters();
        HUDController.ShowOnlyInventory();
        
        // Fades the music and plays the losing sound, then the sad UI sound if an AudioManager
        // exists.
        AudioAssistant.FadeMusic(4f, 0.5f, 4f);
        AudioAssistant.Shot("YouLose");
        if (MonoSingleton<AudioManager>.HasInstance)
        {
            MonoSingleton<AudioManager>.Instance.PlayDefaultUISound(AudioClipType.GirlSad);
        }
    }

    public override void CloseWindow()
    {
        // Boosters picked for a retry are cleared whenever the window closes.
        if (MonoSingleton<GameController>.HasInstance)
        {
            MonoSingleton<GameController>.Instance.ClearSelectedBoosters();
        }
        HUDController.HideOnlyInventory();
        base.CloseWindow();
    }

    public override void TryCloseWindowByEscapeButton()
    {
        ButtonCloseAction();
    }

    public void SetData(int levelNum)
    {
        // Writes the number into the localized "PopupTitle.Level" pattern.
        LevelNum.text = string.Format(Language.Get("PopupTitle.Level", "Match3"), levelNum);
    }

    public void ButtonRetryAction()
    {
        if (MonoSingleton<GameController>.Instance.GetHearts() >= 1)
        {
            // Reloads the level that was last loaded instead of moving on to another.
            int level = LevelLoadController.LoadedLevelNum;
            LevelLoadController.LoadLevel(level);
            MonoSingleton<FieldCamera>.Instance.ShowField();
            HUDController.HideAlice(clearChat: true);
                
            HUDController.HideAlice(clearChat: false);
                
            HUDController.HideInventory();
            HUDController.ShowHUD();
            CloseWindow();
        }
        else
        {
            UIMoreLivesPopUp dialogWindow = UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives");
            // The more-lives popup's callback reopens this window silently once it finishes.
            dialogWindow.OpenPopup((zz) => { OpenWindowSilent(); });
            CloseWindow();
        }
    }

    /// <summary>
    /// Reopens without base.OpenWindow, so the losing music and sounds are not played a second
    /// time.
    /// </summary>
    void OpenWindowSilent()
    {
        gameObject.SetActive(true);
        SwitchState(WindowState.Open);
        _buyBoostersPanel.UpdateBoosters();
        HUDController.ShowOnlyInventory();
    }

    public void ButtonCloseAction()
    {
        MonoSingleton<GameController>.Instance.ClearSelectedBoosters();

        MonoSingleton<GameController>.Instance.QuitMatch3Level();
        CloseWindow();
    }
}
