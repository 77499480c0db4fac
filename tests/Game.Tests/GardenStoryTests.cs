using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using GameServerStandIn;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Garden;

namespace Game.Tests
{
    /// <summary>
    /// The garden's story as a player reaches it: the journal's rows, the cutscene's buttons, taps and presses on the
    /// fountain, the customise window, the journal's tabs, and the start screen's debug tools.
    /// </summary>
    [Collection("Engine")]
    public class GardenStoryTests
    {
        [Fact]
        public void StarsStartQuestsThatBuildAndCustomiseTheFountainAndOpenTheNextDayTheNextChapterAndTheEventPack()
        {
            // The server also lists location 2's bundle, and location_22, which is not one of location 2's.
            using (var garden = new Garden(setup: server => server.BundleNames.AddRange(new[] { "location_2", "location_22" })))
            {
                Assert.True(garden.Running);
                Game.CompleteMatch3Level(1, 100);
                PlayDayOne();
                Assert.Equal(Quest.State.Complete, Quests.AllQuests["repair_fountain"].Status);
                Assert.Equal(2, Quests.GetCurrentChapter().CurrentDayId);
                Assert.Equal(1, Game.GetStars());
                Assert.Equal(100 - 10 + 50, Game.GetCoins()); // the skip, then the day's reward mail

                Assert.Equal(Building.State.Built, Fountain.CurrentState);
                Assert.Equal("fountain_repairing", Fountain.CurrentSkin);

                // Painting the fountain (free, through the customise window) opens the next chapter.
                StartFromJournal("paint_fountain");
                var customize = Window<UICustomizeBuildingWindow>("CustomizeBuilding");
                Assert.True(Engine.RunUntil(customize.IsWindowVisible, 5));
                Press(customize, "AcceptButton");
                Assert.True(Engine.RunUntil(CutsceneDone, 5));
                Assert.Equal(Building.State.Customizeable, Fountain.CurrentState);
                Assert.Equal("fountain_stone", Fountain.CurrentSkin);
                Assert.Equal("garden", Quests.CurrentChaperId);
                Assert.Equal(new[] { "location_2" }, Game.Locations.GetLoadedBundlesByLocationIndex());
                // The spring pack also waits for match-3 level 3.
                Assert.False(Quests.EventPacks["spring"].IsEventPackUnlocked());

                // The marble skin costs 200: with 140 coins the purchase fails and the preview goes back; a won level
                // (level 3, 100 coins) pays for it.
                BuyMarble();
                Assert.Equal("fountain_stone", Fountain.Object.buildingSkins.Single(s => s.activeSelf).name);
                var bank = Window("BankPopup"); // to buy coins, open after the customise window closed
                Assert.True(Engine.RunUntil(() => bank.IsWindowCompletelyOpen() && Window("CustomizeBuilding").IsWindowCompletelyClosed(), 5));
                bank.CloseWindow();
                Game.CompleteMatch3Level(0, 100);
                BuyMarble();
                Assert.Equal(40, Game.GetCoins());
                Assert.Equal("fountain_marble", Fountain.CurrentSkin);
                Assert.Equal("fountain_marble", Fountain.Object.buildingSkins.Single(s => s.activeSelf).name);

                // At level 3 the spring pack's quest gets a journal row.
                Press(GameObject.Find("JournalButton"));
                Assert.Contains("spring_bench", QuestRows());
            }
        }

        // From its XML file, or (readFromScObj) from its asset, Actions/meet_gardener.asset, with the same stages.
        [Theory, InlineData(false), InlineData(true)]
        public void AQuestsCutsceneShowsItsDialogueAndRunsItsActionsToTheEnd(bool fromAsset)
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                ResourceManager.GetGameSettings().readFromScObj = fromAsset;
                StartFromJournal("meet_gardener");
                var dialogue = Window<UICharacterDialogueWindow>("CharacterDialogue");
                Assert.True(Engine.RunUntil(() => dialogue.IsWindowVisible() && dialogue.goAcceptButton.activeSelf, 5));
                Assert.Equal("meet_gardener.Talk", dialogue.dialogueTextElement.text);

                Press(dialogue.goAcceptButton);
                Assert.True(Engine.RunUntil(CutsceneDone, 5)); // addquest included
                Assert.False(dialogue.IsWindowVisible());
                Assert.Equal("story_fountain", Game.Journal.GetUnlockedStoryPhotos().Single().Id);
                ResourceManager.GetGameSettings().readFromScObj = false;
            }
        }

        [Fact]
        public void TheJournalShowsQuestsStoryPhotosFriendsAndAPhotoRestoredFromItsFragments()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                StartFromJournal("meet_gardener");
                SkipDialogue();
                // Each won level with a photo gives the next fragment (LevelFinishHandler).
                for (var fragment = Game.Journal.GetRandomPhotoFragment(); fragment != null; fragment = Game.Journal.GetRandomPhotoFragment())
                    Game.Journal.UnlockPhotoFragment(fragment);

                Press(GameObject.Find("JournalButton"));
                var journal = Window<UIQuestJournalWindow>("Journal");
                Assert.Equal("clean_fountain", journal.questsContainer.GetFirstQuestElement().name);
                Assert.False(journal.storyPhotosContainer.GetAllItems()["story_fountain"].goLocked.activeSelf);
                Assert.Equal("JournalFriends.friend_gardener.Name", journal.journalFriendsContainer.GetAllItems()["friend_gardener"].NametextElement.text);
                Assert.True(journal.historicalPhotosContainer.GetAllItems()["old_garden"].imageUnlocked.gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheStartScreensCheatToolAndDebugPanelSayWhatChangedAndResetDeletesTheSaves()
        {
            string folder;
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                Game.CompleteMatch3Level(0, 100);
                Engine.Pause(true); // the player leaves the game: it saves
                folder = Application.persistentDataPath;
            }
            OpenStartScreen(folder);
            Assert.Equal("NOT A NUMBER !", CheatTool("seven"));
            Assert.Equal("OK !", CheatTool("7"));
            Assert.Equal(7, GlobalStorageController.Instance.LocalStorage.GetLocalSaves()["Progress"]["Match3Level"].AsInt);

            Press(Scenes.StartScreen, "ResetButton");
            Assert.False(File.Exists(Path.Combine(folder, "data.json")));
            OpenStartScreen(folder); // the next launch
            Assert.Equal("LOCAL SAVE HAS NOT BEEN FOUND !", CheatTool("7"));

            // Reset, then Start: the game starts fresh, and its save replaces the server's (level 2).
            var server = new StandInGameServer();
            server.Start(0, Engine.AssetsRoot, Path.Combine(folder, "gameserver"));
            ResourceManager.GetGeneralSettings().serverBaseUrl = server.BaseUrl;
            Press(Scenes.StartScreen, "ResetButton");
            Scenes.PressStart();
            Assert.True(Engine.RunUntil(Scenes.GardenIsRunning, 300));
            Assert.Equal(1, Game.GetMatch3Level());
            Engine.Pause(true);
            Assert.True(Engine.RunUntil(() => { lock (server.Sync) return server.State.Accounts.Single().State.Contains("\"Match3Level\":1,"); }, 10));
            server.Stop();

            // Nothing in the game fills the debug panel: a row shows what is put there, while its category is on.
            var panel = new GameObject("DebugPanel").AddComponent<DebugPanel>();
            var row = new GameObject("Level").AddComponent<DebugPanelField>();
            panel.categories[DebugPanel.DEFAULT_LOG_CATEGORY] = true;
            panel.parameters["Level"] = new DebugPanel.Parameter { category = DebugPanel.DEFAULT_LOG_CATEGORY, value = "7" };
            Engine.Frame();
            Engine.Frame();
            Assert.Equal("7", row.transform.Find("Value").GetComponent<Text>().text);
            panel.categories[DebugPanel.DEFAULT_LOG_CATEGORY] = false;
            Engine.Frame();
            Assert.False(row);
        }

        // ------------------------------------------------------------------ the rules

        [Fact]
        public void QuestsOpenByTheirLinksDaysByTheirTurnAndPacksByTheirConditions()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                Assert.Equal(Quest.State.Locked, Quests.AllQuests["repair_fountain"].Status); // clean_fountain opens it
                Assert.Equal(Quest.State.Available, Quests.AllQuests["paint_fountain"].Status);
                Press(GameObject.Find("JournalButton"));
                Assert.Equal(new[] { "meet_gardener", "clean_fountain" }, QuestRows()); // day two's quest waits for its day

                // At match-3 level 3 the spring pack still waits for location 2.
                Game.CompleteMatch3Level(0, 0);
                Game.CompleteMatch3Level(0, 0);
                Assert.False(Quests.EventPacks["spring"].IsEventPackUnlocked());

                // Too few stars: the row opens the not-enough-keys window and the quest stays.
                Game.TrySubstractStars(Game.GetStars());
                Window<UIQuestJournalWindow>("Journal").questsContainer.GetFirstQuestElement().ButtonComplete.onClick.Invoke();
                Assert.True(Window<UIBaseWindow>("NotEnoughKeys").IsWindowVisible());
                Assert.Equal(Quest.State.Available, Quests.AllQuests["clean_fountain"].Status);
            }
        }

        [Fact]
        public void ATimedBuildEndsByTimeAndItsSkipNeedsCoins()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                StartFromJournal("clean_fountain");
                StartFromJournal("repair_fountain");
                var speedUp = Window<UISpeedUpPopup>("SpeedUpPopup");
                Assert.True(Engine.RunUntil(speedUp.IsWindowVisible, 5));
                Press(speedUp, "AcceptButton"); // no coins yet
                Assert.True(Window<UIBankPopup>("BankPopup").IsWindowVisible());
                Assert.Equal(Building.State.Building, Fountain.CurrentState);

                // The build takes 2 seconds of the device's clock; then the fountain waits for a tap.
                Assert.True(Engine.RunUntil(() => { Thread.Sleep(20); return Fountain.CurrentState == Building.State.WaitingForButton; }, 10));
                Assert.Equal(Quest.State.Building, Quests.AllQuests["repair_fountain"].Status);
                TapFountain();
                Assert.Equal(Quest.State.Complete, Quests.AllQuests["repair_fountain"].Status);
            }
        }

        [Fact]
        public void CutsceneConditionsReadTheGardensState()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                Assert.False(Holds("questcomplete", "<questid>clean_fountain</questid><iscomplete>true</iscomplete>"));
                Assert.True(Holds("questcomplete", "<questid>clean_fountain</questid><iscomplete>false</iscomplete>"));
                Assert.True(Holds("nextquestavailable", "<nextquestname>clean_fountain</nextquestname>"));
                Assert.False(Holds("nextquestavailable", "<nextquestname>repair_fountain</nextquestname>"));
                Assert.True(Holds("currentchapter", "<chaptername>training</chaptername>"));
                Assert.False(Holds("minquestsprogress", "<minlocation>1</minlocation><minday>2</minday>"));
                // At level 1, "More" holds up to its level and "Less" only past it.
                Assert.True(Holds("match3level", "<match3level>1</match3level><comparetype>More</comparetype>"));
                Assert.False(Holds("match3level", "<match3level>1</match3level><comparetype>Less</comparetype>"));
                Assert.False(Holds("buildingcreated", "<buildingname>fountain</buildingname>"));
            }
        }

        [Fact]
        public void ACutsceneStageWithoutActionsIsPassedOverAndTheCutsceneEnds()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                var stage = new ActionStage(); // a stage of conditions only
                stage.ReadXML(XmlReader.Create(new StringReader("<stage><condition type=\"currentchapter\"><chaptername>training</chaptername></condition></stage>")), null, "test");
                Host.SceneParts.Get<List<ActionStage>>(ActionManager.Instance, "StageQueue").Add(stage);
                Assert.True(ActionManager.Instance.Start());
                Assert.True(Engine.RunUntil(CutsceneDone, 5));
            }
        }

        // A cutscene's decimals have a dot, whatever the device's language.
        [Fact]
        public void CutsceneStepsReadDecimalsWithADotInAnyLanguage()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var stage = new ActionStage();
                stage.ReadXML(XmlReader.Create(new StringReader("<stage><action type=\"pause\"><duration>1.5</duration></action>"
                    + "<action type=\"gotoandremove\"><character>Cat</character><targetx>0.5</targetx><targety>4</targety><speed>1.5</speed></action></stage>")), null, "test");
                Assert.Equal(1.5f, ((ActionPause)stage.ActionQueue[0]).Duration);
                var walk = (ActionGoToAndDelete)stage.ActionQueue[1];
                Assert.Equal(new Vector3(0.5f, 0, 4), walk.Target);
                Assert.Equal(1.5f, walk.Speed);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        // ------------------------------------------------------------------ a player's hands

        static GameController Game => GameController.Instance;
        static QuestSystem Quests => QuestSystem.Instance;
        static Building Fountain => Game.Locations.GetBuildingByName("fountain");
        static bool CutsceneDone() => !ActionManager.Instance.IsRunning;
        static string[] QuestRows() => Window<UIQuestJournalWindow>("Journal").questsContainer.elementsRoot.Cast<Transform>().Select(t => t.name).ToArray();

        // The journal button, then the star button of the quest's row.
        static void StartFromJournal(string quest)
        {
            Press(GameObject.Find("JournalButton"));
            Window<UIQuestJournalWindow>("Journal").questsContainer.elementsRoot.Find(quest).GetComponent<UIQuestElement>().ButtonComplete.onClick.Invoke();
            Engine.RunUntil(() => Quests.AllQuests[quest].Status != Quest.State.Available, 5);
        }

        // The dialogue's skip button, once the dialogue waits for the player.
        static void SkipDialogue()
        {
            var dialogue = Window<UICharacterDialogueWindow>("CharacterDialogue");
            Engine.RunUntil(() => dialogue.IsWindowVisible() && dialogue.goSkipButton.activeSelf, 5);
            Press(dialogue.goSkipButton);
            Engine.RunUntil(CutsceneDone, 5);
        }

        // Day one's fountain: the cleaning, then the timed repair skipped for coins, finished by a tap, its reward mail closed.
        static void PlayDayOne()
        {
            StartFromJournal("clean_fountain");
            StartFromJournal("repair_fountain");
            var speedUp = Window<UISpeedUpPopup>("SpeedUpPopup");
            Engine.RunUntil(speedUp.IsWindowVisible, 5);
            Press(speedUp, "AcceptButton");
            TapFountain();
            Engine.RunUntil(() => UIMainController.Instance.HasWindow("MailPopup") && Window<UIBaseMailPopup>("MailPopup").IsWindowVisible(), 5);
            Input.SetKey(KeyCode.Escape, true); // the Back key closes the reward mail: its coins, once
            Engine.Frame();
            Input.SetKey(KeyCode.Escape, false);
            Engine.RunUntil(CutsceneDone, 5);
        }

        static BuildingInteract FountainInput => Fountain.Object.GetComponent<BuildingInteract>();

        // Pointer down, up and click, as the event system sends a tap.
        static void TapFountain()
        {
            var tap = new PointerEventData(EventSystem.current);
            FountainInput.OnPointerDown(tap);
            FountainInput.OnPointerUp(tap);
            FountainInput.OnPointerClick(tap);
        }

        // A long press: the pointer held down for a second and a half, then up.
        static void PressFountain()
        {
            var press = new PointerEventData(EventSystem.current);
            FountainInput.OnPointerDown(press);
            Engine.RunUntil(() => false, 1.5f);
            FountainInput.OnPointerUp(press);
        }

        // A long press opens the customise window; the marble skin, then Accept.
        static void BuyMarble()
        {
            PressFountain();
            var customize = Window<UICustomizeBuildingWindow>("CustomizeBuilding");
            customize.GetComponentsInChildren<UICustomizeBuildingElement>().Single(e => e.SkinOption.Name == "fountain_marble").button.onClick.Invoke();
            Press(customize, "AcceptButton");
        }

        // The condition's state against the garden, read as a cutscene stage reads it.
        static bool Holds(string type, string parameters)
        {
            var stage = new ActionStage();
            stage.ReadXML(XmlReader.Create(new StringReader($"<stage><condition type=\"{type}\">{parameters}</condition></stage>")), null, "test");
            var condition = stage.Conditions.Single();
            condition.Update();
            return condition.GetState();
        }

        // The start screen of a new launch on the saves of a data folder, before Start is pressed.
        static void OpenStartScreen(string folder)
        {
            NewProcess(folder);
            Garden.OpenStartScreen();
        }

        // Types into the cheat tool's field and presses its Change button; answers what it says then.
        static string CheatTool(string level)
        {
            GUI.Type(level);
            GUI.Press("Change");
            Engine.Frame();
            Engine.Frame();
            return GUI.Shown[1];
        }
    }
}
