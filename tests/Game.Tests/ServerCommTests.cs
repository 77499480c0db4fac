/*
 * Tests the game's ServerComm against a local analytics server over TCP. Start creates the
 * component on an inactive object, sets its private server address and port by reflection,
 * activates it, calls Init and waits for IsReady. Quit runs the program's quit and fails the test
 * if any exception is logged meanwhile. The first test follows an account from its creation
 * through a level report and a keep-alive to a login with the saved id, made by a new process over
 * the same data folder. The second holds the server's lock so that a connect request is made while
 * a level report still waits, then checks that the connect gets its own answer.
 */
extern alias analytics;
using System.Linq;
using System.Reflection;
using System.Threading;
using analytics::AnalyticsServerStandIn;
using jaldator.protocol;
using UnityEngine;
using Xunit;
using Ids = analytics::jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ServerCommTests
    {
        // A ServerComm as a scene carries it, its main server set to the stand-in's TCP side, started through Init.
        static ServerComm Start(int port, ServerComm.OnLoginResponseCallback loggedIn)
        {
            var go = new GameObject("ServerComm");
            // The object stays inactive while the private fields are set, so they are in place
            // before the component becomes active.
            go.SetActive(false);
            var comm = go.AddComponent<ServerComm>();
            typeof(ServerComm).GetField("mainServerIp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(comm, "127.0.0.1");
            typeof(ServerComm).GetField("mainServerPort", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(comm, port);
            go.SetActive(true);
            comm.Init(SNType.SNTypeEnum.MOBILE_ANDROID, "device-1", ClientType.ClientTypeEnum.ANDROID, "en", null, loggedIn);
            // Each probe sleeps 5 ms, which lets the socket's worker make progress between frames.
            Assert.True(Engine.RunUntil(() => { Thread.Sleep(5); return comm.IsReady(); }, 60));
            Thread.Sleep(100); // the worker closes its connection once the answer is in
            return comm;
        }

        // The program's quit (ServerComm logs out and disconnects), which logs no exception.
        static void Quit()
        {
            var exceptions = new System.Collections.Generic.List<string>();
            // Only messages of type Exception are collected; errors and warnings are let through.
            Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) exceptions.Add(text + trace); };
            Application.logMessageReceived += log;
            Engine.Quit();
            // The handler is removed right after the quit, so logs from later tests are not
            // collected here.
            Application.logMessageReceived -= log;
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ServerCommMakesAnAccountReportsKeepsAliveAndLogsInWithTheSavedIdNextTime()
        {
            Garden.NewProcess();
            // The data folder is kept so that the second process later opens the same saved prefs.
            string data = Application.persistentDataPath;
            var server = new StandInAnalyticsServer();
            server.Start(0, 0);
            try
            {
                bool loggedIn = false;
                var comm = Start(server.TcpPort, (ok, level, score, lives, soft, hard, energy) => loggedIn = ok);
                Assert.True(comm.OnLevelEnd(3, true, 5, 60));
                // Four minutes without traffic: a keep-alive.
                Assert.True(Engine.RunUntil(() => { Thread.Sleep(1); lock (server.Sync) return server.TcpMessages.Any(m => m.Id == Ids.KEEP_ALIVE_REQUEST); }, 300, 1f));

                lock (server.Sync)
                {
                    var account = server.Accounts.Single();
                    // The server must have received exactly these four requests, in this order:
                    // server info, account creation, the level end and the keep-alive.
                    Assert.Equal(new[] { Ids.GET_GAME_SERVER_INFO_REQUEST, Ids.CREATE_ACCOUNT_REQUEST, Ids.LEVEL_END_REQUEST, Ids.KEEP_ALIVE_REQUEST },
                        server.TcpMessages.Select(m => m.Id));
                    // The level end reported level 3, and the server stored it on the account.
                    Assert.Equal(3, account.Level);
                    // The id the server assigned is the one ServerComm saved under SC_userId; the
                    // default of -1 makes a missing key fail the check.
                    Assert.Equal(account.UserId, PlayerPrefs.GetInt("SC_userId", -1));
                }
                Assert.True(loggedIn);
                Quit();

                // The next launch logs in with the saved id.
                Garden.NewProcess(data);
                Start(server.TcpPort, null);
                lock (server.Sync)
                {
                    // A login as the newest request, with still only one account, means the saved
                    // id was reused and no new account was made.
                    Assert.Equal(Ids.LOGIN_REQUEST, server.TcpMessages.Last().Id);
                    Assert.Single(server.Accounts);
                }
                Quit();
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void AConnectAskedForWhileAReportAwaitsItsAnswerGetsItsOwnAnswer()
        {
            Garden.NewProcess();
            var server = new StandInAnalyticsServer();
            server.Start(0, 0);
            try
            {
                var comm = Start(server.TcpPort, null);
                // cs is ServerComm's private socket, read through reflection so its connection can
                // be watched.
                var socket = (ClientSocket)typeof(ServerComm).GetField("cs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(comm);
                bool? connected = null;
                // A slow server: the Facebook connect is asked for while the socket still waits on the level end's answer.
                lock (server.Sync)
                {
                    // The level end is sent, and the socket seen connected, while this test holds
                    // the server's lock; the connect request is then made before the lock is
                    // released.
                    Assert.True(comm.OnLevelEnd(3, true, 5, 60));
                    Assert.True(SpinWait.SpinUntil(socket.IsConnected, 5000));
                    Assert.True(comm.OnUserSNConnect(SNType.SNTypeEnum.FACEBOOK, "fb-1", (ok, level, score, lives, soft, hard, energy) => connected = ok));
                }
                Assert.True(Engine.RunUntil(() => { Thread.Sleep(5); return connected != null; }, 10));
                // The callback must report success, not merely be called.
                Assert.True(connected);
                Quit();
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
