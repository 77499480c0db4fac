/*
 * Buffers network events reported from the socket's worker thread in a lock-guarded queue, so
 * another thread can take them off later. OnProtocolMessage enqueues each event, and
 * HandlePendingProtocolMessages removes one per call and only logs its service id. Both methods
 * are virtual so subclasses can replace them.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using ProtoBuf;

public class ProtocolHandler {

    private Queue<NetworkMessage> pendingReceivedMessagesQueue = new Queue<NetworkMessage>();
    private readonly object syncLock = new object();

    public ProtocolHandler()
	{
    }

    /// <summary>
    /// Called on the worker thread for every event; ClientSocket does not check the return value.
    /// </summary>
    public virtual bool OnProtocolMessage(ClientSocket.NetworkMsgEnum msgEnum, jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, MemoryStream ms, int msgSize)
    {
        lock (syncLock)
        {
            pendingReceivedMessagesQueue.Enqueue(new NetworkMessage(msgEnum, serviceId, ms, msgSize));
        }
        return true;
    }
    
    /// <summary>
    /// Discards the dequeued message after logging it, so acting on events requires an override.
    /// </summary>
    public virtual void HandlePendingProtocolMessages()
    {
        NetworkMessage message = null;
        lock (syncLock)
        {
            if (pendingReceivedMessagesQueue.Count == 0)
            {
                return;
            }

            message = pendingReceivedMessagesQueue.Dequeue();
        }

        Debug.Log("HandlePendingProtocolMessages with serviceId " + message.serviceId);
    }

    private class NetworkMessage
    {
        public ClientSocket.NetworkMsgEnum msgEnum;
        public jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId;
        public MemoryStream ms;
        public int msgSize;


        public NetworkMessage(ClientSocket.NetworkMsgEnum msgEnum, jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, MemoryStream ms, int msgSize)
        {
            this.msgEnum = msgEnum;
            this.serviceId = serviceId;
            this.ms = ms;
            this.msgSize = msgSize;
        }
    }
}
