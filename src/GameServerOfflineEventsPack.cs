using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

/// <summary>
/// Batch of queued game-server events sent under one session id; it also serves as the credentials
/// for that request.
/// </summary>
[DataContract]
public class GameServerOfflineEventsPack : IGameServerCredentials
{
    [DataMember(Name = "sid")]
    private string _sessionId;

    [DataMember(Name = "list")]
    private List<GameServerOfflineEvent> _list = new List<GameServerOfflineEvent>();

    public GameServerOfflineEventsPack() { }

    public GameServerOfflineEventsPack(string sessionId)
    {
        _sessionId = sessionId;
    }

    public string SessionId
    {
        get { return _sessionId; }
        set { _sessionId = value; }
    }

    public List<GameServerOfflineEvent> List { get { return _list; } }
    public bool IsEmpty { get { return _list.Count == 0; } }

    public void AddEvent(GameServerOfflineEventType type, bool isOnlineEvent, long customTime = 0, Dictionary<string, object> rest = null)
    {
        GameServerOfflineEvent gameServerOfflineEvent = new GameServerOfflineEvent(type, isOnlineEvent, customTime, rest);
        _list.Add(gameServerOfflineEvent);
    }

    public void ResetSentEvents()
    {
        // Events added while a request was in flight stay NotSeen, so only the ones in that
        // request are reset.
        _list.ForEach(x => { if (x.Status == GameServerOfflineEventStatus.OnSend) x.Status = GameServerOfflineEventStatus.NotSeen; });
    }
    public void RemoveSentEvents()
    {
        _list.RemoveAll(x => x.Status == GameServerOfflineEventStatus.OnSend);
    }

    public void SendAll()
    {
        if (_list.Count == 0)
            return;

        // Any OnSend event means a request is still in flight, so the whole batch waits for its
        // callback.
        if (_list.Any(x => x.Status == GameServerOfflineEventStatus.OnSend))
            return;

        // Marking every event OnSend before the request makes a second SendAll a no-op until the
        // callback settles the batch.
        _list.ForEach(x => x.Status = GameServerOfflineEventStatus.OnSend);

        GameServer.Instance.TrackOfflineEvent(this, x =>
        {
            switch (x.status)
            {
                // A game error drops the batch just like success, so only transport failures are
                // retried.
                case GameServerResponseStatus.GameError:
                case GameServerResponseStatus.Ok:
                    RemoveSentEvents();
                    break;
                // On a transport error the events go back to NotSeen and are sent again on the
                // next SendAll.
                case GameServerResponseStatus.WWWError:
                    ResetSentEvents();
                    break;
            }
        });
    }

    #region IGameServerCredentials methods
    public bool IsAuthorized(GameServerAuthType authType)
    {
        if (authType == GameServerAuthType.Session)
            return !string.IsNullOrEmpty(_sessionId) && !"UNAUTH".Equals(_sessionId);
        // Only session auth is handled; any other auth type throws.
        throw new NotImplementedException("Auth not implemented");
    }

    public string GetAuthorizationString(GameServerAuthType authType)
    {
        if (authType == GameServerAuthType.Session)
            return "Session " + _sessionId;
        throw new NotImplementedException("Auth not implemented");
    }
    #endregion
}
