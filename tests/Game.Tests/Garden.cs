using System;
using System.IO;
using System.Reflection;
using GameServerStandIn;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host does: a fresh engine, a persistent-data folder, the stand-in game server in-process,
    /// then setup (a test's server or game settings), GameStart loaded and its Start button pressed, frames run until
    /// the garden runs. Dispose stops the server.
    /// </summary>
    public sealed class Garden : IDisposable
    {
        public readonly StandInGameServer Server = new StandInGameServer();
        public readonly bool Running;

        public Garden(string dataFolder = null, Action<StandInGameServer> setup = null)
        {
            Engine.Reset();
            // The game's plain static singletons and its store connection, which a new process would not have.
            foreach (var type in new[] { typeof(GameServer), typeof(GlobalStorageController) })
                type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The match-3 engine's static events, empty in a new process too (the last test's level is gone without its
            // OnDestroy, which unhooks them).
            Match3Engine.SlotGenerator.GenerationHandler = Match3Engine.SlotGenerator.OnChipGenerated = null;
            Match3Engine.ControlAssistant.OnSelectSlot = Match3Engine.ControlAssistant.OnPressStartSlot = Match3Engine.ControlAssistant.OnPressEndSlot = null;
            foreach (var field in new[] { "_mStoreController", "_mStoreExtensionProvider" })
                typeof(MobileStorePaymentSystem).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Engine.AssetsRoot = Repo.Path("Assets");
            Application.persistentDataPath = dataFolder ?? Directory.CreateTempSubdirectory("garden").FullName;
            Server.Start(0, Engine.AssetsRoot, Path.Combine(Application.persistentDataPath, "gameserver"));
            ResourceManager.GetGeneralSettings().serverBaseUrl = Server.BaseUrl;
            setup?.Invoke(Server);
            Scenes.Register();
            SceneManager.LoadScene(Scenes.GameStart);
            Engine.RunUntil(() => Scenes.StartScreen != null && Scenes.StartScreen.IsWindowCompletelyOpen(), 5);
            Scenes.PressStart();
            Running = Engine.RunUntil(Scenes.GardenIsRunning, 300);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
