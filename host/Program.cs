// The host example: plays Unity's part in starting the game, and no more. It points the engine stand-in at the
// project's Assets folder, sets the app's data folder and the device id, starts the stand-in game and analytics
// servers (unless told not to), registers the scene builders (Scenes.cs), loads GameStart, presses the start
// screen's Start button as a player would, and runs frames until the garden runs or the time limit passes. What the
// game logs goes to the console; the host's own lines start with "[host]".
//
// Options (an option, else the environment variable, else the default):
//   --data DIR          GAME_DATA          ~/.garden-game   the app's persistent data folder (saves, PlayerPrefs, cache)
//   --device-id ID      GAME_DEVICE_ID     (engine default)  SystemInfo.deviceUniqueIdentifier
//   --seconds N                            300              simulated seconds to wait for the garden
//   --stay N                               5                simulated seconds to keep the garden running after that
//   --port N            GAMESERVER_PORT    8085             the game server stand-in's port (0: a free one)
//   --analytics-port N  ANALYTICS_HTTP_PORT 8086            the analytics stand-in's HTTP port (0: a free one)
//   --no-servers                                            start no stand-in server (the settings' URLs are used)
//   --assets DIR                           <repo>/Assets    the project's Assets folder
using System;
using System.IO;
using AnalyticsServerStandIn;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string assets = Path.GetFullPath(Option(args, "--assets", null) ?? FindAssets());
            string data = Path.GetFullPath(Option(args, "--data", "GAME_DATA") ??
                                           Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".garden-game"));
            string deviceId = Option(args, "--device-id", "GAME_DEVICE_ID");
            float seconds = float.Parse(Option(args, "--seconds", null) ?? "300", System.Globalization.CultureInfo.InvariantCulture);
            float stay = float.Parse(Option(args, "--stay", null) ?? "5", System.Globalization.CultureInfo.InvariantCulture);
            bool servers = Array.IndexOf(args, "--no-servers") < 0;

            Engine.AssetsRoot = assets;
            Application.persistentDataPath = data;
            if (deviceId != null) SystemInfo.deviceUniqueIdentifier = deviceId;
            Log("assets " + assets + ", data " + data + ", device " + SystemInfo.deviceUniqueIdentifier);

            StandInGameServer gameServer = null;
            StandInAnalyticsServer analyticsServer = null;
            try
            {
                if (servers)
                {
                    gameServer = new StandInGameServer();
                    gameServer.Start(int.Parse(Option(args, "--port", "GAMESERVER_PORT") ?? "8085"), assets, Path.Combine(data, "gameserver"));
                    analyticsServer = new StandInAnalyticsServer();
                    analyticsServer.Start(int.Parse(Option(args, "--analytics-port", "ANALYTICS_HTTP_PORT") ?? "8086"), 0);
                    Log("game server stand-in on " + gameServer.BaseUrl + ", analytics stand-in on " + analyticsServer.Url);

                    // The settings name the default ports; the servers' actual addresses go to the game, as a build of it
                    // for another port would have them.
                    var settings = ResourceManager.GetGeneralSettings();
                    settings.serverBaseUrl = gameServer.BaseUrl;
                    settings.mohicanAnalyticsUrl = analyticsServer.Url;
                    RouteFacebook(gameServer);
                }

                Scenes.Register();
                SceneManager.LoadScene(Scenes.GameStart);
                Engine.RunUntil(() => Scenes.StartScreen != null && Scenes.StartScreen.IsWindowCompletelyOpen(), 5f);

                Log("pressing Start");
                Scenes.PressStart();
                bool running = Engine.RunUntil(Scenes.GardenIsRunning, seconds);

                if (running)
                {
                    var game = GameController.Instance;
                    Log(string.Format("the garden runs after {0:0.0} s: level {1}, hearts {2}, coins {3}, stars {4}, chapter {5}",
                        Time.time, game.GetMatch3Level(), game.GetHearts(), game.GetCoins(), game.GetStars(),
                        Assets.Scripts.Quests.QuestSystem.Instance.CurrentChaperId));
                    Engine.RunUntil(() => false, stay);
                    Log(string.Format("still in {0} at {1:0.0} s", SceneManager.GetActiveScene().name, Time.time));
                }
                else
                {
                    Log(string.Format("the garden is not running after {0:0.0} s (scene {1})", Time.time, SceneManager.GetActiveScene().name));
                }

                Engine.Quit();
                return running ? 0 : 1;
            }
            finally
            {
                gameServer?.Stop();
                analyticsServer?.Stop();
            }
        }

        /// <summary>
        /// Points Facebook's address, which the game checks before each Facebook log-in (NetworkUtilities), at the game
        /// server stand-in on this machine, which answers it.
        /// </summary>
        public static void RouteFacebook(StandInGameServer server) => Engine.Hosts["https://m.facebook.com/"] = server.BaseUrl + "v2/versions";

        static void Log(string message) => Console.WriteLine("[host] " + message);

        static string Option(string[] args, string name, string variable)
        {
            int i = Array.IndexOf(args, name);
            if (i >= 0 && i + 1 < args.Length) return args[i + 1];
            string value = variable == null ? null : Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        // The Assets folder next to Game.slnx, looked for from the working folder and from the program's folder up.
        static string FindAssets()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "Game.slnx")))
                        return Path.Combine(dir.FullName, "Assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }
    }
}
