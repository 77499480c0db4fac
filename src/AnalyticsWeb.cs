/*
 * Sends game analytics events as JSON POST requests to a web service. Init creates one persistent
 * GameObject carrying the component and stores the platform values in static fields. Login posts
 * CreateAccount and, on success, keeps the returned user id and access token. TrackEvent posts
 * straight away once a token is held; before that it writes each event to PlayerPrefs under a
 * numbered key, and a successful Login flushes them. Every request runs as a coroutine on this
 * component through Request, which adds the credentials and the game id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

public class AnalyticsWeb : MonoBehaviour
{
    #region Fields

    private string _internalToken;
    private long _sessionId = -1;
    private int _userId = -1;

    private static SNType _snType;
    private static SNClientType _clientType;
    private static int _clientVersion;
    private static int _gameId;

    // Web server url
    private const string URL = "https://ssrv.analytics.example/method/";
    private const string EVENTS_CACHE_KEY = "AnalyticsCache";
    private const string LAST_EVENT_IN_CACHE_KEY = "EventsInCache";

    public enum SNType
    {
        MOBILE_ANDROID = 1,
        MOBILE_IPHONE = 2,
        FACEBOOK = 3,
        VK = 4,
    }

    public enum SNClientType
    {
        WEB = 1,
        IPHONE = 2,
        ANDROID = 3,
    }

    #endregion

    #region Properties

    public bool IsLogin
    {
        get
        {
            return string.IsNullOrEmpty(_internalToken) ? false : true;
        }
    }

    #endregion

    #region Public Methods

    private static AnalyticsWeb _instance;
    
    public static AnalyticsWeb Init(SNType snType, SNClientType clientType, int clientVersion, int gameId)
    {
        // Later calls return the first instance and ignore their arguments, because the static
        // settings are written only on the first call.
        if (_instance != null)
        {
            return _instance;
        }

        _gameId = gameId;
        
        _clientVersion = clientVersion;
        _snType = snType;
        _clientType = clientType;

        var gameObject = new GameObject("WebAnalitics");
        var component = gameObject.AddComponent<AnalyticsWeb>();
        // Keeps the object, and with it any running request coroutines, across scene loads.
        DontDestroyOnLoad(gameObject);

        _instance = component;
        return _instance;
    }

    public void Login(string userUid, Action<bool> callBack = null)
    {
        var postData = new JSONObject();
        postData.AddField("snType", (int)_snType);
        postData.AddField("clientType", (int)_clientType);
        postData.AddField("langCode", Application.systemLanguage.ToString());
        postData.AddField("clientVersion", "1.0");
        postData.AddField("snUserId", userUid);

        // The callback gets false on a transport error or when the success flag is false. It runs
        // before the token is stored, so events tracked inside it are cached and then sent by
        // CheckEventsInCache below.
        StartCoroutine(Request("CreateAccount", postData, (string resp, string error) =>
        {
            // When the request failed, resp is an empty string and the login is reported as failed.
            if (string.IsNullOrEmpty(resp))
            {
                if (callBack != null)
                {
                    callBack(false);
                }
                return;
            }
            var parsedJSON = JSON.Parse(resp).AsObject;
            var loginIsSucceeded = parsedJSON["success"].AsBool;
            if (callBack != null)
            {
                callBack(loginIsSucceeded);
            }
            if (!loginIsSucceeded)
            {
                return;
            }

            // The user id and token are read only on success, from response.token.user_id and
            // response.token.access_token.
            var response = parsedJSON["response"]["token"].AsObject;
            _userId = response["user_id"].AsInt;
            _internalToken = response["access_token"];
            CheckEventsInCache();
        }));
    }

    public void TrackEvent(string eventName)
    {
        TrackEvent(eventName, new Dictionary<string, object>());
    }

    public void TrackEvent(string eventName, Dictionary<string, object> eventParams)
    {
        if (!IsLogin)
        {
            // Without a token, the event is queued in PlayerPrefs instead of being sent.
            CacheEventToLocalStorage(eventName, eventParams);
            return;
        }

        var postData = new JSONObject();
        foreach (var item in eventParams)
        {
            var value = item.Value;
            postData.AddField(item.Key, value);
        }

        StartCoroutine(Request(eventName, postData));
    }
   
    #endregion

    #region Private Methods

    private IEnumerator Request(string path, JSONObject json, Action<string, string> callBack = null)
    {
        // CreateAccount is the login call itself and has no token yet. Every other path gets the
        // access token and user id added to the body.
        if (path != "CreateAccount")
        {
            json.AddField("access_token", _internalToken);
            json.AddField("userId", _userId);
        }

        var url = URL + path;

        AddParametrsToUrl(new Dictionary<string, string>
        {
            { "game_id", _gameId.ToString() }
        }, ref url);

        var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
        var jsonByte = Encoding.UTF8.GetBytes(json.ToString());
        var www = new WWW(url, jsonByte, headers);
        yield return www;

        if (callBack != null)
        {
            string response = string.Empty;
            // On error, the callback gets an empty response plus the error text, which Login
            // treats as a failed login.
            if (www.error == null)
            {
                response = Encoding.UTF8.GetString(www.bytes);
            }
            callBack(response, www.error);
        }
    }

    private void CacheEventToLocalStorage(string eventName, Dictionary<string, object> eventParams)
    {
        JSONObject json = new JSONObject();
        json.AddField("event", eventName);

        JSONObject data = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var item in eventParams)
        {
            JSONObject field = new JSONObject();
            field.AddField("name", item.Key);
            field.AddField("value", item.Value);
            data.Add(field);
        }

        json.AddField("data", data);

        // GetInt returns 0 when the key is missing, so the first cached event is stored as
        // AnalyticsCache0 and the counter becomes 1.
        var countEvents = PlayerPrefs.GetInt(LAST_EVENT_IN_CACHE_KEY);
        PlayerPrefs.SetString(EVENTS_CACHE_KEY + countEvents, json.ToString());
        PlayerPrefs.SetInt(LAST_EVENT_IN_CACHE_KEY, countEvents + 1);
    }

    private void CheckEventsInCache()
    {
        var countEvents = PlayerPrefs.GetInt(LAST_EVENT_IN_CACHE_KEY);
        if (countEvents == 0)
        {
            return;
        }

        // Each cached event is rebuilt from its name/value array into flat fields, sent, and its
        // key deleted. The counter drops to countEvents - i - 1, which reaches 0 after the last
        // one. The sends are started without waiting for their results.
        for (int i = 0; i < countEvents; i++)
        {
            var parsedJson = JSON.Parse(PlayerPrefs.GetString(EVENTS_CACHE_KEY + i));
            var jsonObject = parsedJson.AsObject;
            string eventName = (string)jsonObject["event"];
            var postData = new JSONObject();
            for (int j = 0; j < jsonObject["data"].Count; j++)
            {
                var paramName = (string)jsonObject["data"][j]["name"];
                object paramVal = jsonObject["data"][j]["value"];
                postData.AddField(paramName, paramVal);
            }
            StartCoroutine(Request(eventName, postData));

            PlayerPrefs.DeleteKey(EVENTS_CACHE_KEY + i);
            PlayerPrefs.SetInt(LAST_EVENT_IN_CACHE_KEY, countEvents - i - 1);
        }
    }

    /// <summary>
    /// Appends the pairs as a query string joined by '&amp;', inserting keys and values as given.
    /// Pairs a=1 and b=2 give "?a=1&amp;b=2", and an empty dictionary leaves a bare "?".
    /// </summary>
    private static void AddParametrsToUrl(Dictionary<string, string> parameters, ref string url)
    {
        int parametersCount = parameters.Count;

        url += "?";
        int count = 0;
        foreach (var item in parameters)
        {
            url += item.Key + "=" + item.Value;
            if (count < parametersCount - 1)
            {
                url += "&";
            }
            count++;
        }
    }

    #endregion
}
