/*
 * Keeps the player's incoming Facebook life requests and gifts, and sends life requests, gifts and
 * acceptances through the game server. Init captures the Facebook token now, or after login if the
 * player is not yet logged in. StartMessagesReceiver sends two gifts.list queries, one for
 * requests and one for gifts, and both fill the shared _allIncomingRequests list; once both have
 * answered, OnRequestsReady receives that list. AcceptGift and CloseRequest remove entries
 * locally, push the new count to the UI, then tell the server. AskLives and SendLives open the
 * Facebook dialog first and call the server only after it reports success.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.Core;
using System;
using SimpleJSON;

public class MessagesManager : SimpleMonoSingleton<MessagesManager>
{
    /// <summary>
    /// Seconds loaded into _receiverTimer once both lists have arrived.
    /// </summary>
    private const float RECEIVER_TIMEOUT = 5;

    //messages reciver
    private bool _receiverIsStarted = false;

    private float _receiverTimer;
    private string _fbToken;
    /// <summary>
    /// Counts gifts.list replies in the current receive round; a round is complete at 2.
    /// </summary>
    private int _responsesCount = 0;


    //messages holders
    public UnityEngine.Events.UnityAction<bool,List<RequestInfo>> OnRequestsReady;

    /// <summary>
    /// Shared by both gifts.list callbacks and by the accept and close methods. A fresh list
    /// replaces it each receive round, so it is null before the first round.
    /// </summary>
    private List<RequestInfo> _allIncomingRequests;

    /// <summary>
    /// Reused for every counter update; only count changes between sends.
    /// </summary>
    private UIEventsMessagesArgs _cachedUIEventMessagesArgs = new UIEventsMessagesArgs()
    {
        eventType = UIEventType.MessagesCounterUpdated,
    };

    public void Init()
    {
        // When the player is not logged in yet, OnFbLogin captures the token later; OnDestroy
        // removes that handler.
        if (FacebookActions.IsFacebookLoggedIn())
        {
            _fbToken = AccessToken.CurrentAccessToken.TokenString;
        }
        else
        {
            FacebookActions.OnFbLogin += OnFbLogin;
        }    
    }

    private void OnDestroy()
    {
        FacebookActions.OnFbLogin -= OnFbLogin;
    }

    public void OnFbLogin(bool succes)
    {
        if (succes)
        {
            _fbToken = AccessToken.CurrentAccessToken.TokenString;
        }
    }

  
    /// <summary>
    /// Pushes the new count to every open window through the cached args.
    /// </summary>
    public void UpdateMessagesCount(int count)
    {
        _cachedUIEventMessagesArgs.count = count;
        UIMainController.Instance.NotifyActiveWindows(_cachedUIEventMessagesArgs);
    }

    public void StartMessagesReceiver()
    {
        ReceiveMessages();
    }

    /// <summary>
    /// The requests:true flag marks this as a life request rather than a gift, the same flag that
    /// ReceiveMessages uses to tell the two lists apart.
    /// </summary>
    public void AskLives(List<string> to, bool allFriends, Action callBack = null)
    {
        JSONObject json = new JSONObject();
        JSONObject toArray = new JSONObject(JSONObject.Type.ARRAY);
        to.ForEach(x => {
            toArray.Add(x);
        });
        json.AddField("to", toArray);
        json.AddField("requests", true);

        // Assigning with = replaces any callback left by an earlier ask or send.
        FacebookActions.FbRequestCallBack = (succes) => {
            if (succes)
            {
                GameServer.Instance.SendFBRequest("gifts.send", json, GameServerResponseDataType.JSONClass);
                if (callBack != null)
                {
                    callBack();
                }
            }
        };

        FacebookActions.FacebookAskLives(to);

        // Records the recipient count and whether all friends were chosen, only when analytics is
        // present.
        if(AnalyticsController.HasInstance)
            AnalyticsController.Instance.TrackRequestHearts(to.Count, allFriends);
    }

    public void SendLives(List<string> to, bool byRequest = false, Action callBack = null)
    {
        // An empty list returns before opening the dialog or tracking anything.
        if (to.Count == 0)
        {
            return;
        }

        JSONObject json = new JSONObject();
        JSONObject toArray = new JSONObject(JSONObject.Type.ARRAY);
        to.ForEach(x => {
            toArray.Add(x);
        });
        json.AddField("to", toArray);

        FacebookActions.FbRequestCallBack = (succes) => {
            if (succes)
            {
                GameServer.Instance.SendFBRequest("gifts.send", json, GameServerResponseDataType.JSONClass);
                if (callBack != null)
                {
                    callBack();
                }
            }
        };

        FacebookActions.FacebookSendLives(to);

        // The last flag is true when the recipient count equals the incoming entry count, for
        // example 3 and 3.
        if (AnalyticsController.HasInstance)
            AnalyticsController.Instance.TrackSendHearts(to.Count, byRequest, (_allIncomingRequests != null && _allIncomingRequests.Count == to.Count));
    }

    /// <summary>
    /// Removes at most one Gift entry per sender id, updates the counter, then sends every given id
    /// to gifts.accept, including ids with no local entry. ReceiveMessages must have run, since the
    /// list is dereferenced directly.
    /// </summary>
    public void AcceptGift(List<string> senders)
    {
        foreach (var sender in senders)
        {
            var req = _allIncomingRequests.FirstOrDefault(o => o.Type == RequestInfo.RequestType.Gift && o.Sender.Id == sender);
            if(req != null)
            {
                _allIncomingRequests.Remove(req);
            }
        }
        UpdateMessagesCount(_allIncomingRequests.Count);

        JSONObject json = new JSONObject();
        JSONObject fromArray = new JSONObject(JSONObject.Type.ARRAY);
        senders.ForEach(x => {
            fromArray.Add(x);
        });
        json.AddField("from", fromArray);

        GameServer.Instance.SendFBRequest("gifts.accept", json, GameServerResponseDataType.JSONClass);
    }

    /// <summary>
    /// Same flow as AcceptGift, but for Request entries; requests:true makes gifts.accept close
    /// life requests instead of gifts.
    /// </summary>
    public void CloseRequest(List<string> askers)
    {
        foreach (var asker in askers)
        {
            var req = _allIncomingRequests.FirstOrDefault(o => o.Type == RequestInfo.RequestType.Request && o.Sender.Id == asker);
            if (req != null)
            {
                _allIncomingRequests.Remove(req);
            }
        }
        UpdateMessagesCount(_allIncomingRequests.Count);

        JSONObject json = new JSONObject();
        JSONObject fromArray = new JSONObject(JSONObject.Type.ARRAY);
        askers.ForEach(x => {
            fromArray.Add(x);
        });
        json.AddField("from", fromArray);
        json.AddField("requests", true);

        GameServer.Instance.SendFBRequest("gifts.accept", json, GameServerResponseDataType.JSONClass);
    }

    private void ReceiveMessages()
    {
        // Resets the shared list and the reply counter, then sends both queries; both callbacks
        // add to the same list and report to OnReceiveRequstsList.
        _allIncomingRequests = new List<RequestInfo>();
        _responsesCount = 0;

        var gRequestJson = new JSONObject();
        gRequestJson.AddField("requests", true);
        GameServer.Instance.SendFBRequest("gifts.list", gRequestJson, GameServerResponseDataType.JSONArray, (res)=>
        {
            // Entries are built only when friends data is loaded, because senders are looked up
            // among friends; a reply that is skipped still counts toward the two replies.
            if (res.status == GameServerResponseStatus.Ok && FacebookActions.IsFriendsReceived)
            {
                var rawArray = res.arrayData;
  
                // Counts rows per sender, so rows from users a, a and b give a:2 and b:1, and each
                // sender becomes one RequestInfo with that count.
                var dict = new Dictionary<string, int>();
                var unknownIds = new List<string>();
                for (int i = 0; i < rawArray.Count; i++)
                {
                    var userId = (string)rawArray[i]["user"];
                    if (dict.ContainsKey(userId))
                    {
                        dict[userId]++;
                    }

                    else
                    { 
                        dict.Add(userId,1);
                    }
                }

                foreach (var kvp in dict)
                {
                    // Senders not found among friends are collected and closed on the server
                    // instead of being listed.
                    var info = FacebookActions.GetUserDataById(kvp.Key);
                    if (info == null)
                    {
                        unknownIds.Add(kvp.Key);
                        continue;
                    }
                    var req = new RequestInfo(info, RequestInfo.RequestType.Request, kvp.Value);
                    _allIncomingRequests.Add(req);
                }



                // CloseRequest also updates the UI counter from the list as it now stands.
                if (unknownIds.Count > 0)
                {
                    CloseRequest(unknownIds);
                }
            }

            OnReceiveRequstsList(res.status != GameServerResponseStatus.Ok);
        });



        // No parameters here: this query fills Gift entries, and unknown senders are accepted
        // through AcceptGift.
        GameServer.Instance.SendFBRequest("gifts.list", null, GameServerResponseDataType.JSONArray, (res) =>
        {
            if (res.status == GameServerResponseStatus.Ok && FacebookActions.IsFriendsReceived)
            {
                var rawArray = res.arrayData;
      
                var dict = new Dictionary<string, int>();
                var unknownIds = new List<string>();
                for (int i = 0; i < rawArray.Count; i++)
                {
                    var userId = (string)rawArray[i]["user"];
                    if (dict.ContainsKey(userId))
                    {
                        dict[userId]++;
                    }

                    else
                    {
                        dict.Add(userId, 1);
                    }
                }

                foreach (var kvp in dict)
                {
                    var info = FacebookActions.GetUserDataById(kvp.Key);
                    if (info == null)
                    {
                        unknownIds.Add(kvp.Key);
                        continue;
                    }

                    var req = new RequestInfo(info, RequestInfo.RequestType.Gift, kvp.Value);
                    _allIncomingRequests.Add(req);
                }

                if (unknownIds.Count>0)
                {
                    AcceptGift(unknownIds);
                }
            }
            OnReceiveRequstsList(res.status != GameServerResponseStatus.Ok);
        });
    }

    /// <summary>
    /// The error flag passed to OnRequestsReady comes from whichever reply completes the round.
    /// </summary>
    private void OnReceiveRequstsList(bool error)
    {
        _responsesCount++;
        // Fires only when the count is exactly 2 and the player is still logged in, so a later
        // extra reply does not fire again.
        if (FacebookActions.IsFacebookLoggedIn() && _responsesCount == 2)
        {
            if (OnRequestsReady != null)
            {
                OnRequestsReady(error, _allIncomingRequests);
            }

            // Arms the receiver timer with the timeout once a round completes.
            _receiverTimer = RECEIVER_TIMEOUT;
            _receiverIsStarted = true;
        }
    }
}

/// <summary>
/// One incoming entry per sender and type; Count holds how many rows that sender had.
/// </summary>
public class RequestInfo
{
    public enum RequestType
    {
        Request = 0,
        Gift = 1
    }
    public int Count;
    public FacebookActions.FriendInfo Sender;

    public RequestType Type;

    public Action<UIRequestItem> OnItemClick;

    public RequestInfo(FacebookActions.FriendInfo sender, RequestType type, int count)
    {
        Sender = sender;
        Type = type;
        Count = count;
    }
}
