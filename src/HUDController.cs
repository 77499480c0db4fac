/*
 * Shows the match-3 HUD and keeps its labels in step with GameController: hearts, coins and stars
 * arrive through events that Start subscribes and OnDestroy removes. Level, moves, time,
 * collect-goal slots and the energy bar are set through static methods. Most of these check
 * Instance first, so calls made while no HUD exists only store level, moves or time in the static
 * fields. The secondary flag selects one of two booster layouts at each call. One is a panel
 * button that reveals HammerBoosterButton2 and SwapBoosterButton; the other shows
 * HammerBoosterButton directly. LockUpdateProgress freezes the coin and star labels until it is
 * released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HUDController : MonoSingleton<HUDController>
{
    /// <summary>
    /// When true, ShowEnergyBar, and so ShowHUD, leaves the energy panel hidden; HideEnergyBar
    /// ignores this flag.
    /// </summary>
    public static bool hiddenEnergyBar { get; set; }
    /// <summary>
    /// Read at every booster call rather than cached, so it chooses which pair of buttons each
    /// show, hide, enable or refresh acts on.
    /// </summary>
    public static bool secondary = false;

    public TMP_Text heartsCountTextElement;
    public TMP_Text heartsTimerTextElement;
    public TextMeshProUGUI coinsCountTextElement;
    public TextMeshProUGUI starsCounterTextElement;
    public GameObject ShufflePopup;
    public GameObject ExplosionChainPopup;
    public UIUpdater timerUpdater;
    public UITweenMoveAnimation ProgressPanelTrans;
    public UITweenMoveAnimation EnergyPanelTrans;
    public UITweenMoveAnimation SettingsPanelTrans;
    public UITweenMoveAnimation UserPanelTrans;
    public Transform CoinsDestPoint;
    public Transform KeysDestPoint;
    public UILevelProgressPanel ProgressPanel;
    public EnergyBar EnergyBarSlider;
    public Toggle PauseButton;
    public Button QuitButton;
    public Button BoosterPanelButton;
    public HammerBoosterButton HammerBoosterButton;
    public HammerBoosterButton HammerBoosterButton2;
    public SwapBoosterButton SwapBoosterButton;
    public SwapBoosterButton SwapBoosterButton2;
    public Button FinishButton;
    public SpriteRenderer BlackCarpet;

    /// <summary>
    /// The task panel window opened by ShowTaskPanel; mHideTaskPanel clears it so that a second
    /// hide does nothing.
    /// </summary>
    protected static UITaskPanelWindow _taskPanelWindow;
    protected static int level;
    protected static int score;
    protected static int moves;
    protected static float timeLeft;
    protected static bool _lockUpdateProgress;
    /// <summary>
    /// The running energy-bar fill; SetScore stops it before starting another so that two routines
    /// never write the bar at once.
    /// </summary>
    protected static Coroutine currScoreAddCoroutine;
    static TweenCallback emg;

    void Start()
    {
        GameController.Instance.HeartsChanged += OnHeartsChanged;
        GameController.Instance.CoinsChanged += OnCoinsChanged;
        GameController.Instance.StarsChanged += OnStarsChanged;

        UpdateHeartsCount();

        // Old and New are both the current value because the handlers read only New; this pushes
        // the starting value through the same path, so the lock still applies.
        OnCoinsChanged(new ValueChangedArgs<int>
        {
            Old = GameController.Instance.GetCoins(),
            New = GameController.Instance.GetCoins(),
        });
        OnStarsChanged(new ValueChangedArgs<int>
        {
            Old = GameController.Instance.GetStars(),
            New = GameController.Instance.GetStars(),
        });

        // Forces the level to end through SessionAssistant; the button is hidden unless the
        // general settings have DebugMode on.
        FinishButton.onClick.AddListener(() =>
        {
            StartCoroutine(SessionAssistant.logic.ForceFinishLevel());
        });

        if (!ResourceManager.GetGeneralSettings().DebugMode)
        {
            FinishButton.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes only while a GameController instance still exists, so teardown does not
        // touch one that is already gone.
        if (GameController.HasInstance)
        {
            GameController.Instance.HeartsChanged -= OnHeartsChanged;
            GameController.Instance.CoinsChanged -= OnCoinsChanged;
            GameController.Instance.StarsChanged -= OnStarsChanged;
        }
    }

    void OnHeartsChanged(ValueChangedArgs<int> args)
    {
        UpdateHeartsCount();
    }

    void OnCoinsChanged(ValueChangedArgs<int> args)
    {
        // While locked, the new value is dropped rather than queued, so the label stays stale
        // until the next change after unlocking.
        if(!_lockUpdateProgress)
            coinsCountTextElement.text = args.New.ToString();
    }

    void OnStarsChanged(ValueChangedArgs<int> args)
    {
        if (!_lockUpdateProgress)
            starsCounterTextElement.text = args.New.ToString();
    }

    void UpdateHeartsCount()
    {
        heartsCountTextElement.text = GameController.Instance.GetHearts().ToString();

        // Runs on every hearts change, so the countdown starts or stops as the count crosses the
        // limit. Below the limit the updater keeps redrawing the recovery timer; at the limit it
        // stops and a localized "full" string replaces the timer.
        if (!GameController.Instance.IsHeartsLimitReached())
        {
            timerUpdater.StartUpdater(() =>
            {
                heartsTimerTextElement.text = GetHeartRecoveryTimeLeftString();
            });
        }
        else
        {
            timerUpdater.StopUpdater();
            heartsTimerTextElement.text = Language.Get("HUD.HeartsFull", "Common");
        }
    }

    string GetHeartRecoveryTimeLeftString()
    {
        // Seconds are formatted as mm:ss, so 125 seconds gives "02:05". The hours part is not
        // shown, so 3725 seconds (1:02:05) also gives "02:05".
        var time = new TimeSpan(0, 0, GameController.Instance.GetHeartRecoveryTimeLeft());
        return string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
    }

    public static void LockUpdateProgress(bool locked)
    {
        _lockUpdateProgress = locked;
    }

    public static void ResetToInitialState()
    {
        if (Instance != null)
        {
            // Stopping every coroutine also ends a running score fill, so it cannot refill the bar
            // after it is zeroed here.
            Instance.StopAllCoroutines();
            Instance.EnergyBarSlider.Value = 0;
            Instance.ProgressPanel.SetLevelNum(0);
            Instance.ProgressPanel.SetMovesCount(0);
            Instance.ProgressPanel.ClearSlots();
        }
    }

    public static void ResetProgress()
    {
        if (Instance != null)
        {
            Instance.ProgressPanel.ClearSlots();
        }
    }

    public static EnergyBar GetEnergyBar()
    {
        if (Instance != null)
        {
            return Instance.EnergyBarSlider;
        }
        return null;
    }

    public static void BlurSlots()
    {
        if (Instance != null)
        {
            Instance.BlackCarpet.gameObject.SetActive(true);
            // Water items are tinted 30% grey while the black carpet is shown. UnblurSlots sets
            // them to plain white, whatever tint they had before.
            if (FieldAssistant.main.HasCachedItems(typeof(Water)))
            {
                var color = new Color(0.3f, 0.3f, 0.3f, 1);
                foreach (MonoBehaviour item in FieldAssistant.main.GetCachedItems(typeof(Water)))
                {
                    foreach (SpriteRenderer sr in item.GetComponentsInChildren<SpriteRenderer>())
                    {
                        sr.color = color;
                    }
                }
            }
        }
    }
    
    public static void UnblurSlots()
    {
        if (Instance != null)
        {
            Instance.BlackCarpet.gameObject.SetActive(false);
            if (FieldAssistant.main.HasCachedItems(typeof(Water)))
            {
                foreach (MonoBehaviour item in FieldAssistant.main.GetCachedItems(typeof(Water)))
                {
                    foreach (SpriteRenderer sr in item.GetComponentsInChildren<SpriteRenderer>())
                    {
                        sr.color = Color.white;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The level is stored statically even when no HUD exists yet.
    /// </summary>
    public static void SetLevelNum(int levelNum)
    {
        level = levelNum;
        if (Instance != null)
        {
            Instance.ProgressPanel.SetLevelNum(levelNum);
        }
    }

    public static void SetSeqLevelNum(int levelNum, int levelCount)
    {
        level = levelNum;
        if (Instance != null)
        {
            Instance.ProgressPanel.SetSeqLevelNum(levelNum, levelCount);
        }
    }

    public static void SetMovesCount(int count)
    {
        moves = count;
        if (Instance != null)
        {
            Instance.ProgressPanel.SetMovesCount(count);
        }
    }

    public static void SetTimeLeft(float time)
    {
        timeLeft = time;
        if (Instance != null)
        {
            Instance.ProgressPanel.SetTimeLeft(timeLeft);
        }
    }

    public static void SetTimeLimitMode(bool enabled)
    {
        if (Instance != null)
        {
            Instance.ProgressPanel.SetTimeLimitMode(enabled);
        }
    }
    
    /// <summary>
    /// The new slot starts at 0 of needChips and shows a count/need counter; the overload without
    /// needChips shows a bare count.
    /// </summary>
    public static void AddSlotToCollectPanel(int chipId, int needChips)
    {
        if (Instance != null)
        {
            var task = Instance.ProgressPanel.AddSlot(chipId);
            task.SetData(0, needChips);
        }
    }

    public static void AddSlotToCollectPanel(int chipId)
    {
        if (Instance != null)
        {
            var task = Instance.ProgressPanel.AddSlot(chipId);
            task.SetData(0);
        }
    }

    /// <summary>
    /// Nullable so callers can tell a missing HUD or unknown slot id apart from a real position.
    /// </summary>
    public static Vector3? GetCollectPanelSlotPos(int id)
    {
        if (Instance != null)
        {
            var slot = Instance.ProgressPanel.GetSlot(id);
            if (slot != null)
            {
                return slot.GetPos();
            }
        }
        return null;
    }

    public static void SetCollectPanelSlotData(int id, int count, int need)
    {
        if (Instance != null)
        {
            var slot = Instance.ProgressPanel.GetSlot(id);
            // Unity's bool conversion also treats a destroyed slot object as missing.
            if (slot)
            {
                slot.SetData(count, need);
            }
        }
    }

    public static void SetCollectPanelSlotData(int id, int count)
    {
        if (Instance != null)
        {
            var slot = Instance.ProgressPanel.GetSlot(id);
            if (slot)
            {
                slot.SetData(count);
            }
        }
    }

    /// <summary>
    /// score is only stored; factor is the target fill for the energy bar, and the routine animates
    /// toward it.
    /// </summary>
    public static void SetScore(int newScore, float factor)
    {
        score = newScore;
        if (Instance != null)
        {
            if(currScoreAddCoroutine != null)
            {
                Instance.StopCoroutine(currScoreAddCoroutine);
            }
            currScoreAddCoroutine = Instance.StartCoroutine(Instance.SetScoreRoutine(newScore, factor));
        }
    }

    protected IEnumerator SetScoreRoutine(int score, float factor)
    {
        // Each frame moves deltaTime × 10 of the remaining gap; at 60 fps that is about 0.167, so
        // a fill from 0 to 1 reaches about 0.167 after one frame. If factor is at or below the
        // current value, the loop is skipped and the bar jumps straight to factor.
        while (EnergyBarSlider.Value < factor)
        {
            EnergyBarSlider.Value = Mathf.Lerp(EnergyBarSlider.Value, factor, Time.deltaTime * 10);
            yield return 0;
        }
        EnergyBarSlider.Value = factor;
    }

    /// <summary>
    /// Shows progress and settings panels, then the energy bar (subject to hiddenEnergyBar) and the
    /// booster panel for the current layout.
    /// </summary>
    public static void ShowHUD()
    {
        Instance.ProgressPanelTrans.ShowElement(UIAnimationMode.Default);
        Instance.SettingsPanelTrans.ShowElement(UIAnimationMode.Default);
        ShowEnergyBar();
        ShowBoosterPanel();
    }

    public static void HideHUD()
    {
        Instance.ProgressPanelTrans.HideElement(UIAnimationMode.Default);
        Instance.SettingsPanelTrans.HideElement(UIAnimationMode.Default);
        HideEnergyBar();
        HideBoosterPanel();
    }

    public static void ShowOnlyInventory()
    {
        Instance.UserPanelTrans.ShowElement(UIAnimationMode.Default);
    }

    public static void HideOnlyInventory()
    {
        Instance.UserPanelTrans.HideElement(UIAnimationMode.Default);
    }

    public static void DisableButtons()
    {
        // Pause, quit and booster controls are locked and unlocked together through these two
        // wrappers.
        if (MonoSingleton<HUDController>.HasInstance)
        {
            DisablePauseButton();
            DisableBoosterPanel();
        }
    }

    public static void EnableButtons()
    {
        if (MonoSingleton<HUDController>.HasInstance)
        {
            EnablePauseButton();
            EnableBoosterPanel();
        }
    }

    public static void DisablePauseButton()
    {
        if (MonoSingleton<HUDController>.HasInstance)
        {
            // The pause toggle is switched off before it is locked, so it cannot stay on while
            // unclickable; setting isOn also raises its onValueChanged listeners.
            Instance.PauseButton.isOn = false;
            Instance.PauseButton.interactable = false;
            Instance.QuitButton.interactable = false;
        }
    }

    public static void EnablePauseButton()
    {
        if (MonoSingleton<HUDController>.HasInstance)
        {
            Instance.PauseButton.interactable = true;
            Instance.QuitButton.interactable = true;
        }
    }

    public static void ShowShufflePopup()
    {
        if (Instance)
        {
            Instance.ShufflePopup.SetActive(true);

            // The popup starts rotated 224 degrees about z, then spins back to zero while scaling
            // to 1 over 0.6 seconds. HideShufflePopup plays the reverse and deactivates the popup
            // only when its tween completes.
            var seq = DOTween.Sequence();
            Instance.ShufflePopup.transform.rotation = Quaternion.AngleAxis(224, Vector3.forward);
            seq.Append(Instance.ShufflePopup.transform.DORotate(Vector3.zero, 0.6f));
            seq.Join(Instance.ShufflePopup.transform.DOScale(1, 0.6f));
        }
    }

    public static void HideShufflePopup()
    {
        if (Instance)
        {
            var seq = DOTween.Sequence();
            seq.Append(Instance.ShufflePopup.transform.DORotate(Vector3.forward * 224, 0.6f));
            seq.Join(Instance.ShufflePopup.transform.DOScale(0.01f, 0.6f));
            seq.OnComplete(() => {
                Instance.ShufflePopup.SetActive(false);
            });
        }
    }

    public static void ShowExplosionChainPopup(Vector3 pos, int length)
    {
        if (Instance)
        {
            var popup = Instantiate(Instance.ExplosionChainPopup, UIMainController.Instance.windowsRoot, false) as GameObject;
            var tween = popup.GetComponent<UIExplosionChainPopupTween>();

            // z is zeroed before the world point is projected through the field camera; the popup
            // tween receives the resulting screen position.
            pos.z = 0;
            pos = FieldCamera.Instance.camera.WorldToScreenPoint(pos);

            tween.pos = pos;
            tween.length = length;

            tween.ShowElement();
        }
    }

    public static void ShowTaskPanel(int levelNum, Dictionary<string, KeyValuePair<int, int>> data, float delay)
    {
        // Hides the HUD behind the task panel and schedules the hide after 4 seconds. Invoke finds
        // the method by its string name, so that string must match mHideTaskPanel.
        _taskPanelWindow = UIMainController.Instance.GetWindow<UITaskPanelWindow>("TaskPanel");
        HUDController.HideHUD();
        _taskPanelWindow.SetData(data);
        _taskPanelWindow.OpenWindow();
        _taskPanelWindow.GetComponent<UITweenMoveAnimation>().ShowElement();
        Instance.Invoke("mHideTaskPanel", 4);
    }

    public static void HideTaskPanel()
    {
        Instance.mHideTaskPanel();
    }

    /// <summary>
    /// The timed hide and HideTaskPanel both land here. It restores the HUD and field and animates
    /// the panel out. The window closes 2 seconds later, after the hide animation.
    /// </summary>
    void mHideTaskPanel()
    {
        if (_taskPanelWindow)
        {
            HUDController.ShowHUD();
            FieldCamera.Instance.ShowField();
            _taskPanelWindow.GetComponent<UITweenMoveAnimation>().HideElement();
            _taskPanelWindow.Invoke("CloseWindow", 2);
            _taskPanelWindow = null;
        }
    }

    public static void ShowInventory()
    {
        Instance.UserPanelTrans.ShowElement();
        Instance.SettingsPanelTrans.ShowElement();
    }

    public static void HideInventory()
    {
        Instance.UserPanelTrans.HideElement();
        Instance.SettingsPanelTrans.HideElement();
    }

    public static void ShowAlice(bool happy)
    {
        var aliceWin = UIMainController.Instance.GetWindow<UIMatch3AliceWindow>("Match3Alice");
        aliceWin.ShowAlice(happy);
    }

    public static void HideAlice(bool clearChat)
    {
        var aliceWin = UIMainController.Instance.GetWindow<UIMatch3AliceWindow>("Match3Alice");
        aliceWin.HideAlice(clearChat);
    }

    public static void ShowBoosterPanel()
    {
        if (!Instance)
        {
            return;
        }
        // The secondary layout shows the booster panel button; the other layout shows the hammer
        // button directly, and only once the hammer is unlocked.
        if (secondary)
        {
            Instance.BoosterPanelButton.GetComponentInParent<UITweenMoveAnimation>().ShowElement();
        }
        else if (!GameController.Instance.IsBoosterLocked(BoosterType.Hammer))
        {
            Instance.HammerBoosterButton.Tween.ShowElement();
        }
    }

    public static void HideBoosterPanel()
    {
        if (!Instance)
        {
            return;
        }
        if (secondary)
        {
            Instance.BoosterPanelButton.GetComponentInParent<UITweenMoveAnimation>().HideElement();
            HideBoosterButtons();
        }
        else
        {
            Instance.HammerBoosterButton.Tween.HideElement();
        }
    }

    public static void EnableBoosterPanel()
    {
        if (!Instance)
        {
            return;
        }
        // Unlock state is reported to Achievements on every enable, not just the first time a
        // booster is unlocked.
        bool isHammerUnlocked = !GameController.Instance.IsBoosterLocked(BoosterType.Hammer);
        bool isSwapUnlocked = !GameController.Instance.IsBoosterLocked(BoosterType.Swap);
        if (isHammerUnlocked)
        {
            Achievements.Instance.BoosterUnlocked(BoosterType.Hammer);
        }
        if (isSwapUnlocked)
        {
            Achievements.Instance.BoosterUnlocked(BoosterType.Swap);
        }

        if (secondary)
        {
            Instance.BoosterPanelButton.interactable = true;
        }
        else
        {
            // In the primary layout the hammer button is clickable only when the hammer is
            // unlocked; in the secondary layout the panel button is always enabled.
            Instance.HammerBoosterButton.Interactable = isHammerUnlocked;
        }
    }

    public static void DisableBoosterPanel()
    {
        if (!Instance)
        {
            return;
        }
        if (secondary)
        {
            Instance.BoosterPanelButton.interactable = false;
            HideBoosterButtons();
        }
        else
        {
            Instance.HammerBoosterButton.Interactable = false;
        }
    }

    public static void HiddenLockHammerBoosterButton(bool locked)
    {
        if (!Instance)
        {
            return;
        }

        // The secondary layout uses HammerBoosterButton2; otherwise HammerBoosterButton.
        HammerBoosterButton button = secondary ? Instance.HammerBoosterButton2 : Instance.HammerBoosterButton;
        if (locked)
            button.Disable();
        else
            button.Enable();
    }

    public static void HiddenLockSwapBoosterButton(bool locked)
    {
        if (!Instance)
        {
            return;
        }

        // The secondary layout uses SwapBoosterButton and the other layout uses
        // SwapBoosterButton2; RefreshBoosterButtons uses the same pairing.
        SwapBoosterButton button = secondary ? Instance.SwapBoosterButton : Instance.SwapBoosterButton2;
        if (locked)
            button.Disable();
        else
            button.Enable();
    }

    public static bool IsBoosterButtonsShown { get; private set; }

    public static void ShowBoosterButtons()
    {
        if (!Instance)
        {
            return;
        }
        // Only the secondary layout has buttons to reveal here; each is skipped if it has no tween
        // or its booster is still locked.
        if (secondary)
        {
            UITweenMoveAnimation hammerButton = Instance.HammerBoosterButton2.Tween;
            if (hammerButton && !GameController.Instance.IsBoosterLocked(BoosterType.Hammer))
            {
                hammerButton.ShowElement();
            }

            UITweenMoveAnimation swapButton = Instance.SwapBoosterButton.Tween;
            if (swapButton && !GameController.Instance.IsBoosterLocked(BoosterType.Swap))
            {
                swapButton.ShowElement();
            }
        }
        // The flag is set in both layouts, even though nothing is shown outside the secondary one.
        IsBoosterButtonsShown = true;
    }

    public static void HideBoosterButtons()
    {
        if (!Instance)
        {
            return;
        }
        // Hides the secondary-layout buttons whatever the layout, then deselects both boosters so
        // no selection stays active. It refreshes the buttons to match before clearing the flag.
        UITweenMoveAnimation hammerButton = Instance.HammerBoosterButton2.Tween;
        UITweenMoveAnimation swapButton = Instance.SwapBoosterButton.Tween;
        if (hammerButton)
        {
            hammerButton.HideElement();
        }
        if (swapButton)
        {
            swapButton.HideElement();
        }
        GameController.Instance.DeselectBooster(BoosterType.Hammer);
        GameController.Instance.DeselectBooster(BoosterType.Swap);
        RefreshBoosterButtons();

        IsBoosterButtonsShown = false;
    }

    public static void RefreshBoosterButtons()
    {
        if (!Instance)
        {
            return;
        }
        // Picks the hammer and swap button pair that belongs to the current layout and redraws
        // each.
        if (HUDController.secondary)
        {
            Instance.HammerBoosterButton2.Refresh();
            Instance.SwapBoosterButton.Refresh();
        }
        else
        {
            Instance.HammerBoosterButton.Refresh();
            Instance.SwapBoosterButton2.Refresh();
        }
    }

    public static void ShowEnergyBar()
    {
        if(!hiddenEnergyBar)
            Instance.EnergyPanelTrans.ShowElement();
    }

    public static void HideEnergyBar()
    {
        Instance.EnergyPanelTrans.HideElement();
    }
}
