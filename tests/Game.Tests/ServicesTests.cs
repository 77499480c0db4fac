/*
 * Tests the services around the garden: server offers shown in the bank and bought with coins or
 * through the store, the store still starting when the offers request fails, and a rewarded video
 * paying its ad unit's coins. Others cover the Facebook log-in and friend invitations, the
 * invitation settings' level and date window, and the reminders scheduled on pause or quit along
 * with the push token reaching the analytics account. The last checks that errors logged through
 * LogsReporter are posted to the analytics server. Analytics starts the analytics server and
 * points the game's settings at it. LogOutOfFacebook clears the Facebook state that static fields
 * keep between tests, and callers restore the URL and stop the server in finally blocks.
 */
extern alias analytics;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using analytics::AnalyticsServerStandIn;
using Area730.Notifications;
using Assets.Scripts.Core;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Garden;
using static Game.Tests.PurchaseTests;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ServicesTests
    {
        /// <summary>
        /// The bombs offer costs 40 coins instead of 80 and grants two bombs. The second is a
        /// one-time store offer in the bank that replaces coins_1 with coins_1_deal and pays 300
        /// coins.
        /// </summary>
        const string Offers = @"{ ""segments"": [], ""list"": [
            { ""id"": ""bombs"", ""type"": ""coins"", ""asset"": ""SaleOffer"", ""location"": ""Default"", ""percent"": 50,
              ""price"": ""40"", ""previousPrice"": ""80"", ""rewards"": [ { ""id"": ""BoosterTwoBombs"", ""amount"": ""2"" } ] },
            { ""id"": ""coins_deal"", ""type"": ""$"", ""asset"": ""SaleOffer"", ""location"": ""Bank"", ""purchase"": ""one-time"",
              ""productKey"": { ""key"": ""coins_1_deal"", ""android"": ""com.example.yardgame.coins_1_deal"", ""$android"": ""0.99"" },
              ""previousProductKey"": { ""key"": ""coins_1"" }, ""rewards"": [ { ""id"": ""Coins"", ""amount"": ""300"" } ] } ] }";

        [Fact]
        public void OffersAreShownAndBoughtWithCoinsOrThroughTheStore()
        {
            // Before the game starts, the setup clears the recorded purchases, prices the deal's
            // store product, makes the server serve these offers and clears its event list.
            using (var garden = new Garden(setup: s => { UnityPurchasing.Purchases.Clear(); UnityPurchasing.Prices["com.example.yardgame.coins_1_deal"] = 0.99m; s.Offers = JsonNode.Parse(Offers).AsObject(); s.Events.Clear(); }))
            {
                Assert.True(garden.Running);
                var game = GameController.Instance;
                var bank = Window<UIBankPopup>("BankPopup");
                // The unseen offer of the garden opens in the bank once the store is up.
                Assert.True(Engine.RunUntil(() => bank.IsWindowCompletelyOpen(), 10));
                var offer = bank.GetComponentsInChildren<UINewBankOfferElement>().Single(e => e.SpecialOffer.Id == "bombs");
                // Shown in the bank, the offer is marked viewed in the purchase history.
                Assert.True(StorageController.Instance.IAPHistory.IsOfferViewed(offer.SpecialOffer));

                // 100 coins are added first so the balance covers the 40-coin price.
                game.AddRewardCoins(100);
                int coins = game.GetCoins();
                Press(offer, "BuyButton");
                Assert.Equal(coins - 40, game.GetCoins());
                // Paying 40 coins gives 2 TwoBombs boosters.
                Assert.Equal(2, game.GetBoosterCount(BoosterType.TwoBombs));

                // Seen once, the offer goes on as the sale icon, which opens it again.
                bank.CloseWindowAction();
                var icon = Window<UIGameWindow>("GameUI").notificationsPanel.GetComponentInChildren<UISaleNotificationElement>();
                // The sale icon carries the same bombs offer as its origin.
                Assert.Equal("bombs", icon.Origin.Id);
                icon.GetComponent<Button>().onClick.Invoke();
                Assert.True(Engine.RunUntil(() => bank.IsWindowCompletelyOpen(), 5));

                // The bank's coins_1 is sold as its store offer, bought through the store.
                UnityPurchasing.MarkNextPurchasePaidForTest();
                // Origin?.Key skips products that have no origin; the bank's coins_1 entry now
                // buys coins_1_deal, as the next check shows.
                Press(bank.GetComponentsInChildren<UIProduct>().First(p => p.Origin?.Key == "coins_1"), "BuyButton");
                Assert.True(Engine.RunUntil(() => UnityPurchasing.Purchases.Single().State == UnityPurchasing.PurchaseState.Confirmed, 5));
                Assert.Equal("coins_1_deal", UnityPurchasing.Purchases.Single().ProductId);
                // Counted from the balance read after the 100-coin top-up: 40 spent on the bombs
                // offer, then 300 granted by the deal.
                Assert.Equal(coins - 40 + 300, game.GetCoins());
            }
        }

        [Fact]
        public void WithoutTheOffersTheStoreStillStarts()
        {
            // The offers request fails (nothing answers where it goes); the rest of the server answers.
            using (var garden = new Garden(setup: s => Engine.Hosts[s.BaseUrl + "v2/offers.list"] = "http://127.0.0.1:9/"))
            {
                Assert.True(garden.Running);
                // The pass condition is the IAP controller finishing initialisation even though
                // the offers request failed.
                Assert.True(Engine.RunUntil(() => IapController.Instance.IsInitialized(), 5));
            }
        }

        [Fact]
        public void AWatchedVideoGivesTheAdUnitsReward()
        {
            // The ad unit pays 25 coins per view, with a cap of 3.
            const string units = @"[ { ""id"": ""coins_video"", ""always"": { ""reward"": { ""type"": ""coins"", ""coins"": 25 }, ""cap"": 3 } } ]";
            using (var garden = new Garden(setup: s => s.AdUnits = JsonNode.Parse(units).AsArray()))
            {
                Assert.True(garden.Running);
                var hud = Window("GameUI");
                // The ad button shows once the server's ad unit is in and the video is ready.
                Assert.True(Engine.RunUntil(() => hud.transform.Find("_watchAdElement").gameObject.activeSelf, 5));
                int coins = GameController.Instance.GetCoins();

                // The ad element opens the RewardedVideo window, and its Yes button leads to the
                // RewardReceived window.
                Press(hud, "_watchAdElement");
                Press(Window("RewardedVideo"), "YesButton");
                var reward = Window("RewardReceived");
                Assert.True(Engine.RunUntil(() => reward.IsWindowCompletelyOpen(), 5));

                Assert.Equal(coins + 25, GameController.Instance.GetCoins());
                // The view is counted once in the day's views for the default location.
                Assert.Equal(1, StorageController.Instance.AdsHistory.GetDayViews(AdLocation.Default));
            }
        }

        // Logs out as the settings window does, and empties the static friends caches a new run of the game would not have.
        internal static void LogOutOfFacebook()
        {
            FacebookActions.FacebookLogout();
            // The friends caches are private static fields, so reflection swaps in empty lists;
            // otherwise the next test would find the friends loaded by this one.
            foreach (var cache in new[] { "_friends", "_invitableFriends" })
                typeof(FacebookActions).GetField(cache, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<FacebookActions.FriendInfo>());
            // A fresh local account drops the friends the Facebook test set on the SDK's user.
            FB.LocalUser = new FB.LocalAccount();
        }

        [Fact]
        public void FacebookLogInRewardsOnceAndInvitedFriendsEarnTheInvitationReward()
        {
            // The Default invitation, from level 1, pays 50 coins once 2 users have been invited.
            const string invitations = @"[ { ""id"": ""Default"", ""level"": 1, ""rewards"": [ { ""users"": 2, ""list"": [ { ""reward"": ""Coins"", ""amount"": ""50"" } ] } ] } ]";
            // Friends are set on the SDK's local user before the garden starts: one existing
            // friend and two that can be invited; app requests are emptied so the count of 1 later
            // sees only this invite.
            FB.LocalUser.Friends.Add(new FB.Friend { Id = "201", Name = "Ann" });
            FB.LocalUser.InvitableFriends.AddRange(new[] { new FB.Friend { Id = "301", Name = "Bob" }, new FB.Friend { Id = "302", Name = "Cat" } });
            FB.AppRequests.Clear();
            using (var garden = new Garden(setup: s => s.Invitations = JsonNode.Parse(invitations).AsArray()))
            {
                try
                {
                    Assert.True(garden.Running);
                    var game = GameController.Instance;
                    int coins = game.GetCoins();

                    // Inviting needs Facebook: the sign-in popup comes first, the invite popup after the log-in.
                    Press(Window("GameUI"), "InviteFriendsButton");
                    Press(Window("FacebookSignIn"), "LoginButton");
                    var invite = Window<UIInviteFriendsPopUp>("InviteFriends");
                    // The invite popup is ready once both invitable friends are checked.
                    Assert.True(Engine.RunUntil(() => invite.IsWindowCompletelyOpen() && invite.CheckedFriendAmount() == 2, 5));
                    Assert.True(FacebookActions.IsFacebookLoggedIn());
                    Assert.Equal("Ann", FacebookActions.GetUserDataById("201").Name);
                    // The log-in itself pays 100 coins.
                    Assert.Equal(coins + 100, game.GetCoins());

                    invite.ButtonObject.onClick.Invoke();
                    Assert.True(Engine.RunUntil(() => FB.AppRequests.Count == 1, 5));
                    Engine.Frame();
                    // The request goes to both invitable friends' ids, and these two invites meet
                    // the 2-user reward: 50 more coins, 150 in all.
                    Assert.Equal(new[] { "301", "302" }, FB.AppRequests[0].To);
                    Assert.Equal(coins + 150, game.GetCoins());
                    Assert.Equal(2, StorageController.Instance.InvitationHistory.FriendsInvited);

                    // A second rewarded log-in gives nothing more.
                    LogOutOfFacebook();
                    var signIn = Window("FacebookSignIn");
                    signIn.OpenWindow();
                    Press(signIn, "LoginButton");
                    Assert.True(Engine.RunUntil(FacebookActions.IsFacebookLoggedIn, 5));
                    // After the second log-in the coins stay at 150 over the start, so the log-in
                    // reward is paid only once.
                    Assert.Equal(coins + 150, game.GetCoins());
                }
                finally
                {
                    // Logging out in finally keeps the log-in and the friends caches out of later
                    // tests, even when an assertion fails.
                    LogOutOfFacebook();
                }
            }
        }

        [Fact]
        public void TheInvitationRewardKeepsToItsDatesAndLevel()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                // The new game starts at match-3 level 1, which the level checks below rely on.
                Assert.Equal(1, GameController.Instance.GetMatch3Level());
                bool Available(string json) => InvitationSettings.CreateByJson(SimpleJSON.JSON.Parse(json)).IsAvailable();

                // With the player at level 1 and no dates given, the settings are available.
                Assert.True(Available(@"{ ""id"": ""Default"", ""level"": 1 }"));
                // A start already passed and an end still ahead leave them available.
                Assert.True(Available(@"{ ""id"": ""Default"", ""start"": ""2020-01-01 00:00"", ""end"": ""2037-01-01 00:00"" }"));
                // A required level of 5, above the player's 1, makes them unavailable.
                Assert.False(Available(@"{ ""id"": ""Default"", ""level"": 5 }"));
                // An end already passed, or a start still ahead on the next line, also makes them
                // unavailable.
                Assert.False(Available(@"{ ""id"": ""Default"", ""end"": ""2020-01-01 00:00"" }"));
                Assert.False(Available(@"{ ""id"": ""Default"", ""start"": ""2037-01-01 00:00"" }"));
            }
        }

        // The analytics stand-in, and the game's settings pointed at it (set in a garden's setup, restored by the caller).
        internal static StandInAnalyticsServer Analytics(out string url)
        {
            var analytics = new StandInAnalyticsServer();
            analytics.Start(0, 0);
            // The previous URL goes back through url so the caller's finally block can restore it.
            url = ResourceManager.GetGeneralSettings().mohicanAnalyticsUrl;
            ResourceManager.GetGeneralSettings().mohicanAnalyticsUrl = analytics.Url;
            return analytics;
        }

        [Fact]
        public void NotificationsAreKeptWhileAwayAndThePushTokenReachesTheAnalyticsAccount()
        {
            StandInAnalyticsServer analytics = null;
            string url = null;
            // The push token is set before the garden starts, so it exists before the analytics
            // account does.
            DevToDev.PushManager.PushToken = "push-token-1";
            using (var garden = new Garden(setup: s => analytics = Analytics(out url)))
            {
                try
                {
                    Assert.True(garden.Running);
                    // The token came before the analytics account; the game sends it again once the account is made.
                    Assert.True(Engine.RunUntil(() => { lock (analytics.Sync) return analytics.Accounts.Single().PnToken == "push-token-1"; }, 5));
                    // Nothing is scheduled while the game is running.
                    Assert.Empty(AndroidNotifications.Scheduled);

                    // Pausing schedules the reminders. Each delay is cut down to whole seconds
                    // before comparison, so time spent between scheduling and reading does not
                    // matter; for example, 604800123 becomes 604800000.
                    Engine.Pause(true);
                    // One "missing for N days" reminder per reward day (7, 3 and 1 days).
                    Assert.Equal(new long[] { 7 * 86400000L, 3 * 86400000L, 86400000L },
                        AndroidNotifications.Scheduled.Select(n => n.DelayMilliseconds / 1000 * 1000));
                    Engine.Pause(false);
                    // Resuming cancels all of them, and quitting schedules the three again.
                    Assert.Empty(AndroidNotifications.Scheduled);
                    Engine.Quit();
                    Assert.Equal(3, AndroidNotifications.Scheduled.Count);
                }
                finally
                {
                    // The static token, the scheduled notifications and the analytics URL are all
                    // reset, even when an assertion fails.
                    DevToDev.PushManager.PushToken = null;
                    AndroidNotifications.cancelAll();
                    ResourceManager.GetGeneralSettings().mohicanAnalyticsUrl = url;
                    analytics?.Stop();
                }
            }
        }

        [Fact]
        public void TheLogsReporterHandsErrorsOnToTheAnalyticsServer()
        {
            // This test runs in a fresh process with no garden, so the reporter works on its own.
            NewProcess();
            var analytics = Analytics(out var url);
            try
            {
                // The reporter as a scene carries it; plain log lines stay with it.
                new GameObject("LogsReporter").AddComponent<LogsReporter>();
                Debug.Log("Loading");
                Debug.LogError("Quest file broken");
                // Exactly one form post arrives: the error is sent and the plain Log line is not.
                Assert.True(Engine.RunUntil(() => { lock (analytics.Sync) return analytics.FormPosts.Count == 1; }, 5));
                Engine.Quit();
                // An error logged after quitting must not be posted; the extra frame gives it the
                // chance before the final check for a single GameError.
                Debug.LogError("After quitting");
                Engine.Frame();

                lock (analytics.Sync)
                    Assert.Equal("Error:Quest file broken", analytics.FormPosts.Single(p => p.Action == "GameError").Fields["error"]);
            }
            finally
            {
                ResourceManager.GetGeneralSettings().mohicanAnalyticsUrl = url;
                analytics.Stop();
            }
        }
    }
}
