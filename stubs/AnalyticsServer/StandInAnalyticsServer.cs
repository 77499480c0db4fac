// Stand-in for the analytics server: the HTTP end that MohicanAnalytics and SelladorAnalytics post their forms to
// (GeneralSettings.mohicanAnalyticsUrl) and the TCP end that ServerComm/ClientSocket speak to (main server and game
// server in one), both on 127.0.0.1 and sharing one set of accounts. It records every form and every message it gets.
// - HTTP: any path; an urlencoded form whose "action" names the operation. CreateAccount (snType, snUserId) and
//   SocialLogin (snType, snToken) find or make the account of that identity, start a session and answer
//   {"loginResponse":{userId, sessionId, level, score, lives, softCurrency, hardCurrency, energy}}; UserSNConnect
//   (connectedSNType, connectedSNToken) answers {"success":true,"loginResponse":…} with the account that identity is
//   bound to (binding it to the caller's account when it is free, else moving the caller's session and device
//   identities to that account); the reporting actions answer {"success":1}, or
//   {"success":0,"error":"session expired"} when userId/sessionId name no live session; GameError needs no session.
// - TCP, ClientSocket's framing: int32 length (little-endian, counting the id and body) + uint16 message id + protobuf
//   body, one reply frame for every request. GET_GAME_SERVER_INFO → GetGameServerInfoResponse pointing at this
//   listener (127.0.0.1, TcpPort), or updateRequired when UpdateRequired is set; CREATE_ACCOUNT → CreateAccountResponse;
//   LOGIN → LoginResponse (userId/sessionId -1 for an identity with no account); USER_SN_CONNECT →
//   UserSNConnectResponse; every other request → its response id (request id + 1), or SESSION_EXPIRED_RESPONSE (10)
//   when its sessionId/userId name no live session, with the ProtocolMessagesIds wrapper {messageId} as the body (not
//   an empty one: ClientSocket's zero-byte Receive of an empty body blocks on .NET until more data comes).
// - The account keeps what the reports tell: UpdateUserInfo sets score/lives/currencies/energy, a won LevelEnd raises
//   level, SetUserPnToken sets the push token, Logout ends the session, UserSNDisconnect drops the social identities.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using jaldator.protocol;
using Ids = jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum;

namespace AnalyticsServerStandIn
{
    public class Identity
    {
        public int SnType;
        public string SnUserId;
    }

    public class AnalyticsAccount
    {
        public int UserId;
        public List<Identity> Identities = new List<Identity>();
        public int Level;
        public int Score;
        public int Lives;
        public int SoftCurrency;
        public int HardCurrency;
        public int Energy;
        public string PnToken;
    }

    public class FormPost
    {
        public string Action;
        public Dictionary<string, string> Fields;
    }

    public class TcpMessage
    {
        public Ids Id;
        public object Message;
    }

    public class StandInAnalyticsServer
    {
        static readonly Dictionary<Ids, Type> RequestTypes = new Dictionary<Ids, Type>
        {
            { Ids.GET_GAME_SERVER_INFO_REQUEST, typeof(GetGameServerInfoRequest) },
            { Ids.CREATE_ACCOUNT_REQUEST, typeof(CreateAccountRequest) },
            { Ids.LOGIN_REQUEST, typeof(LoginRequest) },
            { Ids.LOGOUT_REQUEST, typeof(LogoutRequest) },
            { Ids.USER_SN_CONNECT_REQUEST, typeof(UserSNConnectRequest) },
            { Ids.USER_SN_DISCONNECT_REQUEST, typeof(UserSNDisconnectRequest) },
            { Ids.USER_ACTIVE_REQUEST, typeof(UserActiveRequest) },
            { Ids.LEVEL_END_REQUEST, typeof(LevelEndRequest) },
            { Ids.ITEM_PURCHASED_REQUEST, typeof(ItemPurchasedRequest) },
            { Ids.ITEM_USED_REQUEST, typeof(ItemUsedRequest) },
            { Ids.KEEP_ALIVE_REQUEST, typeof(KeepAliveRequest) },
            { Ids.SET_USER_PN_TOKEN_REQUEST, typeof(SetUserPnTokenRequest) },
            { Ids.UPDATE_USER_INFO_REQUEST, typeof(UpdateUserInfoRequest) },
            { Ids.INSERT_USER_BONUS_REQUEST, typeof(InsertUserBonusRequest) },
            { Ids.INSERT_USER_CHEAT_REQUEST, typeof(InsertUserCheatRequest) },
            { Ids.ON_QUEST_COMPLETED_REQUEST, typeof(OnQuestCompletedRequest) },
            { Ids.ON_BUILD_SPEED_UP_REQUEST, typeof(OnBuildUpSpeedRequest) },
            { Ids.ON_USER_RATE_APP_REQUEST, typeof(OnUserRateAppRequest) },
            { Ids.ON_USER_INVITE_FRIENDS_REQUEST, typeof(OnUserInviteFriendsRequest) },
            { Ids.ON_USER_LIVES_ACTION_REQUEST, typeof(OnUserLivesActionRequest) },
            { Ids.ON_USER_LIVES_REACTION_REQUEST, typeof(OnUserLivesReactionRequest) },
            { Ids.ON_BUILDING_CUSTOMIZED_REQUEST, typeof(OnBuildingCustomizedRequest) },
            { Ids.ON_PN_REACTION_REQUEST, typeof(OnPnReactionRequest) },
        };

        HttpListener _http;
        TcpListener _tcp;
        int _nextUserId = 1;
        long _nextSessionId = 1000;

        // Lock on Sync while reading the lists from another thread.
        public object Sync { get; } = new object();
        public List<AnalyticsAccount> Accounts { get; } = new List<AnalyticsAccount>();
        // Live sessions: session id → user id.
        public Dictionary<long, int> Sessions { get; } = new Dictionary<long, int>();
        public List<FormPost> FormPosts { get; } = new List<FormPost>();
        public List<TcpMessage> TcpMessages { get; } = new List<TcpMessage>();
        public int HttpPort { get; private set; }
        public int TcpPort { get; private set; }
        public string Url => "http://127.0.0.1:" + HttpPort + "/";

        // Setting: GetGameServerInfo answers "update required" (ServerComm then calls its onUpdateRequired).
        public bool UpdateRequired;

        // Port 0: a free port.
        public void Start(int httpPort, int tcpPort)
        {
            _tcp = new TcpListener(IPAddress.Loopback, tcpPort);
            _tcp.Start();
            TcpPort = ((IPEndPoint)_tcp.LocalEndpoint).Port;
            HttpPort = httpPort != 0 ? httpPort : FreePort();
            _http = new HttpListener();
            _http.Prefixes.Add(Url);
            _http.Start();
            Task.Run(HttpLoop);
            Task.Run(TcpLoop);
        }

        public void Stop()
        {
            var http = _http;
            var tcp = _tcp;
            _http = null;
            _tcp = null;
            http?.Close();
            tcp?.Stop();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // ---- HTTP (MohicanAnalytics, SelladorAnalytics) ----

        async Task HttpLoop()
        {
            var listener = _http;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
                var fields = new Dictionary<string, string>();
                foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                    fields[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }

                JsonObject reply;
                lock (Sync)
                {
                    string action;
                    fields.TryGetValue("action", out action);
                    FormPosts.Add(new FormPost { Action = action, Fields = fields });
                    reply = Answer(action, fields);
                }
                var bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Analytics server stand-in: " + e);
                try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
            }
        }

        JsonObject Answer(string action, Dictionary<string, string> fields)
        {
            switch (action)
            {
                case "CreateAccount":
                    return new JsonObject { ["loginResponse"] = Json(LogIn(FindOrCreate(Int(fields, "snType"), Field(fields, "snUserId")))) };
                case "SocialLogin":
                    return new JsonObject { ["loginResponse"] = Json(LogIn(FindOrCreate(Int(fields, "snType"), Field(fields, "snToken")))) };
                case "GameError":
                    return new JsonObject { ["success"] = 1 };
            }

            long sessionId;
            long.TryParse(Field(fields, "sessionId"), out sessionId);
            var account = Live(sessionId, Int(fields, "userId"));
            if (account == null)
            {
                if (action == "UserSNConnect") return new JsonObject { ["success"] = false };
                return new JsonObject { ["success"] = 0, ["error"] = "session expired" };
            }

            switch (action)
            {
                case "UserSNConnect":
                {
                    var owner = Connect(account, sessionId, Int(fields, "connectedSNType"), Field(fields, "connectedSNToken"));
                    return new JsonObject { ["success"] = true, ["loginResponse"] = Json(Response(owner, sessionId)) };
                }
                case "UserSNDisconnect":
                    account.Identities.RemoveAll(i => IsSocial(i.SnType));
                    break;
                case "UpdateUserInfo":
                    account.Score = Int(fields, "score");
                    account.Lives = Int(fields, "lives");
                    account.SoftCurrency = Int(fields, "softCurrency");
                    account.HardCurrency = Int(fields, "hardCurrency");
                    account.Energy = Int(fields, "energy");
                    break;
                case "LevelEnd":
                    if (Int(fields, "won") != 0) account.Level = Math.Max(account.Level, Int(fields, "levelId"));
                    break;
                case "SetUserPnToken":
                    account.PnToken = Field(fields, "pnToken");
                    break;
            }
            return new JsonObject { ["success"] = 1 };
        }

        static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : null;
        }

        static int Int(Dictionary<string, string> fields, string name)
        {
            int value;
            return int.TryParse(Field(fields, name), out value) ? value : -1;
        }

        static JsonObject Json(LoginResponse r) => new JsonObject
        {
            ["userId"] = r.userId, ["sessionId"] = r.sessionId, ["level"] = r.level, ["score"] = r.score,
            ["lives"] = r.lives, ["softCurrency"] = r.softCurrency, ["hardCurrency"] = r.hardCurrency, ["energy"] = r.energy
        };

        // ---- accounts (shared by both ends) ----

        static bool IsSocial(int snType) => snType == (int)SNType.SNTypeEnum.FACEBOOK || snType == (int)SNType.SNTypeEnum.VK;

        AnalyticsAccount Owner(int snType, string snUserId)
        {
            return Accounts.FirstOrDefault(a => a.Identities.Any(i => i.SnType == snType && i.SnUserId == snUserId));
        }

        AnalyticsAccount FindOrCreate(int snType, string snUserId)
        {
            var account = Owner(snType, snUserId);
            if (account == null)
            {
                account = new AnalyticsAccount { UserId = _nextUserId++ };
                account.Identities.Add(new Identity { SnType = snType, SnUserId = snUserId });
                Accounts.Add(account);
            }
            return account;
        }

        LoginResponse LogIn(AnalyticsAccount account)
        {
            long sessionId = _nextSessionId++;
            Sessions[sessionId] = account.UserId;
            return Response(account, sessionId);
        }

        static LoginResponse Response(AnalyticsAccount account, long sessionId) => new LoginResponse
        {
            userId = account.UserId, sessionId = sessionId, level = account.Level, score = account.Score, lives = account.Lives,
            softCurrency = account.SoftCurrency, hardCurrency = account.HardCurrency, energy = account.Energy
        };

        AnalyticsAccount Live(long sessionId, int userId)
        {
            int owner;
            if (!Sessions.TryGetValue(sessionId, out owner) || owner != userId) return null;
            return Accounts.FirstOrDefault(a => a.UserId == userId);
        }

        // The account the identity is bound to; a free identity is bound to the caller's account. When it is bound to
        // another account, the caller goes on as that one: its session and device identities move there.
        AnalyticsAccount Connect(AnalyticsAccount account, long sessionId, int snType, string snUserId)
        {
            var owner = Owner(snType, snUserId);
            if (owner == null)
            {
                account.Identities.Add(new Identity { SnType = snType, SnUserId = snUserId });
                return account;
            }
            if (owner != account)
            {
                Sessions[sessionId] = owner.UserId;
                owner.Identities.AddRange(account.Identities.Where(i => !IsSocial(i.SnType)));
                account.Identities.RemoveAll(i => !IsSocial(i.SnType));
            }
            return owner;
        }

        // ---- TCP (ServerComm/ClientSocket) ----

        async Task TcpLoop()
        {
            var listener = _tcp;
            while (listener != null)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                _ = Task.Run(() => Converse(client));
            }
        }

        void Converse(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var header = new byte[6];
                    while (ReadFully(stream, header))
                    {
                        int length = BitConverter.ToInt32(header, 0);
                        var id = (Ids)BitConverter.ToUInt16(header, 4);
                        if (length < 2) return;
                        var body = new byte[length - 2];
                        if (!ReadFully(stream, body)) return;

                        Ids replyId;
                        object reply;
                        lock (Sync)
                            reply = Reply(id, body, out replyId);

                        // A reply without a message of its own carries the ProtocolMessagesIds wrapper naming it: an
                        // empty body would leave ClientSocket waiting in a zero-byte Receive, which blocks on .NET.
                        byte[] replyBody;
                        using (var ms = new MemoryStream())
                        {
                            ProtoBuf.Serializer.NonGeneric.Serialize(ms, reply ?? new ProtocolMessagesIds { messageId = (int)replyId });
                            replyBody = ms.ToArray();
                        }
                        var frame = new byte[6 + replyBody.Length];
                        BitConverter.GetBytes(replyBody.Length + 2).CopyTo(frame, 0);
                        BitConverter.GetBytes((ushort)replyId).CopyTo(frame, 4);
                        replyBody.CopyTo(frame, 6);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                }
            }
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0) return false;
                offset += read;
            }
            return true;
        }

        // The reply to one request (null: none of its own) and its id.
        object Reply(Ids id, byte[] body, out Ids replyId)
        {
            replyId = id + 1;
            Type type;
            if (!RequestTypes.TryGetValue(id, out type))
            {
                TcpMessages.Add(new TcpMessage { Id = id, Message = null });
                return null;
            }
            object request;
            using (var ms = new MemoryStream(body))
                request = ProtoBuf.Serializer.NonGeneric.Deserialize(type, ms);
            TcpMessages.Add(new TcpMessage { Id = id, Message = request });

            switch (request)
            {
                case GetGameServerInfoRequest _:
                    return UpdateRequired
                        ? new GetGameServerInfoResponse { updateRequired = true }
                        : new GetGameServerInfoResponse { updateRequired = false, ip = "127.0.0.1", port = TcpPort };
                case CreateAccountRequest r:
                    return new CreateAccountResponse { loginResponse = LogIn(FindOrCreate((int)r.snType.snType, r.snUserId)) };
                case LoginRequest r:
                {
                    var account = Owner((int)r.snType.snType, r.snUserId);
                    return account != null ? LogIn(account) : new LoginResponse { userId = -1, sessionId = -1 };
                }
            }

            long sessionId = (long)type.GetProperty("sessionId").GetValue(request);
            int userId = (int)type.GetProperty("userId").GetValue(request);
            var caller = Live(sessionId, userId);
            if (caller == null)
            {
                replyId = Ids.SESSION_EXPIRED_RESPONSE;
                return null;
            }

            switch (request)
            {
                case UserSNConnectRequest r:
                    return new UserSNConnectResponse { success = true, loginResponse = Response(Connect(caller, sessionId, (int)r.connectedSNType.snType, r.connectedSNUserId), sessionId) };
                case UserSNDisconnectRequest _:
                    caller.Identities.RemoveAll(i => IsSocial(i.SnType));
                    break;
                case LogoutRequest _:
                    Sessions.Remove(sessionId);
                    break;
                case UpdateUserInfoRequest r:
                    caller.Score = r.score;
                    caller.Lives = r.lives;
                    caller.SoftCurrency = r.softCurrency;
                    caller.HardCurrency = r.hardCurrency;
                    caller.Energy = r.energy;
                    break;
                case LevelEndRequest r:
                    if (r.won) caller.Level = Math.Max(caller.Level, r.levelId);
                    break;
                case SetUserPnTokenRequest r:
                    caller.PnToken = r.pnToken;
                    break;
            }
            return null;
        }
    }
}
