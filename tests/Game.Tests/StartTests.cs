/*
 * Tests of the game's start: a first start that logs in and reaches the garden, and a restart
 * where the bundle list can be neither downloaded nor read from its saved copy, which must stop at
 * the lost connection window.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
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

        [Fact]
        public void ABundleListThatCannotBeDownloadedNorReadFromItsSavedCopyAsksToReconnect()
        {
            string data;
            using (var garden = new Garden())
            {
                Assert.True(garden.Running);
                data = Application.persistentDataPath;
            }
            // The saved copy is broken, and the next start cannot download the list.
            File.WriteAllText(Path.Combine(data, string.Format(StorageController.BUNDLES_FILENAME, ResourceManager.GetGeneralSettings().MajorBundleVersionInt)), "{\"data\":");
            // For this start only, the bundle list route points to an address that cannot be
            // reached.
            using (var garden = new Garden(data, s => Engine.Hosts[s.BaseUrl + "v2/bundles/"] = "http://127.0.0.1:9/"))
            {
                // The start stops before the garden, with the lost connection window fully open.
                Assert.False(garden.Running);
                Assert.True(Garden.Window("LostConnection").IsWindowCompletelyOpen());
            }
        }
    }
}
