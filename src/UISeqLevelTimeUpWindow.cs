/*
 * Shows the offer made when a timed level in a sequence runs out of time. It lists the level's
 * goals with their progress, next to a paid deal of extra time and boosters taken from the game
 * settings according to the fail count. SetData must run first, because it stores the deal in
 * _actualDeal, which ButtonPlayAction then charges for and grants as added time. Declining in
 * Default sequence mode ends the session, records the loss and hands over to the
 * try-sequence-again window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;
using TMPro;
using Random = System.Random;

public class UISeqLevelTimeUpWindow : UIBaseWindow
{
    public Transform TaskItemsContainer;
    public Transform BoostersContainer;
    public TMP_Text CoinsCount;
    public TMP_Text MovesInBonusCount;
    public GameObject Plus;

    public Button PlayButton;

    public GameObject TaskItemTemplate;
    public GameObject BoosterPrefab;
    public GameObject TimeupPrefab;

    public int evenItemRotation;

    public Sprite BombIcon;
    public Sprite DynamiteIcon;
    public Sprite WarheadsIcon;
    public Sprite LightningIcon;
    public Sprite HammerIcon;

    /// <summary>
    /// Deal chosen by SetData; ButtonPlayAction charges its price and grants its time and boosters.
    /// </summary>
    private GameSettings.DealForFail _actualDeal;
    /// <summary>
    /// Booster counts of the current deal keyed by type; only entries above zero become icons.
    /// </summary>
    private Dictionary<BoosterType, int> _boostersData;

    public override void OpenWindow()
    {
        base.OpenWindow();
        HUDController.HideHUD();
        HUDController.ShowAlice(false);
        if (MonoSingleton<AudioManager>.HasInstance)
        {
            MonoSingleton<AudioManager>.Instance.PlayDefaultUISound(AudioClipType.GirlHmm);
        }
    }

    public override void CloseWindow()
    {
        // Only the task items are cleared here, while booster icons are replaced in the next
        // SetData call.
        foreach (Transform t in TaskItemsContainer)
        {
            Destroy(t.gameObject);
        }

        // Resets the price label, since SetData writes it only for a positive price.
        CoinsCount.text = "0";
        base.CloseWindow();
    }

    public void SetData(int levelNum, CollectLevelLogic.CollectingProgressData[] progress, int failNumber)
    {
        // Removes the previous level's goals before the progress entries are added.
        foreach (Transform t in TaskItemsContainer)
        {
            Destroy(t.gameObject);
        }
        
        foreach (var collectingProgressData in progress)
        {
            // Progress entries with a negative id are not shown.
            if (collectingProgressData.id >= 0)
            {
                var go = Instantiate(TaskItemTemplate, TaskItemsContainer, false) as GameObject;
                go.GetComponent<UICollectTaskInfo>().SetIcon(collectingProgressData.id);
                go.GetComponent<UICollectTaskInfo>().SetData(collectingProgressData.collected, collectingProgressData.need);
            }
        }

        var gameSettings = ResourceManager.GetGameSettings();
        if (gameSettings.failDeals != null)
        {
            // Clamping picks the last deal once the fail count passes the table: with four deals,
            // failNumber 9 uses index 3.
            failNumber = Mathf.Clamp(failNumber, 0, gameSettings.failDeals.Length - 1);
            _actualDeal = gameSettings.failDeals[failNumber];
            _boostersData = new Dictionary<BoosterType, int>();
            _boostersData.Add(BoosterType.Bomb, _actualDeal.BombsCount);
            _boostersData.Add(BoosterType.Dynamite, _actualDeal.DynamiteCount);
            _boostersData.Add(BoosterType.Hammer, _actualDeal.HammerCount);
            _boostersData.Add(BoosterType.Warhead, _actualDeal.WarheadsCount);
            _boostersData.Add(BoosterType.Lightning, _actualDeal.LightningCount);
            

            foreach (Transform t in BoostersContainer)
            {
                Destroy(t.gameObject);
            }

            Plus.SetActive(false);


            // Time is only shown when the deal adds some, formatted through the localized
            // "TimeUpWindow.Time" pattern into the same label the moves window uses.
            if (_actualDeal.time > 0)
            {
                MovesInBonusCount.text = "+" + string.Format(Language.Get("TimeUpWindow.Time", "Match3"), _actualDeal.time);
            }

            foreach (var bounsSetting in _boostersData.Where(b => b.Value > 0))
            {
                var go = Instantiate(BoosterPrefab, BoostersContainer, false) as GameObject;
                var boosterBonusSetting = go.GetComponent<UIBoosterInFail>();
                // A count of 1 shows only the icon, and larger counts show the number.
                boosterBonusSetting.Label.text = (bounsSetting.Value) > 1 ? bounsSetting.Value.ToString() : string.Empty;
                // The plus sign appears with the first booster icon; a time-only deal leaves it
                // hidden.
                if (!Plus.activeSelf)
                {
                    Plus.SetActive(true);
                }
                
                switch (bounsSetting.Key)
                {
                    case BoosterType.Bomb:
                        boosterBonusSetting.Image.sprite = BombIcon;
                        break;
                    case BoosterType.Lightning:
                        boosterBonusSetting.Image.sprite = LightningIcon;
                        break;
                    case BoosterType.Warhead:
                        boosterBonusSetting.Image.sprite = WarheadsIcon;
                        break;
                    case BoosterType.Dynamite:
                        boosterBonusSetting.Image.sprite = DynamiteIcon;
                        break;
                    case BoosterType.Hammer:
                        boosterBonusSetting.Image.sprite = HammerIcon;
                        break;
                }
            }

            // A zero price leaves the label at "0" from CloseWindow.
            if (_actualDeal.price > 0)
            {
                CoinsCount.text = _actualDeal.price.ToString();
            }


        }
    }

    public void ButtonPlayAction()
    {
        // Requires at least one heart and Default sequence mode; otherwise the press does nothing.
        if (MonoSingleton<GameController>.Instance.GetHearts() >= 1 && LevelLoadController.SequenceMode == LevelSequenceMod.Default)
        {
            // The bonus is granted only if the coins could be spent.
            if (MonoSingleton<GameController>.Instance.TrySpendCoins(_actualDeal.price))
            {
                ExtraBundle bonus = new ExtraBundle()
                {
                    TimeAdd = _actualDeal.time,
                    BombsCount = _actualDeal.BombsCount,
                    LightningCount = _actualDeal.LightningCount,
                    DynamiteCount = _actualDeal.DynamiteCount,
                    WarheadsCount = _actualDeal.WarheadsCount,
                    HammerCount = _actualDeal.HammerCount
                };

                SessionAssistant.logic.ApplyGoods(bonus);
                HUDController.HideAlice(clearChat: false);
                CloseWindow();

                // The refill is reported to analytics after the goods are applied and the window
                // is closed.
                SessionAssistant.logic.AnalyticsCollector.OnTurnsRefill(_actualDeal);
            }
            else
            {
                UIBankPopup bankPopup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
                // With too few coins the bank popup opens and this window stays as it is; the
                // callback restores the ShowAlice helper.
                bankPopup.OpenPopup((x) => { HUDController.ShowAlice(false); });
                HUDController.HideAlice(clearChat: false);
            }
        }
    }

    public void ButtonCloseAction()
    {
        // In any other sequence mode the close button does nothing.
        if (LevelLoadController.SequenceMode == LevelSequenceMod.Default)
        {
            MonoSingleton<GameController>.Instance.DailyChallenges.GetCurrentPlayingChallenge().SubstractCurrentUnlockCount();

            // The session is ended before the loss is recorded, then this window closes and the
            // retry window for the sequence opens.
            SessionAssistant.main.EndSession();
            MonoSingleton<GameController>.Instance.LoseMatch3Level("window seq time up");

            CloseWindow();

            UITrySequenceAgainWindow dialogWindow = UIMainController.Instance.GetWindow<UITrySequenceAgainWindow>("TrySequenceAgain");
            dialogWindow.OpenWindow();
        }
    }
}
