/*
 * Sends analytics events and account requests to one server as HTTP form posts, each running in
 * its own coroutine. Each public method fills a WWWForm with its own fields, then Post appends the
 * shared action and id fields and starts PostCoroutine. When the request finishes, login-style
 * calls first run an internal handler that may replace the stored user and session ids, and only
 * then the caller's callback runs. The ids start at -1, so any event posted before a successful
 * CreateAccount, SocialLogin or UserSNConnect answer carries -1 for both.
 */
using System;
using System.Collections;
using System.Globalization;
using Assets.Scripts.Core;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// HTTP client of the game's analytics server: the same operations and field names as the TCP
/// client ServerComm. Every call posts a form to SERVER_PATH with "action" naming the operation,
/// plus gameId, userId and sessionId, and hands the finished WWW to its callback. Nothing is sent
/// while SERVER_PATH is unset. CreateAccount, SocialLogin and OnUserSNConnect answer with the
/// account (JSON of CreateAccountResponse / UserSNConnectResponse), whose ids later calls carry.
/// </summary>
public class MohicanAnalytics : SimpleMonoSingleton<MohicanAnalytics>
{
    /// <summary>
    /// Sent as the integer snType by SocialLogin; its only value matches SNTypeEnum.FACEBOOK.
    /// </summary>
    public enum SnType
    {
        FACEBOOK = 3
    }

    /// <summary>
    /// Values go to the server as their integers, e.g. MOBILE_ANDROID as 1 in CreateAccount.
    /// </summary>
    public enum SNTypeEnum
    {
        MOBILE_ANDROID = 1,
        FACEBOOK = 3
    }

    /// <summary>
    /// The only client type this build reports (jaldator.protocol.ClientType.ANDROID).
    /// </summary>
    private const int CLIENT_TYPE_ANDROID = 3;

    /// <summary>
    /// Push service of the token (jaldator.protocol.SetUserPnTokenRequest.PnType.GCM).
    /// </summary>
    private const int PN_TYPE_GCM = 1;

    /// <summary>
    /// When this is null or empty, Post returns at once: nothing is sent and the caller's callback
    /// is never invoked.
    /// </summary>
    public string SERVER_PATH;

    /// <summary>
    /// Added to every request by Post as gameId.
    /// </summary>
    public int GAME_ID;

    /// <summary>
    /// Replaced only by ApplyLoginResponse, and only with an id other than -1.
    /// </summary>
    private int _userId = -1;

    /// <summary>
    /// A long, so Post sends it as text rather than through the integer AddField overload.
    /// </summary>
    private long _sessionId = -1;

    private void Awake()
    {
        // SERVER_PATH and GAME_ID are set once by AnalyticsController, so the client lives as long
        // as the game.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// On a successful answer, OnLoginResponse takes the user and session ids from its
    /// loginResponse object before the callback runs.
    /// </summary>
    public void SocialLogin(SnType snType, string token, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("snType", (int)snType);
        form.AddField("snToken", token);
        AddClientFields(form);
        Post("SocialLogin", form, callback, OnLoginResponse);
    }

    /// <summary>
    /// The device's unique identifier serves as the account key under MOBILE_ANDROID, so the same
    /// device maps to the same snUserId on each call.
    /// </summary>
    public void CreateAccount(Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("snType", (int)SNTypeEnum.MOBILE_ANDROID);
        form.AddField("snUserId", SystemInfo.deviceUniqueIdentifier);
        AddClientFields(form);
        Post("CreateAccount", form, callback, OnLoginResponse);
    }

    public void UpdateUserInfo(string imageUrl, string name, string email, int score, int lives, int softCurrency, int hardCurrency, int energy, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("imageUrl", imageUrl);
        form.AddField("name", name);
        form.AddField("email", email);
        form.AddField("score", score);
        form.AddField("lives", lives);
        form.AddField("softCurrency", softCurrency);
        form.AddField("hardCurrency", hardCurrency);
        form.AddField("energy", energy);
        Post("UpdateUserInfo", form, callback);
    }

    public void OnLevelStart(int levelId, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("levelId", levelId);
        Post("LevelStart", form, callback);
    }

    /// <summary>
    /// data is read without a null check, so it must be non-null. Booleans go as 1 or 0, and
    /// durationSeconds is sent under the name duration.
    /// </summary>
    public void OnLevelEnd(int levelId, bool won, int movesLeft, int durationSeconds, int tries, int score, bool nearWin, LevelEndAnalyticsData data, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("levelId", levelId);
        form.AddField("won", won ? 1 : 0);
        form.AddField("movesLeft", movesLeft);
        form.AddField("duration", durationSeconds);
        form.AddField("tries", tries);
        form.AddField("score", score);
        form.AddField("nearWin", nearWin ? 1 : 0);
        form.AddField("isTimerSession", data.isTimerSession ? 1 : 0);
        form.AddField("timeTotal", data.timeTotal);
        form.AddField("timeSpent", data.timeSpent);
        form.AddField("addTimeSpent", data.addTimeSpent);
        form.AddField("movesTotal", data.movesTotal);
        form.AddField("movesSpent", data.movesSpent);
        form.AddField("addMovesSpent", data.addMovesSpent);
        Post("LevelEnd", form, callback);
    }

    public void OnItemUsed(string itemName, int levelId, int beforeUsingCount, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("itemName", itemName);
        form.AddField("levelId", levelId);
        form.AddField("beforeUsingCount", beforeUsingCount);
        Post("ItemUsed", form, callback);
    }

    /// <summary>
    /// Action strings are sent exactly as written. Some carry an "On" prefix (OnQuestCompleted) and
    /// others do not (LevelStart), so a new call must copy the server's name exactly.
    /// </summary>
    public void OnQuestCompleted(string questId, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("questId", questId);
        Post("OnQuestCompleted", form, callback);
    }

    public void OnBuildUpSpeed(string questId, int timeTotal, int timeWhenSpeedUpHappened, int coinsSpent, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("questId", questId);
        form.AddField("timeTotal", timeTotal);
        form.AddField("timeWhenSpeedUpHappened", timeWhenSpeedUpHappened);
        form.AddField("coinsSpent", coinsSpent);
        Post("OnBuildUpSpeed", form, callback);
    }

    public void OnBuildingCustomized(string buildingId, string skinId, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("buildingId", buildingId);
        form.AddField("skinId", skinId);
        Post("OnBuildingCustomized", form, callback);
    }

    public void OnItemPurchased(string itemName, float itemPrice, int levelId, bool hardCurrency, int coinsAfterBuy, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("itemName", itemName);
        // Invariant formatting keeps the decimal point fixed, e.g. 0.99 is sent as "0.99" and not
        // "0,99" on a comma-decimal device.
        form.AddField("itemPrice", itemPrice.ToString(CultureInfo.InvariantCulture));
        form.AddField("levelId", levelId);
        form.AddField("hardCurrency", hardCurrency ? 1 : 0);
        form.AddField("coinsAfterBuy", coinsAfterBuy);
        Post("ItemPurchased", form, callback);
    }

    /// <summary>
    /// The store receipt goes with the purchase so the server can check it.
    /// </summary>
    public void OnItemPurchasedWithValidation(SNTypeEnum snType, bool testing, string receipt, string itemName, float itemPrice, int levelId, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("snType", (int)snType);
        form.AddField("testing", testing ? 1 : 0);
        form.AddField("receipt", receipt);
        form.AddField("itemName", itemName);
        form.AddField("itemPrice", itemPrice.ToString(CultureInfo.InvariantCulture));
        form.AddField("levelId", levelId);
        Post("ItemPurchasedWithValidation", form, callback);
    }

    /// <summary>
    /// Unlike SocialLogin, it uses the connectedSN field names and adds no client fields. The ids
    /// change only if the answer reports success.
    /// </summary>
    public void OnUserSNConnect(SNTypeEnum snType, string token, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("connectedSNType", (int)snType);
        form.AddField("connectedSNToken", token);
        Post("UserSNConnect", form, callback, OnUserSNConnectResponse);
    }

    /// <summary>
    /// The form carries only the shared action and id fields that Post adds.
    /// </summary>
    public void OnUserSNDisconnect(Action<WWW> callback)
    {
        Post("UserSNDisconnect", new WWWForm(), callback);
    }

    public void OnUserInviteFriends(Action<WWW> callback)
    {
        Post("OnUserInviteFriends", new WWWForm(), callback);
    }

    public void OnUserLivesAction(bool isSend, int amount, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("isSend", isSend ? 1 : 0);
        form.AddField("amount", amount);
        Post("OnUserLivesAction", form, callback);
    }

    public void OnUserLivesReaction(Action<WWW> callback)
    {
        Post("OnUserLivesReaction", new WWWForm(), callback);
    }

    public void OnUserActive(Action<WWW> callback)
    {
        Post("UserActive", new WWWForm(), callback);
    }

    /// <summary>
    /// pnType is always the GCM constant, whatever service produced the token.
    /// </summary>
    public void SetUserPnToken(string pnToken, Action<WWW> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("pnType", PN_TYPE_GCM);
        form.AddField("pnToken", pnToken);
        Post("SetUserPnToken", form, callback);
    }

    /// <summary>
    /// Used only by the two account-creating calls. langCode is the lowercased name of the current
    /// Language value.
    /// </summary>
    private void AddClientFields(WWWForm form)
    {
        form.AddField("clientType", CLIENT_TYPE_ANDROID);
        form.AddField("clientVersion", Application.version);
        form.AddField("langCode", Language.CurrentLanguage().ToString().ToLower());
    }

    /// <summary>
    /// The shared fields are appended after the method's own fields. onResponse is used internally
    /// by login-style calls to update the ids.
    /// </summary>
    private void Post(string action, WWWForm form, Action<WWW> callback, Action<WWW> onResponse = null)
    {
        if (string.IsNullOrEmpty(SERVER_PATH))
        {
            return;
        }

        form.AddField("action", action);
        form.AddField("gameId", GAME_ID);
        form.AddField("userId", _userId);
        // Invariant culture keeps the digits and the minus sign of -1 the same on every device
        // locale.
        form.AddField("sessionId", _sessionId.ToString(CultureInfo.InvariantCulture));
        StartCoroutine(PostCoroutine(form, callback, onResponse));
    }

    private IEnumerator PostCoroutine(WWWForm form, Action<WWW> callback, Action<WWW> onResponse)
    {
        // Passing form.data makes this a POST. The coroutine resumes once the request has finished
        // or failed.
        WWW www = new WWW(SERVER_PATH, form.data);
        yield return www;

        // The account ids are taken before the caller sees the answer, so a call made from the
        // callback already carries them.
        if (onResponse != null && www.error == null)
        {
            onResponse(www);
        }

        if (callback != null)
        {
            callback(www);
        }
    }

    private void OnLoginResponse(WWW www)
    {
        JSONNode root = JSON.Parse(www.text);
        if (root != null)
        {
            // The ids sit nested under loginResponse, not at the root of the answer.
            ApplyLoginResponse(root["loginResponse"], true);
        }
    }

    private void OnUserSNConnectResponse(WWW www)
    {
        JSONNode root = JSON.Parse(www.text);
        // As in ServerComm, the account bound to the social network replaces the user and session ids.
        if (root != null && root["success"].AsBool)
        {
            ApplyLoginResponse(root["loginResponse"], true);
        }
    }

    /// <summary>
    /// Ids of -1, or missing ones, mean the login failed and the current ids are kept.
    /// </summary>
    private void ApplyLoginResponse(JSONNode loginResponse, bool withSession)
    {
        if (loginResponse == null || loginResponse["userId"] == null)
        {
            return;
        }

        int userId = loginResponse["userId"].AsInt;
        long sessionId;
        // The value is parsed from its text into a long, so a session id above the int range is
        // kept whole. Text that cannot be parsed counts as -1.
        if (!long.TryParse(loginResponse["sessionId"], out sessionId))
        {
            sessionId = -1;
        }

        // Both callers pass withSession as true, so a missing session id rejects the whole answer.
        // For example, userId 42 with no sessionId leaves both stored ids unchanged.
        if (userId == -1 || (withSession && sessionId == -1))
        {
            return;
        }

        // The user id is updated before the session id, and both are updated on the same path, so
        // they stay a matching pair.
        _userId = userId;
        if (withSession)
        {
            _sessionId = sessionId;
        }
    }
}
