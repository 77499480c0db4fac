using System.Linq;
using System.Text.Json.Nodes;
using Assets.Scripts.Core;
using Match3;
using Match3Engine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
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
        static void Press(Component owner, string button) => owner.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        static void Press(HammerBoosterButton button) => button.uiButton.buttonRef.onClick.Invoke();
        static void Press(SwapBoosterButton button) => button.uiButton.buttonRef.onClick.Invoke();
        static bool Opens(UIBaseWindow window) => Engine.RunUntil(window.IsWindowCompletelyOpen, 10);
        static bool LevelRuns() => Engine.RunUntil(() => FieldCamera.HasInstance && FieldCamera.Instance.IsFieldShown && SessionAssistant.IsPlaying, 30);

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
            MonoSingleton<HUDController>.Instance.QuitButton.onClick.Invoke();
            Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60), "back in the garden");
            Assert.Equal(hearts, Player.GetHearts());

            Enter(6);
            Drag(SessionAssistant.main.FindMoves().First());
            MonoSingleton<HUDController>.Instance.QuitButton.onClick.Invoke();
            var quit = Window("QuitMatch3PopUp");
            Assert.True(Opens(quit));
            Assert.False(SessionAssistant.IsPlaying);
            Press(quit, "PlayButton");
            Assert.True(SessionAssistant.IsPlaying);
            MonoSingleton<HUDController>.Instance.QuitButton.onClick.Invoke();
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
            MonoSingleton<HUDController>.Instance.FinishButton.onClick.Invoke();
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
            var hud = (UIGameWindow)Window("GameUI");
            Press(hud.notificationsPanel.challengesNotificationElement, ".");
            var list = (UIDailyChallengesPopup)Window("DailyChallengesPopup");
            Assert.True(Opens(list));
            Press(list.ChallengesContainer.GetAllItems().Values.Single(), "Button");
            var popup = (UIChallengesProgressPopup)Window("ChallengeProgressPopup");
            Assert.True(Opens(popup));
            popup.PlayButton.onClick.Invoke();

            PlayNext(17);
            Press(Finish("SeqLevelComplete"), "ContinueButton");
            Assert.Equal(1, challenge.GetCurrentMatch3UnlockCount());
            PlayNext(6);
            // Lost on moves: the first deal, and closing it takes a heart and offers the sequence again.
            int hearts = Player.GetHearts();
            SessionAssistant.MovesCount = 1;
            Drag(SessionAssistant.main.FindMoves().First());
            var lost = (UISeqLevelOutOfMovesWindow)Window("SeqLevelOutOfMoves");
            Assert.True(Opens(lost));
            Assert.Equal(ResourceManager.GetGameSettings().failDeals[0].price.ToString(), lost.CoinsCount.text);
            Press(lost, "CloseButton");
            var again = Window("TrySequenceAgain");
            Assert.True(Opens(again));
            Assert.Equal(hearts - 1, Player.GetHearts());
            Assert.Equal(0, challenge.GetCurrentMatch3UnlockCount());

            Press(again, "RetryButton");
            PlayNext(17);
            Press(Finish("SeqLevelComplete"), "ContinueButton");
            PlayNext(6);
            Press(Finish("SequenceComplete"), "ContinueButton");
            Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60), "back in the garden");
            Assert.Equal(DailyChallengeState.Completed, challenge.CurrentState);
        }

        /// <summary>Waits for the tutorial's popup to show a step's text (its key: no language sheets).</summary>
        static void TutorialShows(string step) =>
            Assert.True(Engine.RunUntil(() => Window("Match3FUEPopup") is UIMatch3FUEWindow popup && popup.IsWindowCompletelyOpen() && popup.textElement.text == step, 30), step);

        [Fact]
        public void Level1sTutorialGuidesItsMovesAndIsClearedWhenDone()
        {
            using var garden = new Garden();
            Assert.True(garden.Running);
            Enter(1);
            Assert.IsType<Level1FUEController>(Tutorial.currFUEInstance);

            TutorialShows("FUE_Level1");
            Drag(Slot(1, 3), Slot(0, 3));
            TutorialShows("FUE_Level1a");
            Drag(Slot(4, 3), Slot(5, 3));
            TutorialShows("FUE_Level1b");
            Drag(Slot(4, 2), Slot(5, 2));
            TutorialShows("FUE_Level1c");
            Tap(Slot(0, 0));
            TutorialShows("FUE_Level1d");
            Drag(Slot(4, 5), Slot(3, 5));
            TutorialShows("FUE_Level1l");
            // The arrow points at the goal; then a tap on the dimmed screen ends the step.
            Assert.True(Engine.RunUntil(() => UIMainController.Instance.windowsRoot.Find("Arrow_Show(Clone)"), 5));
            Window("Match3PopupsRoot").GetComponentInChildren<UIImageMaskController>().OnPointerClick(new PointerEventData(EventSystem.current));

            Assert.True(Engine.RunUntil(() => Tutorial.currFUEInstance == null, 5));
            Assert.False(Player.FUE.IsFUEScheduled("match3_fue_level1"));
            Assert.True(Player.FUE.IsFUEScheduled("match3_fue_level2"));
        }
    }
}
