// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a sign-in stand-in.
// - FB.Init completes at once (IsInitialized true). Nobody is signed in until the game asks to log in.
// - LogInWithReadPermissions signs in the local user of the setting FB.LocalUser (id, name, token,
//   friends, invitable friends; the host or a test may replace it; null makes every login answer
//   "cancelled"). The answer comes on the next frame, as the real SDK answers from its login dialog.
// - FB.API answers on the next frame from that local data, in the Graph shapes the game parses:
//   "/me" {id,name}; "/me/friends" and "/me/invitable_friends" {data:[{id,name,picture:{data:{url,
//   is_silhouette}}}]} (honouring limit=); "/me/permissions" {data:[{permission,status:"granted"}]} for
//   the permissions asked at login; "<request id>" the request kept by AppRequest {id,message,data,from,to}.
//   ResultDictionary holds Dictionary<string,object>/List<object> values; RawResult is the same as JSON.
// - AppRequest keeps each request in FB.AppRequests (a test can read it) and answers {request,to};
//   with no recipients there is no one to pick in the dialog, so it answers "cancelled".
// - FB.Canvas.Pay takes no payment: every payment answers with an error (declined).
// - ActivateApp, LogAppEvent and LogPurchase are recorded by name in FB.AppEvents (a test can read it).
using System.Collections.Generic;
using System.Linq;
using StandIns;

namespace Facebook.Unity
{
    public static class FB
    {
        public class Friend
        {
            public string Id;
            public string Name;
            public string PictureUrl = "";
        }

        public class LocalAccount
        {
            public string Id = "100000000000001";
            public string Name = "Local Player";
            public string Token = "local-facebook-token";
            public List<Friend> Friends = new List<Friend>();
            public List<Friend> InvitableFriends = new List<Friend>();
        }

        public class AppEvent
        {
            public string Name;
        }

        public class SentRequest
        {
            public string Id;
            public string FromId;
            public string FromName;
            public string Message;
            public List<string> To;
            public string Data;
            public string Title;
        }

        // The account a login signs in (setting for the host and tests; null: logins are cancelled).
        public static LocalAccount LocalUser = new LocalAccount();

        public static readonly List<AppEvent> AppEvents = new List<AppEvent>();

        public static readonly List<SentRequest> AppRequests = new List<SentRequest>();

        static LocalAccount s_user;
        static readonly List<string> s_permissions = new List<string>();
        static long s_lastRequestId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Record("fb_mobile_activate_app");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var asked = permissions == null ? new List<string>() : permissions.ToList();
            NextFrame.Post(() =>
            {
                StandInResult result;
                if (!IsInitialized)
                {
                    result = StandInResult.Failure("FB.Init() has not been called", 1);
                }
                else if (LocalUser == null)
                {
                    result = StandInResult.Of(new Dictionary<string, object> { { "cancelled", true } });
                    result.Cancelled = true;
                }
                else
                {
                    s_user = LocalUser;
                    foreach (var permission in asked)
                    {
                        if (!s_permissions.Contains(permission))
                        {
                            s_permissions.Add(permission);
                        }
                    }
                    AccessToken.CurrentAccessToken = new AccessToken(s_user.Token, s_user.Id);
                    result = StandInResult.Of(new Dictionary<string, object>
                    {
                        { "user_id", s_user.Id },
                        { "access_token", s_user.Token },
                        { "granted_permissions", string.Join(",", s_permissions) }
                    });
                    result.AccessToken = AccessToken.CurrentAccessToken;
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            s_user = null;
            s_permissions.Clear();
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            NextFrame.Post(() =>
            {
                var result = Graph(query);
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        static StandInResult Graph(string query)
        {
            if (!IsLoggedIn)
            {
                return StandInResult.Failure("An active access token must be used to query information about the current user.", 2500);
            }

            string path = query.TrimStart('/');
            int limit = int.MaxValue;
            int queryStart = path.IndexOf('?');
            if (queryStart >= 0)
            {
                foreach (var pair in path.Substring(queryStart + 1).Split('&'))
                {
                    if (pair.StartsWith("limit="))
                    {
                        int.TryParse(pair.Substring(6), out limit);
                    }
                }
                path = path.Substring(0, queryStart);
            }

            switch (path)
            {
                case "me":
                    return StandInResult.Of(new Dictionary<string, object> { { "id", s_user.Id }, { "name", s_user.Name } });
                case "me/friends":
                    return StandInResult.Of(new Dictionary<string, object> { { "data", FriendList(s_user.Friends, limit) } });
                case "me/invitable_friends":
                    return StandInResult.Of(new Dictionary<string, object> { { "data", FriendList(s_user.InvitableFriends, limit) } });
                case "me/permissions":
                    return StandInResult.Of(new Dictionary<string, object>
                    {
                        { "data", s_permissions.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() }
                    });
            }

            var request = AppRequests.FirstOrDefault(r => r.Id == path);
            if (request != null)
            {
                return StandInResult.Of(new Dictionary<string, object>
                {
                    { "id", request.Id },
                    { "message", request.Message },
                    { "data", request.Data },
                    { "from", new Dictionary<string, object> { { "id", request.FromId }, { "name", request.FromName } } },
                    { "to", request.To.Cast<object>().ToList() }
                });
            }

            return StandInResult.Failure("Unsupported get request: " + query, 100);
        }

        static List<object> FriendList(List<Friend> friends, int limit)
        {
            return friends.Take(limit).Select(f => (object)new Dictionary<string, object>
            {
                { "id", f.Id },
                { "name", f.Name },
                {
                    "picture", new Dictionary<string, object>
                    {
                        { "data", new Dictionary<string, object> { { "url", f.PictureUrl ?? "" }, { "is_silhouette", string.IsNullOrEmpty(f.PictureUrl) } } }
                    }
                }
            }).ToList();
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var recipients = to == null ? new List<string>() : to.ToList();
            NextFrame.Post(() =>
            {
                StandInResult result;
                if (!IsLoggedIn)
                {
                    result = StandInResult.Failure("The user is not logged in", 1);
                }
                else if (recipients.Count == 0)
                {
                    result = StandInResult.Of(new Dictionary<string, object> { { "cancelled", true } });
                    result.Cancelled = true;
                }
                else
                {
                    var request = new SentRequest
                    {
                        Id = (++s_lastRequestId).ToString(),
                        FromId = s_user.Id,
                        FromName = s_user.Name,
                        Message = message,
                        To = recipients,
                        Data = data,
                        Title = title
                    };
                    AppRequests.Add(request);
                    result = StandInResult.Of(new Dictionary<string, object> { { "request", request.Id }, { "to", recipients.Cast<object>().ToList() } });
                    result.RequestID = request.Id;
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Record(logEvent);
        }

        // The game's web-payment code names the parameter dictionary "eventParameters".
        public static void LogAppEvent(string logEvent, Dictionary<string, object> eventParameters)
        {
            Record(logEvent);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Record("fb_mobile_purchase");
        }

        static void Record(string name)
        {
            AppEvents.Add(new AppEvent { Name = name });
        }

        public static class Canvas
        {
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, FacebookDelegate<IPayResult> callback = null)
            {
                NextFrame.Post(() =>
                {
                    if (callback != null)
                    {
                        callback(StandInResult.Failure("Payment declined", 1));
                    }
                });
            }
        }
    }
}
