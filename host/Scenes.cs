// The three scenes of the game as the host makes them for the engine stand-in (UnityEngine.Engine.SceneBuilders):
// each builder creates the root objects the scene file would hold, with the game's own components on them, their
// serialized values and the references the game's code uses. Windows are blank objects carrying the game's window
// component, named as UIMainController looks them up; buttons carry a Button whose onClick calls what the scene wires
// to it, so the host or a test presses them as a player would. What these objects do is the game's own code.
using System.Collections.Generic;
using Match3Engine;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using Assets.Scripts.Server;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.SceneParts;

namespace Host
{
    public static class Scenes
    {
        public const string GameStart = "GameStart";
        public const string GardenScene = "GardenScene";
        public const string Match3Scene = "Match3Scene";

        /// <summary>Registers the builders in build order (GameStart 0, GardenScene 1, Match3Scene 2).</summary>
        public static void Register()
        {
            Engine.SceneBuilders[GameStart] = BuildGameStart;
            Engine.SceneBuilders[GardenScene] = BuildGardenScene;
            Engine.SceneBuilders[Match3Scene] = BuildMatch3Scene;
            Prefabs.Register();

            // An asset's reference to another asset, which Unity's loader resolves: the analytics settings hold the
            // Adjust events settings (the engine stand-in's JSON assets hold no references).
            var analytics = ResourceManager.GetAnalyticsSettings();
            if (analytics != null) Set(analytics, "_adjust", Resources.Load<AdjustAnalyticsSettings>("AdjustAnalyticsSettings"));
        }

        /// <summary>The start screen's window (null when GameStart is not the scene).</summary>
        public static UIStartScreenWindow StartScreen =>
            UIMainController.HasInstance() ? UIMainController.Instance.GetWindow<UIStartScreenWindow>("StartScreen") : null;

        /// <summary>Presses the start screen's Start button (its onClick), as a player would.</summary>
        public static void PressStart() => StartScreen.StartButton.GetComponent<Button>().onClick.Invoke();

        /// <summary>
        /// The garden runs: its scene is active, GameController has started the game, and the loading screens are
        /// closed (location assets loaded).
        /// </summary>
        public static bool GardenIsRunning()
        {
            if (SceneManager.GetActiveScene().name != GardenScene || !GameController.HasInstance || !GameController.Instance.GameStarted)
                return false;
            if (!UIMainController.HasInstance()) return false;
            var loading = UIMainController.Instance.GetWindow("SceneLoadingScreen");
            var bundles = UIMainController.Instance.GetWindow("BundlesLoadingScreen");
            return (loading == null || loading.IsWindowCompletelyClosed()) && (bundles == null || bundles.IsWindowCompletelyClosed());
        }

        // ------------------------------------------------------------------ GameStart

        static void BuildGameStart()
        {
            var scene = new SceneParts();

            Add<SceneLoader>(scene.Root("SceneLoader"));

            // The server plumbing on one object: Server keeps it across scenes (DontDestroyOnLoad), and GameServer
            // finds its GameServerUpdater on the GameServerAPI object. The updater stays disabled until
            // GameServer starts it.
            var server = scene.Root("Server");
            Add<Server>(server);
            Add<GameServerAPI>(server);
            Add<GameServerUpdater>(server, enabled: false);

            Add<AssetBundlesLoader>(scene.Root("AssetBundlesLoader"));
            Add<LogsReporter>(scene.Root("LogsReporter"));

            // AnalyticsController wants AppsFlyerAnalytics on its own object; the object is kept across scenes.
            var analytics = scene.Root("Analytics");
            Add<AnalyticsController>(analytics);
            Add<AppsFlyerAnalytics>(analytics);
            Add<DevToDevSystem>(analytics);
            ServicesParts.GameStart(analytics);

            var ui = UIRoot(scene);
            StartScreenWindow(ui);
            SceneLoadingScreen(ui, open: false);
            BundlesLoadingScreen(ui);
            CommonPopups(ui);
            ResolverWindows(ui);
            UpdatePopups(ui);

            scene.Activate();
        }

        static void StartScreenWindow(GameObject ui)
        {
            var start = Window<UIStartScreenWindow>(ui, "StartScreen", open: true);
            Refs(start, "GameName", "Loading", "CoinsButton", "EnableLogs", "versionTextElement");
            Button(Ref<GameObject>(start, "StartButton"), start.OnStartButtonClick);

            var reset = Add<ResetProgress>(start.gameObject);
            Button(Ref<GameObject>(start, "ResetButton"), reset.ResetPr);
            Button(Ref<GameObject>(start, "CheatButton"), reset.Cheat);
            Add<CheatTool>(start.gameObject);

            var facebook = Ref<GameObject>(start, "FacebookButton");
            Button(facebook, Add<FacebookLoginButton>(facebook).FacebookLogin);

            Button(Ref<GameObject>(start, "_clearKeyChainButton"), start.ClearKeyChain);
            start.SkinObjects = Skins(start, "default");
        }

        // ------------------------------------------------------------------ GardenScene

        static void BuildGardenScene()
        {
            var scene = new SceneParts();

            // One persistent object: GameController keeps it across scenes, and QuestSystem and ActionManager live on it.
            var controller = scene.Root("GameController");
            Add<GameController>(controller);
            Add<QuestSystem>(controller);
            Add<ActionManager>(controller);

            // The location assets' parent, which LocationBundlesController looks up by name.
            scene.Root("Locations");

            var camera = scene.Root("Main Camera");
            camera.tag = "MainCamera";
            Add<Camera>(camera);
            var cameraController = Add<CameraController>(camera);
            cameraController.inputController = Add<KeyboardInputController>(camera);
            cameraController.initialOrthographicSize = cameraController.defaultOrthographicSize = 10f;
            cameraController.minOrthographicSize = cameraController.minOrthographicSizeTouch = 5f;
            cameraController.maxOrthographicSize = cameraController.maxOrthographicSizeTouch = 15f;
            cameraController.movingSpeed = 10f;
            cameraController.defaultLerpValue = 5f;
            cameraController.zoomSpeed = 1f;
            cameraController.epsilon = 0.01f;
            cameraController.cameraVisibleRect = new Rect(-50f, -50f, 100f, 100f);

            AudioManagerObject(scene);
            Building(scene, "fountain", "fountain_broken", "fountain_repairing", "fountain_stone", "fountain_marble");

            var ui = UIRoot(scene);
            var game = GameWindow(ui);
            GardenWindows(game);
            StoryParts.Wire(game);
            GardenLife.Build(scene, game);
            ServicesParts.Garden(game);
            GameFUEWindow(ui);
            SceneLoadingScreen(ui, open: true);
            BundlesLoadingScreen(ui);
            CommonPopups(ui);
            ResolverWindows(ui);

            scene.Activate();
        }

        // A building of buildings.xml: its skins are children named as the skins, one shown at a time; the player taps
        // and presses it through BuildingInteract (its collider comes with it).
        static void Building(SceneParts scene, string name, params string[] skins)
        {
            var go = scene.Root(name);
            var building = Add<BuildingGameObject>(go);
            building.buildingName = name;
            building.buildingSkins = System.Array.ConvertAll(skins, skin => Child(go, skin, false));
            Ref(building, "iconAttachPoint");
            var interact = Add<BuildingInteract>(go);
            interact.targetBuilding = building;
            Ref(interact, "arrowIconAttachPoint");
            interact.maxClickDuration = 0.25f;
            interact.handlePressEvent = true;
            interact.maxPressDuration = 2f;
        }

        static void AudioManagerObject(SceneParts scene)
        {
            var audio = Add<AudioManager>(scene.Root("AudioManager"));
            audio.gameMusic = Ref<AudioSource>(audio, "gameMusic");
            audio.uiAudioSource = Ref<AudioSource>(audio, "uiAudioSource");
            var ambient = Ref<AmbientSoundPlayerController>(audio, "ambientPlayers");
            // Two sources, each with its mixer snapshot (assets of the audio mixer), and the ambient clips of the
            // audioresources bundle by name.
            ambient.player1.source = Add<AudioSource>(Child(ambient.gameObject, "player1"));
            ambient.player1.snaphot = new AudioMixerSnapshot { name = "Ambient1" };
            ambient.player2.source = Add<AudioSource>(Child(ambient.gameObject, "player2"));
            ambient.player2.snaphot = new AudioMixerSnapshot { name = "Ambient2" };
            ambient._ambientSoundNames = new[] { "garden_ambient" };
            ambient.transitionDuration = 1f;
        }

        // The garden HUD: counters, the button groups that slide, the notifications panel, the map icons and the
        // buttons a player presses.
        static UIGameWindow GameWindow(GameObject ui)
        {
            var game = Window<UIGameWindow>(ui, "GameUI", open: true);
            Ref<UIUpdater>(game, "timerUpdater").enabled = false;
            foreach (var part in new[] { "journalButtonAnimation", "magicBoxButtonAnimation", "match3LevelButtonAnimation", "topElementsAnimation" })
                Slide(game, part);

            var panel = Ref<UINotificationsPanel>(game, "notificationsPanel");
            Refs(panel, "advancedLayoutGroup", "saleNotificationContainer", "challengesNotificationElement");
            Parts(Ref<UIHeartsNotificationElement>(panel, "heartsNotificationElement"));
            Template(panel, "notificationTemplate");
            Add<UITweenElementAnimation>(panel.gameObject).goTargets = new[] { panel.gameObject };

            var bubble = Ref<UIDialogueBubble>(game, "dialogueBubble");
            MapElement(bubble);
            MapElement(Ref<UIDialogueBubbleCharacterPoints>(bubble, "bubbleSpots"));
            Parts(bubble);
            Parts(Ref<UIBlackoutScreen>(game, "blackoutScreen"));
            var quest = Ref<UIQuestNotification>(game, "questNotification");
            Parts(quest);
            quest.animDuration = 0.3f;

            var icons = Ref<UIBuildingIconsContainer>(game, "iconsContainer");
            MapElement(Template<UIBuildingIconBuildingState>(icons, "buildingStatePrefab"));
            MapElement(Template<UIBuildingIconWaitingForButtonState>(icons, "waitingForButtonStatePrefab"));
            MapElement(Ref<UIBuildingArrowIcon>(icons, "buildingArrowIcon"));
            Parts(icons);
            var characterIcons = Ref<UICharacterIconsContainer>(game, "characterIconsContainer");
            MapElement(Template<UICharacterIconNeedEatState>(characterIcons, "NeedEatStatePrefab"));
            MapElement(Template<UICharacterIconGetRewardState>(characterIcons, "GetRewardButtonStatePrefab"));
            Parts(characterIcons);
            Parts(game);

            Button(game, "HeartsButton", game.OnHeartsButtonClick);
            Button(game, "CoinsButton", game.OnCoinsButtonClick);
            Button(game, "StarsButton", game.OnStarsButtonClick);
            Button(game, "SettingsButton", game.OnSettingsButtonClick);
            Button(game, "PlayButton", game.OnStartMatch3ButtonClick);
            Button(game, "JournalButton", game.OpenJournal);
            Button(game.MagicBoxButton, game.OpenMagicBox);
            return game;
        }

        // A HUD element that follows a point of the map: its own rect, inside the HUD's.
        static void MapElement(UIMapAttachedElement element)
        {
            Set(element, "elementRectTransform", element.transform);
            Set(element, "parentRectTransform", element.transform.parent);
            Set(element, "bordersRectTransform", element.transform.parent);
            Parts(element);
        }

        // A UI element that slides in and out (UITweenMoveAnimation), moving its own rect.
        static UITweenMoveAnimation Slide(Component owner, string field)
        {
            var slide = Ref<UITweenMoveAnimation>(owner, field);
            slide.TargetElement = (RectTransform)slide.transform;
            slide.duration = 0.3f;
            return slide;
        }

        // The garden's popups and panels, children of the HUD window (it switches between them).
        static void GardenWindows(UIGameWindow game)
        {
            var root = game.gameObject;

            var settings = Window<UISettingsWindow>(root, "Settings");
            var language = Template<UILanguageButton>(settings, "_languageButtonElement");
            language.SettingsWindow = settings;
            Parts(settings);

            var journal = Window<UIQuestJournalWindow>(root, "Journal");
            var quests = Container<UIQuestsContainer>(journal, "questsContainer");
            Ref<UIUpdater>(quests.elementTemplate, "timerUpdater").enabled = false;
            Add<Slider>(Ref<UIProgressBar>(journal, "dailyQuestProgress").gameObject);
            Container<UIStoryPhotosContainer>(journal, "storyPhotosContainer");
            Container<UIJournalFriendsContainer>(journal, "journalFriendsContainer");
            var historical = Container<UIHistoricalPhotosContainer>(journal, "historicalPhotosContainer");
            Container<UIPhotoFragmentsContainer>(historical.elementTemplate, "fragmentsContainer");
            Parts(journal);

            var magicBox = Window<UIMagicBoxWindow>(root, "MagicBox");
            Container<UIWardrobeContainer>(magicBox, "wardrobeContainer", typeof(UICharacterSkin));
            var pets = Container<UIPetsContainer>(magicBox, "petsContainer", typeof(UIPetAnimal));
            Template(pets, "PogressElement");
            Parts(pets);
            Container<UIShopContainer>(magicBox, "shopContainer", typeof(UILockedObject));
            Parts(magicBox);

            var customize = Window<UICustomizeBuildingWindow>(root, "CustomizeBuilding");
            Template<UICustomizeBuildingElement>(customize, "customizeBuildingTemplate");
            Ref<UIAdvancedLayoutGroup>(customize, "advancedLayoutGroup");
            Parts(Ref<UICustomizeBuildingHint>(customize, "hintElement"));
            Parts(customize);
            Button(customize, "AcceptButton", customize.OnAcceptButtonClick);
            Button(customize, "DeclineButton", customize.OnDeclineButtonClick);

            var dialogue = Window<UICharacterDialogueWindow>(root, "CharacterDialogue");
            Slide(dialogue, "cutSceneAnaimtion");
            Slide(dialogue, "dialogueAnimation");
            Parts(dialogue);
            Button(dialogue.goAcceptButton, dialogue.OnAcceptedButtonClick);
            Button(dialogue.goSkipButton, dialogue.OnSkipButtonClick);

            TasksForLevelWindow(root);
            Host.Match3Scene.BuyBoosterWindow(root);

            Window<UINotEnoughKeysWindow>(root, "NotEnoughKeys");
            var speedUp = Window<UISpeedUpPopup>(root, "SpeedUpPopup");
            Ref<UIUpdater>(speedUp, "timerUpdater").enabled = false;
            Parts(speedUp);
            Button(speedUp, "AcceptButton", speedUp.OnAcceptButtonClick);

            MoreLivesPopup(root);
            Parts(Window<UILivesPopup>(root, "LivesPopup"));
            Window<UILivesFullPopup>(root, "LivesFullPopup");
            foreach (var (name, kind) in new[] { ("SendLivesPopup", typeof(UISendLivesPopup)), ("AskLivesPopup", typeof(UIAskLivesPopup)), ("InviteFriends", typeof(UIInviteFriendsPopUp)) })
            {
                var friends = (UIPopupWindow)Add(Child(root, name, false), kind);
                friends.nameId = name;
                Container<UIFriendsContainer>(friends, "FriendsContainer");
                Parts(friends);
            }
            Window<UIInvitePopup>(root, "InvitePopup");
            var inbox = Window<UILivesInboxPopup>(root, "LivesInboxPopup");
            Container<UILivesInboxContainer>(inbox, "RequestsContainer");
            Parts(inbox);

            BankPopup(root);
            Window<UIBaseWindow>(root, "ThankForPurchase");

            var challenges = Window<UIDailyChallengesPopup>(root, "DailyChallengesPopup");
            var challengeList = Container<UIChallengesInboxContainer>(challenges, "ChallengesContainer");
            Ref<UIUpdater>(challengeList.elementTemplate, "_timerUpdater").enabled = false;
            Parts(Window<UIChallengesProgressPopup>(root, "ChallengeProgressPopup"));

            var petReward = Window<UIPetRewardPopup>(root, "PetRewardPopup");
            Parts(petReward);
            Button(petReward, "ContinueButton", petReward.OnContinueButtonClick);
            Parts(Window<UIRewardWindow>(root, "RewardReceived"));
            var userInput = Window<UIUserInputWindow>(root, "UserInput");
            Parts(userInput);
            Button(userInput, "SubmitButton", userInput.OnSubmitButtonClick);
            Parts(Window<UIGameInfoWindow>(root, "GameInfo"));
            Parts(Window<UIGameUpdatedPopUp>(root, "GameUpdated"));
            Parts(Window<UISimplePopupWindow>(root, "ChangeSkin"));
            var quit = Window<UIQuitGamePopup>(root, UIConstants.WINDOW_QUIT_GAME);
            Button(quit, "YesButton", quit.OnYesButtonClick);
            Button(quit, "NoButton", quit.OnNoButtonClick);
        }

        // The pre-level window (goals, the pre-level boosters, Play), the lives shop and the bank: the garden's, which the
        // level also holds (a sequence level opens the first, the level's buy and retry buttons the others).
        internal static void TasksForLevelWindow(GameObject root)
        {
            var tasks = Window<UIMatch3TaskAdvancedWindow>(root, "TasksForLevelAdvanced");
            // The goal row the window copies is a prefab: active itself, parked under an inactive holder.
            var taskRow = Child(Child(tasks.gameObject, "Prefabs", false), "TaskRow");
            Set(tasks, "_levelTaskTemplate", taskRow);
            Parts(Add<UICollectTaskInfo>(taskRow));
            Host.Match3Scene.BoostersPanel(tasks);
            Parts(tasks);
            Button(tasks, "PlayButton", tasks.StartLevel);
        }

        internal static void MoreLivesPopup(GameObject root)
        {
            var moreLives = Window<UIMoreLivesPopUp>(root, "GetMoreLives");
            Ref<UIUpdater>(moreLives, "_timerUpdater").enabled = false;
            Parts(moreLives);
            Button(Get<GameObject>(moreLives, "_buyButton"), moreLives.BuyMoreButtonAction);
        }

        internal static void BankPopup(GameObject root)
        {
            var bank = Window<UIBankPopup>(root, "BankPopup");
            var products = Container<UIProductsContainer>(bank, "BankWindow");
            products.transform.SetParent(Child(bank.gameObject, "Prefabs", false).transform, false); // a prefab the popup copies
            Parts(Ref<UIProductDiscount>(products.elementTemplate, "_productDiscount", active: false));
            Parts(bank);
        }

        static void GameFUEWindow(GameObject ui) => Parts(Window<UIGameFUEWindow>(ui, "GameFUE"));

        // ------------------------------------------------------------------ Match3Scene

        static void BuildMatch3Scene()
        {
            Host.Match3Scene.Build(scene => { AudioManagerObject(scene); var ui = UIRoot(scene); SceneLoadingScreen(ui, open: true); CommonPopups(ui); return ui; });
        }

        // ------------------------------------------------------------------ windows every scene has

        static GameObject UIRoot(SceneParts scene)
        {
            var ui = scene.Root("UIRoot");
            Add<UIMainController>(ui);
            return ui;
        }

        static void SceneLoadingScreen(GameObject ui, bool open)
        {
            var loading = Window<UISceneLoadingScreen>(ui, "SceneLoadingScreen", open);
            Refs(loading, "loadingTextElement", "progressBar", "hintTextElement", "hintTextBackImage");
            Ref<UIUpdater>(loading, "progressBarUpdater").enabled = false;
            loading.hintTextKeys = new[] { "LoadingScreen.Hint1", "LoadingScreen.Hint2", "LoadingScreen.Hint3" };
            loading.SkinObjects = Skins(loading, "default");
        }

        static void BundlesLoadingScreen(GameObject ui)
        {
            var bundles = Window<UIBundlesLoadingScreen>(ui, "BundlesLoadingScreen");
            Refs(bundles, "progressTextElement");
            Ref<UIUpdater>(bundles, "progressTextUpdater").enabled = false;
        }

        // The popups the game opens from any scene: lost connection, Facebook sign-in and the backgrounds.
        static void CommonPopups(GameObject ui)
        {
            var lost = Window<UILostConnectionPopup>(ui, "LostConnection");
            Refs(lost, "titleTextElement", "buttonTextElement", "SkinImage");
            Button(lost, "AcceptButton", lost.OnAcceptButtonClick);

            var signIn = Window<UIFacebookloginPopUp>(ui, "FacebookSignIn");
            Refs(signIn, "_rewardMoneyLabel");
            Button(signIn, "LoginButton", signIn.FbLoginButtonAction);
            Button(signIn, "CloseButton", signIn.ClickCloseButton);

            Window<UIFacebookBackGround>(ui, "BackForFb");
            Window<UIWaitBackground>(ui, "WaitBackground");
        }

        // The saves conflict windows (SavesConflictResolver opens them after a login that finds another save).
        static void ResolverWindows(GameObject ui)
        {
            var resolver = Window<UISavesResolver>(ui, "SavesResolverWindow");
            Refs(resolver, "titleText", "descText", "currentLevelText", "currentCoinsText", "serverLevelText", "serverCoinsText",
                "_defaultSkin", "_fbSkin");
            Button(resolver, "CurrentGameButton", resolver.SelectCurrentGame);
            Button(resolver, "ServerSavesButton", resolver.SelectServerSaves);

            var confirm = Window<UIResolveConfirmationPopup>(ui, "ResolveConfirmation");
            Refs(confirm, "titleTextElement", "buttonTextElement", "SkinImage", "_levelTextElement", "_coinsTextElement");
            Set(confirm, "_levelTextKey", "ResolveConfirmation.Level");
            Set(confirm, "_coinsTextKey", "ResolveConfirmation.Coins");
            Button(confirm, "AcceptButton", confirm.OnAcceptButtonClick);
        }

        // The version gate's popups (Server.CheckVersion).
        static void UpdatePopups(GameObject ui)
        {
            foreach (var name in new[] { "ForcedUpdate", "RecommendedUpdate" })
            {
                var popup = Window<UIForcedUpdatePopup>(ui, name);
                Refs(popup, "titleTextElement", "buttonTextElement", "SkinImage");
                Button(popup, "DownloadButton", popup.OnDownloadButtonClick);
                Button(popup, "AcceptButton", popup.OnAcceptButtonClick);
            }
        }
    }
}
