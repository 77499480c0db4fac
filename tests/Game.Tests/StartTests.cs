using Assets.Scripts.Quests;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// In the Engine collection, so it never runs alongside other tests that drive the engine's
    /// singletons.
    /// </summary>
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void StartButtonLogsInLoadsTheBundlesAndReachesTheGarden()
        {
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                Assert.True(GameController.Instance.GameStarted);
                Assert.Equal("training", QuestSystem.Instance.CurrentChaperId);
                // The first login adopted the account the server made.
                Assert.Equal(garden.Server.State.Accounts.Single().Id, GameServer.Instance.GetActualId);
            }
        }
    }
}
