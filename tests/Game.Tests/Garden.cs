using System;
using System.IO;
using GameServerStandIn;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host does: a fresh engine, a persistent-data folder, the stand-in game server in-process,
    /// GameStart loaded and its Start button pressed, frames run until the garden runs. Dispose stops the server.
    /// </summary>
    public sealed class Garden : IDisposable
    {
        public readonly StandInGameServer Server = new StandInGameServer();
        public readonly bool Running;

        public Garden(string dataFolder = null)
        {
            Engine.Reset();
            Engine.AssetsRoot = Repo.Path("Assets");
            Application.persistentDataPath = dataFolder ?? Directory.CreateTempSubdirectory("garden").FullName;
            Server.Start(0, Engine.AssetsRoot, Path.Combine(Application.persistentDataPath, "gameserver"));
            ResourceManager.GetGeneralSettings().serverBaseUrl = Server.BaseUrl;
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
