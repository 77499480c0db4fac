/*
 * Shows the offer made when a timed level runs out of time outside sequences. It lists goal
 * progress next to a paid deal of extra time and boosters chosen from the game settings by fail
 * count. SetData returns the window so callers can chain OpenWindow after it. It must run before
 * ButtonPlayAction, which charges and grants _actualDeal. Closing, directly or through the escape
 * button, records the fail, ends the session and opens the try-level-again window for the current
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;
using TMPro;
using Random = System.Random;

public class UITimeUpWindow : UIBaseWindow
{
    public Transform TaskItemsContainer;
    public Transform BoostersContainer;
    public TMP_Text CoinsCount;
    public TMP_Text MovesInBonusCount;
    public GameObject Plus;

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
    /// Deal chosen by SetData and used by ButtonPlayAction for price and contents.
    /// </summary>
    private GameSettings.DealForFail _actualDeal;
    /// <summary>
    /// Booster counts of the deal keyed by type; zero counts are skipped when icons are made.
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
        // Task items are cleared on close, and booster icons are replaced in SetData.
        foreach (Transform t in TaskItemsContainer)
        {
            Destroy(t.gameObject);
        }

        // Resets the price label, since SetData writes it only for a positive price.
        CoinsCount.text = "0";
        base.CloseWindow();
    }

    /// <summary>
    /// The escape button counts as declining the offer, with the same loss handling as the close
    /// button.
    /// </summary>
    public override void TryCloseWindowByEscapeButton()
    {
        ButtonCloseAction();
    }

    public UITimeUpWindow SetData(CollectLevelLogic.CollectingProgressData[] progress, int failNumber)
    {
        foreach (Transform t in TaskItemsContainer)
        {
            Destroy(t.gameObject);
        }

        foreach (var collectingProgressData in progress)
        {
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
            // With two deals, failNumber 0 uses the first and any higher number uses the second.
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


            // The time label is written only when the deal adds time, through the localized
            // "TimeUpWindow.Time" pattern.
            if (_actualDeal.time > 0)
            {
                MovesInBonusCount.text = "+" + string.Format(Language.Get("TimeUpWindow.Time", "Match3"), _actualDeal.time);
            }

            foreach (var bounsSetting in _boostersData.Where(b => b.Value > 0))
            {
                var go = Instantiate(BoosterPrefab, BoostersContainer, false) as GameObject;
                var boosterBonusSetting = go.GetComponent<UIBoosterInFail>();
                // Only counts above 1 are printed next to the icon.
                boosterBonusSetting.Label.text = (bounsSetting.Value) > 1 ? bounsSetting.Value.ToString() : string.Empty;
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

            // A zero price keeps the "0" set by CloseWindow.
            if (_actualDeal.price > 0)
            {
                CoinsCount.text = _actualDeal.price.ToString();
            }


        }
        return this;
    }

    public void ButtonPlayAction()
    {
        // Unlike the sequence windows, there is no heart or sequence-mode check here; only an
        // existing GameController is required.
        if (MonoSingleton<GameController>.HasInstance)
        {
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

                // Analytics receive the granted deal after the window has closed.
                SessionAssistant.logic.AnalyticsCollector.OnTurnsRefill(_actualDeal);
            }
            else
            {
                UIBankPopup bankPopup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
                // Too few coins opens the bank popup without closing this window; the popup's
                // callback shows the ShowAlice helper again.
                bankPopup.OpenPopup((x) => { HUDController.ShowAlice(false); });
                HUDController.HideAlice(clearChat: false);
            }
        }
    }

    public void ButtonCloseAction()
    {
        // The fail is reported and the session ended before GameController records the loss.
        SessionAssistant.logic.AnalyticsCollector.OnLevelFail();
        SessionAssistant.main.EndSession();
        
        MonoSingleton<GameController>.Instance.LoseMatch3Level("window time up");

        CloseWindow();

        UITryLevelAgainWindow dialogWindow = UIMainController.Instance.GetWindow<UITryLevelAgainWindow>("TryLevelAgain");
        // The retry window is given the current level number for its title before it opens.
        dialogWindow.SetData(MonoSingleton<GameController>.Instance.GetMatch3Level());
        dialogWindow.OpenWindow();
    }
}
