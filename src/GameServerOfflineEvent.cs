/*
 * Describes a game-server event together with a snapshot of the player's level, coins, keys and
 * lives, for serialization through data contracts. The kind is held in the eventType enum but is
 * serialized through the string property type, which maps each kind to a fixed upper-case name and
 * back. Status tracks the send state and has no DataMember attribute, so it is not written out.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Assets.Scripts.Core;

public enum GameServerOfflineEventType
{
    Connect,
    SetLevel,
    Disconnect,
    SendTransaction,
    TransactionResult
}

public enum GameServerOfflineEventStatus
{
    NotSeen,
    OnSend,
    OnSendErr,
    OnResponseOk,
    OnResponseErr,
    Delete
}

[DataContract]
public class GameServerOfflineEvent
{
    public GameServerOfflineEventType eventType;

    [DataMember(Name = "level")]
    public int level;

    [DataMember(Name = "coins")]
    public int coins;

    [DataMember(Name = "keys")]
    public int keys;

    [DataMember(Name = "lives")]
    public int lives;

    [DataMember(Name = "time")]
    public long time;

    [DataMember(Name = "online")]
    public bool online;

    /// <summary>
    /// The getter throws for an eventType outside the five named members, such as an out-of-range
    /// cast. The setter is case-sensitive, so "connect" or any other unknown name in incoming data
    /// throws NotSupportedException.
    /// </summary>
    [DataMember(Name = "type")]
    public string type {
        get {
            switch (eventType) {
                case GameServerOfflineEventType.Connect:
                    return "CONNECT";
                case GameServerOfflineEventType.SetLevel:
                    return "SET_LEVEL";
                case GameServerOfflineEventType.Disconnect:
                    return "DISCONNECT";
                case GameServerOfflineEventType.SendTransaction:
                    return "SEND_TRANSACTION";
                case GameServerOfflineEventType.TransactionResult:
                    return "TRANSACTION_RESULT";
                default:
                    throw new NotSupportedException("Not supported event type " + eventType);
            }
        }

        set {
            switch (value) {
                case "CONNECT":
                    eventType = GameServerOfflineEventType.Connect;
                    break;
                case "SET_LEVEL":
                    eventType = GameServerOfflineEventType.SetLevel;
                    break;
                case "DISCONNECT":
                    eventType = GameServerOfflineEventType.Disconnect;
                    break;
                case "SEND_TRANSACTION":
                    eventType = GameServerOfflineEventType.SendTransaction;
                    break;
                case "TRANSACTION_RESULT":
                    eventType = GameServerOfflineEventType.TransactionResult;
                    break;
                default:
                    throw new NotSupportedException("Not supported event type " + value);
            }
        }
    }

    /// <summary>
    /// rest is stored by reference, so later changes to the dictionary that was passed in also show
    /// in the event.
    /// </summary>
    [DataMember(Name = "rest")]
    public Dictionary<string, object> rest;

    public GameServerOfflineEventStatus Status { get; set; }

    private static Dictionary<string, int> avl;

    public GameServerOfflineEvent()
    {

    }

    /// <summary>
    /// Copies the current stored progress when the event is built, so later progress changes do not
    /// alter it; keys holds Stars and lives holds Hearts. A customTime of 0 means the current time
    /// in milliseconds is used.
    /// </summary>
    public GameServerOfflineEvent(GameServerOfflineEventType pEventType, bool isOnlineEvent, long customTime = 0,
        Dictionary<string, object> pRest = null)
    {
        eventType = pEventType;
        level = StorageController.Instance.Progress.Match3Level;
        coins = StorageController.Instance.Progress.Coins;
        keys = StorageController.Instance.Progress.Stars;
        lives = StorageController.Instance.Progress.Hearts;
        time = customTime != 0 ? customTime : DateTimeUtils.GetCurrentTimeInMs();
        online = isOnlineEvent;
        rest = pRest;
    }
}
