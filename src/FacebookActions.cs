/*
 * Wraps the Facebook Unity SDK for the game: SDK start-up and session restore, login and logout,
 * caching of friend lists, batched app requests for invites and lives, and the level-based timing
 * of invite and sign-in popups. All state is static and shared: `_isLoggedIn` mirrors the SDK
 * session and gates most public calls, the two friend caches are refilled from Graph responses,
 * and several listeners are one-shot, cleared right after they fire. The public `Try*` methods
 * open a popup straight away when logged in. Otherwise they start or offer a login and park the
 * popup in `_internalFbLoginCallBack`, which `FacebookOnLogin` runs after it asks for friends and
 * notifies `OnFbLogin`. App requests go out in chunks of `MAX_RECIPIENTS`, each next chunk sent
 * from the previous one's result callback.
 */
using Assets.Scripts.Core;
using Facebook.Unity;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;


public static class FacebookActions
{
    #region const

    private const string FRIENDS_NOTIFICATION_TEXT_KEY = "InviteFriends.NotificationMessage";
    #endregion

    #region class for friends cacheing

    /// <summary>
    /// One friend entry built by `ParseFriends` from a Graph friends item; `PictureUrl` and
    /// `PictureIsSilhouette` come from the item's `picture.data.url` and
    /// `picture.data.is_silhouette`.
    /// </summary>
    public class FriendInfo
    {
        public string Id;
        public string Name;
        public string PictureUrl;
        public bool PictureIsSilhouette;
    }

    #endregion

    #region public

    public delegate void FbLoginCallBack(bool succes);

    public delegate void FbReminderCall();

    /// <summary>
    /// Receives the login outcome. `CheckFbLoginCallBack` fires it and then drops every subscriber,
    /// so handlers must subscribe again for each login attempt. `FacebookOnInit` fires it for a
    /// restored session without clearing it.
    /// </summary>
    public static event FbLoginCallBack OnFbLogin;

    public static event Action OnFbLogout;

    public static event FbReminderCall OnCallFbReminder;

    public enum RequestType
    {
        AskGift,
        IncomingGift  
    }

    #endregion

    #region private 

    /// <summary>
    /// An empty cache is read as "not fetched yet", so `FacebookGetFriendsList` queries Graph again
    /// on every call while the user has no friends.
    /// </summary>
    private static List<FriendInfo> _friends = new List<FriendInfo>();
    private static List<FriendInfo> _invitableFriends = new List<FriendInfo>();

    /// <summary>
    /// One-shot listeners: each is invoked once with the result and then set to null, so callers
    /// must assign it before asking for the data.
    /// </summary>
    public static UnityAction<List<FriendInfo>> OnFacebookFriendsReady;
    public static UnityAction<bool> OnFacebookLoginReady;
    public static UnityAction<List<FriendInfo>> OnFacebookInvitableFriendsReady;

    /// <summary>
    /// Set after the first friends response is handled, even when that response had no `data`
    /// entry.
    /// </summary>
    public static bool IsFriendsReceived { get; private set; }
    /// <summary>
    /// True when the last login dialog ended without a session.
    /// </summary>
    public static bool UserIgnoredFBLogin { get; private set; }

    /// <summary>
    /// At most one pending action to run after a successful login; a later `Try*` call overwrites
    /// it, and a failed login or `ClearInternalFbCallBack` discards it.
    /// </summary>
    private static Action _internalFbLoginCallBack;
    private static Action<bool> _checkPermissionCallBack;
    public static Action<bool> FbRequestCallBack;

    /// <summary>
    /// Inviter ids collected by `GetFBRequestInfo` once its whole request chain completes;
    /// `GetFBInviterId` reads the first one.
    /// </summary>
    private static List<string> _fbInvitersIds;

    /// <summary>
    /// Cached copy of `FB.IsLoggedIn`, refreshed on init, login and logout; the gating checks here
    /// read this field rather than the SDK.
    /// </summary>
    private static bool _isLoggedIn;
    private static bool _isInit;
    private static string _userId;

    /// <summary>
    /// Stored by `LoginToFbWithInternetChecking` even when already logged in; consumed and reset to
    /// `None` only by a successful login in `FacebookOnLogin`.
    /// </summary>
    private static FbLoginRewardedType _rewardedType;

    public enum FbLoginRewardedType
    {
        None,
        RewardedCoins
    }



    #endregion

    #region fb login methods

    public static bool IsFacebookLoggedIn()
    {
        return _isLoggedIn;
    }

    /// <summary>
    /// `FacebookOnInit` runs when the SDK reports back; repeated calls after initialisation do
    /// nothing.
    /// </summary>
    public static void InitFbSdk()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(FacebookOnInit);
        }
    }

    /// <summary>
    /// A session that survived from a previous run is picked up here: the invite button is shown
    /// and `OnFbLogin` gets `true` without a login dialog.
    /// </summary>
    private static void FacebookOnInit()
    {
        _isInit = FB.IsInitialized;
        _isLoggedIn = FB.IsLoggedIn;

        if (_isInit)
        {
            FB.ActivateApp();
            Debug.Log("fb is logged in:" + FB.IsLoggedIn);

            if (_isLoggedIn)
            {
                AppUtils.ShowInviteButton();


                if (OnFbLogin != null)
                {
                    OnFbLogin(_isLoggedIn);
                }
            }
        }
        else
        {
            Debug.Log("Problem starting Facebook API");
        }
    }

    /// <summary>
    /// Does nothing before SDK init. Listeners hear about the logout before the account controller
    /// and game server refresh their data; `OnFbLogout` subscribers are kept.
    /// </summary>
    public static void FacebookLogout()
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        FB.LogOut();
        _isLoggedIn = false;

        if (OnFbLogout != null)
        {
            OnFbLogout();
        }

        UserAccountController.Instance.UpdateUserAccount();
        GameServer.Instance.UpdateAccountData();
    }

    /// <summary>
    /// The background window's close handler is hooked to `OnFbLogin` so the login result closes
    /// it. When the connectivity check fails, the handler is unhooked first, so the next login
    /// attempt does not fire a stale handler.
    /// </summary>
    public static void LoginToFbWithInternetChecking(FbLoginRewardedType rewardedType = FbLoginRewardedType.None)
    {
        _rewardedType = rewardedType;

        if (FB.IsLoggedIn)
        {
            return;
        }

        UIFacebookBackGround fbBackground = UIMainController.Instance.GetWindow<UIFacebookBackGround>("BackForFb");
        if (fbBackground != null)
        {
            fbBackground.OpenWindow();
            OnFbLogin += fbBackground.CloseFbNativeLoginWindowCallBack;
        }

        NetworkUtilities.CheckFBInternetConnection((res) =>
        {
            if (res) // Internet connection is ok
            {
                LoginToFb();
            }
            else // No Internet connection
            {
                if (fbBackground != null)
                {
                    OnFbLogin -= fbBackground.CloseFbNativeLoginWindowCallBack;
                    fbBackground.CloseWindow();
                }
                UIMainController.Instance.GetWindow<UILostConnectionPopup>("LostConnection").OpenPopupCheckConnectionFB(x => { });
            }
        });
    }

    /// <summary>
    /// The result goes to `FacebookOnLogin`; the background window is then opened again for the
    /// duration of the SDK dialog.
    /// </summary>
    private static void LoginToFb()
    {
        List<string> list = new List<string>()
        {
            "public_profile",
            "email",
            "user_friends"
        };

        FB.LogInWithReadPermissions(list, FacebookOnLogin);
        
        var fbBackground = UIMainController.Instance.GetWindow<UIFacebookBackGround>("BackForFb");
        fbBackground.OpenWindow();
    }

    /// <summary>
    /// Re-prompts for the same read permissions when `user_friends` was not granted; the result
    /// goes to `OnGetPermissions`, which does not refresh `_isLoggedIn`.
    /// </summary>
    private static void LoginWithPermissions()
    {
        List<string> list = new List<string>()
        {
            "public_profile",
            "email",
            "user_friends"
        };

        FB.LogInWithReadPermissions(list, OnGetPermissions);
    }

    /// <summary>
    /// Runs whatever the outcome: the friends request returns early when not logged in, and the
    /// pending action still runs once and is cleared.
    /// </summary>
    private static void OnGetPermissions(ILoginResult result)
    {
        FacebookGetFriendsList();
        if (_internalFbLoginCallBack != null)
        {
            _internalFbLoginCallBack();
            _internalFbLoginCallBack = null;
        }
    }

    /// <summary>
    /// On success the order is: session state, optional coin reward, friends fetch, `OnFbLogin`
    /// notification, invitee check, then the pending action. The pending popup therefore opens
    /// after listeners know about the login. On failure the pending action is dropped so it cannot
    /// open on some later login.
    /// </summary>
    private static void FacebookOnLogin(ILoginResult result)
    {
        _isLoggedIn = FB.IsLoggedIn;

        Debug.Log("fb on login:" + FB.IsLoggedIn);
        UserIgnoredFBLogin = !_isLoggedIn;
        WebGLUtils.AppFocus();
        if (FB.IsLoggedIn)
        {
            AppUtils.ShowInviteButton();
            Debug.Log("Facebook login ok");
            UserAccountController.Instance.UpdateUserAccount();
            GameServer.Instance.UpdateAccountData();

            // Grants the coin amount from game settings and shows the reward popup. Resetting to
            // `None` limits it to one reward per rewarded login request.
            if (_rewardedType == FbLoginRewardedType.RewardedCoins)
            {
                int loginCoins = ResourceManager.GetGameSettings().facebook_login_reward_coins;
                MonoSingleton<GameController>.Instance.AddFbRewardCoins(loginCoins);
                UIRewardWindow rewardWindow = UIMainController.Instance.GetWindow<UIRewardWindow>("RewardReceived");
                rewardWindow.ChangeRewardPopUp(UIRewardType.Coins, loginCoins, 0);
                rewardWindow.OpenPopup(x => { });
                _rewardedType = FbLoginRewardedType.None;
            }

            FacebookGetFriendsList();
            CheckFbLoginCallBack();

            FBCheckInvitee();

            if (_internalFbLoginCallBack != null)
            {
                _internalFbLoginCallBack();
                _internalFbLoginCallBack = null;
            }
        }
        else
        {
            _internalFbLoginCallBack = null;
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.Log("Problem logging in to facebook");
            }
            CheckFbLoginCallBack();
        }
    }

    /// <summary>
    /// Notifies with the current state and then clears all subscribers, including handlers added by
    /// `LoginToFbWithInternetChecking`.
    /// </summary>
    private static void CheckFbLoginCallBack()
    {
        if (OnFbLogin == null)
        {
            return;
        }

        OnFbLogin(_isLoggedIn);
        OnFbLogin = null;
    }


    #endregion

    #region strange mechanics
    /// <summary>
    /// Queues the invite popup at the minimum level and then every `levels_between_invite_friends`
    /// levels after the last showing. With `max_display_attempts_invite_friends` at 0 there is no
    /// limit. Example: min 5, gap 3, nothing shown yet: level 5 shows and records 5; levels 6 and 7
    /// fail because they are below 5+3=8; level 8 shows. Levels below the minimum never match.
    /// Progress is saved before the popup is queued, and the same-level check blocks a second
    /// showing at one level.
    /// </summary>
    public static void CheckForInviteFriendsByLevelCompleted()
    {
        GameSettings gameSettings = ResourceManager.GetGameSettings();
        StorageController storageController = MonoSingleton<StorageController>.Instance;
        
        int minLvl = gameSettings.inviteFriendsMinLevel;
        int curLvlMatch3 = storageController.Progress.Match3Level;
        int levelsBetweenShow = gameSettings.levels_between_invite_friends;
        int maxDisplayAttemtsInviteFriends = gameSettings.max_display_attempts_invite_friends;
        int displayAttemtsInviteFriends = storageController.Progress.InviteFriendsAttemtsCount;
        int lastLevelWithInviteFriends = storageController.Progress.LastLevelWithInviteFriends;

        if (maxDisplayAttemtsInviteFriends != 0)
        {
            if (maxDisplayAttemtsInviteFriends <= displayAttemtsInviteFriends)
            {
                return;
            }
        }

        if (curLvlMatch3 == lastLevelWithInviteFriends)
        {
            return;
        }

        if (curLvlMatch3 == minLvl || curLvlMatch3 > minLvl && curLvlMatch3 >= (lastLevelWithInviteFriends + levelsBetweenShow))
        {
            storageController.Progress.LastLevelWithInviteFriends = curLvlMatch3;
            storageController.Progress.InviteFriendsAttemtsCount++;
            storageController.SaveAll(false);
            MonoSingleton<GameController>.Instance.GardenSceneGameEventsQueue.Enqueue(
                new ShowPopupGameEvent<UIBaseWindow>("InvitePopup", (x) =>
                {
                    x.OpenWindow();
                }));
        }
    }

    /// <summary>
    /// Only checks and changes nothing; `TryOpenFacebookReminder` records a showing. Returns false
    /// when logged in or on WebGL. Otherwise it uses the same rule as the invite popup with the
    /// reminder settings. Example: min 10, gap 5, last shown at 10: levels 11–14 give false because
    /// they are below 15, and level 15 gives true.
    /// </summary>
    public static bool CheckForFacebookReminder()
    {
        if (_isLoggedIn)
        {
            return false;
        }

        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            return false;
        }

        GameSettings gameSettings = ResourceManager.GetGameSettings();
        StorageController storageController = MonoSingleton<StorageController>.Instance;

        int minLvl = gameSettings.facebook_reminder_min_level;
        int curLvlMatch3 = storageController.Progress.Match3Level;
        int levelsBetweenShow = gameSettings.levels_between_facebook_reminder;
        int maxDisplayAttemtsInviteFriends = gameSettings.max_display_attempts_facebook_reminder;
        int displayAttemtsFacebookReminder = storageController.Progress.FacebookReminderAttemtsCount;
        int lastLevelWithFacebookReminder = storageController.Progress.LastLevelWithFacebookReminder;

        if (curLvlMatch3 < minLvl)
        {
            return false;
        }

        if (maxDisplayAttemtsInviteFriends != 0)
        {
            if (maxDisplayAttemtsInviteFriends <= displayAttemtsFacebookReminder)
            {
                return false;
            }
        }

        if (curLvlMatch3 == lastLevelWithFacebookReminder)
        {
            return false;
        }

        return curLvlMatch3 == minLvl || (curLvlMatch3 > minLvl && !(curLvlMatch3 < lastLevelWithFacebookReminder + levelsBetweenShow));
    }

    /// <summary>
    /// Records the level and the attempt count and saves them before queuing the popup, so a second
    /// call at the same level is turned down by the same-level check.
    /// </summary>
    public static void TryOpenFacebookReminder()
    {
        if (!CheckForFacebookReminder())
        {
            return;
        }

        StorageController storageController = MonoSingleton<StorageController>.Instance;
        storageController.Progress.LastLevelWithFacebookReminder = MonoSingleton<StorageController>.Instance.Progress.Match3Level;
        storageController.Progress.FacebookReminderAttemtsCount++;
        storageController.SaveAll(false);

        MonoSingleton<GameController>.Instance.GardenSceneGameEventsQueue.Enqueue(
            new ShowPopupGameEvent<UIBaseWindow>("FacebookSignIn", (x) =>
            {
                x.OpenWindow(true);
            }));
    }

    /// <summary>
    /// Opens the invite popup on every call once `UsedMessegesEver` is set. Before that, it needs
    /// at least one accepted or sent message, and it sets the flag here without saving progress.
    /// </summary>
    public static void CheckForInviteFriendsAfterMessenges(int acceptedMessenges, int sendedMessenges)
    {
        bool need = MonoSingleton<StorageController>.Instance.Progress.UsedMessegesEver;
        if (need)
        {
            UIMainController.Instance.GetWindow("InvitePopup").OpenWindow();
        }
        else
        {
            if (acceptedMessenges + sendedMessenges <= 0)
            {
                return;
            }

            MonoSingleton<StorageController>.Instance.Progress.UsedMessegesEver = true;
            UIMainController.Instance.GetWindow("InvitePopup").OpenWindow();
        }
    }

    #endregion

    #region open invite friends

    /// <summary>
    /// When logged out, a user who never logged in gets the sign-in window instead of a direct
    /// login. In both cases the invite popup is parked as the pending login action, to be opened by
    /// `FacebookOnLogin` or `OnGetPermissions`.
    /// </summary>
    public static void TryOpenInviteFriends(InvitationType type)
    {
        if (_isLoggedIn)
        {
            OpenFbInviteFriends(type);
        }
        else
        {
            if (MonoSingleton<StorageController>.Instance.Progress.EverLoginToFacebook == false)
            {
                UIMainController.Instance.GetWindow("FacebookSignIn").OpenWindow();
            }
            else
            {
                LoginToFbWithInternetChecking();
            }
            _internalFbLoginCallBack = () =>
            {
                OpenFbInviteFriends(type);
            };
        }
    }

    /// <summary>
    /// Same flow as `TryOpenInviteFriends`, with the ask-lives popup as the pending action.
    /// </summary>
    public static void TryOpenAskLives()
    {
        if (_isLoggedIn)
        {
            OpenAskLives();
        }
        else
        {
            if (MonoSingleton<StorageController>.Instance.Progress.EverLoginToFacebook == false)
            {
                UIMainController.Instance.GetWindow("FacebookSignIn").OpenWindow();
            }
            else
            {
                LoginToFbWithInternetChecking();
            }
            _internalFbLoginCallBack = OpenAskLives;
        }
    }

    private static void OpenAskLives()
    {
        UIAskLivesPopup askLivesPopup = UIMainController.Instance.GetWindow<UIAskLivesPopup>("AskLivesPopup");

        askLivesPopup.OpenPopup(x => { });
    }

    /// <summary>
    /// Same flow as `TryOpenInviteFriends`, with the send-lives popup as the pending action.
    /// </summary>
    public static void TryOpenSendLives()
    {
        if (_isLoggedIn)
        {
            OpenSendLives();
        }
        else
        {
            if (MonoSingleton<StorageController>.Instance.Progress.EverLoginToFacebook == false)
            {
                UIMainController.Instance.GetWindow("FacebookSignIn").OpenWindow();
            }
            else
            {
                LoginToFbWithInternetChecking();
            }
            _internalFbLoginCallBack = OpenSendLives;
        }
    }

    private static void OpenSendLives()
    {
        UISendLivesPopup sendLivesPopup = UIMainController.Instance.GetWindow<UISendLivesPopup>("SendLivesPopup");

        sendLivesPopup.OpenPopup(x => { });
    }

    public static void CreateNotification()
    {
    }

    /// <summary>
    /// Opens the popup with no login check; the `Try*` entry points do that check.
    /// </summary>
    public static void OpenFbInviteFriends(InvitationType type)
    {
        UIInviteFriendsPopUp inviteFriendsPopUp = UIMainController.Instance.GetWindow<UIInviteFriendsPopUp>("InviteFriends");
        inviteFriendsPopUp.OpenPopUpWithRewardSet(type);
    }

    /// <summary>
    /// Recipients per `FB.AppRequest` call; also passed as the request's maximum number of
    /// recipients.
    /// </summary>
    public const int MAX_RECIPIENTS = 50;

    /// <summary>
    /// Sends one chunk and, unless it is cancelled, sends the next chunk from its result callback.
    /// Example: 120 ids go out as 0–49, 50–99 and 100–119, and then start 150 &gt;= 120 ends the
    /// chain. Cancelling any chunk stops the rest. Only the first chunk's result grants the reward
    /// and logs analytics, using the full `to.Length`; the analytics flag means the count equals
    /// the cached friends count. The data tag `inv` is what `GetFBRequestInfo` looks for.
    /// </summary>
    public static void InviteFriends(string[] to, InvitationType type,  int startIndex = 0, bool firstRequest = true)
    {
        if (startIndex >= to.Length)
        {
            return;
        }

        var message = Language.Get("FacebookInviteFriends", "Facebook");
        FB.AppRequest(message, GetRange(to, startIndex, MAX_RECIPIENTS), null, null, MAX_RECIPIENTS, "inv", string.Empty, (IAppRequestResult result) =>
        {
            Debug.Log(result.RequestID + " " + result.RawResult);
            if (firstRequest && !result.Cancelled)
            {
                MonoSingleton<GameController>.Instance.Invitation.ReceiveReward(to.Length);

                if (AnalyticsController.HasInstance)
                {
                    AnalyticsController.Instance.TrackFriendsInvite(type, _friends.Count == to.Length, to.Length);
                }
            }
            if (!result.Cancelled)
            {
                InviteFriends(to, type, startIndex + MAX_RECIPIENTS, false);
            }
        });
    }

    //C# doesn't support this very well, so no optimal solution here...
    private static IEnumerable<string> GetRange(string[] to, int startIndex, int limit)
    {
        int maxLimit = Mathf.Min(to.Length, startIndex + limit);
        for (int i = startIndex; i < maxLimit; ++i)
        {
            yield return to[i];
        }
    }


    #endregion

    #region friends list

    /// <summary>
    /// test method for getting friends list
    /// </summary>
    public static void FacebookGetFriendsList()
    {
        if (!_isLoggedIn)
        {
            return;
        }
        if (_friends.Count == 0)
        {
            GetFbFriends();
        }
        else
        {
            InvokeFacebookFriendsReady(_friends);
        }
    }
    /// <summary>
    /// Reads only the cache, so it stays false until a friends response has been parsed.
    /// </summary>
    public static bool HaveAnyFriend()
    {
        if (!_isLoggedIn)
        {
            return false;
        }

        return _friends.Count > 0 ? true : false;
    }

    /// <summary>
    /// Same cache-or-fetch logic for invitable friends, with one-shot delivery to
    /// `OnFacebookInvitableFriendsReady`.
    /// </summary>
    public static void FacebookGetInvitableFriends()
    {
        if (!_isLoggedIn)
        {
            return;
        }
        if (_invitableFriends.Count == 0)
        {
            GetInvitableFriends();
        }
        else
        {
            if (OnFacebookInvitableFriendsReady != null)
            {
                OnFacebookInvitableFriendsReady(_invitableFriends);
                OnFacebookInvitableFriendsReady = null;
            }
        }
    }

    /// <summary>
    /// Requests one page of up to 60 friends with 128×128 pictures; no further pages are requested.
    /// </summary>
    private static void GetFbFriends()
    {
        FB.API("/me/friends?limit=60&fields=id,name,picture.width(128).height(128)", HttpMethod.GET, FriendsListCallback);
    }
    private static void GetInvitableFriends()
    {
        FB.API("/me/invitable_friends?limit=100&fields=id,name,picture.width(128).height(128)", HttpMethod.GET, InvitableFriendsCallback);
    }


    /// <summary>
    /// needs user_friend permission to run this methon
    /// </summary>
    /// <param name="callBack"></param>
    public static void CheckPermissions(Action<bool> callBack)
    {
        _checkPermissionCallBack = callBack;
        FB.API("/me/permissions", HttpMethod.GET, PermissionsCallBack);
    }

    /// <summary>
    /// Looks for the first `user_friends` entry in `data`, and only the status `granted` counts.
    /// The callback gets the answer before a missing grant triggers `LoginWithPermissions`.
    /// </summary>
    private static void PermissionsCallBack(IGraphResult data)
    {
        bool ok = false;
        var json = JSONNode.Parse(data.RawResult);
        for (int i = 0; i < json["data"].Count; ++i)
        {
            JSONClass permision = json["data"][i].AsObject;
            if (string.Compare(permision["permission"], "user_friends") == 0)
            {
                var result = permision["status"];
                if (string.Compare(result, "granted") == 0)
                {
                    ok = true;
                }
                break;
            }
        }
        _checkPermissionCallBack(ok);
        if (!ok)
        {
            LoginWithPermissions();
        }
    }

    /// <summary>
    /// Reads the user id from the SDK's current access token.
    /// </summary>
    public static string GetUserId()
    {
        string s = AccessToken.CurrentAccessToken.UserId;
        Debug.Log("fb id:" + s);
        return s;
    }


    #endregion

    #region requests


    public static void FBCheckInvitee()
    {
    }

    /// <summary>
    /// Returns the first recorded inviter, or null before `GetFBRequestInfo` has finished a chain
    /// or when it found none.
    /// </summary>
    public static string GetFBInviterId()
    {
        if (_fbInvitersIds != null && _fbInvitersIds.Count > 0)
        {
            return _fbInvitersIds[0];
        }

        return null;
    }

    /// <summary>
    /// Fetches the request ids one at a time, each next call made from the previous callback.
    /// `requestsIds` must hold at least one id, because index 0 is read. Senders whose request data
    /// contains `inv` are added once each. After the last id, the same `friendsIds` list becomes
    /// the inviter list and the invitation history is told to update.
    /// </summary>
    public static void GetFBRequestInfo(string[] requestsIds, List<string> friendsIds, int index = 0)
    {
        FB.API(requestsIds[index], HttpMethod.GET, (IGraphResult res) =>
        {
            Debug.Log(res.RawResult);

            if (!string.IsNullOrEmpty(res.RawResult))
            {
                JSONClass data = JSON.Parse(res.RawResult) as JSONClass;
                //если нашли строку "inv", то передали данные отправителя распознаному отправителю
                string msgData = data["data"];

                if (msgData != null && msgData.Contains("inv"))
                {
                    string inviterId = data["from"]["id"];
                    if (!(friendsIds.Contains(inviterId)))
                    {
                        Debug.Log("Add inviter " + inviterId);
                        friendsIds.Add(inviterId);
                    }
                }
            }
            index++;

            if (index < requestsIds.Length)
            {
                GetFBRequestInfo(requestsIds, friendsIds, index);
            }
            else
            {
                _fbInvitersIds = friendsIds;

                if (StorageController.HasInstance && StorageController.Instance.InvitationHistory != null)
                {
                    StorageController.Instance.InvitationHistory.UpdateFBInviterId();
                }
            }
        });
    }

    /// <summary>
    /// Turns on the game server's auto-checker with the value 20 each time friends are delivered.
    /// </summary>
    private static void CheckForFriendsRequests()
    {
        GameServer.Instance.EnableAutoChecker(20);
    }

    #endregion
    /// <summary>
    /// Starts from a fresh list and copies the SDK result dictionary before parsing it.
    /// </summary>
    private static void FriendsListCallback(IGraphResult data)
    {
        _friends = new List<FriendInfo>();
        var dic = new Dictionary<string, object>(data.ResultDictionary);//result data   

        ParseFriends(dic, ref _friends);

        IsFriendsReceived = true;
    }

    /// <summary>
    /// The cache is reset to an empty list first, which is what listeners receive when the response
    /// has no `data`.
    /// </summary>
    private static void InvitableFriendsCallback(IGraphResult data)
    {
        _invitableFriends = new List<FriendInfo>();
        var dic = new Dictionary<string, object>(data.ResultDictionary);//result data         

        ParseFriends(dic, ref _invitableFriends, true);
    }

    /// <summary>
    /// parsing friend list and filling FriendInfoList;
    /// </summary>
    /// <param name="dict"></param>
    private static void ParseFriends(Dictionary<string, object> dict, ref List<FriendInfo> targetList, bool isInvitable = false)
    {
        if (dict.ContainsKey("data"))
        {
            var list = dict["data"] as List<object>;
            var tempList = new List<FriendInfo>();
            foreach (var listItem in list)
            {
                var item = listItem as Dictionary<string, object>;
                FriendInfo friend = new FriendInfo();
                friend.Id = item["id"].ToString();
                friend.Name = item["name"].ToString();
                var picture = (item["picture"] as Dictionary<string, object>)["data"] as Dictionary<string, object>;
                friend.PictureUrl = picture["url"].ToString();
                friend.PictureIsSilhouette = (bool)picture["is_silhouette"];
                tempList.Add(friend);
            }
            targetList = tempList;
            
            if(isInvitable)
            {
                if (OnFacebookInvitableFriendsReady != null)
                {
                    OnFacebookInvitableFriendsReady(_invitableFriends);
                    OnFacebookInvitableFriendsReady = null;
                }
            }
            else
            {
                InvokeFacebookFriendsReady(tempList);
            }
        }
        else
        {
            if (isInvitable)
            {
                if (OnFacebookInvitableFriendsReady != null)
                {
                    OnFacebookInvitableFriendsReady(_invitableFriends);
                    OnFacebookInvitableFriendsReady = null;
                }
            }
            else
            {
                InvokeFacebookFriendsReady(null);

            }
        }
    }

    /// <summary>
    /// Linear search of the cached friends; returns null when the cache is empty or has no match.
    /// </summary>
    public static FriendInfo GetUserDataById(string id)
    {
        if (_friends.Count > 0)
        {
            return _friends.FirstOrDefault(o => o.Id == id);
        }
        return null;
    }

    /// <summary>
    /// Ignored when logged out; the outcome reaches `FbRequestCallBack` through
    /// `FacebookGameRequestResult`.
    /// </summary>
    public static void FacebookAskLives(List<string> targets)
    {
        if (_isLoggedIn)
        {
            string message = Language.Get("FacebookIncomingRequest", "Facebook");

            MakeFacebookAppRequests(targets.ToArray(), message, FacebookGameRequestResult);
        }
    }

    public static void FacebookSendLives(List<string> targets)
    {
        if (_isLoggedIn)
        {
            string message = Language.Get("FacebookIncomingGift", "Facebook");
            MakeFacebookAppRequests(targets.ToArray(), message, FacebookGameRequestResult);
        }
    }

    /// <summary>
    /// Uses the same chunking as `InviteFriends`, but only the first chunk gets `callback`, because
    /// later chunks pass null. A caller's result handler therefore fires once, for the first chunk.
    /// The data tag is empty, so `GetFBRequestInfo` never counts these requests as invites.
    /// </summary>
    private static void MakeFacebookAppRequests(string[] targets, string text, FacebookDelegate<IAppRequestResult> callback = null, int startIndex = 0)
    {
        if (startIndex >= targets.Length)
        {
            return;
        }

        FacebookDelegate<IAppRequestResult> delegateCallback = (IAppRequestResult result) =>
        {
            if (callback != null)
            {
                callback(result);
            }
            if (!result.Cancelled)
            {
                MakeFacebookAppRequests(targets, text, null, startIndex + MAX_RECIPIENTS);
            }
        };
        FB.AppRequest(text, GetRange(targets, startIndex, MAX_RECIPIENTS), null, null, MAX_RECIPIENTS, string.Empty, string.Empty, delegateCallback);
    }


    /// <summary>
    /// Re-enables the server checker on every delivery, and then invokes the listener once and
    /// clears it.
    /// </summary>
    private static void InvokeFacebookFriendsReady(List<FriendInfo> friends)
    {
        CheckForFriendsRequests();
        if (OnFacebookFriendsReady != null)
        {
            OnFacebookFriendsReady(friends);
            OnFacebookFriendsReady = null;
        }
    }



    /// <summary>
    /// Reports true when the request dialog was not cancelled.
    /// </summary>
    private static void FacebookGameRequestResult(IAppRequestResult res)
    {
        if(FbRequestCallBack != null)
        {
            FbRequestCallBack(!res.Cancelled);
        }
    }

    public static void ClearInternalFbCallBack()
    {
        _internalFbLoginCallBack = null;
    }

    /// <summary>
    /// Subscribers stay attached after each call.
    /// </summary>
    public static void CallFbReminderCb()
    {
        OnCallFbReminder?.Invoke();
    }
}
