/*
 * Runs a request/response TCP client on a background thread. Callers queue protobuf messages with
 * SendMessage, which starts a worker thread when none is running. The worker connects, sends one
 * queued message and waits for one length-prefixed reply frame. It passes the reply to onMessage,
 * then sends the next queued message, and closes the socket once the queue is empty. Replies wait
 * in an incoming queue, each paired with the callback of the message it answers, until
 * HandlePendingIncomingMessages runs them on the caller's thread. Each queue has its own lock,
 * while sends and Disconnect both lock the instance itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using ProtoBuf;
using System.Text;

public class ClientSocket
{

    /// <summary>
    /// Created by connect on the worker thread and set to null by Disconnect or by a failed
    /// connect; readFromSocket treats null as a failed read.
    /// </summary>
    private Socket m_socket;
    private string m_ip;
    private int m_port;
    private Thread m_workerThread;
    /// <summary>
    /// Set by Disconnect when it is called from outside the worker; the worker checks it only at
    /// the top of its loop, so a blocked read ends through the socket shutdown instead.
    /// </summary>
    private bool m_stopFlag = false;
    /// <summary>
    /// True from a successful connect until the next Disconnect; SendMessage uses it to decide
    /// whether a new worker may be needed.
    /// </summary>
    private bool m_isConnected = false;
    /// <summary>
    /// Optional; when set, it receives every event the worker reports, on the worker thread.
    /// </summary>
    private ProtocolHandler m_handler = null;

    bool verbose = true; //debug
    /// <summary>
    /// The sent message whose reply is awaited; its action is paired with the next received frame,
    /// and its failureAction fires when a read or connect fails.
    /// </summary>
    private OutgoingNetworkMessage currentProcessedMessage = null;
    /// <summary>
    /// Messages waiting to be sent, one per reply received; accessed only under outgoingSyncLock.
    /// </summary>
    private Queue<OutgoingNetworkMessage> pendingOutgoingMessagesQueue = new Queue<OutgoingNetworkMessage>();
    private readonly object outgoingSyncLock = new object();

    /// <summary>
    /// Replies waiting for HandlePendingIncomingMessages; the worker fills it under
    /// incomingSyncLock.
    /// </summary>
    private Queue<IncomingNetworkMessage> pendingIncomingMessagesQueue = new Queue<IncomingNetworkMessage>();
    private readonly object incomingSyncLock = new object();
    /// <summary>
    /// Invoked instead of the reply callback when a frame arrives with service id 10.
    /// </summary>
    private Action sessionExpiredHandler;
    
    /// <summary>
    /// Time.time of the last SendMessage call; stays -1 until the first one.
    /// </summary>
    float m_lastNetworkEventTime = -1;

    /// <summary>
    /// Event kinds the worker passes to the handler through onMessage; only MSG_RECEIVED events can
    /// enqueue a reply.
    /// </summary>
    public enum NetworkMsgEnum
    {
        CONNECTED, // 0
        DISCONNECTED, // 1
        MSG_RECEIVED, // 2
        CONNECT_FAILED, // 3
    }

    public ClientSocket(string ip, int port, bool verbose, Action sessionExpiredHandler)
    {
        Init(ip, port, verbose, sessionExpiredHandler);
    }

    // use in case of destroying ClientSocket to keep connecting to the server
    public string GetIp()
    {
        return m_ip;
    }

    public int GetPort()
    {
        return m_port;
    }

    public float GetLastNetworkEventTime()
    {
        return m_lastNetworkEventTime;
    }

    /// <summary>
    /// onMessage reads m_handler for each event, so a new handler takes effect with the next event
    /// the worker reports.
    /// </summary>
    public void SetProtocolHandler(ProtocolHandler ph)
    {
        m_handler = ph;
    }

    /// <summary>
    /// Only stores the values; a new address or port is used by the next connect call, not by an
    /// already open socket.
    /// </summary>
    public void Init(string ip, int port, bool verbose, Action sessionExpiredHandler)
    {
        this.m_ip = ip;
        this.m_port = port;
        this.verbose = verbose;
        this.sessionExpiredHandler = sessionExpiredHandler;
    }

    /// <summary>
    /// Aborts any previous worker, clears the stop flag and starts a fresh one. Returns true as
    /// soon as the thread starts, before any connection attempt, so connection failures appear
    /// later as CONNECT_FAILED and as the queued message's failureAction.
    /// </summary>
    public bool Connect()
    {
        if (m_workerThread != null)
        {
            m_workerThread.Abort();
            m_workerThread = null;
        }
        m_stopFlag = false;

        m_workerThread = new Thread(workerThread);
        m_workerThread.Start();
        return true;
    }

    // One Disconnect at a time: the main thread's shutdown wakes the worker's read, which then disconnects too.
    [MethodImpl(MethodImplOptions.Synchronized)]
    public bool Disconnect(bool fromWorkerFlag = false)
    {
        // Cleared before anything else, so SendMessage stops treating this connection as usable
        // even if the shutdown below throws.
        m_isConnected = false;
        try
        {
            if (m_workerThread != null)
            {
                // The worker passes true when it ends itself; it returns right afterwards, so it
                // needs no stop flag.
                if (!fromWorkerFlag)
                {
                    m_stopFlag = true;
                }
                // Dropping the reference lets the next SendMessage start a new worker through
                // Connect.
                m_workerThread = null;
            }
            // Returns true only when a socket existed and both Shutdown and Disconnect succeeded;
            // a socket that is already torn down surfaces as one of the logged exceptions.
            if (m_socket != null)
            {
                m_socket.Shutdown(SocketShutdown.Both);
                m_socket.Disconnect(false);
                m_socket = null;
                return true;
            }
        }
        catch (SocketException ex)
        {
            log("SocketException: " + ex.ToString());
        }
        catch (ObjectDisposedException ex)
        {
            log("ObjectDisposedException: " + ex.ToString());
        }

        return false;
    }

    public bool IsConnected()
    {
        return m_isConnected;
    }

    /// <summary>
    /// Always enqueues the message. In the connected branch it only queues, because the worker
    /// sends the next message itself after each reply. When not connected, or when forced, a worker
    /// is started only if none exists, so repeated sends while connecting share one worker. action
    /// later receives the reply's service id and body stream through HandlePendingIncomingMessages;
    /// failureAction runs on the worker thread if connecting or reading fails while this message is
    /// current.
    /// </summary>
    public bool SendMessage(jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, IExtensible msg, Action<jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum, System.IO.MemoryStream> action = null, Action failureAction = null, bool forceAddToQueueFlag = false)
    {
        // Records the time even when the message is only queued, so it tracks requests rather than
        // traffic.
        m_lastNetworkEventTime = Time.time;
        if (!m_isConnected || forceAddToQueueFlag)
        {
            lock (outgoingSyncLock)
            {
                pendingOutgoingMessagesQueue.Enqueue(new OutgoingNetworkMessage(serviceId, msg, action, failureAction));
                if (!m_isConnected && m_workerThread == null)
                {
                    return Connect();
                }
                else
                {
                    return true;
                }
            }
        }
        else
        {
            lock (outgoingSyncLock)
            {
                pendingOutgoingMessagesQueue.Enqueue(new OutgoingNetworkMessage(serviceId, msg, action, failureAction));
                return true;
            }
        }

    }

    /// <summary>
    /// Frames a message as a 4-byte length, a 2-byte service id and the protobuf body, and reports
    /// success only if Send accepted every byte; any exception gives false. It locks the instance,
    /// so it cannot overlap the synchronized Disconnect.
    /// </summary>
    private bool sendMessage(jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, IExtensible msg)
    {
        log("SendMessage: " + serviceId);
        lock (this)
        {
            try
            {
                using (MemoryStream ms = new System.IO.MemoryStream())
                {
                    Serializer.Serialize<IExtensible>(ms, msg);
                    // Example: a 10-byte body gives a 16-byte frame whose length field is 12,
                    // which counts the service id and body but not the length field itself.
                    long len = ms.Length + 6;
                    byte[] buff = new byte[len];


                    // also include protocol Id in length calculation
                    BitConverter.GetBytes((int)(len - 4)).CopyTo(buff, 0);

                    // BitConverter writes in the machine's byte order, while the worker decodes
                    // received headers explicitly as little-endian.
                    BitConverter.GetBytes((short)serviceId).CopyTo(buff, 4);
                    ms.ToArray().CopyTo(buff, 6);

                    int sentBytes = m_socket.Send(buff);

                    return sentBytes == len;
                }
            }
            catch (SocketException socketError)
            {
                log(socketError.ToString());
                return false;

            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Dequeues at most one reply per call, so the caller must poll repeatedly to drain the queue.
    /// The callback runs on the calling thread after the lock is released, so a slow or throwing
    /// callback never holds incomingSyncLock.
    /// </summary>
    public virtual void HandlePendingIncomingMessages()
    {
        IncomingNetworkMessage message = null;
        lock (incomingSyncLock)
        {
            if (pendingIncomingMessagesQueue.Count == 0)
            {
                return;
            }

            message = pendingIncomingMessagesQueue.Dequeue();
        }

        log("HandlePendingIncomingMessages with serviceId " + message.serviceId);
        // passed action should check if current response handling should be discarded (according to time perhaps)
        message.action(message.serviceId, message.ms);
    }

    /// <summary>
    /// Sets currentProcessedMessage before sending, so later replies and failure callbacks refer to
    /// it. Returns false both for an empty queue and for a failed send, and callers treat either
    /// one as a reason to disconnect.
    /// </summary>
    private bool sendNextPendingMessage()
    {
        lock (outgoingSyncLock)
        {
            if (pendingOutgoingMessagesQueue.Count == 0)
            {
                return false;
            }
            currentProcessedMessage = pendingOutgoingMessagesQueue.Dequeue();
        }

        return sendMessage(currentProcessedMessage.serviceId, currentProcessedMessage.msg);
    }

    /// <summary>
    /// Parses m_ip as a literal address and opens a blocking IPv4 TCP connection; a parse error or
    /// a refused connection is logged, leaves m_socket null and returns false.
    /// </summary>
    private bool connect()
    {
        try
        {
            log("Connecting to " + m_ip + " on port " + m_port);

            IPEndPoint IP = new IPEndPoint(IPAddress.Parse(m_ip), m_port);
            
            // Create the socket object
            m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Connect to the remote host
            m_socket.Connect(IP);
            m_isConnected = true;
            return true;
        }
        catch (SocketException se)
        {
            log(se.Message);
            m_socket = null;
            return false;
        }
        catch (Exception e)
        {
            log(e.Message);
            m_socket = null;
            return false;
        }
    }

    /// <summary>
    /// Handles one connection: it connects once, sends the first queued message, then alternates
    /// between reading one reply frame and sending the next queued message. After a failure it
    /// returns instead of looping back, so reconnecting needs a new worker from Connect.
    /// </summary>
    private void workerThread()
    {
        log("workerThread started");
        bool connected = false;
        while (!m_stopFlag)
        {
            // connected short-circuits connect(), so only the first iteration opens the socket.
            if (connected || connect())
            {
                if (!connected)
                {
                    // report to game that we connected now
                    onMessage(NetworkMsgEnum.CONNECTED, 0, null, 0);
                    connected = true;
                    log("Connected");
                    // The first request goes out immediately after connecting; an empty queue or a
                    // failed send ends the worker.
                    if (!sendNextPendingMessage())
                    {
                        log("Failed to send message: " + currentProcessedMessage.serviceId);
                        Disconnect(true);
                        return;
                    }
                }

                byte[] header = new byte[6];
                if (readFromSocket(header, 6))
                {
                    // Length and service id are read little-endian; header bytes 0C 00 00 00 05 00
                    // give len 12 and serviceId 5, which leaves a 10-byte body.
                    int len = header[0] + (header[1] << 8) + (header[2] << 16) + (header[3] << 24);
                    int serviceId = header[4] + (header[5] << 8);
                    log("Got message:" + (jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum)serviceId + " packetLen:" + len);
                    // len counts the 2 service-id bytes, so any value below 2 would give a
                    // negative body size.
                    if (len < 2)
                    {
                        log("Invalid packetLen: " + len);
                        // stop processing...
                        Disconnect(true);
                        onSendFailed();
                        return;
                    }
                    byte[] msgBuf = new byte[len - 2];
                    if (readFromSocket(msgBuf, len - 2))
                    {
                        // onMessage returns false only if its own processing throws; exceptions
                        // from the handler are caught inside it.
                        if (!onMessage(NetworkMsgEnum.MSG_RECEIVED, serviceId, msgBuf, len))
                        {
                            log("onMessage returned false!");
                            // stop processing...
                            Disconnect(true);
                            return;
                        }

                        // Sending the next request only after a full reply keeps one request in
                        // flight. An empty queue closes the connection, and the next SendMessage
                        // opens a new one.
                        if (!sendNextPendingMessage())
                        {
                            log("No pending messages found, close socket...");
                            Disconnect(true);
                            return;
                        }

                    }
                    else
                    {
                        log("readFromSocket returned false!");
                        // stop processing...
                        Disconnect(true);
                        // A truncated body or a closed connection fails the request that is
                        // currently awaiting its reply.
                        onSendFailed();
                        return;
                    }
                }
                else
                {
                    log("readFromSocket on header returned false!");
                    // stop processing...
                    Disconnect(true);
                    onSendFailed();
                    return;
                }

                if (!connected && !m_stopFlag)
                {
                    onMessage(NetworkMsgEnum.DISCONNECTED, 0, null, 0);
                    return;
                }
            }
            else
            {
                onMessage(NetworkMsgEnum.CONNECT_FAILED, 0, null, 0);
                onSendFailed();
                return;
            }
        }
    }

    /// <summary>
    /// Runs the current message's failure callback at most once, by clearing
    /// currentProcessedMessage before invoking it; when there is no failureAction,
    /// currentProcessedMessage is left in place.
    /// </summary>
    private void onSendFailed()
    {
        if(currentProcessedMessage!=null && currentProcessedMessage.failureAction != null)
        {
            var action = currentProcessedMessage.failureAction;
            currentProcessedMessage = null;
            action();
        }
    }

    /// <summary>
    /// Loops because Receive may return fewer bytes than asked for. A return of 0 means the peer
    /// closed, which ends the loop early and makes the result false. Returns true only once size
    /// bytes fill the buffer.
    /// </summary>
    private bool readFromSocket(byte[] buffer, int size)
    {
        if (m_socket == null)
        {
            return false;
        }

        try
        {


            int offset = 0;
            int readCount = 0;
            do
            {
                readCount = m_socket.Receive(buffer, offset, (size - offset), SocketFlags.None);
                offset += readCount;
            }
            while (offset < size && readCount > 0);

            return offset >= size;
        }
        catch (SocketException ex)
        {
            log("readFromSocket error: " + ex.ToString());
            return false;
        }
        catch (Exception e)
        {
            return false;
        }
    }

    /// <summary>
    /// Wraps the body in one MemoryStream that is shared by the handler event and any queued reply,
    /// so both read from the same stream and position. Service id 10 then goes to
    /// sessionExpiredHandler, and any other received frame is queued with the current message's
    /// callback. Non-reply events such as CONNECTED reach only the handler.
    /// </summary>
    private bool onMessage(NetworkMsgEnum msgEnum, int serviceId, byte[] msgBuffer, int msgLen)
    {
        try
        {
            System.IO.MemoryStream ms = null;
            if (msgBuffer != null)
            {
                ms = new System.IO.MemoryStream(msgBuffer);
            }

            if (m_handler != null)
            {
                try
                {
                    m_handler.OnProtocolMessage(msgEnum, (jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum)serviceId, ms, msgLen);
                }
                catch (Exception e)
                {
                    log(e.Message);
                }
            }

            // The session-expired frame is not queued, so the current message's callback never
            // sees it.
            if(serviceId == 10)
            {
                if(sessionExpiredHandler!=null)
                {
                    sessionExpiredHandler();
                }

            }else if(currentProcessedMessage!=null && currentProcessedMessage.action!=null)
            {
                if (msgEnum == NetworkMsgEnum.MSG_RECEIVED)
                {
                    lock (incomingSyncLock)
                    {
                        try
                        {
                            pendingIncomingMessagesQueue.Enqueue(new IncomingNetworkMessage((jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum)serviceId, ms, currentProcessedMessage.action));
                        }
                        catch (Exception e)
                        {
                            log(e.Message);
                        }
                    }
                }
            }
            return true;
        }
        catch (Exception e)
        {
            log(e.Message);
            return false;
        }
    }

    /// <summary>
    /// A queued request together with the callbacks that will receive its reply or its failure.
    /// </summary>
    private class OutgoingNetworkMessage
    {
        public jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId;
        public IExtensible msg;

        public Action<jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum, System.IO.MemoryStream> action = null;
        public Action failureAction = null;

        public OutgoingNetworkMessage(jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, IExtensible msg, Action<jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum, System.IO.MemoryStream> action, Action failureAction = null)
        {
            this.serviceId = serviceId;
            this.msg = msg;
            this.action = action;
            this.failureAction = failureAction;
        }
    }

    /// <summary>
    /// A received reply paired with the callback of the request it answers, ready for
    /// HandlePendingIncomingMessages.
    /// </summary>
    private class IncomingNetworkMessage
    {
        public jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId;
        public MemoryStream ms = null;
        public Action<jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum, System.IO.MemoryStream> action = null;


        public IncomingNetworkMessage(jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum serviceId, MemoryStream ms, Action<jaldator.protocol.ProtocolMessagesIds.ProtocolMessagesIdsEnum, System.IO.MemoryStream> action)
        {
            this.serviceId = serviceId;
            this.ms = ms;
            this.action = action;
        }

    }

    /// <summary>
    /// Timestamped Debug.Log output, suppressed when verbose is false; it is called from both the
    /// worker thread and the caller's thread.
    /// </summary>
    private void log(string log)
    {
        if (verbose)
        {
            Debug.Log("ClientSocket (" + DateTime.Now.ToString() + "): " + log);
        }
    }
}
