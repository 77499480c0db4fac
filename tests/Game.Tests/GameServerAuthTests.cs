/*
 * Checks that GameServerAPI.Post sends the Authorization header of each auth type to the
 * configured server base URL. The test points the shared general settings at a local HttpListener
 * on a free port and logs in through the Facebook SDK. Then, for each type, it posts one request,
 * reads that request on the listener, checks its path and header, and answers it.
 */
using System.Net;
using System.Net.Sockets;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class GameServerAuthTests
    {
        [Fact]
        public void RequestsCarryTheAuthorizationOfTheLoggedInAccountForEachAuthType()
        {
            Garden.NewProcess();
            // Port 0 makes the system pick a free port; the port is read and released so that the
            // HttpListener can take it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            var settings = ResourceManager.GetGeneralSettings();
            var oldUrl = settings.serverBaseUrl;
            settings.serverBaseUrl = url;
            var api = new GameObject("GameServerAPI").AddComponent<GameServerAPI>();
            FacebookActions.InitFbSdk();
            FB.LogInWithReadPermissions(new[] { "public_profile" });
            Engine.Frame();
            // The account as GameServer makes it from a login answer: id, token, session.
            var account = new GameServerAccount("42", "token-1", "session-1");

            try
            {
                foreach (var (type, expected) in new[] { (GameServerAuthType.Session, "Session session-1"),
                    (GameServerAuthType.Bearer, "Bearer token-1"), (GameServerAuthType.Facebook, "Facebook " + FB.LocalUser.Token) })
                {
                    api.Post(new GameServerPostRequest { path = "state.check" }, account, type);
                    var request = server.GetContextAsync();
                    Assert.True(request.Wait(10000));
                    Assert.Equal("/v2/state.check", request.Result.Request.Url.AbsolutePath);
                    Assert.Equal(expected, request.Result.Request.Headers["Authorization"]);
                    // Closing the response answers the request, and the frame then runs with that
                    // answer before the next type is posted.
                    request.Result.Response.Close();
                    Engine.Frame();
                }
            }
            finally
            {
                // The settings object is shared by later tests, so the old URL is put back even
                // when an assertion fails.
                settings.serverBaseUrl = oldUrl;
                FB.LogOut();
            }
        }
    }
}
