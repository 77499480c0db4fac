/*
 * Checks, inside a running garden, that a mail added through the game controller shows one
 * notification icon, that tapping it opens the mail popup, and that the claim button pays 150
 * coins once. A second tap and claim leaves the balance where it was, and the mail id list ends up
 * empty.
 */
using System.Linq;
using Xunit;
using static Game.Tests.Garden;

namespace Game.Tests
{
    [Collection("Engine")]
    public class MailTests
    {
        [Fact]
        public void AMailAddedInTheGardenGivesItsCoinsOnceWhenOpenedFromItsIcon()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                var game = GameController.Instance;
                int coins = game.GetCoins();

                game.AddMail("MissingFor3Days"); // as the addmail action does
                var panel = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").notificationsPanel;
                var icon = panel.GetComponentsInChildren<UIMailNotificationElement>().Single();
                icon.button.onClick.Invoke();
                var popup = UIMainController.Instance.GetWindow<UIBaseMailPopup>("MailPopup");
                Assert.True(popup.IsWindowCompletelyOpen());
                // Opening the popup alone pays nothing; the coins only change when the claim
                // button is pressed.
                Assert.Equal(coins, game.GetCoins());
                Press(popup, "ClaimButton");
                Assert.Equal(coins + 150, game.GetCoins());

                // A second tap before the icon goes opens the mail again, but it is no longer pending.
                icon.button.onClick.Invoke();
                Press(popup, "ClaimButton");
                // The repeated claim leaves the balance at the first claim's total, so the reward
                // follows the mail's pending state and not the popup.
                Assert.Equal(coins + 150, game.GetCoins());
                Assert.Empty(game.GetMailIds());
            }
        }
    }
}
