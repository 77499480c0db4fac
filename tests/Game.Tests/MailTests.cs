using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class MailTests
    {
        [Fact]
        public void ClosingACoinsMailInTheGardenGivesItsCoins()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                var game = GameController.Instance;
                var mail = game.MailSystem.GetMailById("MissingFor3Days");
                int coins = game.GetCoins();

                var popup = game.MailSystem.AddMailAndOpen(mail, p => game.ClaimMail(mail, true));
                Assert.True(popup.IsWindowCompletelyOpen());
                Assert.Equal(coins, game.GetCoins());
                popup.CloseWindow();

                Assert.Equal(coins + 150, game.GetCoins());
            }
        }
    }
}
