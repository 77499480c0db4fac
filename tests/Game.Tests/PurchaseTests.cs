/*
 * Drives in-app purchases through the bank window the way a player would, then checks the coins,
 * the purchase history, the garden server's deposits and the analytics sinks. Buy opens the bank
 * from the HUD's coins counter and presses the buy button of the product with the given key, so it
 * needs a running garden whose HUD and bank exist. The first test leaves the purchase unpaid and
 * expects it declined with nothing given. The second marks it paid and expects one validated
 * deposit, one grant and the reports, then replays the same transaction to show that a used
 * receipt gives nothing. Each garden's setup empties the recorded purchases, so Single finds only
 * the purchase this test makes.
 */
extern alias analytics;
using System;
using System.Linq;
using System.Reflection;
using analytics::AnalyticsServerStandIn;
using Assets.Scripts.Core;
using com.adjust.sdk;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Game.Tests.Garden;

namespace Game.Tests
{
    [Collection("Engine")]
    public class PurchaseTests
    {
        // Opens the bank from the coins counter and presses the product's buy button.
        internal static void Buy(string productKey)
        {
            Press(Window("GameUI"), "CoinsButton");
            var bank = Window<UIBankPopup>("BankPopup");
            // First takes the first product whose origin key matches, and the test fails here if
            // the bank lists none.
            Press(bank.GetComponentsInChildren<UIProduct>().First(p => p.Origin.Key == productKey), "BuyButton"); // no blank product
        }

        [Fact]
        public void BankPurchaseStaysUnpaidWithTheBillingStandIn()
        {
            // The purchase list is cleared in setup, before the game starts, so Single below sees
            // only this test's purchase.
            using (var garden = new Garden(setup: s => UnityPurchasing.Purchases.Clear()))
            {
                Assert.True(garden.Running);
                // The bank is used only after the IAP controller reports itself initialised.
                Assert.True(Engine.RunUntil(() => IapController.Instance.IsInitialized(), 5));
                int coins = GameController.Instance.GetCoins();

                Buy("coins_1");
                var purchase = UnityPurchasing.Purchases.Single();
                Assert.True(Engine.RunUntil(() => purchase.State == UnityPurchasing.PurchaseState.Declined, 5));
                // RunUntil with a condition that never holds runs the engine for its whole limit,
                // which gives any late grant or deposit time to appear before the checks that
                // nothing was given.
                Engine.RunUntil(() => false, 1);

                Assert.Equal(coins, GameController.Instance.GetCoins());
                // Besides the coins, neither the local purchase history nor the garden server may
                // record a deposit.
                Assert.False(StorageController.Instance.IAPHistory.IsDepositor());
                Assert.Empty(garden.Server.State.Deposits);
            }
        }

        [Fact]
        public void PaidPurchaseIsValidatedGivesItsGoodsOnceAndIsReportedToEveryAnalyticsSink()
        {
            StandInAnalyticsServer analytics = null;
            string url = null;
            // These SDK event lists are reached through their types, so they outlive a garden;
            // they are emptied before this garden starts so Single and Contains see only this run.
            DevToDev.Analytics.Events.Clear();
            AppsFlyer.Events.Clear();
            Adjust.TrackedEvents.Clear();
            FB.AppEvents.Clear();
            // The setup also starts the analytics server and points the game's settings at it; the
            // previous URL comes back in url and is restored in the finally block.
            using (var garden = new Garden(setup: s => { UnityPurchasing.Purchases.Clear(); analytics = ServicesTests.Analytics(out url); }))
            {
                try
                {
                    Assert.True(garden.Running);
                    Assert.True(Engine.RunUntil(() => IapController.Instance.IsInitialized(), 5));
                    int coins = GameController.Instance.GetCoins();

                    // Only with this mark does the next purchase end confirmed; the first test,
                    // which leaves it out, sees its purchase declined.
                    UnityPurchasing.MarkNextPurchasePaidForTest();
                    Buy("coins_2");
                    var purchase = UnityPurchasing.Purchases.Single();
                    Assert.True(Engine.RunUntil(() => purchase.State == UnityPurchasing.PurchaseState.Confirmed, 5));
                    // The game gets one more frame after the confirmation before the coins are
                    // read.
                    Engine.Frame();

                    Assert.Equal(coins + 600, GameController.Instance.GetCoins());
                    Assert.Equal(1, StorageController.Instance.IAPHistory.GetItems().Single(i => i.ProductKey == "coins_2").PurchaseCount);
                    Assert.True(garden.Server.State.Deposits.Single().Accepted);
                    // The third argument is the precision, so the deposit amount must equal 4.99
                    // to two decimal places.
                    Assert.Equal(4.99, garden.Server.State.Deposits[0].Amount, 2);
                    // The analytics server's lists are read only while holding its Sync lock, as
                    // every test here does.
                    lock (analytics.Sync)
                    {
                        // Reported under the account the game made at the analytics server when it started.
                        var account = analytics.Accounts.Single();
                        // Both the validated purchase report and the UserActive post must carry
                        // the single account's user id.
                        var report = analytics.FormPosts.Single(p => p.Action == "ItemPurchasedWithValidation");
                        Assert.Equal(account.UserId.ToString(), report.Fields["userId"]);
                        Assert.Equal("coins_2", report.Fields["itemName"]);
                        Assert.Contains(analytics.FormPosts, p => p.Action == "UserActive" && p.Fields["userId"] == account.UserId.ToString());
                    }
                    Assert.Contains(DevToDev.Analytics.Events, e => e.Method == "RealPayment");
                    Assert.Equal("coins_2", AppsFlyer.Events.Single(e => e.Name == "af_purchase").Values["af_content_id"]);
                    Assert.Equal("dep001", Adjust.TrackedEvents.Single().EventToken);
                    Assert.Contains(FB.AppEvents, e => e.Name == "became_depositor");
                    Assert.Contains(garden.Server.State.TrackedEvents, e => e.Reason == 1);

                    // The store hands the same transaction over again: the server refuses its used receipt, nothing is given.
                    var product = ((IAPMobileProduct)IapController.Instance.ProductsStorage.GetItemByProductKey("coins_2")).MobileProductData;
                    // PurchaseEventArgs is built through its non-public constructor around the
                    // same product, which replays the store's callback for the transaction already
                    // paid.
                    var again = (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { product }, null);
                    // ProcessPurchase answers Pending, so completing the purchase is left to the
                    // server's validation.
                    Assert.Equal(PurchaseProcessingResult.Pending, ((IStoreListener)IapController.Instance.PaymentSystem).ProcessPurchase(again));
                    // A second deposit shows that the receipt went to the server again; the run to
                    // the limit after it gives any grant time to land.
                    Assert.True(Engine.RunUntil(() => garden.Server.State.Deposits.Count == 2, 5));
                    Engine.RunUntil(() => false, 1);

                    // The refusal is recorded on the second deposit, while the coins and the
                    // purchase count stay at their values after the first purchase.
                    Assert.Equal("receipt already used", garden.Server.State.Deposits[1].Refusal);
                    Assert.Equal(coins + 600, GameController.Instance.GetCoins());
                    Assert.Equal(1, StorageController.Instance.IAPHistory.GetItems().Single(i => i.ProductKey == "coins_2").PurchaseCount);
                }
                finally
                {
                    // Restored even when an assertion fails, because the settings object outlives
                    // this test; Stop is null-guarded in case the setup never ran.
                    ResourceManager.GetGeneralSettings().mohicanAnalyticsUrl = url;
                    analytics?.Stop();
                }
            }
        }
    }
}
