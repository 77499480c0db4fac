/*
 * Shown when a sequence is finished. It fills in the sequence title and completion text and
 * refreshes the coin and star counters. It then leaves only the inventory and ShowAlice helper
 * visible, with the HUD buttons disabled, until the continue button quits the match-3 level.
 */
using Match3Engine;
using UnityEngine;
using UnityEngine.UI;

public class UISequenceCompleteWindow : UIBaseWindow
{
    public TMPro.TMP_Text LevelNum;
    public TMPro.TMP_Text ContentText;
    
    public override void OpenWindow()
    {
        base.OpenWindow();
        
        LevelNum.text = string.Format(Language.Get("PopupTitle.LevelSeq", "Match3"), LevelLoadController.CurrSequenceNum,
            LevelLoadController.CurrSequenceLength);
        
        ContentText.text = string.Format(Language.Get("All_levels_completed_skins", "Match3"), LevelLoadController.CurrSequenceNum,
            LevelLoadController.CurrSequenceLength);

        // Copies the current coin and star totals from GameController into the HUD counters before
        // the inventory is shown.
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

    public void SetData(int levelNum,int bonus1count, int bonus2count,int coins, bool timerLevel = false)
    {
    }

    public void ButtonContinueAction()
    {
        MonoSingleton<GameController>.Instance.QuitMatch3Level();
    }

    /// <summary>
    /// Has the signature of a popup callback and quits the match-3 level just as the continue
    /// button does.
    /// </summary>
    void LoadGarden(PopupCallbackParameters obj)
    {
        MonoSingleton<GameController>.Instance.QuitMatch3Level();
    }
}
