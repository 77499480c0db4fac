/*
 * Runs the main-scene HUD: the hearts, coins, stars and match-3 level counters, the ad, magic box
 * and tutorial-arrow elements, and the buttons that open other windows through UIMainController.
 * CreateWindow fills the counters at once if the StorageController is ready, and otherwise waits
 * for GameController.ProgressLoaded. It also subscribes to the hearts, coins and stars change
 * events, and OnDestroy removes all four handlers. Opening a child window or popup mostly hides
 * the bottom elements, and ShowHUD or ShowDefaultPanel bring them back, which also re-checks the
 * tutorial arrows. Window-system UI events refresh the ads, challenges, heart notifications and
 * tutorial arrows.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using DG.Tweening;
using Match3Engine;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIGameWindow : UISimpleWindow, ILocalize
{
    /// <summary>
    /// Static reward deltas. PlayCoinAnimation and PlayStarAnimation reset them to zero as soon as
    /// their flight is launched, not when the flight completes.
    /// </summary>
    public static int LastMoneyChange;
    public static int LastKeysChange;

    public TMP_Text heartsCountTextElement;
    public TMP_Text heartsTimerTextElement;
    public TextMeshProUGUI coinsCountTextElement;
    public TextMeshProUGUI starsCounterTextElement;
    public TMP_Text levelMatch3TextElement;
    public UIUpdater timerUpdater;
    public UIDialogueBubble dialogueBubble;
    public UIElementBaseAnimation journalButtonAnimation;
    public UIElementBaseAnimation magicBoxButtonAnimation;
    public UIElementBaseAnimation match3LevelButtonAnimation;
    public UIElementBaseAnimation topElementsAnimation;
    public UIBlackoutScreen blackoutScreen;
    public UINotificationsPanel notificationsPanel;
    public UIBuildingIconsContainer iconsContainer;
    public UICharacterIconsContainer characterIconsContainer;
    public UIQuestNotification questNotification;

    [SerializeField] private GameObject _gpButton = null;
    [SerializeField] private GameObject _fueJournalButton = null;
    [SerializeField] private GameObject _fueMatch3Button = null;
    [SerializeField] private GameObject _magicBoxButton = null;
    [SerializeField] private GameObject _watchAdElement = null;

    public Transform rewardedCoinsAnimation;
    public Transform rewardedStarsAnimation;
    public Transform CoinAnimationEndPoint;
    public Transform StarAnimationEndPoint;
    public Transform StarsAnimationStartPoint;
    public Transform CoinsAnimationStartPoint;

    public GameObject MagicBoxButton
    {
        get 
        { 
            return _magicBoxButton; 
        }
    }

    private bool _isBottomElementsShown = true;

    public delegate void ProgressAnimationsCallBack();

    public static event ProgressAnimationsCallBack OnAnimationsCompleted;

    protected override void CreateWindow()
    {
        base.CreateWindow();
        // If the StorageController singleton does not exist yet or is not ready, the refresh waits
        // for ProgressLoaded. That handler stays subscribed until OnDestroy, so every later
        // ProgressLoaded also redraws all elements.
        if (!MonoSingleton<StorageController>.HasInstance || !MonoSingleton<StorageController>.Instance.isReady)
        {
            MonoSingleton<GameController>.Instance.ProgressLoaded += OnProgressLoaded;
        }
        else
        {
            UpdateElements();
        }

        // Each change handler ignores its event args and re-reads the value from GameController.
        // OnDestroy removes these subscriptions.
        MonoSingleton<GameController>.Instance.HeartsChanged += OnHeartsChanged;
        MonoSingleton<GameController>.Instance.CoinsChanged += OnCoinsChanged;
        MonoSingleton<GameController>.Instance.StarsChanged += OnStarsChanged;
    }

    /// <summary>
    /// On the main HUD, Escape asks whether to quit the game instead of closing this window.
    /// </summary>
    public override void TryCloseWindowByEscapeButton()
    {
        UIMainController.Instance.ShowQuitGameWindow();
    }

    /// <summary>
    /// Routes window-system events. Event types not listed here are ignored.
    /// </summary>
    public override void ReceiveUIEvents(UIEventsArgs args)
    {
        switch (args.eventType)
        {
            case UIEventType.AdsUpdated:
                UpdateAdElements();
                
                break;
            case UIEventType.ChallengeUpdated:
                MonoSingleton<GameController>.Instance.DailyChallenges.LoadDailyChallengesFromServer();
                break;
            case UIEventType.MessagesCounterUpdated:
                // The cast assumes MessagesCounterUpdated always comes with UIEventsMessagesArgs;
                // any other args type throws InvalidCastException here.
                UIEventsMessagesArgs uiEventsMessagesArgs = (UIEventsMessagesArgs)args;
                notificationsPanel.UpdateHeartsNotifications(uiEventsMessagesArgs.count);
                break;
            case UIEventType.GameEventStarted:
            case UIEventType.GameEventCompleted:
                UpdateFUEElements();
                break;
        }
    }

    /// <summary>
    /// The HasInstance guard skips unsubscribing when GameController is already gone. Removing
    /// ProgressLoaded is a no-op if it was never added, because CreateWindow found storage ready.
    /// </summary>
    void OnDestroy()
    {
        if (MonoSingleton<GameController>.HasInstance)
        {
            MonoSingleton<GameController>.Instance.ProgressLoaded -= OnProgressLoaded;
            MonoSingleton<GameController>.Instance.HeartsChanged -= OnHeartsChanged;
            MonoSingleton<GameController>.Instance.CoinsChanged -= OnCoinsChanged;
            MonoSingleton<GameController>.Instance.StarsChanged -= OnStarsChanged;
        }
    }

    /// <summary>
    /// At or above the heart cap, for example 5 of maxHearts 5, the lives popup opens with an empty
    /// callback. Below it, for example 3, the GetMoreLives window opens instead.
    /// </summary>
    public void OnHeartsButtonClick()
    {
        if (MonoSingleton<GameController>.Instance.GetHearts() >= ResourceManager.GetGameSettings().maxHearts)
        {
            UILivesPopup livePopup = 
                UIMainController.Instance.GetWindow<UILivesPopup>("LivesPopup");
            livePopup.OpenPopup((x) =>
            {
                
            });
        }
        else
        {
            UIMoreLivesPopUp livePopup =
                UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives");
            livePopup.OpenWindow();
        }
    }

    public void OnCoinsButtonClick()
    {
        UIBankPopup bankPopup =
            UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
        bankPopup.OpenPopup((x) =>
        {
        });
    }

    public void OnStarsButtonClick()
    {
        OnStartMatch3ButtonClick();
    }

    public void OnSettingsButtonClick()
    {
        SwitchChildWindow("Settings");

        HideBottomElements();
    }

    /// <summary>
    /// When not authenticated, this tap only starts authentication and does not open the
    /// achievements UI itself.
    /// </summary>
    public void OnGpButtonClick()
    {
        if (SocialServices.SocialServicesPlatform.IsAuthenticated() == true)
        {
            UnityEngine.Social.Active.ShowAchievementsUI();
        }
        else
        {
            SocialServices.SocialServicesPlatform.Authenticate(true);
        }
    }

    public void OnAdsButtonClick()
    {
        Debug.Log("OnAdsButtonClick");
        
        AdUnit adUnit;

        // The ad unit returned by the availability check is handed to the rewarded-video window.
        // With no ad available, the tap does nothing.
        if (MonoSingleton<GameController>.Instance.Ads.IsAdAvailable(AdLocation.Default, out adUnit))
        {
            UIMainController
                .Instance
                .GetWindow<UIRewardedVideoPopup>("RewardedVideo")
                .OpenWindow(adUnit);
        }
    }

    public void OnInviteFriendsButtonClick()
    {
        Debug.Log("OnInviteFriendsButtonClick");
        FacebookActions.TryOpenInviteFriends(InvitationType.MainScene);
    }

    /// <summary>
    /// Ignored while ActionManager is running. The stars button and the journal's match-3 button
    /// also come through here, so they share the same level-limit check.
    /// </summary>
    public void OnStartMatch3ButtonClick()
    {
        if (ActionManager.Instance.IsRunning)
        {
            return;
        }
        // The level is compared with a strict greater-than. With playableLevelsLimit 100, level
        // 100 still opens the tasks window and level 101 gets the restriction popup.
        if (MonoSingleton<GameController>.Instance.GetMatch3Level() > ResourceManager.GetGameSettings().playableLevelsLimit)
        {
            UIGameInfoWindow gameInfoWindow = UIMainController.Instance.GetWindow<UIGameInfoWindow>("GameInfo");
            gameInfoWindow.ShowTextBox("Levels_restriction_popup");
            gameInfoWindow.OpenPopup((x) =>
            {
                ShowBottomElements();
            });
        }
        else
        {
            // Before the normal tasks window opens, the level sequence is reset to mode None with
            // an empty level list and index 0.
            LevelLoadController.SetLevelSequence(LevelSequenceMod.None, new int[0], 0);
            UIBaseWindow tasksForLevelAdvanced = UIMainController.Instance.GetWindow("TasksForLevelAdvanced");
            tasksForLevelAdvanced.OpenWindow();
        }

        // The bottom elements are hidden in both branches. Only the restriction popup's close
        // callback shows them again here.
        HideBottomElements();
    }

    /// <summary>
    /// Restores both the bottom and top HUD after switching the child window.
    /// </summary>
    public void ShowDefaultPanel()
    {
        SwitchChildWindow("");
        ShowHUD();
    }
    
    /// <summary>
    /// A cutscene hides the top elements as well as the bottom ones, including the achievements
    /// button.
    /// </summary>
    public void OpenCutScene()
    {
        UICharacterDialogueWindow window = UIMainController.Instance.GetWindow<UICharacterDialogueWindow>("CharacterDialogue");
        window.OpenCutScene();

        HideBottomElements();
        HideTopElements();
    }

    public void OpenCustomizeBuildingWindow(Building building, Action<PopupCallbackParameters> callback, bool freeCustomization = false)
    {
        UICustomizeBuildingWindow customizeBuildingWindow =
            UIMainController.Instance.GetWindow<UICustomizeBuildingWindow>("CustomizeBuilding");
        // The caller's callback runs first, then the HUD is restored, whatever result the
        // customize window reports.
        customizeBuildingWindow.OpenCustomizeBuildingWindow(building, (x) =>
        {
            callback(x);
            ShowDefaultPanel();
        }, freeCustomization);

        HideBottomElements();
    }

    /// <summary>
    /// Unlike ForceOpenJournal, this refuses while ActionManager is running and forces the quests
    /// tab selected.
    /// </summary>
    public void OpenJournal()
    {
        if (ActionManager.Instance.IsRunning)
        {
            return;
        }

        HideBottomElements();
        UIQuestJournalWindow journalWindow = UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        journalWindow.OpenWindow();
        journalWindow.OpenQuestsTab(true);
    }

    /// <summary>
    /// Skips the ActionManager check and leaves the tab selection as it is.
    /// </summary>
    public void ForceOpenJournal()
    {
        HideBottomElements();
        UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal").OpenWindow();
    }

    public void ForceOpenMagicBox()
    {
        HideBottomElements();
        UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox").OpenWindow();
    }

    public void OpenMagicBox()
    {
        if (ActionManager.Instance.IsRunning)
        {
            return;
        }
        HideBottomElements();
        UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox").OpenWindow();
    }

    /// <summary>
    /// Only the hearts area holds localized text (the full-hearts label); the other counters are
    /// plain numbers.
    /// </summary>
    public void OnLanguageSwitch()
    {
        UpdateHeartsCount();
    }

    #region ShowHUD / UpdateInfo

    public void ShowHUD()
    {
        ShowBottomElements();
        ShowTopElements();
    }

    /// <summary>
    /// Tutorial arrows are re-checked only while this window is visible.
    /// </summary>
    public void UpdateFUEElements()
    {
        if (IsWindowVisible())
        {
            ShowFUETutorialArrows();
        }
    }

    private void UpdateElements()
    {
        UpdateHeartsCount();
        UpdateCoinsCount();
        UpdateStarsCount();
        UpdateLevelMatch3();
        UpdateMagicBoxButtonState();
        UpdateAdElements();
    }

    private void UpdateLevelMatch3()
    {
        levelMatch3TextElement.text = MonoSingleton<GameController>.Instance.GetMatch3Level().ToString();
    }

    /// <summary>
    /// Below the heart cap, the updater repeatedly rewrites the recovery countdown. At the cap it
    /// is stopped and the localized full-hearts label replaces the timer.
    /// </summary>
    private void UpdateHeartsCount()
    {
        heartsCountTextElement.text = string.Format("{0}", MonoSingleton<GameController>.Instance.GetHearts());

        if (!MonoSingleton<GameController>.Instance.IsHeartsLimitReached())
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

    /// <summary>
    /// Seconds left go through TimeSpan, and only the Minutes and Seconds parts are printed, so
    /// hours are dropped. For example, 3725 s becomes 1 h 2 min 5 s and shows as "02:05".
    /// </summary>
    private string GetHeartRecoveryTimeLeftString()
    {
        TimeSpan timeLeft = new TimeSpan(0, 0, MonoSingleton<GameController>.Instance.GetHeartRecoveryTimeLeft());
        return string.Format("{0:00}:{1:00}", timeLeft.Minutes, timeLeft.Seconds);
    }

    private void UpdateCoinsCount()
    {
        coinsCountTextElement.text = string.Format("{0}", MonoSingleton<GameController>.Instance.GetCoins());
    }


    private void UpdateStarsCount()
    {
        starsCounterTextElement.text = string.Format("{0}", MonoSingleton<GameController>.Instance.GetStars());
    }

    /// <summary>
    /// The watch-ad element is hidden when there is no GameController or no Ads object yet, since
    /// IsAdAvailable returns false in both cases.
    /// </summary>
    private void UpdateAdElements()
    {
        _watchAdElement.SetActive(IsAdAvailable());
    }

    private bool IsAdAvailable()
    {
        if (!MonoSingleton<GameController>.HasInstance)
        {
            return false;
        }
        if (MonoSingleton<GameController>.Instance.Ads == null)
        {
            return false;
        }

        return MonoSingleton<GameController>.Instance.Ads.IsAdAvailable(AdLocation.Default);
    }

    private void UpdateMagicBoxButtonState()
    {
        DailyChallengeSystem challenges = MonoSingleton<GameController>.Instance.DailyChallenges;
        // Button visibility is taken entirely from the MagicBox component's own check.
        _magicBoxButton.SetActive(MonoSingleton<GameController>.Instance.MagicBox.IsShowMagixBoxButton());
    }

    #endregion

    #region Animation

    /// <summary>
    /// The coin icon flies from the start point to the end point along a Catmull-Rom curve through
    /// a middle point. That point sits a quarter of the way across and halfway up; start (0,0) and
    /// end (400,200) give middle (100,100). The 1 s flight starts after a 1 s delay, and the icon
    /// is deactivated when it completes.
    /// </summary>
    private void PlayCoinAnimation()
    {
        Vector3 startPos = CoinsAnimationStartPoint.localPosition;
        Vector3 endPos = CoinAnimationEndPoint.localPosition;

        var middlePoint = new Vector3((endPos.x - startPos.x) / 4f + startPos.x, startPos.y + (endPos.y - startPos.y) / 2f);
        var path = new Vector3[] { startPos, middlePoint, endPos };

        rewardedCoinsAnimation.gameObject.SetActive(true);
        rewardedCoinsAnimation.DOLocalPath(path, 1f, PathType.CatmullRom).SetDelay(1.0f)
            .OnComplete(() => rewardedCoinsAnimation.gameObject.SetActive(false));

        // Reset right away, while the tween is still waiting out its delay.
        LastMoneyChange = 0;
    }

    /// <summary>
    /// Same path shape, timing and hide-on-complete as the coin flight, using the star transforms.
    /// </summary>
    private void PlayStarAnimation()
    {
        Vector3 startPos = StarsAnimationStartPoint.localPosition;
        Vector3 endPos = StarAnimationEndPoint.localPosition;

        var middlePoint = new Vector3((endPos.x - startPos.x) / 4f + startPos.x, startPos.y + (endPos.y - startPos.y) / 2f);
        var path = new Vector3[] { startPos, middlePoint, endPos };

        rewardedStarsAnimation.gameObject.SetActive(true);
        rewardedStarsAnimation.DOLocalPath(path, 1f, PathType.CatmullRom).SetDelay(1.0f)
            .OnComplete(() => rewardedStarsAnimation.gameObject.SetActive(false));

        LastKeysChange = 0;
    }

    #endregion

    #region Events

    /// <summary>
    /// Progress loaded: redraws every counter, the magic box button and the ad element in one pass.
    /// </summary>
    void OnProgressLoaded(GameEventArgs args)
    {
        UpdateElements();
    }

    void OnHeartsChanged(ValueChangedArgs<int> args)
    {
        UpdateHeartsCount();
    }

    void OnCoinsChanged(ValueChangedArgs<int> args)
    {
        UpdateCoinsCount();
    }

    void OnStarsChanged(ValueChangedArgs<int> args)
    {
        UpdateStarsCount();
    }
    #endregion

    /// <summary>
    /// Hides the three bottom buttons through their animations, deactivates the notifications panel
    /// and turns off both tutorial arrows.
    /// </summary>
    void HideBottomElements()
    {
        journalButtonAnimation.HideElement(UIAnimationMode.Default);
        magicBoxButtonAnimation.HideElement(UIAnimationMode.Default);
        match3LevelButtonAnimation.HideElement(UIAnimationMode.Default);
        notificationsPanel.gameObject.SetActive(false);

        HideFUETutorialArrows();
    }

    /// <summary>
    /// The arrows are re-evaluated rather than simply turned back on, so they only return if their
    /// tutorial conditions still hold.
    /// </summary>
    void ShowBottomElements()
    {
        journalButtonAnimation.ShowElement(UIAnimationMode.Default);
        magicBoxButtonAnimation.ShowElement(UIAnimationMode.Default);
        match3LevelButtonAnimation.ShowElement(UIAnimationMode.Default);
        notificationsPanel.gameObject.SetActive(true);

        ShowFUETutorialArrows();
    }

    /// <summary>
    /// The match-3 arrow needs the need-keys tutorial and no active garden event queue. The journal
    /// arrow shows only when the match-3 arrow is off and the complete-quest tutorial applies, so
    /// at most one arrow is lit.
    /// </summary>
    void ShowFUETutorialArrows()
    {
        var showNeedKeysFUE = MonoSingleton<GameController>.Instance.FUE.ShouldShowNeedKeysFUE();
        var isGameEventsActive = MonoSingleton<GameController>.Instance.GardenSceneGameEventsQueue.IsActive;
        showNeedKeysFUE &= isGameEventsActive == false;
        _fueMatch3Button.SetActive(showNeedKeysFUE);
        _fueJournalButton.SetActive(!showNeedKeysFUE && MonoSingleton<GameController>.Instance.FUE.ShouldShowCompleteQuestFUE());
    }

    void HideFUETutorialArrows()
    {
        _fueJournalButton.SetActive(false);
        _fueMatch3Button.SetActive(false);
    }

    /// <summary>
    /// Top elements include the achievements button, which is toggled directly instead of being
    /// animated.
    /// </summary>
    void HideTopElements()
    {
        topElementsAnimation.HideElement(UIAnimationMode.Default);
        _gpButton.SetActive(false);
    }

    void ShowTopElements()
    {
        topElementsAnimation.ShowElement(UIAnimationMode.Default);
        _gpButton.SetActive(true);
    }

    /// <summary>
    /// Fires the static event once and then clears every subscriber, so each registered handler
    /// runs at most once per registration.
    /// </summary>
    protected virtual void AnimationsCompleted()
    {
        if (OnAnimationsCompleted != null)
            OnAnimationsCompleted();

        OnAnimationsCompleted = null;
    }
}
