/*
 * Manages the player's hearts, coins, stars, match-3 level, boosters, mail and scene characters,
 * reading and writing them through StorageController.Instance.Progress. Start calls Reset, which
 * builds the sub-controllers, reads saved progress and applies it to the scene. Start then
 * subscribes to scene changes, so arriving in GardenScene respawns saved characters, runs queued
 * garden callbacks and refreshes offers and challenges. Update polls every frame for heart
 * recovery, play-time milestones, retention days, sign-ins, timed offers and the garden popup
 * queue. Currency and level changes update the stored value first, then raise an event carrying
 * the old and new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AI;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using CharacterSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Init marks this singleton DontDestroyOnLoad, so one instance and its character and animation
/// registries survive scene loads. Per-scene work is driven from SceneManager_activeSceneChanged
/// rather than from Start.
/// </summary>
public class GameController : MonoSingleton<GameController>
{
    /// <summary>
    /// Raised by GetUserProgress right after StorageController.ReadAll, so subscribers see freshly
    /// read progress.
    /// </summary>
    public event GameEventDelegate<GameEventArgs> ProgressLoaded;

    /// <summary>
    /// Raised after Progress.Hearts is already changed, so handlers reading GetHearts() see the
    /// same value as New.
    /// </summary>
    public event GameEventDelegate<ValueChangedArgs<int>> HeartsChanged;

    public event GameEventDelegate<ValueChangedArgs<int>> CoinsChanged;

    public event GameEventDelegate<ValueChangedArgs<int>> StarsChanged;

    /// <summary>
    /// Raised by AddMatch3Level after the level is incremented and saved.
    /// </summary>
    public event GameEventDelegate<ValueChangedArgs<int>> Mathc3LevelChanged;

    public event GameEventDelegate<MailEventArgs> MailAdded;

    public event GameEventDelegate<MailEventArgs> MailRemoved;

    /// <summary>
    /// Invoked by RemoveOneHeart only when a heart was actually taken, never when Hearts is already
    /// zero.
    /// </summary>
    public UnityEvent OnLoseLife;

    /// <summary>
    /// Callbacks queued by AddActionOnGardenLoad. They run once on the next activation of
    /// GardenScene, in insertion order, and the list is then cleared.
    /// </summary>
    private List<Action> _actionsOnGardenLoad = new List<Action>();

    /// <summary>
    /// One-shot hook for the next GardenScene activation. When it is set, it is invoked and nulled.
    /// When it is null, that activation saves progress instead.
    /// </summary>
    public Action OnGardenLoaded;

    public Action OnLocationAssetsLoad;

    /// <summary>
    /// Keyed by BaseCharacter.characterName. Loops skip null values, which in Unity also covers
    /// character objects destroyed without being removed here.
    /// </summary>
    private Dictionary<string, CharacterSystem.BaseCharacter> _characters =
        new Dictionary<string, CharacterSystem.BaseCharacter>();

    /// <summary>
    /// Live animation objects in the current scene. The list is cleared before saved characters are
    /// respawned on a garden reload, and a name lookup can return several entries.
    /// </summary>
    private List<AnimationObject> _animationObjects = new List<AnimationObject>();
    /// <summary>
    /// Session-only string values keyed by caller-chosen names. Only adding a new key triggers a
    /// save.
    /// </summary>
    private Dictionary<string, string> _userInput = new Dictionary<string, string>();
    /// <summary>
    /// Boosters chosen for the next match-3 level, without duplicates. The list is emptied whenever
    /// GardenScene becomes active.
    /// </summary>
    private List<BoosterType> _selectedBoosters = new List<BoosterType>();
    /// <summary>
    /// Units are told about a reset when added and about every active-scene change. Reset replaces
    /// the list, so units from an earlier reset stop receiving calls.
    /// </summary>
    private List<IGameUnit> _units = new List<IGameUnit>();

    private AIActions _aiActions;
    private GameSettings _settings;
    public AIActions Actions;

    /// <summary>
    /// Set by CreateCharacterInScene for a character whose AI reports MainCharacter. It is used to
    /// centre the camera when the garden loads.
    /// </summary>
    private CharacterSystem.BaseCharacter _mainCharacter;

    public MailSystem MailSystem { get; private set; }
    /// <summary>
    /// Minutes since the stored last session time, computed once per Reset. For example, a gap of
    /// 7200 seconds gives 7200 / 60 = 120 minutes. It stays fixed until Reset runs again or
    /// ResetAbsenceTime zeroes it.
    /// </summary>
    public float AbsenceTimeInMinutes { get; private set; }
    /// <summary>
    /// False while Reset rebuilds state; set to true once progress, quests and characters have been
    /// applied.
    /// </summary>
    public bool GameStarted { get; private set; }
    public JournalController Journal { get; private set; }
    public MagicBoxController MagicBox { get; private set; }
    public NotificationsController Notifications { get; private set; }
    public LocationController Locations { get; set; }
    public FUEController FUE { get; set; }
    public SpecialOffersController SpecialOffers { get; set; }
    public AdsController Ads { get; set; }
    public DailyChallengeSystem DailyChallenges { get; set; }
    public GameEventsQueue GardenSceneGameEventsQueue { get; set; }
    public InvitationController Invitation { get; set; }

    /// <summary>
    /// Runs through the MonoSingleton base before Start. It guarantees a StorageController exists,
    /// because Reset calls StorageController.Instance from its first steps.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        DontDestroyOnLoad(gameObject);
        Actions = new AIActions();

        if (!StorageController.HasInstance)
        {
            StorageController.CreateInstance(false);
        }
    }

    /// <summary>
    /// The order of steps matters. The event queue and invitation unit are registered and receive
    /// OnGameReset before progress is read. Progress is read before the match-3 flag, location
    /// progress and saved characters are consulted, and the queue exists before CheckForReturnBonus
    /// and CheckForGameUpdates enqueue popups.
    /// </summary>
    public void Reset()
    {
        GameStarted = false;
        Debug.Log("GameController reset");

        _units = new List<IGameUnit>();

        GardenSceneGameEventsQueue = new GameEventsQueue();
        AddGameUnit(GardenSceneGameEventsQueue);

        MailSystem = new MailSystem();

        Journal = new JournalController();
        Journal.ReadXml();

        MagicBox = new MagicBoxController();
        MagicBox.ReadXml();
        MagicBox.ReadUIShopElementsData();

        Notifications = new NotificationsController();

        FUE = new FUEController();

        DailyChallenges = new DailyChallengeSystem();

        Invitation = new InvitationController();
        AddGameUnit(Invitation);

        // Must precede IsMatch3LevelWasStarted below, which reads the flag from the loaded
        // progress.
        GetUserProgress();

        SocialServices.Init();
        Achievements.CreateInstance(true);

        Locations = new LocationController();

        // A stored started flag at this point means the previous session ended mid-level. It is
        // treated as a loss: the flag is cleared and one heart is taken with the reason "On game
        // start".
        if (IsMatch3LevelWasStarted())
        {
            Match3LevelStarted(false);
            DailyChallenges.StartMatch3Level(false);
            TrySubstractHeart("On game start");
        }

        // Location progress is applied before QuestSystem initialises and before navigation points
        // and saved characters are placed in the scene.
        StorageController.Instance.ApplyLocationProgress();

        QuestSystem.Instance.Initialize();

        LoadNavigationPointsToScene();
        StorageController.Instance.SpawnSavedCharacters();

        GameStarted = true;
        AnalyticsController.Instance.TrackGameLoaded();

        // Journal progress is applied only when storage reports ready. Otherwise this step is
        // skipped for this reset.
        if (StorageController.Instance.isReady)
        {
            StorageController.Instance.ApplyJournalProgress();
        }

        AbsenceTimeInMinutes = (DateTimeUtils.GetCurrentTime() -
                                StorageController.Instance.GetLastSessionTime()) / 60f;

        // Uses the same stored last session time as the absence calculation above, so both reflect
        // the gap before this launch.
        CheckForReturnBonus();

        SimpleMonoSingleton<MessagesManager>.Instance.Init();

        // When the player is not yet logged in, the handler is subscribed, so a later successful
        // login still records EverLoginToFacebook.
        if (FacebookActions.IsFacebookLoggedIn())
        {
            StorageController.Instance.Progress.EverLoginToFacebook = true;
        }
        else
        {
            FacebookActions.OnFbLogin += OnFbLogin;
        }

        FUE.ShowGardenSceneFUE();

        CheckForGameUpdates();
    }

    /// <summary>
    /// SpecialOffers and Ads are created only here, after the first Reset. Code reached during that
    /// Reset sees them as null, which is why Update and the scene handler check them first.
    /// </summary>
    private void Start()
    {
        Reset();

        IapController.CreateInstance(true);

        SpecialOffers = new SpecialOffersController();

        Ads = new AdsController();

        this.Locations.LoadLocationAssets();

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;

        // Runs after Reset has spawned saved characters. With no registered characters it returns
        // at once.
        LoadStartCharactersIdles();
    }

    private void LoadStartCharactersIdles()
    {
        if (_characters.Count == 0)
            return;

        foreach (KeyValuePair<string, BaseCharacter> baseCharacter in _characters)
        {
            baseCharacter.Value.CharacterAI.LoadStartGameActions();
        }
    }

    /// <summary>
    /// Only a successful login sets the flag. A failed attempt leaves it unchanged and the handler
    /// stays subscribed.
    /// </summary>
    private void OnFbLogin(bool succes)
    {
        if (succes)
        {
            StorageController.Instance.Progress.EverLoginToFacebook = true;
        }
    }

    /// <summary>
    /// Calls OnGameReset immediately on adding, so a unit starts from a reset state even when added
    /// in the middle of Reset.
    /// </summary>
    private void AddGameUnit(IGameUnit gameUnit)
    {
        _units.Add(gameUnit);
        gameUnit.OnGameReset();
    }

    /// <summary>
    /// arg0 is the scene being left and arg1 the newly active one. Game units hear about every
    /// change first. The garden-only steps follow, then ads, and finally the reminders that need
    /// both scenes.
    /// </summary>
    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        foreach (IGameUnit unit in _units)
        {
            unit.OnLevelChanged(arg1.name);
        }

        // The previous scene's animation objects are gone, so the list is cleared before
        // characters are respawned and re-register their objects. This runs only when storage is
        // ready, and it clears WaitForReapply afterwards.
        if (arg1 == SceneManager.GetSceneByName("GardenScene") && StorageController.Instance.isReady)
        {
            ClearAnimationObjList();
            LoadNavigationPointsToScene();
            StorageController.Instance.SpawnSavedCharacters();
            StorageController.Instance.WaitForReapply = false;
        }


        if (arg1 == SceneManager.GetSceneByName("GardenScene"))
        {
            foreach (Action action in _actionsOnGardenLoad)
            {
                action();
            }
            _actionsOnGardenLoad.Clear();
        }

        // Location assets are reloaded on each garden entry. The camera then moves to the main
        // character, if one was ever created and a CameraController exists in the scene.
        if (arg1 == SceneManager.GetSceneByName("GardenScene") && Locations != null)
        {
            Locations.LoadLocationAssets();

            if (_mainCharacter != null)
            {
                CameraController cameraCtrl = FindObjectOfType<CameraController>();
                if (cameraCtrl != null)
                {
                    cameraCtrl.MoveCameraByTargetPosition(_mainCharacter.transform.position, cameraCtrl.defaultLerpValue,
                        CameraController.CommandPriority.Default);
                }
            }
        }

        // MessagesManager is re-initialised and the booster selection is dropped so a new level
        // starts with none. A pending OnGardenLoaded hook runs in place of the save done here
        // otherwise.
        if (arg1 == SceneManager.GetSceneByName("GardenScene"))
        {
            SimpleMonoSingleton<MessagesManager>.Instance.Init();
            ClearSelectedBoosters();
            if (OnGardenLoaded != null)
            {
                OnGardenLoaded();
                OnGardenLoaded = null;
            }
            else
            {
                StorageController.Instance.SaveAll();
            }
        }

        if (arg1 == SceneManager.GetSceneByName("GardenScene") && FUE != null)
        {
            FUE.ShowGardenSceneFUE();
        }

        if (arg1 == SceneManager.GetSceneByName("GardenScene") && SpecialOffers != null)
        {
            SpecialOffers.UpdateSpecialOfferNotificationOnDefaultLocation();
        }

        if (arg1 == SceneManager.GetSceneByName("GardenScene") && DailyChallenges != null)
        {
            DailyChallenges.LoadDailyChallengesFromServer();
        }

        if (Ads != null)
        {
            Ads.OnLevelChanged(arg1.name);
        }

        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("is after winning: " + StorageController.Instance.Progress.WinningStreak);
        }
        // Reminders are checked only when returning from Match3Scene to GardenScene with a
        // positive winning streak. For example, after a win the streak is at least 1, so coming
        // back from the level triggers them.
        if (StorageController.Instance.Progress.WinningStreak > 0 && arg0 == SceneManager.GetSceneByName("Match3Scene") &&
            arg1 == SceneManager.GetSceneByName("GardenScene"))
        {
            CheckForLevelCompletedReminders();
        }
    }

    /// <summary>
    /// Stored in progress rather than in a field, so an app exit during a level is detected by
    /// Reset on the next launch.
    /// </summary>
    public void Match3LevelStarted(bool started)
    {
        StorageController.Instance.Progress.Match3LevelStarted = started;
    }

    public bool IsMatch3LevelWasStarted()
    {
        return StorageController.Instance.Progress.Match3LevelStarted;
    }

    /// <summary>
    /// Unlike LoseMatch3Level, quitting clears the started flag without taking a heart. It then
    /// saves and returns to the garden.
    /// </summary>
    public void QuitMatch3Level()
    {
        DailyChallenges.StartMatch3Level(false);
        Match3LevelStarted(false);
        StorageController.Instance.SaveAll(true);
        SceneLoader.Instance.LoadGarden();
    }

    /// <summary>
    /// Any exception from the reminder checks is logged and swallowed, so a failure here does not
    /// break the rest of the scene-change handler.
    /// </summary>
    public void CheckForLevelCompletedReminders()
    {
        try
        {
            FacebookActions.CheckForInviteFriendsByLevelCompleted();
            FacebookActions.TryOpenFacebookReminder();
            GameReminders.CheckForRateUs();
            GameReminders.CheckForFollowUs();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Runs each frame. Progress-driven updates come first, then offers and challenges, then the
    /// garden popup queue, each skipping itself when its dependency is missing.
    /// </summary>
    private void Update()
    {
        UpdateGame();
        UpdateTimedOffers();
        UpdateTimedChallenges();
        UpdateGameEventsQueue();
    }

    /// <summary>
    /// Compares whole version numbers. A configured actualAndroidVersion above the stored
    /// CurrentAndroidVersion enqueues a high-priority popup, which is shown only while GardenScene
    /// is active.
    /// </summary>
    private void CheckForGameUpdates()
    {
        GameSettings settings = ResourceManager.GetGameSettings();

        ProgressData progress = GetProgress();
        Debug.Log("CurrentAndroidVersion" + progress.CurrentAndroidVersion);
        Debug.Log("actualAndroidVersion" + settings.actualAndroidVersion);
        if (settings.actualAndroidVersion > progress.CurrentAndroidVersion)
        {
            this.GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UIGameUpdatedPopUp>("GameUpdated", x =>
            {
                 x.OpenWindow();
            },
            GameEventsPriority.High));
        }
    }

    /// <summary>
    /// Returns the live dictionary, so callers' changes go straight into controller state without a
    /// save.
    /// </summary>
    public Dictionary<string, string> GetUserInputDict()
    {
        return _userInput;
    }

    /// <summary>
    /// A missing key yields string.Empty rather than null.
    /// </summary>
    public string GetUserInput(string key)
    {
        if (_userInput.ContainsKey(key))
        {
            return _userInput[key];
        }

        return string.Empty;
    }

    /// <summary>
    /// An empty key is ignored. Overwriting an existing key does not save; only a newly added key
    /// triggers SaveAll.
    /// </summary>
    public void SetUserInput(string key, string value)
    {
        if (key == string.Empty)
        {
            return;
        }

        if (_userInput.ContainsKey(key))
        {
            _userInput[key] = value;
        }
        else
        {
            _userInput.Add(key, value);
            StorageController.Instance.SaveAll();
        }
    }

    public void ResetAbsenceTime()
    {
        AbsenceTimeInMinutes = 0;
    }

    /// <summary>
    /// Reads all stored data, raises ProgressLoaded, refreshes analytics user info when analytics
    /// exists, and tells the session tracker a save was read.
    /// </summary>
    public void GetUserProgress()
    {
        StorageController.Instance.ReadAll();
        InvokeProgressLoaded(new GameEventArgs());

        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.UpdateUserInfo();
        }

        GameServer.Instance.SessionTracker.OnReadSave();
    }

    /// <summary>
    /// The level is incremented before AddBoostersReward, so the unlock check uses the new level;
    /// finishing level 4 checks level 5. LastMoneyChange and LastKeysChange are set before the coin
    /// and star events fire, so window handlers can read them.
    /// </summary>
    public void CompleteMatch3Level(int starsReward, int coinsReward)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.LogWarning("Complete Match3 Level");
        }
        AddMatch3Level();
        AddBoostersReward();

        UIGameWindow.LastMoneyChange = coinsReward;
        UIGameWindow.LastKeysChange = starsReward;

        AddStars(starsReward);
        AddCoins(coinsReward);

        // A win extends the winning streak and ends any losing streak, mirroring
        // TrySubstractHeart.
        StorageController.Instance.Progress.WinningStreak++;
        StorageController.Instance.Progress.LosingStreak = 0;

        FUE.TryScheduleNewFUE();
    }

    /// <summary>
    /// Clears the started flag before taking the heart. The type string is passed through only for
    /// the debug log.
    /// </summary>
    public void LoseMatch3Level(string type="")
    {
        DailyChallenges.StartMatch3Level(false);
        Match3LevelStarted(false);
        TrySubstractHeart(type);
    }

    public void AddActionOnGardenLoad(Action action)
    {
        _actionsOnGardenLoad.Add(action);
    }

    /// <summary>
    /// Does nothing before progress exists. Pausing saves and schedules local notifications.
    /// Resuming first checks for a return bonus and then cancels pending notifications.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (StorageController.Instance.Progress == null)
        {
            return;
        }

        if (pauseStatus)
        {
            StorageController.Instance.SaveAll(true);
            Notifications.ScheduleAllLocalNotifications();
        }
        else
        {
            CheckForReturnBonus();
            Notifications.CancelAllLocalNotifications();
        }
    }

    public void OnApplicationQuit()
    {
        StorageController.Instance.SaveAll(true);
        Notifications.ScheduleAllLocalNotifications();
    }

    public bool IsProgressLoaded()
    {
        return StorageController.Instance.isReady;
    }

    /// <summary>
    /// The reward is paid once per progress. The flag is set before the coins are added, so a
    /// repeated call cannot pay twice.
    /// </summary>
    public void AddFbRewardCoins(int amount)
    {
        if (!StorageController.Instance.Progress.FbRewardReceived)
        {
            StorageController.Instance.Progress.FbRewardReceived = true;
            AddRewardCoins(amount);
        }
    }

    /// <summary>
    /// Calls AddCoins with earned left false, so TrackEarnCoins is not sent for these coins.
    /// </summary>
    public void AddRewardCoins(int amount)
    {
        AddCoins(amount);
    }

    /// <summary>
    /// Succeeds only when the balance covers the amount. With 100 coins, spending 120 returns false
    /// and changes nothing, while spending 80 leaves 20 and adds 80 to CoinsSpendCurrentDay.
    /// </summary>
    public bool TrySpendCoins(int amount)
    {
        if (GetCoins() < amount)
        {
            return false;
        }

        AddCoins(-amount);
        StorageController.Instance.Progress.CoinsSpendCurrentDay += amount;
        return true;
    }

    public int GetHearts()
    {
        return StorageController.Instance.Progress.Hearts;
    }

    public int GetStars()
    {
        return StorageController.Instance.Progress.Stars;
    }

    public int GetCoins()
    {
        return StorageController.Instance.Progress.Coins;
    }

    public int GetMatch3Level()
    {
        return StorageController.Instance.Progress.Match3Level;
    }

    /// <summary>
    /// Only when at least one heart remains: it takes one, zeroes the winning streak and adds one
    /// to the losing streak. With zero hearts nothing changes and it returns false.
    /// </summary>
    public bool TrySubstractHeart(string type="")
    {
        if (StorageController.Instance.Progress.Hearts > 0)
        {
            RemoveOneHeart(type);
            StorageController.Instance.Progress.WinningStreak = 0;
            StorageController.Instance.Progress.LosingStreak += 1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Negative input throws, and a shortfall returns false with no change. On success the stars
    /// are deducted with ignoreSave set, so no save happens here.
    /// </summary>
    public bool TrySubstractStars(int starsToSubstract)
    {
        if (starsToSubstract < 0)
        {
            throw new Exception("stars to substract must be greater or equal than zero");
        }

        if (GetStars() < starsToSubstract)
        {
            return false;
        }

        AddStars(-starsToSubstract, true);
        return true;
    }

    public int GetWinningStreakValue()
    {
        return StorageController.Instance.Progress.WinningStreak;
    }

    public int GetLosingStreakValue()
    {
        return StorageController.Instance.Progress.LosingStreak;
    }

    /// <summary>
    /// Uses &gt;=, so a heart count above maxHearts also counts as reached.
    /// </summary>
    public bool IsHeartsLimitReached()
    {
        return StorageController.Instance.Progress.Hearts >= ResourceManager.GetGameSettings().maxHearts;
    }

    /// <summary>
    /// Seconds until the next heart, computed from stored time. It becomes negative once that time
    /// has passed and UpdateHearts has not yet caught up.
    /// </summary>
    public int GetHeartRecoveryTimeLeft()
    {
        return StorageController.Instance.Progress.NextHeartRecoveryTime - DateTimeUtils.GetCurrentTime();
    }

    public void OnChapterSwitch()
    {
        Locations.LoadLocationAssets();
    }

    /// <summary>
    /// Appends to the stored list without a duplicate check, so the same id can be added twice.
    /// </summary>
    public void AddMail(string id)
    {
        StorageController.Instance.Progress.Mails.Add(id);
        InvokeMailAdded(new MailEventArgs { MailId = id });
    }

    /// <summary>
    /// A normal claim needs the mail id in the stored list, otherwise nothing happens. instantMail
    /// skips that check for mails that were never stored, such as return bonuses. The id is removed
    /// and MailRemoved is raised before the rewards are granted.
    /// </summary>
    public void ClaimMail(Mail mail, bool instantMail = false)
    {
        if (!instantMail && !StorageController.Instance.Progress.Mails.Contains(mail.Id))
        {
            return;
        }
        StorageController.Instance.Progress.Mails.Remove(mail.Id);
        InvokeMailRemoved(new MailEventArgs { MailId = mail.Id });

        mail.ReceiveAllRewards();
    }

    public List<string> GetMailIds()
    {
        return StorageController.Instance.Progress.Mails;
    }

    /// <summary>
    /// Total price is the unit price times the amount; a price of 50 with an amount of 3 spends
    /// 150. Boosters are added and the purchase tracked only if TrySpendCoins succeeded.
    /// </summary>
    public bool TryBuyBoosters(BoosterType boosterType, int amount, bool fromMatch3=false)
    {
        int price = ResourceManager.GetGameSettings().GetBoosterPrice(boosterType);

        int totalPrice = price * amount;

        bool succes = TrySpendCoins(totalPrice);

        if (succes)
        {
            AddBooster(boosterType, amount);
            if (AnalyticsController.HasInstance)
            {
                AnalyticsController.Instance.TrackBuyPowerUp(boosterType, totalPrice, amount, fromMatch3);
            }
        }

        return succes;
    }

    /// <summary>
    /// Creates a zero entry for an unseen type, so the += below works on the first grant.
    /// </summary>
    public void AddBooster(BoosterType type, int amount)
    {
        if (!StorageController.Instance.Progress.Boosters.ContainsKey(type))
        {
            StorageController.Instance.Progress.Boosters.Add(type, 0);
        }

        StorageController.Instance.Progress.Boosters[type] += amount;
    }

    /// <summary>
    /// Takes one booster only when the count is positive, then saves immediately. It returns false
    /// when none remain.
    /// </summary>
    public bool UseBooster(BoosterType type)
    {
        bool uzed = false;
        if (GetBoosterCount(type) > 0)
        {
            StorageController.Instance.Progress.Boosters[type] -= 1;
            StorageController.Instance.SaveAll(true);
            uzed = true;
        }

        return uzed;
    }

    public int GetBoosterCount(BoosterType type)
    {
        return StorageController.Instance.Progress.Boosters.ContainsKey(type)
            ? StorageController.Instance.Progress.Boosters[type]
            : 0;
    }

    public void ClearSelectedBoosters()
    {
        _selectedBoosters.Clear();
    }

    /// <summary>
    /// Ignores a type that is already selected, keeping the list free of duplicates.
    /// </summary>
    public void SelectBooster(BoosterType type)
    {
        if (!_selectedBoosters.Contains(type))
        {
            _selectedBoosters.Add(type);
        }
    }

    public void DeselectBooster(BoosterType type)
    {
        _selectedBoosters.Remove(type);
    }

    public bool IsBoosterSelected(BoosterType type)
    {
        return _selectedBoosters.Contains(type);
    }

    /// <summary>
    /// MegaBomb and DepthBomb stay locked while their unlock FUE is still scheduled, even if the
    /// level requirement is met. Every other case depends only on level; with a minimum of 10,
    /// level 9 is locked and level 10 is not.
    /// </summary>
    public bool IsBoosterLocked(BoosterType type)
    {
        switch (type)
        {
            case BoosterType.MegaBomb:
            case BoosterType.DepthBomb:
                if (FUE.IsFUEScheduled(FUE.GetUnlockBoosterFUEKey(type)))
                {
                    return true;
                }
                break;
        }

        return GetMatch3Level() < ResourceManager.GetGameSettings().GetBoosterMinMatch3Level(type);
    }

    public bool IsAnyBoosterExists()
    {
        return StorageController.Instance.Progress.Boosters.Any(x => x.Value > 0);
    }

    public void ClearAnimationObjList()
    {
        _animationObjects.Clear();
    }

    /// <summary>
    /// A duplicate is removed and re-added at the end with an error logged, so the list holds each
    /// object once.
    /// </summary>
    public void AddAnimationObject(AnimationObject animationObject)
    {
        if (_animationObjects.Contains(animationObject))
        {
            _animationObjects.Remove(animationObject);
            Debug.LogErrorFormat("This object already present in dictionary _animationObjects. ObjectName: {0}",
                animationObject.ObjectName);
        }

        _animationObjects.Add(animationObject);
    }

    private void RemoveAnimationObject(AnimationObject animationObject)
    {
        if (_animationObjects.Contains(animationObject))
        {
            _animationObjects.Remove(animationObject);
        }
    }

    /// <summary>
    /// Returns null for a null or empty name, and an empty list when no registered object matches.
    /// </summary>
    public List<AnimationObject> GetAnimationObjectByName(string objName)
    {
        if (string.IsNullOrEmpty(objName))
        {
            return null;
        }

        List<AnimationObject> objs = new List<AnimationObject>();
        foreach (var animationObject in _animationObjects)
        {
            if (animationObject.ObjectName == objName)
            {
                objs.Add(animationObject);
            }
        }

        return objs;
    }

    /// <summary>
    /// An empty character name falls back to a fixed default. The skin is applied to every
    /// registered character whose characterName matches.
    /// </summary>
    public void ChangeCharacterSkin(string characterName, string skinId)
    {
        if (string.IsNullOrEmpty(characterName))
        {
            characterName = "Alice";
        }

        foreach (KeyValuePair<string, BaseCharacter> keyValuePair in _characters)
        {
            if (keyValuePair.Value == null)
                continue;

            if (keyValuePair.Value.characterName == characterName)
            {
                keyValuePair.Value.SetCharacterSkin(skinId);
            }
            AnalyticsController.Instance.TrackChallangeSkinUsed(skinId);
        }
    }

    /// <summary>
    /// A second character with the same name replaces the first entry. The older object is no
    /// longer reachable through the registry.
    /// </summary>
    private void AddCharacter(CharacterSystem.BaseCharacter character)
    {
        if (!_characters.ContainsKey(character.characterName))
        {
            _characters.Add(character.characterName, character);
        }
        else
        {
            _characters[character.characterName] = character;
        }
    }

    /// <summary>
    /// Removes the registry entry and asks storage to drop the character from its cache. It does
    /// nothing for a name that is not registered.
    /// </summary>
    private void RemoveCharacter(CharacterSystem.BaseCharacter character)
    {
        if (_characters.ContainsKey(character.characterName))
        {
            _characters.Remove(character.characterName);
            if (character != null)
            {
                StorageController.Instance.RemoveCharacterFromCache(character);
            }
        }
    }

    public CharacterSystem.BaseCharacter GetCharacterByName(string charName)
    {
        if (string.IsNullOrEmpty(charName))
        {
            return null;
        }

        return _characters.ContainsKey(charName) ? _characters[charName] : null;
    }

    public Dictionary<string, CharacterSystem.BaseCharacter> GetAllCharacters()
    {
        return _characters;
    }

    /// <summary>
    /// Lookup is by prefab name, but AddCharacter registers under characterName, so reuse happens
    /// only when the two are equal. A live registered character is reset, moved, re-enabled and
    /// re-skinned in place. Otherwise a new instance is made from the "location_all" asset bundle.
    /// </summary>
    public void CreateCharacterInScene(string characterPrefabName, Vector3 position, Vector3 rotation,
        bool idleEnabled = true, string skinName = "")
    {
        if (_characters.ContainsKey(characterPrefabName) && _characters[characterPrefabName] != null)
        {
            if (_characters[characterPrefabName].MovementController != null)
            {
                _characters[characterPrefabName].MovementController.ResetMovement();
            }

            _characters[characterPrefabName].SetPosition(new Vector3(position.x, position.y, position.z));
            _characters[characterPrefabName].SetRotation(new Vector3(rotation.x, rotation.y, rotation.z));

            if (_characters[characterPrefabName].CharacterAI != null)
            {
                _characters[characterPrefabName].CharacterAI.Enable(idleEnabled);
                if (_characters[characterPrefabName].CharacterAI.MainCharacter)
                {
                    _mainCharacter = _characters[characterPrefabName];
                }
            }
            _characters[characterPrefabName].SetCharacterSkin(skinName);
        }
        else
        {
            GameObject characterPrefab =
                AssetBundlesLoader.Instance.GetBundleAssetByName<GameObject>("location_all", characterPrefabName, true);
            // A prefab missing from the bundle returns silently without registering anything.
            if (characterPrefab == null)
            {
                return;
            }

            // The instance is named after the prefab. Its rotation is built from Euler angles,
            // while the reuse branch above passes the raw vector to SetRotation.
            GameObject characterInstance = GameObject.Instantiate(characterPrefab);
            characterInstance.name = characterPrefabName;
            characterInstance.transform.position = new Vector3(position.x, position.y, position.z);
            characterInstance.transform.rotation = Quaternion.Euler(rotation);

            CharacterSystem.BaseCharacter character = characterInstance.GetComponent<CharacterSystem.BaseCharacter>();
            if (character)
            {
                if (character.CharacterAI)
                {
                    character.CharacterAI.Enable(idleEnabled);
                    if (character.CharacterAI.MainCharacter)
                    {
                        _mainCharacter = character;
                    }
                }
                character.SetCharacterSkin(skinName);

                AddCharacter(character);
            }
        }
    }

    /// <summary>
    /// Looks the character up by prefab name after creation, so the out value is null if the prefab
    /// lacked a BaseCharacter or its characterName differs. Marking it as an outside character
    /// makes DisableCharacters leave it running.
    /// </summary>
    public void CreateCharacterInScene(string characterPrefabName, Vector3 position, Vector3 rotation,
        out CharacterSystem.BaseCharacter character, bool idleEnabled = true)
    {
        character = null;
        CreateCharacterInScene(characterPrefabName, position, rotation, idleEnabled, string.Empty);
        character = GetCharacterByName(characterPrefabName);
        if (character != null)
        {
            character.CharacterAI.isOutsideCharacter = true;
        }
    }

    /// <summary>
    /// Drops the registry entry before destroying the GameObject, so later lookups do not return
    /// the destroyed character.
    /// </summary>
    public void RemoveCharacterFromScene(string characterName)
    {
        CharacterSystem.BaseCharacter character = GetCharacterByName(characterName);
        if (character != null)
        {
            RemoveCharacter(character);
            Destroy(character.gameObject);
        }
    }

    /// <summary>
    /// Stops the animator, pauses the AI and resets movement for every live character except those
    /// marked isOutsideCharacter.
    /// </summary>
    public void DisableCharacters()
    {
        Dictionary<string, CharacterSystem.BaseCharacter> characters = GetAllCharacters();
        foreach (KeyValuePair<string, CharacterSystem.BaseCharacter> item in characters)
        {
            if (item.Value == null)
            {
                if (ResourceManager.GetGeneralSettings().DebugMode)
                {
                    Debug.LogFormat("Character {0} has in charactersList, but not been in the scene", item);
                }
                continue;
            }

            if(item.Value.CharacterAI.isOutsideCharacter)
                continue;

            item.Value.AnimController.AnimatorActivate(false);
            item.Value.CharacterAI.Pause(true);
            item.Value.MovementController.ResetMovement();
        }
    }

    /// <summary>
    /// Reactivates the animator for all live characters, outside ones included. AI is unpaused only
    /// when ActionManager is not running, so a running action keeps control of the characters.
    /// </summary>
    public void EnableCharacters()
    {
        Dictionary<string, CharacterSystem.BaseCharacter> characters = GetAllCharacters();
        foreach (KeyValuePair<string, CharacterSystem.BaseCharacter> item in characters)
        {
            if (item.Value == null)
            {
                if (ResourceManager.GetGeneralSettings().DebugMode)
                {
                    Debug.LogErrorFormat("Character {0} has in charactersList, but not been in the scene", item);
                }
                continue;
            }

            item.Value.AnimController.AnimatorActivate(true);
            if (!ActionManager.Instance.IsRunning)
            {
                item.Value.CharacterAI.Pause(false);
            }
        }
    }

    /// <summary>
    /// Each call instantiates a fresh copy at the origin. Reset and each ready garden load call it
    /// after the scene is replaced.
    /// </summary>
    public void LoadNavigationPointsToScene()
    {
        GameObject navigationPointsPrefab = ResourceManager.GetNavigationPoints();
        GameObject navigationPoints = GameObject.Instantiate(navigationPointsPrefab);
        navigationPoints.transform.position = Vector3.zero;
    }

    /// <summary>
    /// Returns when all hearts will be full, not when the next heart arrives. With the next heart
    /// due at T, recovery time 1800, maxHearts 5 and 2 hearts, the result is T + 1800 * (5 - 2 - 1)
    /// = T + 3600. The next heart arrives at T and the remaining two follow.
    /// </summary>
    public bool IsWaitingForNextHeart(out int scheduledFillingTime)
    {
        if (!StorageController.Instance.Progress.WaitingForNextHeart)
        {
            scheduledFillingTime = 0;
            return false;
        }
        scheduledFillingTime = StorageController.Instance.Progress.NextHeartRecoveryTime;
        scheduledFillingTime += ResourceManager.GetGameSettings().heartRecoveryTime *
                                (ResourceManager.GetGameSettings().maxHearts - StorageController.Instance.Progress.Hearts - 1);
        return true;
    }

    private void UpdateGame()
    {
        if (StorageController.Instance.Progress != null)
        {
            UpdateHearts();
            UpdateSecondsInGame();
            UpdateRetention();
            UpdateSignInCount();
        }
    }

    private void UpdateTimedOffers()
    {
        if (SpecialOffers != null)
        {
            SpecialOffers.UpdateTimedOffers();
        }
    }

    private void UpdateTimedChallenges()
    {
        if (DailyChallenges != null)
        {
            DailyChallenges.UpdateTimedChallenges();
        }
    }

    /// <summary>
    /// The garden queue advances only while GardenScene is active, so queued popups wait through
    /// other scenes.
    /// </summary>
    private void UpdateGameEventsQueue()
    {
        if ("GardenScene".Equals(SceneManager.GetActiveScene().name))
        {
            GardenSceneGameEventsQueue.Update();
        }
    }

    /// <summary>
    /// First clamps a recovery time lying further ahead than maxHeartRecoveryTime, when that limit
    /// is positive. A due heart is added; below the cap, the deadline advances by heartRecoveryTime
    /// and the method recurses to catch up missed hearts. With recovery 1800 and a deadline 4000 s
    /// past, deadlines become -2200, -400 and +1400 relative to now, granting 3 hearts.
    /// </summary>
    private void UpdateHearts()
    {
        if (StorageController.Instance.Progress.WaitingForNextHeart)
        {
            int maxHeartRecoveryTime = ResourceManager.GetGameSettings().maxHeartRecoveryTime;
            if (maxHeartRecoveryTime > 0 && StorageController.Instance.Progress.NextHeartRecoveryTime > DateTimeUtils.GetCurrentTime() + maxHeartRecoveryTime)
            {
                StorageController.Instance.Progress.NextHeartRecoveryTime = DateTimeUtils.GetCurrentTime() + maxHeartRecoveryTime;
            }

            if (StorageController.Instance.Progress.NextHeartRecoveryTime < DateTimeUtils.GetCurrentTime())
            {
                AddHearts(1);
                if (!IsHeartsLimitReached())
                {
                    StorageController.Instance.Progress.NextHeartRecoveryTime += ResourceManager.GetGameSettings().heartRecoveryTime;
                    UpdateHearts();
                }
            }

            if (IsHeartsLimitReached())
            {
                StorageController.Instance.Progress.WaitingForNextHeart = false;
            }
        }
        else if (!IsHeartsLimitReached())
        {
            StorageController.Instance.Progress.WaitingForNextHeart = true;
            StorageController.Instance.Progress.NextHeartRecoveryTime = DateTimeUtils.GetCurrentTime() + ResourceManager.GetGameSettings().heartRecoveryTime;
        }
    }

    /// <summary>
    /// Play time accumulates from frame deltas. Each milestone fires on the single frame that
    /// crosses it, for example from 299.98 to 300.01 seconds for the 300-second mark.
    /// </summary>
    private void UpdateSecondsInGame()
    {
        float prevPlayTime = StorageController.Instance.Progress.PlayDuration;
        float currPlayTime = prevPlayTime + Time.deltaTime;
        StorageController.Instance.Progress.PlayDuration = currPlayTime;
        if (CheckMilestonePlayTime(prevPlayTime, currPlayTime, 300) && AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.TrackMilestoneSeconds(300);
        }
        if (CheckMilestonePlayTime(prevPlayTime, currPlayTime, 600) && AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.TrackMilestoneSeconds(600);
        }
    }

    /// <summary>
    /// Retention counts whole days since CreateTime. With Retention 0 and 90000 seconds elapsed,
    /// 90000 exceeds 86400, so Retention becomes 90000 / 86400 = 1. The next update waits until
    /// more than 172800 seconds have passed.
    /// </summary>
    private void UpdateRetention()
    {
        var time = DateTimeUtils.GetCurrentTime() - StorageController.Instance.Progress.CreateTime;
        if (time > (StorageController.Instance.Progress.Retention + 1) * 86400)
        {
            StorageController.Instance.Progress.Retention = time / 86400;
            if (AnalyticsController.HasInstance)
            {
                AnalyticsController.Instance.TrackRetention(StorageController.Instance.Progress.Retention);
            }
        }
    }

    /// <summary>
    /// LastUpdateTime is rewritten every frame, so continuous play never counts as a new sign-in.
    /// Only a gap of more than 900 seconds does, such as a pause or a restart. On the very first
    /// run LastUpdateTime is 0, which counts a sign-in but skips the day comparison.
    /// </summary>
    private void UpdateSignInCount()
    {
        int updateTime = DateTimeUtils.GetCurrentTime();
        int lastUpdateTime = StorageController.Instance.Progress.LastUpdateTime;
        if (updateTime > lastUpdateTime + 900)
        {
            StorageController.Instance.Progress.AddSignInCount();
        }
        if (lastUpdateTime > 0)
        {
            var updateDate = DateTimeUtils.UnixTimeToDateTime(updateTime).Date;
            var lastUpdateDate = DateTimeUtils.UnixTimeToDateTime(lastUpdateTime).Date;
            // A calendar-day change between frames sends the previous day's analytics events and
            // resets the per-day counters in progress.
            if (updateDate > lastUpdateDate)
            {
                if (AnalyticsController.HasInstance)
                {
                    AnalyticsController.Instance.SendPrevDayEvents(lastUpdateDate);
                }
                StorageController.Instance.Progress.ResetCurrentDayValues();
            }
        }
        StorageController.Instance.Progress.LastUpdateTime = updateTime;
    }

    /// <summary>
    /// True only when the milestone lies in the half-open step from prev to current. A frame that
    /// starts exactly on the milestone does not fire it again.
    /// </summary>
    private bool CheckMilestonePlayTime(float prevPlayTime, float currentPlayTime, int milestoneSeconds)
    {
        return prevPlayTime < milestoneSeconds && currentPlayTime >= milestoneSeconds;
    }

    /// <summary>
    /// No save happens here. Dropping below the cap lets the next UpdateHearts start a recovery
    /// countdown.
    /// </summary>
    public void RemoveOneHeart(string type="")
    {
        if (StorageController.Instance.Progress.Hearts > 0)
        {
            ValueChangedArgs<int> eventArgs = new ValueChangedArgs<int>();
            eventArgs.Old = StorageController.Instance.Progress.Hearts;

            StorageController.Instance.Progress.Hearts--;

            eventArgs.New = StorageController.Instance.Progress.Hearts;

            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.LogWarningFormat("Heart substracted (prev: {0}, current: {1}, type: {2})", eventArgs.Old,
                    eventArgs.New, type);
            }
            
            InvokeHeartsChanged(eventArgs);
            if (OnLoseLife != null)
            {
                OnLoseLife.Invoke();
            }
        }
    }

    /// <summary>
    /// Tops up to the cap; with maxHearts 5 and 2 hearts it adds 3. At or above the cap it does
    /// nothing.
    /// </summary>
    public void RefillHearts()
    {
        int playerHearth = StorageController.Instance.Progress.Hearts;
        if (playerHearth < ResourceManager.GetGameSettings().maxHearts)
        {
            int amount = ResourceManager.GetGameSettings().maxHearts - playerHearth;
            AddHearts(amount);
        }
    }

    public void AddHearts(int addValue)
    {
        // Capped at settings.maxHearts, the limit IsHeartsLimitReached and RefillHearts use.
        // Negative input passes the cap check but is dropped by the check below.
        if (StorageController.Instance.Progress.Hearts + addValue > ResourceManager.GetGameSettings().maxHearts)
            addValue = ResourceManager.GetGameSettings().maxHearts - StorageController.Instance.Progress.Hearts;

        if (addValue < 1)
            return;

        ValueChangedArgs<int> eventArgs = new ValueChangedArgs<int>();
        eventArgs.Old = StorageController.Instance.Progress.Hearts;

        StorageController.Instance.Progress.Hearts += addValue;
        StorageController.Instance.SaveAll();

        eventArgs.New = StorageController.Instance.Progress.Hearts;
        InvokeHeartsChanged(eventArgs);
        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.UpdateUserInfo();
        }

        if (Ads != null)
        {
            Ads.UpdateAds();
        }
    }

    /// <summary>
    /// Used for both gains and, with a negative value, spending. It saves before raising
    /// CoinsChanged, and sends TrackEarnCoins only when earned is true.
    /// </summary>
    private void AddCoins(int addValue, bool earned = false)
    {
        ValueChangedArgs<int> eventArgs = new ValueChangedArgs<int>();
        eventArgs.Old = StorageController.Instance.Progress.Coins;

        StorageController.Instance.Progress.Coins += addValue;
        StorageController.Instance.SaveAll();

        eventArgs.New = StorageController.Instance.Progress.Coins;
        InvokeCoinsChanged(eventArgs);

        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.UpdateUserInfo();
            if (earned)
            {
                AnalyticsController.Instance.TrackEarnCoins(addValue);
            }
        }
    }

    /// <summary>
    /// ignoreSave lets TrySubstractStars skip the save. CompleteMatch3Level saves through the
    /// default path.
    /// </summary>
    private void AddStars(int addValue, bool ignoreSave = false)
    {
        ValueChangedArgs<int> eventArgs = new ValueChangedArgs<int>();
        eventArgs.Old = StorageController.Instance.Progress.Stars;

        StorageController.Instance.Progress.Stars += addValue;
        if (!ignoreSave)
        {
            StorageController.Instance.SaveAll();
        }

        eventArgs.New = StorageController.Instance.Progress.Stars;
        InvokeStarsChanged(eventArgs);
    }

    private void AddMatch3Level()
    {
        ValueChangedArgs<int> eventArgs = new ValueChangedArgs<int>();
        eventArgs.Old = StorageController.Instance.Progress.Match3Level;

        StorageController.Instance.Progress.Match3Level++;
        StorageController.Instance.SaveAll();

        eventArgs.New = StorageController.Instance.Progress.Match3Level;
        InvokeMathc3LevelChanged(eventArgs);
    }

    /// <summary>
    /// Checks the current, already incremented level. A newly unlocked booster is granted in the
    /// configured amount and its unlock FUE is scheduled, which keeps MegaBomb and DepthBomb locked
    /// until that FUE runs.
    /// </summary>
    private void AddBoostersReward()
    {
        BoosterType boosterType;
        if (ResourceManager.GetGameSettings().IsNewBoosterUnlocked(GetMatch3Level(), out boosterType))
        {
            AddBooster(boosterType, ResourceManager.GetGameSettings().boosterRewardAmount);
            FUE.ScheduleFUE(FUE.GetUnlockBoosterFUEKey(boosterType));
        }
    }

    /// <summary>
    /// Converts the gap in seconds to days. For example, 259200 seconds is 3.0 days, and since the
    /// test is strictly greater, a threshold of 3 does not match. The first rewardDays entry
    /// exceeded wins, so the list order decides which bonus is given.
    /// </summary>
    private void CheckForReturnBonus()
    {
        int elapsedTimeFormLastSession = DateTimeUtils.GetCurrentTime() - StorageController.Instance.GetLastSessionTime();
        double daysElapsedFromLastSession = new TimeSpan(0, 0, elapsedTimeFormLastSession).TotalDays;
        foreach (int rewardDay in ResourceManager.GetGameSettings().rewardDays)
        {
            if (daysElapsedFromLastSession > rewardDay)
            {
                AddReturnBonus(rewardDay);
                break;
            }
        }
    }

    /// <summary>
    /// Looks up the mail id built from the day count. If the popup window is not yet present, it is
    /// loaded from Resources and attached to the GameUI window, and nothing is shown when GameUI is
    /// missing. The claim uses instantMail because this mail was never added to the stored list.
    /// </summary>
    private void AddReturnBonus(int rewardDay)
    {
        Mail returnBonusMail = MailSystem.GetMailById(string.Format("MissingFor{0}Days", rewardDay));
        if (returnBonusMail == null)
        {
            return;
        }

        if (!UIMainController.Instance.HasWindow(returnBonusMail.PrefabName))
        {
            GameObject mailWindowPrefab = Resources.Load<GameObject>("MailWindows/" + returnBonusMail.PrefabName);
            UIGameWindow uiGameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            if (uiGameWindow == null)
            {
                return;
            }
            uiGameWindow.AddChildPopup(mailWindowPrefab.GetComponent<UIBaseWindow>());
        }
        GardenSceneGameEventsQueue.Enqueue(new ShowPopupGameEvent<UIBaseMailPopup>(returnBonusMail.PrefabName, w =>
        {
            w.OpenMailPopup(returnBonusMail, x =>
            {
                ClaimMail(returnBonusMail, true);
            });
        }, GameEventsPriority.Highest));
    }

    private void InitSchedulableFUEs()
    {
        GameSettings settings = ResourceManager.GetGameSettings();
    }

    /// <summary>
    /// Each Invoke helper checks for subscribers first, so raising an event with no handlers does
    /// nothing.
    /// </summary>
    private void InvokeProgressLoaded(GameEventArgs args)
    {
        if (ProgressLoaded != null)
        {
            ProgressLoaded(args);
        }
    }

    private void InvokeHeartsChanged(ValueChangedArgs<int> args)
    {
        if (HeartsChanged != null)
        {
            HeartsChanged(args);
        }
    }

    private void InvokeCoinsChanged(ValueChangedArgs<int> args)
    {
        if (CoinsChanged != null)
        {
            CoinsChanged(args);
        }
    }

    private void InvokeStarsChanged(ValueChangedArgs<int> args)
    {
        if (StarsChanged != null)
        {
            StarsChanged(args);
        }
    }

    private void InvokeMathc3LevelChanged(ValueChangedArgs<int> args)
    {
        if (Mathc3LevelChanged != null)
        {
            Mathc3LevelChanged(args);
        }
    }

    private void InvokeMailAdded(MailEventArgs args)
    {
        if (MailAdded != null)
        {
            MailAdded(args);
        }
    }

    private void InvokeMailRemoved(MailEventArgs args)
    {
        if (MailRemoved != null)
        {
            MailRemoved(args);
        }
    }

    public ProgressData GetProgress()
    {
        return StorageController.Instance.Progress;
    }

    /// <summary>
    /// Replaces the whole progress object that every getter and mutator in this class reads through
    /// StorageController.Instance.Progress.
    /// </summary>
    public void SetProgress(ProgressData data)
    {
        StorageController.Instance.Progress = data;
    }
}
