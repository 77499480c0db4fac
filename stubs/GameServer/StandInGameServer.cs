// Stand-in for the game's server: the v2 HTTP game server that GameServer/GameServerAPI and Assets.Scripts.Server.Server
// call (notes/services.md §2.1), on 127.0.0.1. It keeps accounts, tokens, sessions, saves, gifts, offline events,
// tracked events, notifications and deposits in memory, or in a folder when one is given, and answers from them in
// the envelope GameServerAPI.ProcessResponse reads: {"status":"ok","data":…} or {"status":"error","code":n,"message":…}
// (always HTTP 200 with a JSON object, so the game sees a game error and not a transport error).
// - Auth: "Session <id>" for state.*, track*, invitations; "Bearer <game token>" for link.service; "Session" or
//   "Facebook <access token>" for gifts.* and notifications.enqueue. X-Signature is read and ignored.
// - link.login: the first login (no token) makes an account (id, token, session), or answers the account a sign-in
//   service in the body is bound to; the same token goes on with a new session; a sign-in service (facebook/gplay/
//   gamecenter) bound to another account than the token's answers that other account with "reason" = the service (the
//   clash GameServer.OnLogin resolves); a token the server does not know is refused (error 401). Sign-in services not
//   bound yet are bound to the answered account. Facebook users are keyed by the user id FacebookUsers gives for an
//   access token (the token itself when it has none).
// - state.save refuses with code 100 when the server holds a save whose date is not the body's "previous".
// - track.deposit grants (data {id, test}) only for a Google receipt that the billing stand-in made for a paid purchase:
//   payload {json, signature} with signature = base64 SHA-256 of json, purchaseState 0, a purchase token not used
//   before. Anything else is refused: {"status":"ok"} without data (the game's "Failed"). No key or setting passes it.
// - GET v2/bundles//android/<major>: {"data":{bundle: version}} for BundleNames; the version follows the content of the
//   Assets folder. GET v2-bundles/android/gv<major>/v<version>/<name>.bundle: the bundle as a zip (the form the engine
//   stand-in's WWW.LoadFromCacheOrDownload reads over HTTP) of the whole Assets folder, entries named "Assets/…", so
//   LoadAsset("Assets/SettingsBundles/quests.xml") finds Assets/SettingsBundles/quests.xml.
// - offers.list, advertising, events and invitations answer the settings Offers, AdUnits, Events and Invitations
//   (empty unless the host or a test puts something in, but Events: the server's daily challenges, read at Start from
//   events.json in its own folder); versions answers AndroidVersion/AndroidLeast (0: no gate).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public class Account
    {
        public string Id { get; set; }
        public string Token { get; set; }
        // Bound sign-in services: "facebook" → Facebook user id, "gplay"/"gamecenter" → that service's player id.
        public Dictionary<string, string> Services { get; set; } = new Dictionary<string, string>();
        public string Device { get; set; }
        // The last accepted save as JSON text (null: none) and the date the server gave it (ms).
        public string State { get; set; }
        public long SaveDate { get; set; }
        public string Lang { get; set; }
    }

    public class Deposit
    {
        public string Id { get; set; }
        public string AccountId { get; set; }
        public bool Accepted { get; set; }
        public string Refusal { get; set; }
        public bool Test { get; set; }
        public string OrderId { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public long Level { get; set; }
        public long Gold { get; set; }
        public string Iso { get; set; }
        public double Amount { get; set; }
    }

    public class OfflinePack
    {
        public string AccountId { get; set; }
        public string Session { get; set; }
        public string Body { get; set; }
    }

    public class TrackedEvent
    {
        public string AccountId { get; set; }
        public long Reason { get; set; }
        public long Level { get; set; }
    }

    public class Gift
    {
        public string From { get; set; }
        public string To { get; set; }
        public bool Request { get; set; }
        public bool Accepted { get; set; }
    }

    public class Notification
    {
        public string AccountId { get; set; }
        public string FacebookUser { get; set; }
        public string Template { get; set; }
        public long Timeout { get; set; }
    }

    // Everything the server keeps (written to <data folder>/gameserver-state.json when a folder is given).
    public class GameServerState
    {
        public int NextAccountId { get; set; } = 1;
        public long LastDate { get; set; }
        public List<Account> Accounts { get; set; } = new List<Account>();
        public Dictionary<string, string> Sessions { get; set; } = new Dictionary<string, string>();
        public List<Deposit> Deposits { get; set; } = new List<Deposit>();
        public List<OfflinePack> OfflinePacks { get; set; } = new List<OfflinePack>();
        public List<TrackedEvent> TrackedEvents { get; set; } = new List<TrackedEvent>();
        public List<Gift> Gifts { get; set; } = new List<Gift>();
        public List<Notification> Notifications { get; set; } = new List<Notification>();
    }

    public class RecordedRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public string Authorization { get; set; }
        public string Signature { get; set; }
        public string Body { get; set; }
    }

    public class StandInGameServer
    {
        // The bundles InitialBundlesLoader loads at start.
        public static readonly string[] StartBundles = { "commonresources", "settings", "uibundle", "location_all", "audioresources", "fonts" };

        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] SignInServices = { "facebook", "gplay", "gamecenter" };

        HttpListener _listener;
        string _assetsRoot;
        string _dataFile;
        byte[] _zip;
        int _zipVersion;

        // Lock on Sync while reading State or Requests from another thread.
        public object Sync { get; } = new object();
        public GameServerState State { get; private set; } = new GameServerState();
        public List<RecordedRequest> Requests { get; } = new List<RecordedRequest>();
        public int Port { get; private set; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        // Settings the host or a test may change.
        public int AndroidVersion;
        public int AndroidLeast;
        public List<string> BundleNames = new List<string>(StartBundles);
        public JsonObject Offers = new JsonObject { ["segments"] = new JsonArray(), ["list"] = new JsonArray() };
        public JsonArray AdUnits = new JsonArray();
        public JsonArray Events = new JsonArray();
        public JsonArray Invitations = new JsonArray();
        // Facebook access token → Facebook user id (what Facebook would tell the real server about a token).
        public Dictionary<string, string> FacebookUsers = new Dictionary<string, string>();

        // port 0: a free port. dataFolder null: state in memory only.
        public void Start(int port, string assetsRoot, string dataFolder = null)
        {
            _assetsRoot = assetsRoot;
            Events = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "events.json"))).AsArray();
            if (dataFolder != null)
            {
                Directory.CreateDirectory(dataFolder);
                _dataFile = Path.Combine(dataFolder, "gameserver-state.json");
                if (File.Exists(_dataFile))
                    State = JsonSerializer.Deserialize<GameServerState>(File.ReadAllText(_dataFile));
            }
            Port = port != 0 ? port : FreePort();
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(Loop);
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            listener?.Close();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Loop()
        {
            var listener = _listener;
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
                string path = context.Request.RawUrl ?? "/";
                int query = path.IndexOf('?');
                if (query >= 0) path = path.Substring(0, query);
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();

                int status = 200;
                string type = "application/json";
                byte[] answer;
                if (path.StartsWith("/v2-bundles/"))
                {
                    answer = BundleFile(path);
                    if (answer != null) type = "application/zip";
                    else
                    {
                        status = 404;
                        answer = Encoding.UTF8.GetBytes(Error(404, "no such bundle").ToJsonString(JsonOut));
                    }
                }
                else if (path.StartsWith("/v2/"))
                {
                    var reply = Answer(context.Request.HttpMethod, path.Substring(4), context.Request.Headers["Authorization"], context.Request.Headers["X-Signature"], text);
                    answer = Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOut));
                }
                else
                {
                    status = 404;
                    answer = Encoding.UTF8.GetBytes(Error(404, "not found").ToJsonString(JsonOut));
                }

                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = answer.Length;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Game server stand-in: " + e);
                try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
            }
        }

        JsonObject Answer(string method, string op, string authorization, string signature, string text)
        {
            lock (Sync)
            {
                Requests.Add(new RecordedRequest { Method = method, Path = op, Authorization = authorization, Signature = signature, Body = text });

                JsonElement body = default;
                if (!string.IsNullOrWhiteSpace(text))
                {
                    try { body = JsonDocument.Parse(text, new JsonDocumentOptions { AllowTrailingCommas = true }).RootElement.Clone(); }
                    catch (JsonException) { return Error(400, "body is not JSON"); }
                }

                if (op.StartsWith("bundles/")) return Ok(BundleList());

                string scheme = null, credential = null;
                if (!string.IsNullOrEmpty(authorization))
                {
                    int space = authorization.IndexOf(' ');
                    scheme = space < 0 ? authorization : authorization.Substring(0, space);
                    credential = space < 0 ? "" : authorization.Substring(space + 1).Trim();
                }

                JsonObject answer;
                switch (op)
                {
                    case "versions":
                        return Ok(new JsonObject { ["android"] = AndroidVersion, ["androidLeast"] = AndroidLeast });
                    case "offers.list":
                        return Ok(Offers.DeepClone());
                    case "advertising":
                        return Ok(AdUnits.DeepClone());
                    case "events":
                        return Ok(Events.DeepClone());
                    case "log":
                        return Ok(new JsonObject());
                    case "link.login":
                        answer = LinkLogin(body);
                        break;
                    case "link.service":
                        answer = LinkService(scheme == "Bearer" ? State.Accounts.FirstOrDefault(a => a.Token == credential) : null, body);
                        break;
                    case "state.load":
                    case "state.save":
                    case "state.check":
                    case "track":
                    case "track.offline":
                    case "track.deposit":
                    case "invitations":
                    {
                        Account account = null;
                        string accountId;
                        if (scheme == "Session" && State.Sessions.TryGetValue(credential, out accountId))
                            account = State.Accounts.FirstOrDefault(a => a.Id == accountId);
                        if (account == null) return Error(401, "unknown session");
                        answer = SessionCall(op, account, credential, body);
                        break;
                    }
                    case "gifts.list":
                    case "gifts.send":
                    case "gifts.accept":
                    case "notifications.enqueue":
                    {
                        Account account = null;
                        string facebookUser = null;
                        string accountId;
                        if (scheme == "Session" && State.Sessions.TryGetValue(credential, out accountId))
                        {
                            account = State.Accounts.FirstOrDefault(a => a.Id == accountId);
                            account?.Services.TryGetValue("facebook", out facebookUser);
                        }
                        else if (scheme == "Facebook" && !string.IsNullOrEmpty(credential))
                        {
                            facebookUser = FacebookUser(credential);
                            account = Owner("facebook", facebookUser);
                        }
                        if (account == null && facebookUser == null) return Error(401, "not authorized");
                        answer = FacebookCall(op, account, facebookUser, body);
                        break;
                    }
                    default:
                        return Error(404, "unknown method " + op);
                }
                SaveState();
                return answer;
            }
        }

        JsonObject LinkLogin(JsonElement body)
        {
            string token = Str(body, "token");
            Account byToken = string.IsNullOrEmpty(token) ? null : State.Accounts.FirstOrDefault(a => a.Token == token);

            var signIns = new List<KeyValuePair<string, string>>();
            foreach (var service in SignInServices)
            {
                string value = Str(body, service);
                if (!string.IsNullOrEmpty(value))
                    signIns.Add(new KeyValuePair<string, string>(service, service == "facebook" ? FacebookUser(value) : value));
            }

            Account bySignIn = null;
            string reason = null;
            foreach (var signIn in signIns)
            {
                bySignIn = Owner(signIn.Key, signIn.Value);
                if (bySignIn != null)
                {
                    reason = signIn.Key;
                    break;
                }
            }

            Account account;
            if (bySignIn != null && !string.IsNullOrEmpty(token) && bySignIn != byToken)
            {
                // The service is bound to another game account than the token's: answer that one, with the service as
                // the reason.
                account = bySignIn;
            }
            else
            {
                if (!string.IsNullOrEmpty(token) && byToken == null) return Error(401, "unknown token");
                reason = null;
                account = bySignIn ?? byToken;
                if (account == null)
                {
                    account = new Account { Id = (State.NextAccountId++).ToString(), Token = Guid.NewGuid().ToString("N") };
                    State.Accounts.Add(account);
                }
                foreach (var signIn in signIns)
                    if (Owner(signIn.Key, signIn.Value) == null)
                        account.Services[signIn.Key] = signIn.Value;
            }
            account.Device = Str(body, "device") ?? account.Device;

            string session = Guid.NewGuid().ToString("N");
            State.Sessions[session] = account.Id;
            var data = new JsonObject { ["id"] = account.Id, ["token"] = account.Token, ["session"] = session };
            if (reason != null) data["reason"] = reason;
            return Ok(data);
        }

        JsonObject LinkService(Account account, JsonElement body)
        {
            if (account == null) return Error(401, "unknown token");
            string service = Str(body, "service");
            string value = Str(body, "token");
            if (!SignInServices.Contains(service) || string.IsNullOrEmpty(value)) return Error(400, "no service to link");

            string key = service == "facebook" ? FacebookUser(value) : value;
            foreach (var other in State.Accounts)
                if (other.Services.TryGetValue(service, out var bound) && bound == key)
                    other.Services.Remove(service);
            account.Services[service] = key;
            return Ok(new JsonObject { ["id"] = account.Id });
        }

        JsonObject SessionCall(string op, Account account, string session, JsonElement body)
        {
            switch (op)
            {
                case "state.load":
                {
                    var data = new JsonObject { ["id"] = account.Id, ["date"] = account.SaveDate, ["ts"] = Now() };
                    if (account.State != null) data["state"] = JsonNode.Parse(account.State);
                    return Ok(data);
                }
                case "state.save":
                {
                    JsonElement state;
                    if (body.ValueKind != JsonValueKind.Object || !body.TryGetProperty("state", out state) || state.ValueKind != JsonValueKind.Object)
                        return Error(400, "no state");
                    if (account.State != null && Long(body, "previous") != account.SaveDate)
                        return Error(100, "save mismatch: the server holds a newer save");
                    account.State = state.GetRawText();
                    account.Lang = Str(body, "lang");
                    account.SaveDate = NextDate();
                    return Ok(new JsonObject { ["date"] = account.SaveDate });
                }
                case "state.check":
                {
                    string facebookUser;
                    account.Services.TryGetValue("facebook", out facebookUser);
                    return Ok(new JsonObject
                    {
                        ["payments"] = new JsonArray(),
                        ["requests"] = State.Gifts.Count(g => g.To == facebookUser && g.Request && !g.Accepted),
                        ["gifts"] = State.Gifts.Count(g => g.To == facebookUser && !g.Request && !g.Accepted),
                        ["ts"] = Now()
                    });
                }
                case "track":
                    State.TrackedEvents.Add(new TrackedEvent { AccountId = account.Id, Reason = Long(body, "reason"), Level = Long(body, "level") });
                    return Ok(new JsonObject());
                case "track.offline":
                    State.OfflinePacks.Add(new OfflinePack { AccountId = account.Id, Session = session, Body = body.ValueKind == JsonValueKind.Undefined ? null : body.GetRawText() });
                    return Ok(new JsonObject());
                case "track.deposit":
                    return TrackDeposit(account, body);
                default: // invitations
                    return Ok(new JsonObject { ["list"] = Invitations.DeepClone() });
            }
        }

        JsonObject TrackDeposit(Account account, JsonElement body)
        {
            var deposit = new Deposit
            {
                AccountId = account.Id,
                Level = Long(body, "level"),
                Gold = Long(body, "gold"),
                Iso = Str(body, "iso"),
                Amount = Double(body, "amount")
            };
            deposit.Refusal = CheckReceipt(Str(body, "receipt"), deposit);
            if (deposit.Refusal == null && State.Deposits.Any(d => d.Accepted && d.PurchaseToken == deposit.PurchaseToken))
                deposit.Refusal = "receipt already used";
            State.Deposits.Add(deposit);
            if (deposit.Refusal != null)
                return new JsonObject { ["status"] = "ok" };

            deposit.Accepted = true;
            deposit.Test = string.IsNullOrEmpty(deposit.OrderId);
            deposit.Id = "dep" + State.Deposits.Count(d => d.Accepted);
            return Ok(new JsonObject { ["id"] = deposit.Id, ["test"] = deposit.Test });
        }

        // The Google payload {json, signature}: null when it is a paid purchase's receipt, else why it is not.
        static string CheckReceipt(string payload, Deposit deposit)
        {
            if (string.IsNullOrEmpty(payload)) return "no receipt";
            try
            {
                var receipt = JsonDocument.Parse(payload).RootElement;
                string json = Str(receipt, "json");
                string signature = Str(receipt, "signature");
                if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(signature)) return "receipt without json or signature";
                // A receipt passes only when its signature is the Base64 SHA-256 of its json text.
                // Google Play signs purchase data with the app's RSA key (SHA1withRSA), so a
                // receipt carrying that kind of signature is refused here as "signature does not
                // match".
                string expected = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
                if (signature != expected) return "signature does not match";
                var purchase = JsonDocument.Parse(json).RootElement;
                deposit.OrderId = Str(purchase, "orderId");
                deposit.ProductId = Str(purchase, "productId");
                deposit.PurchaseToken = Str(purchase, "purchaseToken");
                if (Long(purchase, "purchaseState") != 0) return "purchase not paid";
                if (string.IsNullOrEmpty(deposit.PurchaseToken) || string.IsNullOrEmpty(deposit.ProductId)) return "receipt without product or token";
                return null;
            }
            catch (JsonException)
            {
                return "receipt is not JSON";
            }
        }

        JsonObject FacebookCall(string op, Account account, string facebookUser, JsonElement body)
        {
            bool requests = Bool(body, "requests");
            switch (op)
            {
                case "gifts.list":
                {
                    var list = new JsonArray();
                    foreach (var gift in State.Gifts.Where(g => facebookUser != null && g.To == facebookUser && g.Request == requests && !g.Accepted))
                        list.Add(new JsonObject { ["user"] = gift.From });
                    return Ok(list);
                }
                case "gifts.send":
                    if (facebookUser == null) return Error(400, "no Facebook user to send from");
                    foreach (var to in StrList(body, "to"))
                        State.Gifts.Add(new Gift { From = facebookUser, To = to, Request = requests });
                    return Ok(new JsonObject());
                case "gifts.accept":
                {
                    var from = StrList(body, "from");
                    foreach (var gift in State.Gifts.Where(g => facebookUser != null && g.To == facebookUser && g.Request == requests && !g.Accepted && from.Contains(g.From)))
                        gift.Accepted = true;
                    return Ok(new JsonObject());
                }
                default: // notifications.enqueue
                    State.Notifications.Add(new Notification { AccountId = account?.Id, FacebookUser = facebookUser, Template = Str(body, "template"), Timeout = Long(body, "timeout") });
                    return Ok(new JsonObject());
            }
        }

        string FacebookUser(string accessToken)
        {
            string user;
            return FacebookUsers.TryGetValue(accessToken, out user) ? user : accessToken;
        }

        Account Owner(string service, string key)
        {
            return State.Accounts.FirstOrDefault(a => a.Services.TryGetValue(service, out var bound) && bound == key);
        }

        long NextDate()
        {
            State.LastDate = Math.Max(Now(), State.LastDate + 1);
            return State.LastDate;
        }

        static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        void SaveState()
        {
            if (_dataFile == null) return;
            File.WriteAllText(_dataFile + ".tmp", JsonSerializer.Serialize(State, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(_dataFile + ".tmp", _dataFile, true);
        }

        // ---- bundles ----

        JsonObject BundleList()
        {
            int version = ContentVersion();
            var data = new JsonObject();
            foreach (var name in BundleNames) data[name] = version;
            return data;
        }

        // v2-bundles/android/gv<major>/v<version>/<name>.bundle → the zip of the Assets folder; null: no such bundle.
        byte[] BundleFile(string path)
        {
            string file = path.Substring(path.LastIndexOf('/') + 1);
            if (!file.EndsWith(".bundle")) return null;
            lock (Sync)
            {
                if (!BundleNames.Contains(file.Substring(0, file.Length - ".bundle".Length))) return null;
                int version = ContentVersion();
                if (_zip == null || _zipVersion != version)
                {
                    using (var ms = new MemoryStream())
                    {
                        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                            foreach (var f in AssetFiles())
                                zip.CreateEntryFromFile(f, "Assets/" + Path.GetRelativePath(_assetsRoot, f).Replace('\\', '/'), CompressionLevel.Fastest);
                        _zip = ms.ToArray();
                    }
                    _zipVersion = version;
                }
                return _zip;
            }
        }

        IEnumerable<string> AssetFiles()
        {
            if (string.IsNullOrEmpty(_assetsRoot) || !Directory.Exists(_assetsRoot)) return new string[0];
            return Directory.GetFiles(_assetsRoot, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal);
        }

        // 1…9999 (GetFullBundleVersion packs it as major*10000+version), changing when a file under Assets changes.
        int ContentVersion()
        {
            using (var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256))
            {
                foreach (var f in AssetFiles())
                {
                    var info = new FileInfo(f);
                    hash.AppendData(Encoding.UTF8.GetBytes(Path.GetRelativePath(_assetsRoot, f) + "|" + info.Length + "|" + info.LastWriteTimeUtc.Ticks + "\n"));
                }
                return (int)(BitConverter.ToUInt32(hash.GetHashAndReset(), 0) % 9999) + 1;
            }
        }

        // ---- JSON ----

        static JsonObject Ok(JsonNode data) => new JsonObject { ["status"] = "ok", ["data"] = data };

        static JsonObject Error(int code, string message) => new JsonObject { ["status"] = "error", ["code"] = code, ["message"] = message };

        static bool Field(JsonElement obj, string name, out JsonElement value)
        {
            value = default;
            return obj.ValueKind == JsonValueKind.Object && obj.TryGetProperty(name, out value);
        }

        static string Str(JsonElement obj, string name)
        {
            JsonElement v;
            if (!Field(obj, name, out v)) return null;
            switch (v.ValueKind)
            {
                case JsonValueKind.String: return v.GetString();
                case JsonValueKind.Number: return v.GetRawText();
                case JsonValueKind.True: return "true";
                case JsonValueKind.False: return "false";
                default: return null;
            }
        }

        static long Long(JsonElement obj, string name)
        {
            JsonElement v;
            if (!Field(obj, name, out v)) return 0;
            long l;
            double d;
            if (v.ValueKind == JsonValueKind.Number) return v.TryGetInt64(out l) ? l : (long)v.GetDouble();
            if (v.ValueKind == JsonValueKind.String && long.TryParse(v.GetString(), out l)) return l;
            if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return (long)d;
            return 0;
        }

        static double Double(JsonElement obj, string name)
        {
            JsonElement v;
            double d;
            if (!Field(obj, name, out v)) return 0;
            if (v.ValueKind == JsonValueKind.Number) return v.GetDouble();
            return v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        static bool Bool(JsonElement obj, string name)
        {
            JsonElement v;
            if (!Field(obj, name, out v)) return false;
            if (v.ValueKind == JsonValueKind.True) return true;
            if (v.ValueKind == JsonValueKind.Number) return v.GetDouble() != 0;
            return v.ValueKind == JsonValueKind.String && (v.GetString() == "true" || v.GetString() == "1");
        }

        static List<string> StrList(JsonElement obj, string name)
        {
            var list = new List<string>();
            JsonElement v;
            if (Field(obj, name, out v) && v.ValueKind == JsonValueKind.Array)
                foreach (var item in v.EnumerateArray())
                    list.Add(item.ValueKind == JsonValueKind.String ? item.GetString() : item.GetRawText());
            return list;
        }
    }
}
