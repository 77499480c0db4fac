using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class PurchaseTests
    {
        internal static void Press(Component owner, string button) =>
            owner.transform.Find(button).GetComponent<Button>().onClick.Invoke();

        // Opens the bank from the coins counter and presses the product's buy button.
        internal static void Buy(string productKey)
        {
            Press(UIMainController.Instance.GetWindow("GameUI"), "CoinsButton");
            var bank = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
            Press(bank.GetComponentsInChildren<UIProduct>().First(p => p.Origin?.Key == productKey), "BuyButton");
        }

        [Fact]
        public void BankPurchaseStaysUnpaidWithTheBillingStandIn()
        {
            using (var garden = new Garden(setup: s => UnityPurchasing.Purchases.Clear()))
            {
                Assert.True(garden.Running);
                Assert.True(Engine.RunUntil(() => IapController.Instance.IsInitialized(), 5));
                int coins = GameController.Instance.GetCoins();

                Buy("coins_1");
                var purchase = UnityPurchasing.Purchases.Single();
                Assert.True(Engine.RunUntil(() => purchase.State == UnityPurchasing.PurchaseState.Declined, 5));
                Engine.RunUntil(() => false, 1);

                Assert.Equal(coins, GameController.Instance.GetCoins());
                Assert.False(StorageController.Instance.IAPHistory.IsDepositor());
                Assert.Empty(garden.Server.State.Deposits);
            }
        }

        [Fact]
        public void PaidPurchaseIsValidatedAndGivesItsGoodsOnce()
        {
            using (var garden = new Garden(setup: s => UnityPurchasing.Purchases.Clear()))
            {
                Assert.True(garden.Running);
                Assert.True(Engine.RunUntil(() => IapController.Instance.IsInitialized(), 5));
                int coins = GameController.Instance.GetCoins();

                UnityPurchasing.MarkNextPurchasePaidForTest();
                Buy("coins_1");
                var purchase = UnityPurchasing.Purchases.Single();
                Assert.True(Engine.RunUntil(() => purchase.State == UnityPurchasing.PurchaseState.Confirmed, 5));

                Assert.Equal(coins + 100, GameController.Instance.GetCoins());
                Assert.Equal(1, StorageController.Instance.IAPHistory.GetItems().Single(i => i.ProductKey == "coins_1").PurchaseCount);
                Assert.True(garden.Server.State.Deposits.Single().Accepted);

                // The store hands the same transaction over again: the server refuses its used receipt, nothing is given.
                var product = ((IAPMobileProduct)IapController.Instance.ProductsStorage.GetItemByProductKey("coins_1")).MobileProductData;
                var again = (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { product }, null);
                Assert.Equal(PurchaseProcessingResult.Pending, ((IStoreListener)IapController.Instance.PaymentSystem).ProcessPurchase(again));
                Assert.True(Engine.RunUntil(() => garden.Server.State.Deposits.Count == 2, 5));
                Engine.RunUntil(() => false, 1);

                Assert.Equal("receipt already used", garden.Server.State.Deposits[1].Refusal);
                Assert.Equal(coins + 100, GameController.Instance.GetCoins());
                Assert.Equal(1, StorageController.Instance.IAPHistory.GetItems().Single(i => i.ProductKey == "coins_1").PurchaseCount);
            }
        }
    }
}
