/*
 * Offered after a level in a sequence is failed. The title shows the sequence position and the
 * text mentions the sequence length. Retry restarts the whole sequence when the player has a
 * heart; otherwise the window closes and the more-lives popup reopens it quietly afterwards.
 * Closing drops the selected boosters and leaves the match-3 level.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Match3Engine;
using TMPro;

public class UITrySequenceAgainWindow : UIBaseWindow
{
    public TMP_Text TitleText;
    public TMP_Text TaskText;
    
    [SerializeField]
    private UIBuyBoostersPanel _buyBoostersPanel;

    public override void OpenWindow()
    {
        // Both texts are set before base.OpenWindow, so they are already filled in when the window
        // appears.
        TitleText.text = string.Format(Language.Get("PopupTitle.LevelSeq", "Match3"), LevelLoadController.CurrSequenceNum, LevelLoadController.CurrSequenceLength);
        TaskText.text = string.Format(Language.Get("Level_failed_skins", "Match3"), LevelLoadController.CurrSequenceLength);
        
        base.OpenWindow();

        _buyBoostersPanel.UpdateBoosters();
        HUDController.ShowOnlyInventory();
        AudioAssistant.FadeMusic(4f, 0.5f, 4f);
        AudioAssistant.Shot("YouLose");
        if (MonoSingleton<AudioManager>.HasInstance)
        {
            MonoSingleton<AudioManager>.Instance.PlayDefaultUISound(AudioClipType.GirlSad);
        }
    }

    public override void CloseWindow()
    {
        // Checks for GameController before clearing the selected boosters, then hides the
        // inventory.
        if (MonoSingleton<GameController>.HasInstance)
        {
            MonoSingleton<GameController>.Instance.ClearSelectedBoosters();
        }
        HUDController.HideOnlyInventory();
        base.CloseWindow();
    }

    /// <summary>
    /// The escape button leaves the level just as the close button does.
    /// </summary>
    public override void TryCloseWindowByEscapeButton()
    {
        ButtonCloseAction();
    }
    public void ButtonRetryAction()
    {
        if (MonoSingleton<GameController>.Instance.GetHearts() >= 1)
        {
            HUDController.HideAlice(clearChat: true);
            HUDController.HideAlice(clearChat: false);
                
            HUDController.HideInventory();
            // Restarts from the first level of the sequence instead of reloading only the failed
            // one.
            LevelLoadController.RestartLevelSequence();
            CloseWindow();
        }
        else
        {
            UIMoreLivesPopUp dialogWindow = UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives");
            // After the more-lives popup finishes, its callback brings this window back with
            // OpenWindowSilent.
            dialogWindow.OpenPopup((zz) => { OpenWindowSilent(); });
            CloseWindow();
        }
    }
    
    /// <summary>
    /// Skips base.OpenWindow and the losing sounds; it only activates the window, sets its state to
    /// open and refreshes the boosters and inventory.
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
        // Drops the selected boosters before leaving the level; CloseWindow then clears them a
        // second time, guarded by HasInstance.
        MonoSingleton<GameController>.Instance.ClearSelectedBoosters();
        MonoSingleton<GameController>.Instance.QuitMatch3Level();
        CloseWindow();
    }
}
