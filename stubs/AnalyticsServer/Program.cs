// Stand-in for the analytics server: the console start of StandInAnalyticsServer.
// Settings (argument, else environment variable, else default):
//   --http-port N   ANALYTICS_HTTP_PORT   8086   HTTP port on 127.0.0.1 for MohicanAnalytics (0: a free one)
//   --tcp-port N    ANALYTICS_TCP_PORT    8087   TCP port on 127.0.0.1 for ServerComm (0: a free one)
//   --stdin                                      also stop when standard input closes (for a parent process)
// Stops on Ctrl+C or SIGTERM.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace AnalyticsServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int httpPort = int.Parse(Setting(args, "--http-port", "ANALYTICS_HTTP_PORT") ?? "8086");
            int tcpPort = int.Parse(Setting(args, "--tcp-port", "ANALYTICS_TCP_PORT") ?? "8087");

            var server = new StandInAnalyticsServer();
            server.Start(httpPort, tcpPort);
            Console.WriteLine("Analytics server stand-in on " + server.Url + " and tcp 127.0.0.1:" + server.TcpPort);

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
