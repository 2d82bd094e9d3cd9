/*
 * Carries raw bytes over one TCP socket using the asynchronous Begin/End socket calls, with Unity
 * coroutines doing the waiting on the main thread. Connect resolves the host, starts the connect
 * and checks each frame until it is connected, failed, closed or timed out. It then starts Poll,
 * whose receive chain copies each read into a queue that Receive drains one chunk at a time.
 * Callbacks run on thread-pool threads, so _thisLock guards the queue and _socketLock guards
 * socket teardown. An exception in connect, send or a callback records _error and drops the
 * socket, after which Send, Receive and Close report through OnError and stop.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class SocketDataStream : DataStream
{
    /// <summary>
    /// Linger time in seconds, applied once connected so that a close waits briefly for unsent
    /// data; Close overrides it with lingering off.
    /// </summary>
    public const int LINGER_STATE_TIMEOUT = 2;
    /// <summary>
    /// Size of the single receive buffer; each queued chunk holds at most this many bytes.
    /// </summary>
    public const int BUFFER_SIZE = 1024;

    private readonly string _hostName;
    private readonly ushort _port;

    private Socket _socket;
    /// <summary>
    /// Volatile because ConnectCallback sets it on a thread-pool thread while the Connect coroutine
    /// reads it on the main thread.
    /// </summary>
    private volatile bool _isConnected;
    /// <summary>
    /// Set by OnException and by the Connect timeout and early-close paths; once it is non-empty,
    /// CheckIfError makes Send, Receive and Close return early.
    /// </summary>
    private string _error;
    private bool _pendingClosing;
    private bool _shutdown;
    /// <summary>
    /// Holds the most recent BeginSend result; SendCallback clears it when that send completes.
    /// </summary>
    private IAsyncResult _lastSend;

    /// <summary>
    /// Shared by every BeginReceive; ReceiveCallback copies out the bytes read before posting the
    /// next receive, which reuses the buffer.
    /// </summary>
    public byte[] _buffer = new byte[BUFFER_SIZE];

    /// <summary>
    /// Set by ReceiveCallback on a zero-byte read; Poll tests it each frame without blocking.
    /// </summary>
    private readonly ManualResetEvent _receiveDone = new ManualResetEvent(false);
    /// <summary>
    /// Received chunks in arrival order, filled on callback threads and drained by Receive; every
    /// access happens under _thisLock.
    /// </summary>
    private readonly System.Collections.Generic.Queue<byte[]> _queue = new System.Collections.Generic.Queue<byte[]>();

    /// <summary>
    /// _thisLock guards _queue, while _socketLock keeps Close and the socket teardown in
    /// OnException from running at the same time.
    /// </summary>
    private readonly object _thisLock = new object();
    private object _socketLock = new object();

    public SocketDataStream(string hostName, ushort port)
    {
        _hostName = hostName;
        _port = port;
        // Keeps Unity's player loop running while the app is unfocused, so the coroutines that
        // poll this socket keep going.
        Application.runInBackground = true;
    }

    public override string Error => _error;

    public override void Close()
    {
        try
        {
            lock (_socketLock) 
            { 

                // When an error is recorded, Close reports it through OnError and returns without
                // touching the socket or raising OnClose.
                if (CheckIfError("CLOSE"))
                {
                    return;
                }

                if (_socket != null && !_pendingClosing)
                {
                    // Turns lingering off so that closing does not block while waiting for unsent
                    // data.
                    _socket.LingerState = new LingerOption(false, 0);

                    if (!_socket.Connected)
                    {
                        Debug.LogError("Socket is not connected - can't close the socket");
                        OnError();
                        return;
                    }

                    // Shutdown and the _shutdown and _pendingClosing flags come first, so Send
                    // refuses new data and Poll and ReceiveCallback stop before the socket goes
                    // away.
                    _socket.Shutdown(SocketShutdown.Both);
                    _shutdown = true;

                    _pendingClosing = true;
                    _socket.Disconnect(false);

                    // Disconnect(false) normally leaves Connected false, in which case the socket
                    // is closed and released here; otherwise the reference stays, with
                    // _pendingClosing set.
                    if (!_socket.Connected)
                    {
                        _socket.Close();
                        _socket = null;
                        _isConnected = false;
                    }
                }

                if (_receiveDone != null)
                {
                    _receiveDone.Close();
                }

                // OnClose fires even when there was no socket to close or a close was already
                // pending.
                OnClose?.Invoke();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public override IEnumerator Connect(float time)
    {
        try
        {
            IPHostEntry hostEntry = Dns.GetHostEntry(_hostName);
            // Prefers an IPv6 address and otherwise takes the first resolved one; an empty address
            // list throws here and ends the coroutine through OnException.
            IPAddress ipAddress = Array.Find(hostEntry.AddressList, addr => (addr.AddressFamily == AddressFamily.InterNetworkV6));

            if (ipAddress == null)
            {
                ipAddress = hostEntry.AddressList[0];
            }

            _socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            // The connect completes on a thread-pool thread in ConnectCallback, which sets
            // _isConnected; the loop below only watches for that flag.
            _socket.BeginConnect(ipAddress, _port, ConnectCallback, _socket);
        }
        catch (Exception e)
        {
            OnException(e);
            yield break;
        }

        var timeout = time;

        while (true)
        { 
            // Checks once per frame while timeout counts down by Time.deltaTime, so Connect(5f) at
            // 60 frames per second gives up after about 300 frames.
            yield return new WaitForEndOfFrame();

            // An error recorded by ConnectCallback also ends the wait; Poll is then started but
            // stops at once, because OnException has nulled the socket.
            if (CheckIfError("CONNECT") || _isConnected)
            {
                break;
            }

            // A Close during the wait ends Connect without starting Poll and leaves the reason in
            // _error.
            if (_pendingClosing || _shutdown)
            {
                _error = "Socket closed before timeout on port: " + _port;

                Debug.LogError(_error);
                yield break;
            }

            timeout -= Time.deltaTime;

            if (timeout <= 0)
            {
                _error = "Timeout on port " + _port + " after " + time + " seconds";

                Debug.LogError(_error);
                yield break;
            }
        }

        // Receiving starts only after a successful connect, as a coroutine on the global runner.
        Singleton<GlobalCoroutineRunner>.Instance.StartCoroutine(Poll());
    }

    /// <summary>
    /// Returns one queued chunk per call, oldest first, or null when nothing has arrived or an
    /// error is recorded; chunk boundaries follow TCP reads, not message boundaries.
    /// </summary>
    public override byte[] Receive()
    {
        if (CheckIfError("RECEIVE"))
        {
            return null;
        }

        lock (_thisLock)
        {
            if (_queue.Count > 0)
            {
                return _queue.Dequeue();
            }
        }

        return null;
    }

    public override void Send(byte[] buffer)
    {
        if (CheckIfError("SEND"))
        {
            return;
        }

        // These checks report through OnError without setting _error, so a later call is checked
        // again instead of being cut short.
        if (_socket == null)
        {
            Debug.LogError("Socket is null");
            OnError();
            return;
        }

        if (_pendingClosing)
        {
            Debug.LogError("Socket is pending closing");
            OnError();
            return;
        }

        if (_shutdown)
        {
            Debug.LogError("Socket has beed shut down");
            OnError();
            return;
        }

        if (!_socket.Connected)
        {
            Debug.LogError("Socket is not connected");
            OnError();
            return;
        }

        // This only starts the send; completion is handled in SendCallback on another thread, and
        // anything thrown here goes to OnException.
        try
        { 
            _lastSend = _socket.BeginSend(buffer, 0, buffer.Length, 0, SendCallback, _socket);
        }
        catch (Exception e)
        {
            OnException(e);
        }
    }

    /// <summary>
    /// Runs on a thread-pool thread; if the connect failed, EndConnect throws, the error is recorded
    /// and _isConnected stays false.
    /// </summary>
    private void ConnectCallback(IAsyncResult ar)
    {
       try
       {
           _socket = (Socket) ar.AsyncState;

           _socket.LingerState = new LingerOption(true, LINGER_STATE_TIMEOUT);

           _socket.EndConnect(ar); 

           _isConnected = true;
       }
       catch (Exception e)
       {
           OnException(e);
       }
    }

    /// <summary>
    /// Posts a receive and waits until its chain reports zero bytes, then closes the stream; stops
    /// once the socket is gone or closing.
    /// </summary>
    private IEnumerator Poll()
    {
        while (true)
        {
            if (_socket == null || _pendingClosing)
            {
                break;
            }

            // Reset before each receive chain, so only a zero-byte read from this chain ends the
            // wait.
            _receiveDone.Reset();

            try
            {
                _socket.BeginReceive(_buffer, 0, BUFFER_SIZE, 0, ReceiveCallback, _socket);
            }
            catch (Exception e)
            {
                OnException(e);
                break;
            }
            
            // WaitOne(0) only tests the event, so the coroutine yields one frame at a time instead
            // of blocking the main thread.
            while (!_receiveDone.WaitOne(0))
            { 
                yield return null;
                if (_socket == null || _pendingClosing)
                {
                    break;
                }
            }
            // Set by a zero-byte read: the peer closed, and a new receive would read nothing again.
            if (_socket != null && !_pendingClosing)
            {
                Close();
                break;
            }
        }
    }

    /// <summary>
    /// Runs on a thread-pool thread. Each non-empty read is queued and the next receive is posted
    /// from here, so reading continues without Poll until the peer sends zero bytes.
    /// </summary>
    private void ReceiveCallback(IAsyncResult ar)
    {
        // Drops reads that complete after Close or after an error has nulled the socket.
        if (_socket == null || _pendingClosing)
        {
            return;
        }

        try
        {
            var bytesRead = _socket.EndReceive(ar);
            if (bytesRead > 0)
            {
                lock (_thisLock)
                {
                    // Copies only the bytes read, so a 300-byte read queues a 300-byte array; the
                    // copy is needed because _buffer is overwritten by the next receive.
                    _queue.Enqueue(_buffer.ToList().Take(bytesRead).ToArray());
                }

                _socket.BeginReceive(_buffer, 0, BUFFER_SIZE, 0, ReceiveCallback, _socket);
            }
            else
            {
                _receiveDone.Set();
            }
        }
        catch (Exception e)
        {
            OnException(e);
        }
    }

    private void SendCallback(IAsyncResult ar)
    {
        try
        {
            // EndSend is called only while the socket is still open; after a close or shutdown,
            // the completion is ignored.
            if (_socket != null && _socket.Connected && !_shutdown && !_pendingClosing)
            {
                _socket.EndSend(ar);

                if (ar == _lastSend)
                {
                    _lastSend = null;
                }
            }
        }
        catch (Exception e)
        {
            OnException(e);
        }
    }

    private void DisconnectCallback(IAsyncResult ar)
    {
        if (ar == null || _socket == null)
        {
            return;
        }

        try
        {
            _socket.EndDisconnect(ar);
            _socket.Close();
            _socket = null;
            _isConnected = false;
        }
        catch (Exception e)
        {
            OnException(e);
        }
    }

    /// <summary>
    /// Records the error text first so CheckIfError stops later operations, then closes and drops
    /// the socket under _socketLock; a second failure while closing replaces _error with that
    /// exception.
    /// </summary>
    void OnException(Exception e)
    {
        _error = e.ToString();

        Debug.LogError("SocketDataStream.OnException: " + _error);

        lock (_socketLock)
        {
            if (_socket != null)
            { 
                try
                {
                    _socket.Close();
                }
                catch (Exception ex)
                {
                    _error = ex.ToString();

                    Debug.LogError("SocketDataStream.OnException: " + _error);
                }
            }
            _socket = null;
        }
    }

    /// <summary>
    /// Returns true once any error is recorded; OnError is logged and raised only when it has
    /// subscribers, but the caller stops in either case.
    /// </summary>
    private bool CheckIfError(string action)
    {
        if (string.IsNullOrEmpty(Error))
        {
            return false;
        }

        if (OnError != null)
        {
            Debug.LogError("Error while action " + action + " | error message: " + Error);
            OnError();
        }

        return true;
    }
}
