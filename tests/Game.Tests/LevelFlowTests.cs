extern alias analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using analytics::AnalyticsServerStandIn;
using Assets.Scripts.Core;
using Match3;
using Match3Engine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Garden;
using static Game.Tests.Match3Game;
using Tutorial = Match3Engine.FUEController;

namespace Game.Tests
{
    // The level's flows around the board as a player reaches them from the garden and in the level: the start window,
    // the boosters, pause, sequences, tutorials, the debug tools and the level's analytics.
    [Collection("Engine")]
    public class LevelFlowTests
    {
        static GameController Player => GameController.Instance;
        static ProgressData Progress => StorageController.Instance.Progress;
        static void Press(Component owner, string button) => Press(owner.transform.Find(button).GetComponent<Button>());
        static void Press(HammerBoosterButton button) => Press(button.uiButton.buttonRef);
        static void Press(SwapBoosterButton button) => Press(button.uiButton.buttonRef);

        /// <summary>
        /// A press on a button, made in a frame as a player's is: a scene it loads comes at the frame's end, after the
        /// rest of what the button does.
        /// </summary>
        static void Press(Button button) => InFrame(button.onClick.Invoke);

        /// <summary>The level shown and played, its board settled.</summary>
        static bool LevelRuns()
        {
            bool runs = Engine.RunUntil(() => FieldCamera.HasInstance && FieldCamera.Instance.IsFieldShown && SessionAssistant.IsPlaying, 30);
            if (runs) Settle();
            return runs;
        }

        /// <summary>The garden's play button: the pre-level window.</summary>
        static UIMatch3TaskAdvancedWindow OpenTasks()
        {
            Press(Window("GameUI"), "PlayButton");
            var tasks = (UIMatch3TaskAdvancedWindow)Window("TasksForLevelAdvanced");
            Assert.True(Opens(tasks));
            return tasks;
        }

        /// <summary>The player at level n presses the garden's play button, then the pre-level window's.</summary>
        static void Enter(int level)
        {
            Progress.Match3Level = level;
            Press(OpenTasks(), "PlayButton");
            Assert.True(LevelRuns(), "the level runs");
        }

        [Fact]
        public void ThePlayButtonListsTheLevelsGoalsAndWithAHeartPlayBootsTheLevel()
        {
            using var garden = new Garden();
            Assert.True(garden.Running);
            var tasks = OpenTasks();
            // Level 1: ten of fruit 0.
            var goal = Assert.Single(tasks.GetComponentsInChildren<UICollectTaskInfo>());
            Assert.Equal(10, goal.Count);

            // No heart left: the lives shop, whose purchase starts the level.
            Progress.Hearts = 0;
            Progress.Coins = 1000;
            Press(tasks, "PlayButton");
            var lives = (UIMoreLivesPopUp)Window("GetMoreLives");
            Assert.True(Opens(lives));
            Assert.Equal("GardenScene", SceneManager.GetActiveScene().name);
            Press(lives, "_buyButton");

            Assert.True(LevelRuns(), "the level runs");
            Assert.Equal("Match3Scene", SceneManager.GetActiveScene().name);
            Assert.Equal(1, Logic.CurrLevelId);
            Assert.Equal(20, SessionAssistant.MovesCount);
            Assert.Equal(ResourceManager.GetGameSettings().maxHearts, Player.GetHearts());

            // Won: back in the garden, Play boots the next level with its own goal and moves (level 2: ten of fruit 2, 25).
            Press(Finish("LevelComplete"), "ContinueButton");
            Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60), "back in the garden");
            Press(OpenTasks(), "PlayButton");
            Assert.True(LevelRuns(), "the level runs");
            Assert.Equal((2, 25, 2), (Logic.CurrLevelId, SessionAssistant.MovesCount, Assert.Single(Logic.Collecting).id));
            // Each level a player can reach has its file and its balance.
            Assert.All(Enumerable.Range(1, ResourceManager.GetGameSettings().playableLevelsLimit),
                n => Assert.True(LevelLoadController.GetFieldData(n) != null && LevelLoadController.currLevelBalance != null, "level " + n));
        }

        [Fact]
        public void APreLevelBoosterBoughtBeforeTheLevelIsOnTheBoardAndChargedOnTheFirstMoveOnly()
        {
            using var garden = new Garden();
            Assert.True(garden.Running);
            Progress.Match3Level = 6;
            Progress.Coins = 300;
            var tasks = OpenTasks();
            // None owned: the element opens the buy window, three for 100 coins each.
            Press(tasks, "_buyBoostersPanel/TwoBombs");
            var buy = (UIBuyBoosterWindow)Window("BuyBooster");
            Assert.True(Opens(buy));
            Press(buy, "BuyButton");
            Assert.Equal(0, Player.GetCoins());
            Assert.Equal(3, Player.GetBoosterCount(BoosterType.TwoBombs));
            Assert.True(Player.IsBoosterSelected(BoosterType.TwoBombs));

            Press(tasks, "PlayButton");
            Assert.True(LevelRuns(), "the level runs");
            Assert.Single(FieldAssistant.main.allBombs);
            Assert.Equal(3, Player.GetBoosterCount(BoosterType.TwoBombs));
            Drag(SessionAssistant.main.FindMoves().First());
            Assert.Equal(2, Player.GetBoosterCount(BoosterType.TwoBombs));
            Drag(SessionAssistant.main.FindMoves().First());
            Assert.Equal(2, Player.GetBoosterCount(BoosterType.TwoBombs));
        }

        [Fact]
        public void TheHammerBreaksTheChipItIsAppliedToAndTheSwapIsAFreeMoveEachChargedAndSaved()
        {
            string saves;
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                saves = Application.persistentDataPath;
                Progress.Coins = 300;
                Enter(6);
                var hud = MonoSingleton<HUDController>.Instance;
                int moves = SessionAssistant.MovesCount;

                // None owned: bought in the level, three for 300 coins; then picked and applied to a fruit.
                Press(hud.HammerBoosterButton2);
                Press(Window("BuyBooster"), "BuyButton");
                Assert.Equal(3, Player.GetBoosterCount(BoosterType.Hammer));
                Press(hud.HammerBoosterButton2);
                var target = FieldAssistant.main.allSlots.First(s => s.y < 5 && s.GetChip() && s.GetChip().GetComponent<Berry>());
                var chip = target.GetChip();
                Tap(target);
                // The hammer falls, then the fruit breaks and the column falls into its place.
                Assert.True(Engine.RunUntil(() => !Player.IsBoosterSelected(BoosterType.Hammer), 5));
                Settle();
                Assert.NotSame(chip, target.GetChip());
                Assert.Equal(2, Player.GetBoosterCount(BoosterType.Hammer));

                // The swap: two fruits that make no line change places, and the move is given back.
                Player.AddBooster(BoosterType.Swap, 1);
                Press(hud.SwapBoosterButton2);
                Assert.True(Engine.RunUntil(() => AnimationAssistant.main.forceSwap, 5), "the swap is armed");
                var lines = SessionAssistant.main.FindMoves();
                var a = FieldAssistant.main.allSlots.First(s => s.x < 5 && s.GetChip() && Slot(s.x + 1, s.y).GetChip() &&
                    s.GetChip().id != Slot(s.x + 1, s.y).GetChip().id && !lines.Any(m => m.fromY == s.y && m.toY == s.y && Mathf.Min(m.fromX, m.toX) == s.x));
                var b = Slot(a.x + 1, a.y);
                var (chipA, chipB) = (a.GetChip(), b.GetChip());
                Drag(a, b);
                Assert.Same(chipA, b.GetChip());
                Assert.Same(chipB, a.GetChip());
                Assert.Equal(moves, SessionAssistant.MovesCount);
                Assert.Equal(0, Player.GetBoosterCount(BoosterType.Swap));
            }
            using (var again = new Garden(saves))
            {
                Assert.True(again.Running);
                Assert.Equal(2, Player.GetBoosterCount(BoosterType.Hammer));
                Assert.Equal(0, Player.GetBoosterCount(BoosterType.Swap));
            }
        }

        [Fact]
        public void PauseBeforeTheFirstMoveLeavesForFreeAndQuittingAfterItCostsAHeart()
        {
            using var garden = new Garden();
            Assert.True(garden.Running);
            int hearts = Player.GetHearts();
            Enter(6);
            // Once the goals panel has gone, the Back key pauses the level as its quit button does.
            Assert.True(Engine.RunUntil(Window("TaskPanel").IsWindowCompletelyClosed, 10));
            Input.SetKey(KeyCode.Escape, true);
            Engine.Frame();
            Input.SetKey(KeyCode.Escape, false);
            Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60), "back in the garden");
            Assert.Equal(hearts, Player.GetHearts());

            Enter(6);
            Drag(SessionAssistant.main.FindMoves().First());
            Press(MonoSingleton<HUDController>.Instance.QuitButton);
            var quit = Window("QuitMatch3PopUp");
            Assert.True(Opens(quit));
            Assert.False(SessionAssistant.IsPlaying);
            Press(quit, "PlayButton");
            Assert.True(SessionAssistant.IsPlaying);
            Engine.RunUntil(() => false, 5);
            Assert.True(FieldCamera.Instance.IsFieldShown && MonoSingleton<HUDController>.Instance.ProgressPanelTrans.isElementShown);
            Press(MonoSingleton<HUDController>.Instance.QuitButton);
            Assert.True(Opens(quit));
            Press(quit, "CloseButton");
            var again = Window("TryLevelAgain");
            Assert.True(Opens(again));
            Assert.Equal(hearts - 1, Player.GetHearts());
            Press(again, "CloseButton");
            Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60), "back in the garden");
        }

        // A challenge of two levels that gives the dog.
        const string Challenge = @"[{""id"":""dc_pair"",""type"":""row"",""reward"":{""type"":""animal"",""animal"":""Dog""},""minm3"":0,""maxm3"":0,""daily"":0,""requirement"":{},""start"":""2024-01-01"",""end"":""2099-01-01""}]";

        /// <summary>A sequence's level: its pre-level window's Play.</summary>
        static void PlayNext(int level)
        {
            var tasks = Window("TasksForLevelAdvanced");
            Assert.True(Opens(tasks));
            Press(tasks, "PlayButton");
            Assert.True(LevelRuns(), "the level runs");
            Assert.Equal(level, LevelLoadController.LoadedLevelNum);
        }

        /// <summary>The HUD's finish button (a tester's), then the window the level's end opens.</summary>
        static UIBaseWindow Finish(string window)
        {
            Press(MonoSingleton<HUDController>.Instance.FinishButton);
            Assert.True(Opens(Window(window)), window);
            return Window(window);
        }

        [Fact]
        public void AChallengesLevelsArePlayedInTurnALostOneStartsThemAgainAndTheLastWonCompletesIt()
        {
            using var garden = new Garden(setup: s => s.Events = (JsonArray)JsonNode.Parse(Challenge));
            Assert.True(garden.Running);
            Assert.True(Engine.RunUntil(() => Player.DailyChallenges.GetDailyChallengeById("dc_pair") != null, 5));
            var challenge = Player.DailyChallenges.GetDailyChallengeById("dc_pair");
            void OpenChallenge()
            {
                var hud = (UIGameWindow)Window("GameUI");
                Press(hud.notificationsPanel.challengesNotificationElement.GetComponent<Button>());
                var list = (UIDailyChallengesPopup)Window("DailyChallengesPopup");
                Assert.True(Opens(list));
                Press(list.ChallengesContainer.GetAllItems().Values.Single(), "Button");
                var popup = (UIChallengesProgressPopup)Window("ChallengeProgressPopup");
                Assert.True(Opens(popup));
                Press(popup.PlayButton);
            }
            OpenChallenge();
            PlayNext(17);
            Press(Finish("SeqLevelComplete"), "ContinueButton");
            Assert.Equal(1, challenge.GetCurrentMatch3UnlockCount());
            PlayNext(6);
            // Lost on moves: the first deal, and closing it takes a heart and leaves for the garden.
            int hearts = Player.GetHearts();
            SessionAssistant.MovesCount = 1;
            Drag(SessionAssistant.main.FindMoves().First());
            var lost = (UISeqLevelOutOfMovesWindow)Window("SeqLevelOutOfMoves");
            Assert.True(Opens(lost));
            Assert.Equal(ResourceManager.GetGameSettings().failDeals[0].price.ToString(), lost.CoinsCount.text);
            Press(lost, "CloseButton");
            Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60), "back in the garden");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<GameController>());
            Assert.Equal(hearts - 1, Player.GetHearts());
            Assert.Equal(0, challenge.GetCurrentMatch3UnlockCount());

            OpenChallenge();
            PlayNext(17);
            Press(Finish("SeqLevelComplete"), "ContinueButton");
            PlayNext(6);
            Press(Finish("SequenceComplete"), "ContinueButton");
            Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60), "back in the garden");
            Assert.Equal(DailyChallengeState.Completed, challenge.CurrentState);
            // Its dog joins the garden, shown in the magic box's pets tab.
            Assert.True(Player.MagicBox.GetPetAnimalByName("Dog").Unlocked);
            Assert.NotNull(Player.GetCharacterByName("Dog"));
            Assert.True(((UIMagicBoxWindow)Window("MagicBox")).IsPetsTabOpened);
        }

        /// <summary>Waits for the tutorial's popup to show a step's text (its key: no language sheets).</summary>
        static void TutorialShows(string step) =>
            Assert.True(Engine.RunUntil(() => Window("Match3FUEPopup") is UIMatch3FUEWindow popup && popup.IsWindowCompletelyOpen() && popup.textElement.text == step, 30), step);

        /// <summary>A tap on the tutorial's dimmed screen.</summary>
        static void TapMask() =>
            Window("Match3PopupsRoot").GetComponentInChildren<UIImageMaskController>().OnPointerClick(new PointerEventData(EventSystem.current));

        [Fact]
        public void Level1sTutorialGuidesItsMovesAndIsClearedAndSavedWhenDone()
        {
            // A seed on which the steps' chips were once broken up by the refills before their step came.
            UnityEngine.Random.InitState(3);
            using var garden = new Garden();
            Assert.True(garden.Running);
            Enter(1);
            Assert.IsType<Level1FUEController>(Tutorial.currFUEInstance);

            TutorialShows("FUE_Level1");
            Drag(Slot(1, 3), Slot(0, 3));
            TutorialShows("FUE_Level1a");
            Drag(Slot(4, 3), Slot(5, 3));
            TutorialShows("FUE_Level1b");
            Drag(Slot(2, 4), Slot(2, 5));
            TutorialShows("FUE_Level1c");
            Tap(Slot(4, 5));
            TutorialShows("FUE_Level1d");
            Drag(Slot(3, 1), Slot(3, 0));
            TutorialShows("FUE_Level1l");
            // The arrow points at the goal; then a tap on the dimmed screen ends the step.
            Assert.True(Engine.RunUntil(() => UIMainController.Instance.windowsRoot.Find("Arrow_Show(Clone)"), 5));
            TapMask();

            Assert.True(Engine.RunUntil(() => Tutorial.currFUEInstance == null, 5));
            Assert.False(Player.FUE.IsFUEScheduled("match3_fue_level1"));
            Assert.True(Player.FUE.IsFUEScheduled("match3_fue_level2"));
            using var again = new Garden(Application.persistentDataPath);
            Assert.True(again.Running);
            Assert.False(Player.FUE.IsFUEScheduled("match3_fue_level1"));
        }

        // A new player at levels 2 to 9: each tutorial's steps shown and done as it asks, then the tutorial is over.
        [Fact]
        public void TheTutorialsOfLevels2To9RunToTheirEnd()
        {
            void Play(int level, Action steps)
            {
                using var garden = new Garden();
                Assert.True(garden.Running);
                Enter(level);
                steps();
                Assert.True(Engine.RunUntil(() => Tutorial.currFUEInstance == null, 10), "level " + level);
                Assert.False(Player.FUE.IsFUEScheduled("match3_fue_level" + level));
            }
            // Each step's popup, then the touch it teaches: a swap, or a tap (one slot: the bomb).
            static void Steps(params (string step, int x, int y, int toX, int toY)[] steps)
            {
                foreach (var s in steps)
                {
                    TutorialShows(s.step);
                    if (s.x == s.toX && s.y == s.toY) Tap(Slot(s.x, s.y));
                    else Drag(Slot(s.x, s.y), Slot(s.toX, s.toY));
                }
            }
            // The line of five (2d) leaves a rainbow, swapped (4d) with the goal's fruit above it.
            Play(2, () => Steps(("FUE_Level2", 1, 5, 0, 5), ("FUE_Level2a", 5, 5, 5, 5), ("FUE_Level2b", 2, 5, 3, 5),
                ("FUE_Level2c", 2, 5, 1, 5), ("FUE_Level2d", 2, 1, 2, 0), ("FUE_Level4d", 2, 0, 2, 1)));
            // A swap, then a text.
            Play(3, () => { Steps(("FUE_Level3", 2, 1, 2, 0)); TutorialShows("FUE_Level3a"); TapMask(); });
            // A text, then the swap it shows.
            Play(5, () => { TutorialShows("FUE_Level5"); TapMask(); Steps(("FUE_Level5a", 2, 2, 2, 3)); });
            // The jam pointed at, then a text.
            Play(7, () => { TutorialShows("FUE_Level7"); TapMask(); TutorialShows("FUE_Level7a"); TapMask(); });
            // The swap booster given and pressed, a fruit picked, then swapped with its neighbour.
            Play(9, () =>
            {
                TutorialShows("FUE_Level9");
                var swap = MonoSingleton<HUDController>.Instance.SwapBoosterButton2;
                Assert.True(Engine.RunUntil(() => swap.Interactable, 5));
                Press(swap);
                Tap(Slot(2, 2));
                Steps(("FUE_Level9b", 2, 2, 3, 2));
            });
        }

        // A player whose save has the bomb tutorials scheduled (as the v4 migration leaves them past the unlock levels).
        [Fact]
        public void TheBombTutorialsPointAtTheBombBoostersPutOnTheBoardAndAreDone()
        {
            using var garden = new Garden();
            Assert.True(garden.Running);
            foreach (var fue in new[] { "match3_fue_v4", "match3_fue_depthbomb", "match3_fue_megabomb" })
                Player.FUE.ScheduleFUE(fue);
            foreach (var type in new[] { BoosterType.DepthBomb, BoosterType.MegaBomb })
            {
                Player.AddBooster(type, 1);
                Player.SelectBooster(type);
            }
            Enter(9);
            TutorialShows("FUE_Level200");
            Assert.True(Engine.RunUntil(() => !Player.FUE.IsFUEScheduled("match3_fue_depthbomb"), 10));
            TutorialShows("FUE_Level300");
            Assert.True(Engine.RunUntil(() => Tutorial.currFUEInstance == null, 10));
            Assert.False(Player.FUE.IsFUEScheduled("match3_fue_megabomb"));
        }

        // A bomb booster set off before its tutorial's pointer came: the tutorial ends, gives the board back and stays due.
        [Theory]
        [InlineData(BoosterType.DepthBomb, "match3_fue_depthbomb", 27)]
        [InlineData(BoosterType.MegaBomb, "match3_fue_megabomb", 26)]
        public void ABombTutorialWhoseBombIsGoneBeforeItsStepEndsAndGivesTheBoardBack(BoosterType type, string fue, int chip)
        {
            using var garden = new Garden();
            Assert.True(garden.Running);
            Player.FUE.ScheduleFUE("match3_fue_v4");
            Player.FUE.ScheduleFUE(fue);
            Player.AddBooster(type, 1);
            Player.SelectBooster(type);
            Enter(8);
            Tap(FieldAssistant.main.allBombs.Single(b => b.GetChip().id == chip).GetChip().parentSlot.slot);

            Assert.True(Engine.RunUntil(() => Tutorial.currFUEInstance == null, 10));
            Assert.True(SessionAssistant.main.showHint);
            Assert.True(Player.FUE.IsFUEScheduled(fue));
        }

        [Fact]
        public void TheTestersToolsLoadAndFinishLevelsCaptureThemAndMoveTheProgress()
        {
            using var game = new Match3Game();
            int level = Player.GetMatch3Level();
            var select = (UISelectLevelWindow)Window("SelectLevel");
            select.OpenWindow();
            Assert.True(Opens(select));
            Press(select.ChildsContainer.GetChild(17).GetComponent<Button>());
            Assert.True(LevelRuns(), "the level runs");
            Assert.Equal(17, Logic.CurrLevelId);
            Finish("LevelComplete");
            Assert.Equal(level + 1, Player.GetMatch3Level());

            // The screenshot maker: each level of the range loaded in turn, then captured.
            var captures = new List<string>();
            Application.LogCallback log = (text, trace, type) => { if (text.StartsWith("CAPTURE")) captures.Add(LevelLoadController.currFieldData.LevelId); };
            Application.logMessageReceived += log;
            try
            {
                new GameObject("Screenshots").AddComponent<M3ScreenshotMaker>().Run(12, 13, 1f);
                Assert.True(Engine.RunUntil(() => captures.Count == 2, 10));
            }
            finally { Application.logMessageReceived -= log; }
            Assert.Equal(new[] { "st012", "st013" }, captures);

            // The progress buttons: a level won (a star, 50 coins), then one lost, each back to the garden.
            int coins = Player.GetCoins(), stars = Player.GetStars(), hearts = Player.GetHearts();
            var progress = new GameObject("Progress").AddComponent<TestMatch3Progres>();
            InFrame(progress.CompleteLevelMatch3);
            Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60), "back in the garden");
            Assert.Equal((level + 2, coins + 50, stars + 1), (Player.GetMatch3Level(), Player.GetCoins(), Player.GetStars()));
            InFrame(new GameObject("Progress").AddComponent<TestMatch3Progres>().FailLevelMatch3);
            Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60), "back in the garden");
            Assert.Equal(hearts - 1, Player.GetHearts());
        }

        [Fact]
        public void TheLevelsAnalyticsReportItsStartBoosterRefillFailAndWinWithTheLevelEndData()
        {
            StandInAnalyticsServer analytics = null;
            string url = null;
            try
            {
                using var garden = new Garden(setup: s => analytics = ServicesTests.Analytics(out url));
                Assert.True(garden.Running);
                Progress.Coins = 1000;
                Player.AddBooster(BoosterType.TwoBombs, 1);
                Player.SelectBooster(BoosterType.TwoBombs);
                Enter(6);
                Drag(SessionAssistant.main.FindMoves().First());

                // Out of moves: five more bought, then out of them again and given up.
                SessionAssistant.MovesCount = 1;
                Drag(SessionAssistant.main.FindMoves().First());
                var lost = Window("OutOfMoves");
                Assert.True(Opens(lost));
                Press(lost, "PlayButton");
                Assert.True(Engine.RunUntil(() => SessionAssistant.IsPlaying, 5));
                SessionAssistant.MovesCount = 1;
                Drag(SessionAssistant.main.FindMoves().First());
                Assert.True(Opens(lost));
                Press(lost, "CloseButton");

                // Tried again and won at its first move.
                var again = Window("TryLevelAgain");
                Assert.True(Opens(again));
                Press(again, "RetryButton");
                Assert.True(LevelRuns(), "the level runs");
                Drag(SessionAssistant.main.FindMoves().First());
                Finish("LevelComplete");

                lock (analytics.Sync)
                {
                    var posts = analytics.FormPosts;
                    Assert.Equal(2, posts.Count(p => p.Action == "LevelStart" && p.Fields["levelId"] == "6"));
                    Assert.Contains(posts, p => p.Action == "ItemUsed" && p.Fields["itemName"] == "Booster.TwoBombs");
                    Assert.Contains(posts, p => p.Action == "ItemUsed" && p.Fields["itemName"] == "TurnsRefill.0");
                    var ends = posts.Where(p => p.Action == "LevelEnd").Select(p => p.Fields).ToList();
                    string Data(Dictionary<string, string> f) => string.Join(",", new[] { "won", "movesTotal", "movesSpent", "addMovesSpent" }.Select(k => f[k]));
                    Assert.Equal(new[] { "0,25,25,5", "1,25,1,0" }, ends.Select(Data));
                }
            }
            finally
            {
                ResourceManager.GetGeneralSettings().mohicanAnalyticsUrl = url;
                analytics?.Stop();
            }
        }

        // Out of moves, a level is lost and its first fail offers the first deal; a lost level (here from the level
        // select; a sequence's level whose lizards ran away goes the same way) is retried itself.
        [Fact]
        public void ALostLevelIsRetriedItselfNotThePlayersNextLevel()
        {
            using var game = new Match3Game();
            game.Play(17, seed: 1);
            SessionAssistant.MovesCount = 1;
            Drag(SessionAssistant.main.FindMoves().First(m => m.solution.id != 3));
            var lost = (UIOutOfMovesWindow)Window("OutOfMoves");
            Assert.True(Opens(lost));
            Assert.Equal(0, SessionAssistant.MovesCount);
            Assert.False(SessionAssistant.IsPlaying);
            Assert.False(Logic.IsComplete);
            Assert.Equal(1, Logic.FailsCount);
            Assert.Equal(ResourceManager.GetGameSettings().failDeals[0].price.ToString(), lost.CoinsCount.text);
            Press(lost, "CloseButton");
            var again = Window("TryLevelAgain");
            Assert.True(Opens(again));

            Press(again, "RetryButton");
            Assert.True(LevelRuns(), "the level runs");
            Assert.Equal(17, Logic.CurrLevelId);
            Assert.NotEqual(17, Player.GetMatch3Level());
        }
    }
}
