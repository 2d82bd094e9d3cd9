/*
 * Opens one TCP connection to a game server host, trying each given port until one accepts, then
 * reads arriving bytes once a frame, splits them into length-prefixed messages and dispatches each
 * to the handler registered for its MessageType. Connect starts a coroutine that probes a port,
 * opens a SocketDataStream on it and stays in the receive loop until the connection ends. Close, a
 * stream close and a stream error all lead to one ConnectionClosed per Connect, and handlers
 * report back through AccessAccepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// A connection to one game server part. Connect tries the ports in order and keeps the first that
/// answers; received bytes are cut into messages (int32 total length, int32 MessageType, payload)
/// and each goes to the handler registered for its type. Runs on the main thread, polled every
/// frame by a coroutine on the GlobalCoroutineRunner.
/// </summary>
public class Connection
{
    private const float CONNECT_TIMEOUT_SECONDS = 5f;
    /// <summary>
    /// Four bytes of total length plus four bytes of MessageType; no valid message is shorter.
    /// </summary>
    private const int HEADER_SIZE = 8;

    /// <summary>
    /// Raised when the server accepted the access message (its session data arrived).
    /// </summary>
    public Action ConnectionAccepted;
    public Action ConnectionClosed;
    public Action<string> ConnectionReject;

    protected readonly ConnectionConfig _connectionConfig;
    /// <summary>
    /// Filled once by InitializeMessageHandlers; Dictionary.Add throws on a repeated type, so an
    /// override may add new types but must not re-add the base ones.
    /// </summary>
    protected readonly Dictionary<MessageType, MessageHandler> _messageHandlers = new Dictionary<MessageType, MessageHandler>();
    protected bool _connected;

    private readonly string _hostName;
    private readonly List<ushort> _ports;
    private readonly ByteArrayBuffer _buffer = new ByteArrayBuffer();
    private DataStream _dataStream;
    private bool _closed;
    /// <summary>
    /// Lets ConnectionClosed fire only once per Connect, whichever of Close, a stream close or a
    /// stream error comes first.
    /// </summary>
    private bool _closedRaised;

    public Connection(ConnectionConfig connectionConfig, string hostName, List<ushort> ports)
    {
        _connectionConfig = connectionConfig;
        _hostName = hostName;
        // A null port list becomes empty, so Connect then tries no port and goes straight to
        // OnConnectionFailed.
        _ports = ports ?? new List<ushort>();
        InitializeMessageHandlers();
    }

    /// <summary>
    /// The type of the message being handled, e.g. to tell a big game-logic message from a small one.
    /// </summary>
    public MessageType HandledMessageType { get; private set; }

    /// <summary>
    /// True once the server accepted the access message.
    /// </summary>
    public bool IsAccepted { get; private set; }

    public virtual void Connect()
    {
        // Both flags are reset, so a closed Connection can connect again and raise
        // ConnectionClosed again.
        _closed = false;
        _closedRaised = false;
        Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(ConnectCoroutine());
    }

    public void Close()
    {
        if (_closed)
        {
            return;
        }

        _closed = true;
        _connected = false;
        DataStream stream = _dataStream;
        // The field is cleared before the stream is closed, so if the stream reports its close
        // back, OnStreamClosed neither reads from it again nor raises a second ConnectionClosed.
        _dataStream = null;
        if (stream != null)
        {
            stream.Close();
        }

        RaiseClosed();
    }

    public void HandleMessage(byte[] message)
    {
        if (message == null || message.Length < HEADER_SIZE)
        {
            return;
        }

        using (var reader = new BinaryReader(new MemoryStream(message)))
        {
            // The length field was already used to cut the message out, so it is skipped.
            reader.ReadInt32();
            var type = (MessageType)reader.ReadInt32();

            MessageHandler handler;
            if (!_messageHandlers.TryGetValue(type, out handler))
            {
                Debug.LogWarning("Connection: no handler for " + type);
                return;
            }

            // The outer value is restored afterward, so a handler that calls HandleMessage again
            // for a nested message leaves the outer type in place when it returns.
            MessageType outerType = HandledMessageType;
            HandledMessageType = type;
            try
            {
                handler.Handle(reader);
            }
            catch (Exception e)
            {
                // A failing handler is logged and not rethrown, so the receive loop goes on with
                // the next message.
                Debug.LogError("Connection: handling " + type + " failed");
                Debug.LogException(e);
            }
            finally
            {
                HandledMessageType = outerType;
            }
        }
    }

    public void SendMessage(byte[] message)
    {
        // Nothing is queued: a message sent before the stream is up or after it closed is lost.
        if (_dataStream == null || _closed)
        {
            Debug.LogWarning("Connection: not connected, message dropped");
            return;
        }

        _dataStream.Send(message);
    }

    public void SendCodeOffMessage()
    {
        SendMessage(ConnectionMessageSerializer.SerializeMessage(MessageType.IGM_CODE_OFF));
    }

    public virtual void SendAccessMessage()
    {
        Debug.Log(GetType().Name + ": access sent for " + _connectionConfig.Login);
        // The byte 0 and the null table config, which is written as one false presence byte,
        // follow the connection config.
        SendMessage(ConnectionMessageSerializer.SerializeMessage<ConnectionConfig, byte, TableConfig>(MessageType.IGM_ACCESS,
            _connectionConfig, 0, null));
    }

    public void SendUserCommandMessage(UserCommandType type)
    {
        SendUserCommandMessage(type, 0);
    }

    public void SendUserCommandMessage(UserCommandType type, int value)
    {
        SendMessage(ConnectionMessageSerializer.SerializeMessage<int, int>(MessageType.IGM_USER_COMMAND, (int)type, value));
    }

    public void SendGameLogicMessage(string command, string json)
    {
        Debug.Log(GetType().Name + ": sends " + command);
        SendMessage(ConnectionMessageSerializer.SerializeGameLogicMessage(command, json));
    }

    /// <summary>
    /// Called by the session data handler once the server accepted the access message.
    /// </summary>
    public void AccessAccepted()
    {
        Debug.Log(GetType().Name + ": access accepted");
        // IsAccepted is set before the event, so ConnectionAccepted handlers already see it true.
        IsAccepted = true;
        if (ConnectionAccepted != null)
        {
            ConnectionAccepted();
        }
    }

    protected virtual void InitializeMessageHandlers()
    {
        _messageHandlers.Add(MessageType.IGM_ACCEPT, new AcceptMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_CONNECTION_REJECT, new ConnectionRejectMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_SESSION_DATA, new SessionDataMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_COMPRESSED, new CompressedMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_FAST_CONNECT, new FastConnectMessageHandler(this));
        _messageHandlers.Add(MessageType.IGM_BONUS_RECEIVED, new BonusReceivedMessageHandler(this));
    }

    protected virtual void OnConnectionFailed()
    {
        Debug.LogError("Connection: no port of " + _hostName + " answered");
    }

    private IEnumerator ConnectCoroutine()
    {
        foreach (ushort port in _ports)
        {
            // Only a port that answers a probe is handed to the stream.
            Task<bool> probe = ProbeAsync(_hostName, port);
            // The task is polled once a frame, so the main thread never blocks on DNS or on the
            // probe.
            while (!probe.IsCompleted)
            {
                yield return null;
            }

            // Close may have run while the coroutine waited; each wait is followed by such a
            // check, so a closed connection opens nothing.
            if (_closed)
            {
                yield break;
            }

            if (!probe.Result)
            {
                Debug.LogWarning("Connection: " + _hostName + ":" + port + " does not answer");
                continue;
            }

            var stream = new SocketDataStream(_hostName, port);
            // The probe's socket is already closed, so the stream opens its own second connection
            // here.
            yield return stream.Connect(CONNECT_TIMEOUT_SECONDS);

            if (_closed)
            {
                yield break;
            }

            if (string.IsNullOrEmpty(stream.Error))
            {
                stream.OnClose = OnStreamClosed;
                stream.OnError = OnStreamError;
                _dataStream = stream;
                _connected = true;
                Debug.Log(GetType().Name + ": connected to " + _hostName + ":" + port);
                // The coroutine stays inside the receive loop until the connection closes and then
                // ends without trying further ports. Example: with ports 9001, 9002 and 9003,
                // where 9001 fails its probe and 9002's stream reports an error, the connection is
                // made on 9003.
                yield return ReceiveLoop();
                yield break;
            }

            Debug.LogWarning("Connection: " + _hostName + ":" + port + " did not answer: " + stream.Error);
        }

        // When every port fails, only OnConnectionFailed runs; ConnectionClosed is not raised.
        if (!_closed)
        {
            OnConnectionFailed();
        }
    }

    /// <summary>
    /// True when the address the stream will use (IPv6 first, as SocketDataStream picks it) takes a
    /// connection within the connect timeout.
    /// </summary>
    private static async Task<bool> ProbeAsync(string hostName, ushort port)
    {
        try
        {
            IPAddress[] addresses = await Dns.GetHostAddressesAsync(hostName);
            IPAddress address = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetworkV6);
            // With no IPv6 address the first address is used; an empty address list makes this
            // index throw, which the catch turns into false.
            if (address == null)
            {
                address = addresses[0];
            }

            using (var socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(CONNECT_TIMEOUT_SECONDS)))
            {
                // The token cancels the attempt after CONNECT_TIMEOUT_SECONDS; a timeout, a
                // refusal or a DNS failure all end in the catch and count as no answer.
                await socket.ConnectAsync(address, port, timeout.Token);
                socket.Close();
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    private IEnumerator ReceiveLoop()
    {
        while (!_closed && _dataStream != null)
        {
            ReceiveAvailable();
            yield return null;
        }
    }

    private void ReceiveAvailable()
    {
        byte[] chunk;
        // Every chunk the stream has ready is taken in one call, so one frame handles all data
        // that arrived since the previous frame.
        while (!_closed && _dataStream != null && (chunk = _dataStream.Receive()) != null)
        {
            _buffer.Write(chunk);
            // Messages are cut while at least the four-byte length is buffered, and _closed is
            // checked again because a handler may close the connection. Example: with 20 bytes
            // buffered and a first length of 12, one message is handled; with 8 bytes left and a
            // next length of 16, the loop waits for more data.
            while (!_closed && _buffer.Length >= 4)
            {
                int length = _buffer.PeekInt();
                // A length below the header size cannot frame a message, so the connection is
                // closed instead of guessing where the next message starts.
                if (length < HEADER_SIZE)
                {
                    Debug.LogError("Connection: bad message length " + length);
                    Close();
                    return;
                }

                if (_buffer.Length < length)
                {
                    break;
                }

                HandleMessage(_buffer.Read(length));
            }
        }
    }

    private void OnStreamClosed()
    {
        // What came before the close is still handled (a reject's reason, a last message).
        if (!_closed && _dataStream != null)
        {
            ReceiveAvailable();
        }
        _closed = true;
        _connected = false;
        _dataStream = null;
        RaiseClosed();
    }

    private void OnStreamError()
    {
        // After Close or an earlier close the error is ignored; otherwise it is handled like a
        // close, which first drains the data already received.
        if (_closed)
        {
            return;
        }

        Debug.LogWarning("Connection: stream error, closing");
        OnStreamClosed();
    }

    private void RaiseClosed()
    {
        if (_closedRaised)
        {
            return;
        }

        _closedRaised = true;
        Debug.Log(GetType().Name + ": closed");
        if (ConnectionClosed != null)
        {
            ConnectionClosed();
        }
    }
}
