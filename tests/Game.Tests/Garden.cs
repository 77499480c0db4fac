using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using GameServerStandIn;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host does: a new process on a persistent-data folder, the stand-in game server in-process
    /// (Facebook's address pointed at it), then setup (a test's server or game settings), GameStart loaded and its Start button pressed, frames run until
    /// the garden runs. Dispose stops the server. Also the player's hands the tests share (windows, presses).
    /// </summary>
    public sealed class Garden : IDisposable
    {
        public readonly StandInGameServer Server = new StandInGameServer();
        public readonly bool Running;

        public Garden(string dataFolder = null, Action<StandInGameServer> setup = null)
        {
            NewProcess(dataFolder);
            Server.Start(0, Engine.AssetsRoot, Path.Combine(Application.persistentDataPath, "gameserver"));
            ResourceManager.GetGeneralSettings().serverBaseUrl = Server.BaseUrl;
            Host.Program.RouteFacebook(Server);
            setup?.Invoke(Server);
            OpenStartScreen();
            Scenes.PressStart();
            Running = Engine.RunUntil(Scenes.GardenIsRunning, 300);
        }

        public void Dispose()
        {
            Server.Stop();
        }

        /// <summary>
        /// A new process of the game on a data folder (a fresh one if none): a fresh engine, and the game's process-wide
        /// statics as a new process has them.
        /// </summary>
        public static void NewProcess(string dataFolder = null)
        {
            Engine.Reset();
            // The game's plain static singletons and its store connection.
            foreach (var type in new[] { typeof(GameServer), typeof(GlobalStorageController) })
                type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            foreach (var field in new[] { "_mStoreController", "_mStoreExtensionProvider" })
                typeof(MobileStorePaymentSystem).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Static events: the match-3 engine's (the last test's level is gone without its OnDestroy, which unhooks
            // them) and Facebook's log-in listeners (a start screen stopped by a forced update still listens).
            Match3Engine.SlotGenerator.GenerationHandler = Match3Engine.SlotGenerator.OnChipGenerated = null;
            Match3Engine.ControlAssistant.OnSelectSlot = Match3Engine.ControlAssistant.OnPressStartSlot = Match3Engine.ControlAssistant.OnPressEndSlot = null;
            typeof(FacebookActions).GetField("OnFbLogin", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Engine.AssetsRoot = Repo.Path("Assets");
            Application.persistentDataPath = dataFolder ?? Directory.CreateTempSubdirectory("garden").FullName;
        }

        /// <summary>GameStart loaded, until its start screen is open (before Start is pressed).</summary>
        public static void OpenStartScreen()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.GameStart);
            Engine.RunUntil(() => Scenes.StartScreen != null && Scenes.StartScreen.IsWindowCompletelyOpen(), 5);
        }

        public static UIBaseWindow Window(string name) => UIMainController.Instance.GetWindow(name);
        public static T Window<T>(string name) where T : UIBaseWindow => UIMainController.Instance.GetWindow<T>(name);
        public static bool Opens(UIBaseWindow window) => Engine.RunUntil(window.IsWindowCompletelyOpen, 10);
        public static void Press(GameObject button) => button.GetComponent<Button>().onClick.Invoke();
        public static void Press(Component owner, string button) => Press(owner.transform.Find(button).gameObject);

        /// <summary>
        /// Something a player's finger does, made in a frame as a player's press is: a scene it loads comes at the
        /// frame's end, after the rest of what it does.
        /// </summary>
        public static void InFrame(Action press)
        {
            var finger = new GameObject("Finger").AddComponent<Finger>();
            finger.Press = press;
            Engine.Frame();
            if (finger.Error != null) ExceptionDispatchInfo.Capture(finger.Error).Throw();
        }

        sealed class Finger : MonoBehaviour
        {
            public Action Press;
            public Exception Error;

            void Update()
            {
                try { Press?.Invoke(); }
                catch (Exception e) { Error = e; }
                Press = null;
            }
        }
    }
}
