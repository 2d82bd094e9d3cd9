/*
 * Runs a TCP server on a loopback port. An accept thread starts one reader thread per client. Each
 * reader sends IGM_ACCEPT first, then reads frames made of a 4-byte total length, a 4-byte type
 * and a payload. When a client sends IGM_ACCESS, it becomes the table stream: the server replies
 * with IGM_SESSION_DATA and whatever OnAccess returns, and every other frame is queued in
 * Received. Tests read the queue from their own thread, and Send writes under a lock on the
 * stream, the same lock the reader thread takes. Dispose stops the listener and disposes the
 * clients, which ends every thread through an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// A table server for the table view tests: one table on a local port, speaking the table protocol
/// (as stubs/GameServer/TableGame.cs). It accepts the client (IGM_ACCEPT, then IGM_SESSION_DATA
/// on the client's IGM_ACCESS), records what the client sends and sends what the test scripts.
/// </summary>
public sealed class ScriptedTableServer : IDisposable
{
    private readonly TcpListener _listener;
    private readonly Thread _acceptThread;
    private readonly List<TcpClient> _clients = new List<TcpClient>();
    /// <summary>
    /// Set by a reader thread and read by test threads, hence volatile. It holds the client that
    /// most recently sent IGM_ACCESS.
    /// </summary>
    private volatile NetworkStream _tableStream;
    private volatile bool _stopped;

    /// <summary>
    /// The messages the client sent, in order: type and payload.
    /// </summary>
    public readonly ConcurrentQueue<(MessageType Type, byte[] Payload)> Received = new ConcurrentQueue<(MessageType, byte[])>();

    /// <summary>
    /// Sent once the client's access arrived (after IGM_SESSION_DATA): the table's opening messages.
    /// </summary>
    public Func<IEnumerable<byte[]>> OnAccess;

    public ScriptedTableServer()
    {
        // Port 0 lets the OS pick a free port; Port reads it back.
        _listener = new TcpListener(IPAddress.Loopback, 0);
        _listener.Start();
        _acceptThread = new Thread(AcceptLoop) { IsBackground = true };
        _acceptThread.Start();
    }

    public ushort Port
    {
        get { return (ushort)((IPEndPoint)_listener.LocalEndpoint).Port; }
    }

    public bool HasClient
    {
        get { return _tableStream != null; }
    }

    /// <summary>IGM_TABLE of a six-seat Hold'em table, blinds 10/20, buy-in 400 to 2000.</summary>
    public static byte[] Table(string gid, int tableId, int tournamentId)
    {
        return Message(MessageType.IGM_TABLE, w =>
        {
            w.WriteUTFString(gid);
            w.Write(tableId);
            w.WriteUTFString("Table " + tableId);
            w.Write((int)GameType.POKER_TEXAS);
            // Six seats, blinds of 10 and 20 as longs, buy-in from 400 to 2 000, then the
            // tournament id, an int 0 and false.
            w.Write(6);
            w.Write(10L);
            w.Write(20L);
            w.Write(400L);
            w.Write(2000L);
            w.Write(tournamentId);
            w.Write(0);
            w.Write(false);
        });
    }

    public static byte[] Message(MessageType type, Action<BinaryWriter> payload = null)
    {
        using (var stream = new MemoryStream())
        using (var writer = new BinaryWriter(stream))
        {
            // Writes a placeholder length that is patched below, once the size of the frame is
            // known.
            writer.Write(0);
            writer.Write((int)type);
            if (payload != null)
            {
                payload(writer);
            }

            writer.Flush();
            byte[] message = stream.ToArray();
            // The length counts the whole frame, header included; an empty message is 8. Serve
            // relies on this when it reads length - 8 payload bytes.
            BitConverter.GetBytes(message.Length).CopyTo(message, 0);
            return message;
        }
    }

    public void Send(params byte[][] messages)
    {
        NetworkStream stream = _tableStream;
        if (stream == null)
        {
            // Send can only be used after a client has sent IGM_ACCESS.
            throw new InvalidOperationException("no client");
        }

        // Locking the stream keeps a batch of frames from interleaving with writes from the reader
        // thread.
        lock (stream)
        {
            foreach (byte[] message in messages)
            {
                stream.Write(message, 0, message.Length);
            }

            stream.Flush();
        }
    }

    /// <summary>
    /// Takes the received messages of a type, oldest first.
    /// </summary>
    public List<byte[]> Take(MessageType type)
    {
        var taken = new List<byte[]>();
        var kept = new List<(MessageType, byte[])>();
        // The whole queue is drained, since a ConcurrentQueue cannot remove items from its middle.
        while (Received.TryDequeue(out (MessageType Type, byte[] Payload) message))
        {
            if (message.Type == type)
            {
                taken.Add(message.Payload);
            }
            else
            {
                kept.Add(message);
            }
        }

        foreach ((MessageType, byte[]) message in kept)
        {
            // Messages of other types are put back in the order they were drained.
            Received.Enqueue(message);
        }

        return taken;
    }

    public bool HasReceived(MessageType type)
    {
        // Enumerating a ConcurrentQueue walks a snapshot and removes nothing.
        foreach ((MessageType Type, byte[] Payload) message in Received)
        {
            if (message.Type == type)
            {
                return true;
            }
        }

        return false;
    }

    private void AcceptLoop()
    {
        while (!_stopped)
        {
            TcpClient client;
            try
            {
                client = _listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                // AcceptTcpClient throws once Dispose stops the listener, which ends this loop.
                return;
            }

            lock (_clients)
            {
                _clients.Add(client);
            }

            // Each client gets its own background thread, so a blocking read never stops further
            // connections from being accepted.
            var thread = new Thread(() => Serve(client)) { IsBackground = true };
            thread.Start();
        }
    }

    private void Serve(TcpClient client)
    {
        try
        {
            NetworkStream stream = client.GetStream();
            byte[] accept = Message(MessageType.IGM_ACCEPT);
            lock (stream)
            {
                stream.Write(accept, 0, accept.Length);
            }

            var reader = new BinaryReader(stream);
            while (!_stopped)
            {
                int length = reader.ReadInt32();
                var type = (MessageType)reader.ReadInt32();
                // The total length includes the 8 header bytes, so the payload is length - 8
                // bytes.
                byte[] payload = reader.ReadBytes(length - 8);
                if (type == MessageType.IGM_ACCESS)
                {
                    // The stream is published before Send runs, because Send reads it from
                    // _tableStream.
                    _tableStream = stream;
                    Send(Message(MessageType.IGM_SESSION_DATA, w =>
                    {
                        // The session data is written as an int 0, the string "sid", an unsigned
                        // 0, a long 0 and an empty string.
                        w.Write(0);
                        w.WriteUTFString("sid");
                        w.Write(0u);
                        w.Write(0L);
                        w.WriteUTFString(string.Empty);
                    }));
                    if (OnAccess != null)
                    {
                        // OnAccess runs on this reader thread; its frames are collected into an
                        // array and sent under a single lock.
                        Send(new List<byte[]>(OnAccess()).ToArray());
                    }

                    // IGM_ACCESS is answered here and never put in Received.
                    continue;
                }

                Received.Enqueue((type, payload));
            }
        }
        catch (Exception)
        {
            // The client closed the connection (or the server stopped).
        }
    }

    public void Dispose()
    {
        // The flag is set first so that loops woken by the exceptions below do not start another
        // round.
        _stopped = true;
        _listener.Stop();
        lock (_clients)
        {
            foreach (TcpClient client in _clients)
            {
                client.Dispose();
            }
        }
    }
}
