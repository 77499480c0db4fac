// Stand-in for the game's server: the console start of StandInGameServer.
// Settings (argument, else environment variable, else default):
//   --port N       GAMESERVER_PORT    8085        HTTP port on 127.0.0.1 (0: a free one)
//   --assets PATH  GAMESERVER_ASSETS  ./Assets    the project's Assets folder, served as the asset bundles
//   --data PATH    GAMESERVER_DATA    (none)      folder that keeps the server's state between runs; none: memory only
//   --stdin                                       also stop when standard input closes (for a parent process)
// Stops on Ctrl+C or SIGTERM.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = int.Parse(Setting(args, "--port", "GAMESERVER_PORT") ?? "8085");
            string assets = Path.GetFullPath(Setting(args, "--assets", "GAMESERVER_ASSETS") ?? "Assets");
            string data = Setting(args, "--data", "GAMESERVER_DATA");

            var server = new StandInGameServer();
            server.Start(port, assets, data);
            Console.WriteLine("Game server stand-in on " + server.BaseUrl + " (assets " + assets + ", state " + (data ?? "in memory") + ")");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
            {
                if (Array.IndexOf(args, "--stdin") >= 0)
                    new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
                stop.Wait();
            }
            server.Stop();
            return 0;
        }

        static string Setting(string[] args, string name, string variable)
        {
            int i = Array.IndexOf(args, name);
            if (i >= 0 && i + 1 < args.Length) return args[i + 1];
            string value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
