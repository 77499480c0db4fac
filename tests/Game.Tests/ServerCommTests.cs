using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using jaldator.protocol;
using ProtoBuf;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ServerCommTests
    {
        [Fact]
        public void RequestsAndAnswersCrossTheFramedProtocolFromMainServerToAccount()
        {
            Engine.Reset();
            Application.persistentDataPath = Directory.CreateTempSubdirectory("servercomm").FullName;
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            // One request and its answer per connection, framed as ClientSocket frames them: int32 length, uint16 id, body.
            T Serve<T>(ProtocolMessagesIds.ProtocolMessagesIdsEnum answerId, Func<T, IExtensible> answer)
            {
                using var client = server.AcceptTcpClient();
                var stream = client.GetStream();
                var header = new byte[6];
                stream.ReadExactly(header);
                var body = new byte[BitConverter.ToInt32(header, 0) - 2];
                stream.ReadExactly(body);
                var request = Serializer.Deserialize<T>(new MemoryStream(body));
                var reply = new MemoryStream();
                Serializer.Serialize(reply, answer(request));
                stream.Write(BitConverter.GetBytes((int)reply.Length + 2));
                stream.Write(BitConverter.GetBytes((short)answerId));
                stream.Write(reply.ToArray());
                return request;
            }
            var go = new GameObject("ServerComm");
            go.SetActive(false);
            var comm = go.AddComponent<ServerComm>();
            typeof(ServerComm).GetField("mainServerIp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(comm, "127.0.0.1");
            typeof(ServerComm).GetField("mainServerPort", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(comm, port);
            go.SetActive(true);
            int coins = -1;

            comm.Init(SNType.SNTypeEnum.MOBILE_ANDROID, "device-1", ClientType.ClientTypeEnum.ANDROID, "en", null,
                (ok, level, score, lives, soft, hard, energy) => coins = soft);
            var served = Task.Run(() => (
                Serve<GetGameServerInfoRequest>(ProtocolMessagesIds.ProtocolMessagesIdsEnum.GET_GAME_SERVER_INFO_RESPONSE,
                    r => new GetGameServerInfoResponse { ip = "127.0.0.1", port = port }),
                Serve<CreateAccountRequest>(ProtocolMessagesIds.ProtocolMessagesIdsEnum.CREATE_ACCOUNT_RESPONSE,
                    r => new CreateAccountResponse { loginResponse = new LoginResponse { userId = 42, sessionId = 7, softCurrency = 500 } })));
            Engine.RunUntil(() => { Thread.Sleep(5); return comm.IsReady(); }, 60);

            Assert.True(served.Wait(1000));
            server.Stop();
            Assert.Equal(1, served.Result.Item1.gameId);
            Assert.Equal("device-1", served.Result.Item2.snUserId);
            Assert.Equal(500, coins);
            Assert.Equal(42, PlayerPrefs.GetInt("SC_userId", -1));
        }
    }
}
