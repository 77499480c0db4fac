/*
 * Checks the game's saves across restarts. Each test starts a Garden, plays through the game's own
 * calls and disposes it, then starts a new Garden on the same persistent data directory, so what
 * was written is read back. The server is reached through garden.Server: the tests read its State
 * under its Sync lock, and make uploads or downloads fail by redirecting a route through
 * Engine.Hosts. Engine.RunUntil with a condition that never holds lets a fixed span of game time
 * pass, so timers, saves and uploads get to run; its result is ignored there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using GameServerStandIn;
using Host;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Game.Tests.Garden;

namespace Game.Tests
{
    /// <summary>
    /// Shares the Engine collection with the other test classes, so xUnit runs these tests one at a
    /// time and never in parallel with them, as they all go through the same static engine and
    /// singletons.
    /// </summary>
    [Collection("Engine")]
    public class SavesAndSyncTests
    {
        [Fact]
        public void EveryBlockSavedInPlayIsReadBackOnTheNextStart()
        {
            // Both are filled inside the first garden and used after it is disposed.
            string data;
            JSONClass saved;
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                // Kept so the second Garden starts on the very files this one writes.
                data = Application.persistentDataPath;
                var game = GameController.Instance;
                var storage = StorageController.Instance;
                var progress = storage.Progress;
                // Play in every part the save holds, through the game's own calls.
                game.AddRewardCoins(250);
                // Spending a heart is what starts the recovery timer that is checked after the
                // restart.
                game.TrySubstractHeart();
                game.AddBooster(BoosterType.Hammer, 2);
                progress.Match3Level = 4;
                progress.CompletedAchievements[SocialServices.AchievementIds.CompleteTutorial] = true;
                progress.BoostsUsedCounter["Hammer"] = 3;
                game.AddMail("MissingFor3Days");
                progress.ScheduledFUEs.Add("MagicBox");
                progress.ProgressFixes.Add("fix1");
                QuestSystem.Instance.AllQuests["clean_fountain"].Start();
                QuestSystem.Instance.AllQuests["repair_fountain"].Start();
                var fountain = game.Locations.GetBuildingByName("fountain");
                fountain.SetInitialState(Building.State.Built);
                fountain.SkinOptions["fountain_marble"].Purchased = true;
                fountain.SetInitialSkin("fountain_marble");
                game.Journal.UnlockStoryPhoto("story_fountain");
                game.Journal.UnlockJournalFriend("friend_gardener");
                // The photo fragment is picked at random, so only the blocks as a whole are
                // compared later, not this fragment by name.
                game.Journal.UnlockPhotoFragment(game.Journal.GetAllHistoricalPhotos().First().GetRandomPhotoFragment());
                foreach (var skin in game.MagicBox.GetAllCharacterSkins()) skin.Available = skin.Unlocked = true;
                var dog = game.MagicBox.GetPetAnimalByName("Dog");
                dog.UnlockPetAndCreateCharacter(true);
                dog.CurrentEatingCount = 2;
                dog.LastEatTime = DateTimeUtils.GetCurrentTime();
                game.GetCharacterByName("Dog").SetPosition(new Vector3(3, 0, 4));
                game.GetCharacterByName("Dog").SetRotation(Vector3.zero);
                // The quotes inside the name make sure the saved JSON escapes them and reads them
                // back unchanged.
                game.SetUserInput("PetName", "Rex \"the\" dog");
                storage.DCHistory.AddDailyChallengehistoryItem("dc1", 2, 1, DateTimeUtils.GetCurrentTime() + 3600, true);
                storage.IAPHistory.AddOfferView("offer1", 2);
                storage.IAPHistory.AddNewPurchase("coins_1", 1.99f, 0);
                storage.AdsHistory.AddView(AdLocation.Default);
                storage.InvitationHistory.AddInviteFriends(3);
                // A second of play (the heart's recovery timer starts), a save, and a second more for its upload.
                Engine.RunUntil(() => false, 1);
                // Saving sits between two seconds of play: the first lets the heart timer run, the
                // second lets the upload finish before the garden is disposed.
                storage.SaveAll();
                Engine.RunUntil(() => false, 1);
                // The save as it is on disk (encrypted), through the game's decrypter (out.json next to data.json).
                Assert.DoesNotContain("Coins", File.ReadAllText(Path.Combine(data, "data.json")));
                new SavesDecrypter().Decrypt();
                // Parsed while the first garden still runs and kept as the reference for the
                // comparison after the restart.
                saved = JSONNode.Parse(File.ReadAllText(Path.Combine(data, "out.json"))).AsObject;
            }
            // From here, every value must come from the files written above.
            using (var garden = new Garden(data))
            {
                Assert.True(garden.Running);
                var game = GameController.Instance;
                var storage = StorageController.Instance;
                var progress = storage.Progress;
                Assert.Equal(250, game.GetCoins());
                Assert.Equal(4, game.GetHearts());
                Assert.True(progress.NextHeartRecoveryTime > 0);
                Assert.Equal(4, game.GetMatch3Level());
                Assert.Equal(2, game.GetBoosterCount(BoosterType.Hammer));
                Assert.True(progress.CompletedAchievements[SocialServices.AchievementIds.CompleteTutorial]);
                Assert.Equal(3, progress.BoostsUsedCounter["Hammer"]);
                // clean_fountain was only started, yet it reads back as Complete and
                // repair_fountain as Building, so the save holds the states the quests reached,
                // not only that they were started.
                Assert.Equal(Quest.State.Complete, QuestSystem.Instance.AllQuests["clean_fountain"].Status);
                Assert.Equal(Quest.State.Building, QuestSystem.Instance.AllQuests["repair_fountain"].Status);
                Assert.Equal(2, game.MagicBox.GetPetAnimalByName("Dog").CurrentEatingCount);
                // Saving again rewrites the local saves from what was loaded, and GetLocalSaves
                // returns them as blocks looked up by the same names as in the decrypted file.
                storage.SaveAll();
                var again = GlobalStorageController.Instance.LocalStorage.GetLocalSaves();
                // The next save writes back what was read: every block as it was (SaveTime and PlayDuration are the clock's).
                foreach (KeyValuePair<string, JSONNode> block in saved)
                    if (block.Key != "Progress") Assert.Equal(block.Value.ToString(), again[block.Key].ToString());
                // Progress is compared field by field through Value, the string form, leaving out
                // the two fields the clock sets.
                foreach (KeyValuePair<string, JSONNode> field in saved["Progress"].AsObject)
                    if (field.Key != "SaveTime" && field.Key != "PlayDuration") Assert.Equal(field.Value.Value, again["Progress"][field.Key].Value);
            }
        }

        /// <summary>
        /// Runs once for each choice the player can make.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AServerSaveThatDiffersIsResolvedByThePlayersChoice(bool keepLocal)
        {
            string data;
            // The first start makes the account and its server save.
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                data = Application.persistentDataPath;
                GameController.Instance.AddRewardCoins(100);
                StorageController.Instance.SaveAll();
                // The second of play lets the save reach the server, so the account there holds
                // 100 coins before the restart.
                Engine.RunUntil(() => false, 1);
            }
            // Meanwhile another device saved further on the same account: the next start stops at the resolver.
            using (var garden = new Garden(data, s =>
                   {
                       // Single holds because the first start made exactly one account; its State
                       // is a JSON string that is parsed, changed and written back.
                       var account = s.State.Accounts.Single();
                       var state = JsonNode.Parse(account.State);
                       state["Progress"]["Coins"] = 900;
                       state["Progress"]["Match3Level"] = 7;
                       // An older save: the invitations under Progress, before their own block.
                       state.AsObject().Remove("InviteBlock");
                       // If the server save wins, these 2 invites must turn up in the invitation
                       // history, which shows the old layout is still read.
                       state["Progress"]["Invites"] = 2;
                       account.State = state.ToJsonString();
                   }))
            {
                // The start does not reach the garden: it waits on the resolver for the player's
                // choice.
                Assert.False(garden.Running);
                var resolver = Window<UISavesResolver>("SavesResolverWindow");
                Assert.True(resolver.IsWindowCompletelyOpen());
                Assert.Equal("100", resolver.currentCoinsText.text);
                Assert.Equal("900", resolver.serverCoinsText.text);
                Assert.Equal("7", resolver.serverLevelText.text);
                // Buttons are pressed by their names in the window.
                Press(resolver, keepLocal ? "CurrentGameButton" : "ServerSavesButton");
                var confirm = Window<UIResolveConfirmationPopup>("ResolveConfirmation");
                Assert.True(Opens(confirm));
                Press(confirm, "AcceptButton");

                Assert.True(Engine.RunUntil(Scenes.GardenIsRunning, 300));
                Engine.RunUntil(() => false, 1);
                // Worked case: keepLocal true gives 100 coins and level 1, the local save left
                // unchanged; false gives the server's 900 coins and level 7.
                int coins = keepLocal ? 100 : 900, level = keepLocal ? 1 : 7;
                Assert.Equal(coins, GameController.Instance.GetCoins());
                Assert.Equal(level, GameController.Instance.GetMatch3Level());
                // The local save never invited anyone, so keeping it leaves 0.
                Assert.Equal(keepLocal ? 0 : 2, StorageController.Instance.InvitationHistory.FriendsInvited);
                // The save the player chose is the server's too (numbers may come quoted, as SimpleJSON writes them).
                lock (garden.Server.Sync)
                    Assert.Equal(coins.ToString(), JsonNode.Parse(garden.Server.State.Accounts.Single().State)["Progress"]["Coins"].ToString());
            }
        }

        [Fact]
        public void ASaveHeldBackBehindAFailedUploadDoesNotOverwriteANewerOne()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                var game = GameController.Instance;
                // One second first, so the start's own uploads are done before the route is
                // broken.
                Engine.RunUntil(() => false, 1);
                // An upload that cannot reach the server, and a save made while it is in flight (each coin change saves).
                Engine.Hosts[garden.Server.BaseUrl + "v2/state.save"] = "http://127.0.0.1:9/";
                game.AddRewardCoins(100);
                // The first change's upload fails and the second save is made while it is still in
                // flight.
                game.AddRewardCoins(100);
                Engine.RunUntil(() => false, 1);
                // The server is back: the newer save goes up and stays.
                Engine.Hosts.Remove(garden.Server.BaseUrl + "v2/state.save");
                // Worked case: three rewards of 100 make 300 on the server; the held-back save of
                // 200 must not arrive after it and overwrite it.
                game.AddRewardCoins(100);
                Engine.RunUntil(() => false, 1);
                lock (garden.Server.Sync)
                    Assert.Equal("300", JsonNode.Parse(garden.Server.State.Accounts.Single().State)["Progress"]["Coins"].ToString());
            }
        }

        [Fact]
        public void AnOfflineEventQueuedInPlayerPrefsIsSentOnTheNextCheckAndCleared()
        {
            string data, session;
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                data = Application.persistentDataPath;
                // Kept so the next start can check that the queued event is sent under this
                // session and not under the new one.
                session = GameServer.Instance.GetCurrentSessionId();
                // The server goes away; a level end is tracked and the save keeps it in PlayerPrefs.
                garden.Server.Stop();
                GameServer.Instance.SessionTracker.AddEvent(GameServerOfflineEventType.SetLevel);
                StorageController.Instance.SaveAll();
                // The save writes the queue into PlayerPrefs under SESSIONS_HISTORY, which
                // outlives the garden.
                Assert.Contains("SET_LEVEL", PlayerPrefs.GetString("SESSIONS_HISTORY"));
            }
            using (var garden = new Garden(data))
            {
                Assert.True(garden.Running);
                var server = garden.Server;
                // The next state.check (every 20 s of game time) sends the queue under its own session.
                Func<RecordedRequest> sent = () => { lock (server.Sync) return server.Requests.FirstOrDefault(r => r.Path == "track.offline"); };
                // A limit of 25 covers one full 20 second check interval.
                Assert.True(Engine.RunUntil(() => sent() != null, 25));
                Assert.Equal("Session " + session, sent().Authorization);
                Assert.Contains("SET_LEVEL", sent().Body);
                // A successful check also makes the server time reliable.
                Assert.Equal(GameServerTimerStatus.Reliable, GameServer.Instance.GetServerTime().status);
                Engine.RunUntil(() => false, 1);
                // Saving the session again rewrites the PlayerPrefs key; the event is gone from
                // it, which shows the queue was cleared after sending.
                GameServer.Instance.SessionTracker.SaveSession();
                Assert.DoesNotContain("SET_LEVEL", PlayerPrefs.GetString("SESSIONS_HISTORY"));
            }
        }
    }
}
