/*
 * Shown between levels of a sequence. On open it sets the title and task text from the sequence
 * position in LevelLoadController, refreshes the HUD coin and star labels, and switches the HUD to
 * an inventory-and-Alice view with buttons disabled. Continue loads the next level of the sequence
 * and undoes those HUD changes before closing. Close ends the session and opens the
 * try-sequence-again window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;

public class UISeqLevelCompleteWindow : UIBaseWindow
{
    public TMP_Text LevelNum;

    public TMP_Text TaskText;

    public override void OpenWindow()
    {
        base.OpenWindow();
    
        LevelNum.text = string.Format(Language.Get("PopupTitle.LevelSeq", "Match3"), LevelLoadController.CurrSequenceNum, LevelLoadController.CurrSequenceLength);
        // Levels left is length minus the current number; for example, level 2 of 5 gives 3.
        TaskText.text = string.Format(Language.Get("Level_completed_skins", "Match3"), LevelLoadController.CurrSequenceLength - LevelLoadController.CurrSequenceNum);

        // The labels are set straight from GameController's totals before the HUD is hidden.
        MonoSingleton<HUDController>.Instance.coinsCountTextElement.text = MonoSingleton<GameController>.Instance.GetCoins().ToString();
        MonoSingleton<HUDController>.Instance.starsCounterTextElement.text = MonoSingleton<GameController>.Instance.GetStars().ToString();

        HUDController.HideHUD();
        HUDController.ShowInventory();
        HUDController.ShowAlice(true);
        HUDController.DisableButtons();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
    }

    public void SetData(int levelNum,  int bonus1count, int bonus2count, int coins, bool timerLevel = false)
    {
    }

    public void ButtonContinueAction()
    {
        LevelLoadController.LoadNextLevelFromSequence();
        HUDController.HideAlice(true);
        HUDController.HideInventory();
        HUDController.EnableButtons();
        CloseWindow();
    }

    public void ButtonCloseAction()
    {
        // The session ends before this window closes and the try-again window opens.
        Match3Engine.SessionAssistant.main.EndSession();
        CloseWindow();
        UITrySequenceAgainWindow tryAgainWindow = UIMainController.Instance.GetWindow<UITrySequenceAgainWindow>("TrySequenceAgain");
        tryAgainWindow.OpenWindow();
    }

    /// <summary>
    /// Quits the match-3 level; the callback argument isn't read.
    /// </summary>
    private void LoadGarden(PopupCallbackParameters obj)
    {
        MonoSingleton<GameController>.Instance.QuitMatch3Level();
    }
}
