using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.UI;
using Facebook.Unity;
using GooglePlayGames;
using Match3;
using Match3Engine;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Garden;

namespace Game.Tests
{
    // The garden's living jobs as a player reaches them: lives, daily challenges (their rules; one is played in
    // LevelFlowTests), the magic box, tutorials and popups, settings, achievements, characters.
    [Collection("Engine")]
    public class GardenLifeTests
    {
        /// <summary>
        /// This is a property rather than a cached field, so each use reads the GameController of
        /// whichever Garden is open at that moment.
        /// </summary>
        static GameController Game => GameController.Instance;
        /// <summary>
        /// Reads a field of a game object by name through the host's helper; the tests use it for
        /// the game's underscore-named fields such as _buyButton or _musicToggle.
        /// </summary>
        static T Get<T>(object owner, string field) => Host.SceneParts.Get<T>(owner, field);
        /// <summary>
        /// Positions count as equal within 0.2 world units: (3.9, 0, 4) is near (4, 0, 4), because
        /// the distance between them is 0.1.
        /// </summary>
        static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.2f;

        [Fact]
        public void TheWonDogIsFedOnServerTimeAndRewardedAndAliceWearsTheWonDress()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                // Alice is created first, so the dress reward has a character to go to; the last
                // checks read her skin back by name.
                Game.CreateCharacterInScene("Alice", Vector3.zero, Vector3.zero);
                new DressReward("Alice1").ReceiveReward();
                new AnimalReward("Dog").ReceiveReward();
                var box = Window<UIMagicBoxWindow>("MagicBox");
                Assert.True(box.IsPetsTabOpened);
                var pet = Game.MagicBox.GetPetAnimalByName("Dog");
                // Single: the dog must be the only pet tile, so any other pet in the box fails the
                // test here.
                var tile = (UIPetAnimal)box.petsContainer.PetAnimals.Single();
                // The feed button only becomes active once the dog is hungry; up to 5 seconds of
                // simulated frames are run for it.
                Assert.True(Engine.RunUntil(() => tile.FeedPetButton.gameObject.activeSelf, 5), "hungry");

                int coins = Game.GetCoins();
                // The server time is read before feeding and must be Reliable, so that the feed
                // time stamped below can be bounded by it: for a server time t, LastEatTime must
                // fall in t to t + 5.
                var serverTime = GameServer.Instance.GetServerTime();
                Assert.Equal(GameServerTimerStatus.Reliable, serverTime.status);
                tile.FeedPetButton.onClick.Invoke();
                Assert.Equal(PetAnimal.EatState.GetReward, pet.CurrentEatState);
                Assert.InRange(pet.LastEatTime, serverTime.value, serverTime.value + 5);
                tile.GetRewardButton.onClick.Invoke();
                var popup = Window<UIPetRewardPopup>("PetRewardPopup");
                Assert.True(Opens(popup));
                Press(popup, "ContinueButton");
                // The gain of 5 to 50 coins covers both entries of the dog's reward table (50
                // coins, or 5 to 10), whichever one is drawn.
                Assert.InRange(Game.GetCoins() - coins, 5, 50);
                Assert.Equal(PetAnimal.EatState.BetweenEating, pet.CurrentEatState);
                Assert.Equal(0, pet.CurrentEatingCount);

                // On the wardrobe tab the won dress still shows its lock button; pressing it asks
                // to change Alice's skin.
                box.OpenJournalWardrobeTab(true);
                var dress = box.wardrobeContainer.CharSkins.Single(s => s.Origin.Id == "Alice1");
                dress.LockedObbjectButton.onClick.Invoke();
                var change = Window<UISimplePopupWindow>("ChangeSkin");
                Assert.True(Opens(change));
                Press(change, "AcceptButton");
                Assert.Equal("Alice1", Game.GetCharacterByName("Alice").GetCurrentCharacterSkin());
                // With the dog and the dress won, the bench is the only item left in the shop.
                Assert.Equal("bench", Assert.Single(box.shopContainer.GetAllItems().Values).Origin.Id);
            }
        }

        [Fact]
        public void ThePetIdlesAlongTheWaypointsWhileACatCrossesAndAPigeonFliesOver()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                new AnimalReward("Dog").ReceiveReward();
                Window<UIMagicBoxWindow>("MagicBox").CloseWindow();
                var dog = Game.GetCharacterByName("Dog");
                var walk = dog.MovementController;

                // The dog's AI starts walking with no input; up to 20 seconds of simulated frames
                // are allowed for the first walk.
                Assert.True(Engine.RunUntil(() => walk.IsMoving, 20), "the dog's idle walks");
                Assert.Equal("walk", dog.CharacterAI.currentActionName);
                // Through the middle waypoint of the Quests zone to the far corner.
                Assert.Equal(new[] { new Vector3(2, 0, 2), new Vector3(4, 0, 4), new Vector3(4, 0, 4) }, walk.Path.Skip(walk.Path.Count - 3));
                Assert.True(Engine.RunUntil(() => !walk.IsMoving, 10));
                Assert.True(Near(new Vector3(4, 0, 4), dog.GetPosition()));

                CharacterSystem.BaseCharacter cat = null;
                // cat is assigned inside the predicate, so it holds the Cat that was found once
                // RunUntil returns true.
                Assert.True(Engine.RunUntil(() => (cat = Game.GetCharacterByName("Cat")) != null && cat.MovementController.IsMoving, 20), "a cat crosses");
                // It goes at the far end of the Passerby1 zone.
                var last = cat.GetPosition();
                // Each frame records the cat's position until the cat is destroyed (!cat uses
                // Unity's destroyed-object test), so last keeps its final position.
                Assert.True(Engine.RunUntil(() => { if (!cat) return true; last = cat.GetPosition(); return false; }, 20), "and leaves");
                // Both ends of the zone are accepted, so the direction in which the cat crossed
                // doesn't matter.
                Assert.True(Near(last, Vector3.zero) || Near(last, new Vector3(4, 0, 4)));
                BirdMovement bird = null;
                Assert.True(Engine.RunUntil(() => (bird = Object.FindObjectOfType<BirdMovement>()) != null, 10), "a pigeon comes");
                var at = bird.transform.position;
                // The predicate never holds, so this call simply runs half a second of simulated
                // frames.
                Engine.RunUntil(() => false, 0.5f);
                Assert.True(bird.transform.position.x > at.x, "the pigeon flies on");
            }
        }

        [Fact]
        public void TheMouseWheelZoomsTheGardenCameraInWhenRolledForwardAndOutWhenRolledBack()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                var camera = Camera.main;
                Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
                foreach (float roll in new[] { 1f, -1f })
                {
                    float size = camera.orthographicSize;
                    // The wheel is rolled for exactly one frame and then set back to zero, so each
                    // pass is a single notch; a further second of frames lets the camera settle
                    // before the sizes are compared.
                    Input.SetAxis("Mouse ScrollWheel", roll);
                    Engine.Frame();
                    Input.SetAxis("Mouse ScrollWheel", 0);
                    Engine.RunUntil(() => false, 1);
                    // Rolling forward (+1) must shrink orthographicSize, which zooms in; rolling
                    // back (-1) must grow it.
                    Assert.True(roll > 0 ? camera.orthographicSize < size : camera.orthographicSize > size, "wheel " + roll);
                }
            }
        }

        [Fact]
        public void ALevelLeftByClosingTheGameCostsAHeartThatComesBackForCoins()
        {
            string data;
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                // The data folder is kept so that the second Garden restarts the game on the same
                // saves.
                data = Application.persistentDataPath;
                Press(Window<UIGameWindow>("GameUI"), "PlayButton");
                var tasks = Window<UIBaseWindow>("TasksForLevelAdvanced");
                Assert.True(Opens(tasks));
                InFrame(() => Press(tasks, "PlayButton"));
                Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Match3Scene" && SessionAssistant.IsPlaying, 30));
                // A single move marks the level as started; the first garden is then disposed
                // without finishing it, as when the game is closed.
                Match3Game.Drag(SessionAssistant.main.FindMoves().First());
                Assert.True(Game.IsMatch3LevelWasStarted());
                Engine.RunUntil(() => false, 1); // the save reaches the server
            }
            using (var garden = new Garden(data))
            {
                Assert.True(garden.Running);
                Engine.Frame();
                // The unfinished level cost one heart, leaving 4 after the restart.
                Assert.Equal(4, Game.GetHearts());
                // The recovery timer restarted with 1795 to 1800 seconds left, which allows for
                // startup frames; the HUD shows this as mm:ss, 29:50 to 30:00.
                Assert.InRange(Game.GetHeartRecoveryTimeLeft(), 1795, 1800);
                var hud = Window<UIGameWindow>("GameUI");
                Assert.Equal("4", hud.heartsCountTextElement.text);
                Assert.Matches("^(29:5[0-9]|30:00)$", hud.heartsTimerTextElement.text);

                // The lives popup refills them for coins.
                Game.AddRewardCoins(100);
                Press(hud, "HeartsButton");
                var lives = Window<UIMoreLivesPopUp>("GetMoreLives");
                Assert.True(Opens(lives));
                Press(Get<GameObject>(lives, "_buyButton"));
                // One frame lets the purchase apply before hearts and coins are read.
                Engine.Frame();
                Assert.Equal(5, Game.GetHearts());
                Assert.Equal(40, Game.GetCoins());
                // Once the hearts are full, the game no longer waits for the next heart.
                Assert.False(Game.GetProgress().WaitingForNextHeart);
            }
        }

        [Fact]
        public void LivesAreAskedAndSentToFacebookFriendsAndTakenFromTheInbox()
        {
            // FB's requests and local user are process-wide statics that Garden.NewProcess doesn't
            // reset, so the requests are cleared here and the log-out happens in finally.
            FB.AppRequests.Clear();
            string me = FB.LocalUser.Id;
            using (var garden = new Garden(setup: s => s.FacebookUsers[FB.LocalUser.Token] = me))
            {
                try
                {
                    Assert.True(garden.Running);
                    // gifts is the server's own list: the asserts read it, and later the test
                    // writes to it to play Ann's side.
                    var gifts = garden.Server.State.Gifts;
                    var hud = Window<UIGameWindow>("GameUI");
                    var lives = Window<UILivesPopup>("LivesPopup");

                    // Asking needs Facebook: the sign-in popup first, the friends to ask after the log-in.
                    Press(hud, "HeartsButton");
                    Assert.True(Opens(lives));
                    Press(lives, "AskForLivesButton");
                    Press(Window<UIBaseWindow>("FacebookSignIn"), "LoginButton");
                    var ask = Window<UIAskLivesPopup>("AskLivesPopup");
                    // No friends yet: the popup says so and hides its button. Ann joins and it is opened again.
                    Assert.True(Engine.RunUntil(() => ask.IsWindowCompletelyOpen() && ask.NoFriendsLabel.activeSelf, 5));
                    Assert.False(ask.ButtonObject.gameObject.activeSelf);
                    ask.CloseWindow();
                    // A friend added to the FB stub shows up once the popup is opened again.
                    FB.LocalUser.Friends.Add(new FB.Friend { Id = "201", Name = "Ann" });
                    Press(hud, "HeartsButton");
                    Assert.True(Opens(lives));
                    Press(lives, "AskForLivesButton");
                    Assert.True(Engine.RunUntil(() => ask.IsWindowCompletelyOpen() && ask.FriendsContainer.GetAllItems().Count == 1, 5));
                    Assert.True(ask.ButtonObject.gameObject.activeSelf);
                    ask.ButtonObject.onClick.Invoke();
                    // An ask for a life reaches the server as a gift from me to Ann with Request
                    // set.
                    Assert.True(Engine.RunUntil(() => gifts.Any(g => g.From == me && g.To == "201" && g.Request), 5));

                    Press(hud, "HeartsButton");
                    Press(lives, "SendLivesButton");
                    var send = Window<UISendLivesPopup>("SendLivesPopup");
                    Assert.True(Engine.RunUntil(() => send.IsWindowCompletelyOpen() && send.FriendsContainer.GetAllItems().Count == 1, 5));
                    send.ButtonObject.onClick.Invoke();
                    // A sent life is the same kind of gift with Request false.
                    Assert.True(Engine.RunUntil(() => gifts.Any(g => g.From == me && g.To == "201" && !g.Request), 5));

                    // Ann sends a life and asks for one; the inbox takes the life and answers her.
                    Game.TrySubstractHeart();
                    // Clearing also drops my own earlier gifts, so the later check for a gift from
                    // me can only find the answer to Ann's request.
                    gifts.Clear();
                    gifts.Add(new GameServerStandIn.Gift { From = "201", To = me });
                    gifts.Add(new GameServerStandIn.Gift { From = "201", To = me, Request = true });
                    var badge = hud.notificationsPanel.heartsNotificationElement;
                    // The badge counts incoming gifts, 2 here; up to 30 seconds of frames are
                    // allowed for it to show.
                    Assert.True(Engine.RunUntil(() => badge.gameObject.activeSelf && badge.heartsMessagesTextElement.text == "2", 30), "the badge counts them");
                    Press(badge.gameObject);
                    var inbox = Window<UILivesInboxPopup>("LivesInboxPopup");
                    Assert.True(Engine.RunUntil(() => inbox.RequestsContainer.GetAllItems().Count == 2, 5));
                    Press(inbox, "ProcessButton");
                    // Both of Ann's gifts must be accepted, and a gift from me must exist, namely
                    // the life sent back for her request.
                    Assert.True(Engine.RunUntil(() => gifts.Where(g => g.From == "201").All(g => g.Accepted) && gifts.Any(g => g.From == me), 5));
                    Assert.Equal(5, Game.GetHearts());
                }
                finally
                {
                    // The sign-out runs even when an assert fails, so the next test doesn't start
                    // logged in to Facebook.
                    ServicesTests.LogOutOfFacebook();
                }
            }
        }

        [Fact]
        public void ATutorialScheduledByAWonLevelShowsOnTheWayBackAndIsDoneForGood()
        {
            string data;
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                data = Application.persistentDataPath;
                // A level-8 player wins a level (the tester's finish button): level 9 schedules the history photos tutorial.
                Game.GetProgress().Match3Level = 8;
                SceneLoader.Instance.TryStartMatch3();
                Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Match3Scene" && SessionAssistant.IsPlaying, 30));
                // InFrame, so the scene change that the win starts comes at the frame's end, as it
                // does with a real press.
                InFrame(MonoSingleton<HUDController>.Instance.FinishButton.onClick.Invoke);
                var complete = Window<UIBaseWindow>("LevelComplete");
                Assert.True(Opens(complete));
                // The tutorial is scheduled at the win itself, before the player goes back to the
                // garden.
                Assert.Contains("historyphotos", Game.GetProgress().ScheduledFUEs);
                InFrame(() => Press(complete, "ContinueButton"));
                // Level 9 also unlocks the mega bomb.
                var unlocked = Window<UIBaseWindow>("BoosterUnlocked");
                Assert.True(Opens(unlocked));
                InFrame(() => Press(unlocked, "ContinueButton"));

                Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60));
                var fue = Window<UIGameFUEWindow>("GameFUE");
                Assert.True(Engine.RunUntil(fue.IsWindowCompletelyOpen, 5));
                // Once its window opens, the tutorial is no longer in the schedule.
                Assert.DoesNotContain("historyphotos", Game.GetProgress().ScheduledFUEs);
                var tutorial = fue.GetComponentInChildren<UIFUEObjectHistoryPhotos>();
                var journal = Window<UIQuestJournalWindow>("Journal");
                Assert.True(journal.IsWindowVisible());
                // Button2 moves the tutorial to its second stage (stages[1]); Button then closes
                // it.
                Press(tutorial, "Button2");
                Assert.True(tutorial.stages[1].stageElements.activeSelf);
                Press(tutorial, "Button");
                Assert.True(Engine.RunUntil(fue.IsWindowCompletelyClosed, 5));
                Engine.RunUntil(() => false, 1); // the last save reaches the server
            }
            using (var garden = new Garden(data))
            {
                Assert.True(garden.Running);
                // After the restart the tutorial stays done: it is not scheduled, and the FUE
                // window is not shown.
                Assert.DoesNotContain("historyphotos", Game.GetProgress().ScheduledFUEs);
                var fue = Window<UIGameFUEWindow>("GameFUE");
                Assert.False(fue.IsWindowVisible());
                // The mega bomb's unlock tutorial waits for the play button's window; its button selects the booster.
                InFrame(() => Press(Window("GameUI"), "PlayButton"));
                Assert.True(Engine.RunUntil(fue.IsWindowCompletelyOpen, 5));
                InFrame(() => Press(fue.GetComponentInChildren<UIFUEObjectUnlockBooster>(), "Button"));
                Assert.True(Game.IsBoosterSelected(BoosterType.MegaBomb));
                // Pressing the tutorial's button also removes it from the schedule.
                Assert.DoesNotContain("unlock_booster_megabomb", Game.GetProgress().ScheduledFUEs);
            }
        }

        [Fact]
        public void PopupsQueueByPriorityAndTheReturnBonusComesBeforeTheRateUsReminder()
        {
            using (var garden = new Garden(setup: s => s.Events.Clear())) // no daily challenge today
            {
                Assert.True(garden.Running);
                // A level-6 player back from a won level is asked to rate the game; the same player, back after four
                // days away, has a bonus mail waiting.
                Game.GetProgress().Match3Level = 6;
                // Both triggers are set first: the rate-us check, and a save time moved four days
                // back (4 * 86400 = 345600 seconds).
                GameReminders.CheckForRateUs();
                Game.GetProgress().SaveTime -= 4 * 86400;
                // The popups only come after this call; in them the mail must open first while
                // rate-us waits hidden.
                Engine.Pause(false);
                int coins = Game.GetCoins();

                var mail = Window<UIBaseMailPopup>("MailPopup");
                var rateUs = Window<UIRateUsPopUp>("RateUs");
                Assert.True(Opens(mail));
                Assert.False(rateUs.IsWindowVisible());
                Press(mail, "ClaimButton");
                // Claiming the mail adds exactly 150 coins.
                Assert.Equal(coins + 150, Game.GetCoins());
                Assert.True(Opens(rateUs));
                Press(rateUs, "OkButton");
                Assert.True(Game.GetProgress().EverClickRateUs);
                Assert.Equal(1, Game.GetProgress().RateUsAttempts);
            }
        }

        [Fact]
        public void TheSettingsWindowSwitchesMusicSoundAndLanguageAndRenamesThePlayer()
        {
            string data;
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                data = Application.persistentDataPath;
                var settings = OpenSettings();
                var music = Get<Toggle>(settings, "_musicToggle");
                Assert.True(music.isOn);
                // Toggle.isOn raises onValueChanged when set, so the settings window's listeners
                // switch the audio off, as a tap would.
                music.isOn = false;
                Get<Toggle>(settings, "_soundToggle").isOn = false;
                var audio = MonoSingleton<AudioManager>.Instance;
                Assert.False(audio.IsMusicOn());
                Assert.False(audio.IsSoundOn());
                // Muting the music is stored as 1 under the PlayerPrefs key PlayerPrefs.MuteMusic.
                Assert.Equal(1, PlayerPrefs.GetInt("PlayerPrefs.MuteMusic"));
                Assert.False(audio.gameMusic.isPlaying);
                Assert.False(audio.uiAudioSource.enabled);

                // The languages whose texts ship; choosing one changes what the window shows.
                Assert.Equal("Log in", Get<TMPro.TMP_Text>(settings, "_fbButtonText").text);
                Press(settings, "LanguageButton");
                // One frame runs before the language list is read.
                Engine.Frame();
                var languages = Get<List<UILanguageButton>>(settings, "_languagesList");
                // Only DE and EN are offered, in that order.
                Assert.Equal(new[] { "DE", "EN" }, languages.Select(b => b.name));
                languages.Single(b => b.name == "DE").ToggleBtn.onClick.Invoke();
                Assert.Equal("DE", Get<TMPro.TMP_Text>(settings, "_languageCodeTextElement").text);
                // Choosing DE changes texts that are already on screen: the Facebook button now
                // reads Anmelden.
                Assert.Equal("Anmelden", Get<TMPro.TMP_Text>(settings, "_fbButtonText").text);

                Press(Get<GameObject>(settings, "_buttonFacebook"));
                Assert.True(Window<UIBaseWindow>("FacebookSignIn").IsWindowVisible());
                // The sign-in window is closed again before the rename.
                Window<UIBaseWindow>("FacebookSignIn").CloseWindow();

                Press(settings, "ChangeNameButton");
                var input = Window<UIUserInputWindow>("UserInput");
                Assert.True(Opens(input));
                input.inputField.text = "Rose";
                Press(input, "SubmitButton");
                Assert.Equal("Rose", Game.GetUserInput("name"));
            }
            // The next start keeps the language.
            using (var garden = new Garden(data))
            {
                Assert.True(garden.Running);
                // On the second start the settings show the German text without the language being
                // chosen again.
                Assert.Equal("Anmelden", Get<TMPro.TMP_Text>(OpenSettings(), "_fbButtonText").text);
            }
        }

        /// <summary>
        /// Opens the settings from the HUD's button and waits until the window is fully open; both
        /// starts in the settings test use it.
        /// </summary>
        static UISettingsWindow OpenSettings()
        {
            Press(Window<UIGameWindow>("GameUI"), "SettingsButton");
            var settings = Window<UISettingsWindow>("Settings");
            Assert.True(Opens(settings));
            return settings;
        }

        [Fact]
        public void AchievementsAreReportedOnceToGooglePlayAndKeptInTheSaves()
        {
            string data;
            // The try covers both gardens, so the Play Games sign-in, which Garden.NewProcess does
            // not reset, is undone even if an assert fails.
            try
            {
                using (var garden = new Garden())
                {
                    Assert.True(garden.Running);
                    data = Application.persistentDataPath;
                    var hud = Window<UIGameWindow>("GameUI");
                    Press(Get<GameObject>(hud, "_gpButton"));
                    Assert.True(Engine.RunUntil(SocialServices.SocialServicesPlatform.IsAuthenticated, 5));
                    // ReportedProgress holds each progress value reported, keyed by achievement
                    // id.
                    var reported = PlayGamesPlatform.Instance.ReportedProgress;

                    // Three levels won in a row, as the level's finish handler tells the achievements.
                    for (int level = 1; level <= 3; level++) Achievements.Instance.LevelComleted(level);
                    // 100.0 means the achievement is complete; it is reported as soon as the third
                    // win is counted, before any frame runs.
                    Assert.Equal(100.0, reported["achievement_3_levels_without_fail"]);
                    Engine.Frame();
                    // One frame runs before the completed flag is read from the progress.
                    Assert.True(Game.GetProgress().CompletedAchievements[SocialServices.AchievementIds.Complete3LevelWithOutFail]);

                    // A lost heart ends the run; three more wins reach three again, reported no more.
                    reported.Clear();
                    Game.TrySubstractHeart();
                    for (int level = 4; level <= 6; level++) Achievements.Instance.LevelComleted(level);
                    // Empty: an achievement that is already complete is not reported again.
                    Assert.Empty(reported);

                    // The settings window's Google Play button signs out.
                    Press(hud, "SettingsButton");
                    var gp = Get<GameObject>(Window<UISettingsWindow>("Settings"), "_gpButton");
                    Assert.True(gp.activeSelf);
                    Press(gp);
                    Assert.False(SocialServices.SocialServicesPlatform.IsAuthenticated());
                    // The save is forced here and given a second of frames to reach the server, so
                    // the second Garden loads the completed achievement.
                    StorageController.Instance.SaveAll();
                    Engine.RunUntil(() => false, 1); // the save reaches the server
                }
                using (var garden = new Garden(data))
                {
                    Assert.True(garden.Running);
                    Assert.True(Game.GetProgress().CompletedAchievements[SocialServices.AchievementIds.Complete3LevelWithOutFail]);
                }
            }
            finally
            {
                PlayGamesPlatform.Instance.SignOut();
            }
        }

        [Fact]
        public void HeartsComeBackOnePerRecoveryTimeFromTheLastDeadlineUpToMaxHearts()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                var progress = Game.GetProgress();
                // now is read once; the first two checks are measured against it.
                int now = DateTimeUtils.GetCurrentTime();

                // Back after 3700 s with one heart and a refill due then: hearts at -3700, -1900 and -100 s, the next
                // one chained 1800 s after the last deadline.
                progress.Hearts = 1;
                progress.WaitingForNextHeart = true;
                progress.NextHeartRecoveryTime = now - 3700;
                Engine.Frame();
                Assert.Equal(4, Game.GetHearts());
                // The next deadline is the last one (-100 seconds) plus 1800, which is 1700
                // seconds from now; the range allows a second either way.
                Assert.InRange(progress.NextHeartRecoveryTime - now, 1699, 1701);

                // A deadline further off than maxHeartRecoveryTime is brought back to it.
                progress.NextHeartRecoveryTime = now + 99999;
                Engine.Frame();
                // The deadline 99999 seconds ahead is cut back to 9000 seconds, measured from the
                // current time.
                Assert.InRange(progress.NextHeartRecoveryTime - DateTimeUtils.GetCurrentTime(), 8999, 9000);

                // Refills stop at maxHearts, whatever it is set to.
                ResourceManager.GetGameSettings().maxHearts = 6;
                // A deadline 3 * 1800 + 1 seconds back chains to deadlines at -5401, -3601, -1801
                // and -1 seconds, all of them past. That would take 4 hearts to 8, but refilling
                // stops at 6.
                progress.NextHeartRecoveryTime = now - 3 * 1800 - 1;
                Engine.Frame();
                Assert.Equal(6, Game.GetHearts());
                // Reaching the maximum ends the wait for the next heart.
                Assert.False(progress.WaitingForNextHeart);
            }
        }

        [Fact]
        public void APetRewardIsPickedByWeight()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                var pet = Game.MagicBox.GetPetAnimalByName("Dog");
                // magicbox.xml: 50 coins at weight 3, 5 to 10 coins at weight 1.
                Random.InitState(7);
                int fixedCoins = Enumerable.Range(0, 400).Count(_ => pet.TakePetReward() is CoinsReward);
                // Weights of 3 to 1 expect about 3 in 4 draws, 300 of 400; the range allows 30
                // either way.
                Assert.InRange(fixedCoins, 270, 330);

                pet.PetAnimalRewards = new List<RewardWithWeight> { new RewardWithWeight { reward = new CoinsReward(1), weight = 0 } };
                // A single entry of weight 0 can never be drawn, so no reward is given.
                Assert.Null(pet.TakePetReward());
            }
        }

        [Fact]
        public void AChallengeIsAvailableOnlyWithinItsLevelsQuestRequirementDatesAndReward()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                // Builds a challenge from JSON with the given id, the extra fields added after
                // start, and the reward (10 coins unless one is given), then recalculates its
                // expiry and returns its availability.
                DailyChallengeAvailabilty Availability(string id, string more, string reward = @"{""type"":""coins"",""coins"":10}")
                {
                    var challenge = DailyChallenge.CreateSpecialOfferByJSON(SimpleJSON.JSON.Parse(
                        @"{""id"":""" + id + @""",""type"":""normal"",""reward"":" + reward + @",""start"":""2024-01-01""" + more + "}"));
                    challenge.RecalculateExpired();
                    return challenge.GetAvailability();
                }

                Assert.Equal(DailyChallengeAvailabilty.Available, Availability("dc_dog", ""));
                Assert.Equal(DailyChallengeAvailabilty.InsufficientM3Level, Availability("dc_dog", @",""minm3"":2"));
                // The player is at level 1 here: minm3 2 fails, while a range of 1 to 1 passes.
                Assert.Equal(DailyChallengeAvailabilty.Available, Availability("dc_dog", @",""minm3"":1,""maxm3"":1"));
                // dc_dress waits for the clean_fountain quest; the level is told first.
                Assert.Equal(DailyChallengeAvailabilty.QuestConditionNotFulfilled, Availability("dc_dress", ""));
                Assert.Equal(DailyChallengeAvailabilty.InsufficientM3Level, Availability("dc_dress", @",""minm3"":2"));
                Assert.Equal(DailyChallengeAvailabilty.RequirementNotCompleted,
                    Availability("dc_dog", @",""requirement"":{""type"":""dress"",""dress"":""Alice1""}"));
                Assert.Equal(DailyChallengeAvailabilty.Expired, Availability("dc_dog", @",""end"":""2024-02-01"""));
                // A dress the wardrobe does not have is no reward.
                Assert.Equal(DailyChallengeAvailabilty.RewardNotAvailable, Availability("dc_dog", "", @"{""type"":""dress"",""dress"":""Alice9""}"));
                // A coins reward with no amount (and no start) gives no challenge at all.
                Assert.Null(DailyChallenge.CreateSpecialOfferByJSON(SimpleJSON.JSON.Parse(@"{""id"":""dc_none"",""type"":""normal"",""reward"":{""type"":""coins""}}")));
            }
        }

        [Fact]
        public void AnOlderBuildThanTheServerWantsIsAskedToUpdateOrStopped()
        {
            // setup raises the server's wanted Android version to 2, above this build, so startup
            // stops at the recommended-update popup instead of reaching the garden.
            using (var garden = new Garden(setup: s => s.AndroidVersion = 2))
            {
                Assert.False(garden.Running);
                var recommended = Window<UIForcedUpdatePopup>("RecommendedUpdate");
                Assert.True(recommended.IsWindowCompletelyOpen());
                Press(recommended, "AcceptButton");
                // Accepting the recommended update lets startup go on to the garden.
                Assert.True(Engine.RunUntil(Host.Scenes.GardenIsRunning, 60));
            }
            // AndroidLeast 2 puts this build below the least version allowed, so the forced-update
            // popup opens instead.
            using (var garden = new Garden(setup: s => s.AndroidLeast = 2))
            {
                Assert.False(garden.Running);
                var forced = Window<UIForcedUpdatePopup>("ForcedUpdate");
                Assert.True(forced.IsWindowCompletelyOpen());
                Press(forced, "DownloadButton");
                // After the download button the game stays on GameStart and never reaches the
                // garden.
                Assert.Equal("GameStart", SceneManager.GetActiveScene().name);
            }
        }
    }
}
