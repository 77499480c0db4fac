/*
 * Shows the offer made when a collect-type level runs out of moves. It lists the level's goals
 * with their progress, next to a paid deal of extra moves and boosters taken from the game
 * settings according to how many times the player has failed. SetData must run before
 * ButtonPlayAction, because it stores the chosen deal in _actualDeal, which the play button later
 * charges for and grants. Buying applies the deal to the running session and closes the window.
 * Declining counts the level as lost and leaves the match-3 level, and too few coins opens the
 * bank popup instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;
using TMPro;
using Random = System.Random;

public class UISeqLevelOutOfMovesWindow : UIBaseWindow
{
    public Transform TaskItemsContainer;
    public Transform BoostersContainer;
    public TMP_Text CoinsCount;
    public TMP_Text MovesInBonusCount;
    public GameObject Plus;

    public Button PlayButton;

    public GameObject TaskItemTemplate;
    public GameObject BoosterPrefab;
    public GameObject MovesPrefab;

    public int evenItemRotation;

    public Sprite BombIcon;
    public Sprite DynamiteIcon;
    public Sprite WarheadsIcon;
    public Sprite LightningIcon;
    public Sprite HammerIcon;

    /// <summary>
    /// Deal chosen by SetData; ButtonPlayAction reads it again for the price to charge and the
    /// goods to grant.
    /// </summary>
    private GameSettings.DealForFail _actualDeal;
    /// <summary>
    /// Booster counts of the current deal keyed by type, rebuilt on each SetData call so that only
    /// types with a positive count get an icon.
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
        // Task items are removed on close so a reused window never shows the previous level's
        // goals; booster icons are cleared in SetData instead.
        foreach (Transform t in TaskItemsContainer)
        {
            Destroy(t.gameObject);
        }

        // Resets the price label, since SetData only writes it when the deal has a positive price.
        CoinsCount.text = "0";
        base.CloseWindow();
    }

    public void SetData(int levelNum, CollectLevelLogic.CollectingProgressData[] progress, int failNumber)
    {
        // The window instance is reused, so old entries are destroyed first or they would pile up
        // with each call.
        foreach (Transform t in TaskItemsContainer)
        {
            Destroy(t.gameObject);
        }
        
        foreach (var collectingProgressData in progress)
        {
            // Entries with a negative id get no task item.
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
            // The clamp keeps the index inside the deal table: with three deals, failNumber 5 uses
            // deal 2 and -1 uses deal 0, so failing more often than there are deals keeps
            // repeating the last one.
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


            // The moves label is only written when the deal adds moves; otherwise it keeps
            // whatever text it already had.
            if (_actualDeal.moves > 0)
            {
                MovesInBonusCount.text = "+" + _actualDeal.moves;
            }

            foreach (var bounsSetting in _boostersData.Where(b => b.Value > 0))
            {
                var go = Instantiate(BoosterPrefab, BoostersContainer, false) as GameObject;
                var boosterBonusSetting = go.GetComponent<UIBoosterInFail>();
                // A single booster shows its icon with no number, while a count of 3 shows "3".
                boosterBonusSetting.Label.text = (bounsSetting.Value) > 1 ? bounsSetting.Value.ToString() : string.Empty;
                // The plus sign is turned on by the first booster icon, so a deal with no boosters
                // shows none.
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

            // With a zero price the label keeps the "0" that CloseWindow put there.
            if (_actualDeal.price > 0)
            {
                CoinsCount.text = _actualDeal.price.ToString();
            }


        }
    }

    public void ButtonPlayAction()
    {
        // Nothing happens unless the player has at least one heart and the sequence is in Default
        // mode.
        if (MonoSingleton<GameController>.Instance.GetHearts() >= 1 && LevelLoadController.SequenceMode == LevelSequenceMod.Default)
        {
            // Coins are spent first, and the bonus is built and applied only when the spend
            // succeeds.
            if (MonoSingleton<GameController>.Instance.TrySpendCoins(_actualDeal.price))
            {
                ExtraBundle bonus = new ExtraBundle()
                {
                    MovesCount = _actualDeal.moves,
                    BombsCount = _actualDeal.BombsCount,
                    LightningCount = _actualDeal.LightningCount,
                    DynamiteCount = _actualDeal.DynamiteCount,
                    WarheadsCount = _actualDeal.WarheadsCount,
                    HammerCount = _actualDeal.HammerCount
                };

                SessionAssistant.logic.ApplyGoods(bonus);
                HUDController.HideAlice(clearChat: false);
                CloseWindow();

                // Analytics receive the same deal that was just granted, after the window has
                // closed.
                SessionAssistant.logic.AnalyticsCollector.OnTurnsRefill(_actualDeal);
            }
            else
            {
                UIBankPopup bankPopup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
                // The bank popup's callback shows the ShowAlice helper again when the popup
                // finishes; this window is not closed on this path.
                bankPopup.OpenPopup((x) => { HUDController.ShowAlice(false); });
                HUDController.HideAlice(clearChat: false);
            }
        }
    }

    public void ButtonCloseAction()
    {
        // Lowers the unlock count of the daily challenge being played, then records the level as
        // lost, drops the selected boosters and leaves the level.
        MonoSingleton<GameController>.Instance.DailyChallenges.GetCurrentPlayingChallenge().SubstractCurrentUnlockCount();

        MonoSingleton<GameController>.Instance.LoseMatch3Level("window seq lizard run away");
        MonoSingleton<GameController>.Instance.ClearSelectedBoosters();

        MonoSingleton<GameController>.Instance.QuitMatch3Level();

        CloseWindow();
    }
}
