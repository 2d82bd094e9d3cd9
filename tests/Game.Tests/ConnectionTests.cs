/*
 * Checks the client's connection layer against a live test server, and the socket stream against a
 * local listener. The helpers chain into a full login: NewGuest gets a guest account from the
 * portal, Rooms initialises ConnectionManager with that login and hash, and ConnectLobby then
 * joins the virtual lobby. Each wait goes through EngineLoop.Run, which steps the engine until a
 * condition holds or a time limit passes. Tests that reach the lobby close every connection at the
 * end. The last test builds an IGM_COMPRESSED frame by hand and passes it straight to a lobby
 * connection's HandleMessage, with no socket involved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the classes of one collection one at a time, so these tests never overlap with other
/// classes that share the server and the singletons.
/// </summary>
[Collection("Server")]
public class ConnectionTests
{
    private const string HOST = ServerFixture.PORTAL;

    /// <summary>
    /// xUnit creates a new instance for each test, so ServerFixture.NewDevice() runs before every
    /// test.
    /// </summary>
    public ConnectionTests()
    {
        ServerFixture.NewDevice();
    }

    private static string[] NewGuest()
    {
        string[] result = null;
        // The third element is always a hash: if the feed reports that the password already is
        // one, it is kept; otherwise it is replaced by its MD5. An error stores "error" first,
        // which the assert below turns into a failure.
        new NewGuestAccountFeed(HOST, 3000).RequestAsync((login, password, hash) => result = new string[] { login, password, hash ? password : Crypto.GetMD5String(password) },
            (stage, code, error) => result = new[] { "error", error });
        Assert.True(EngineLoop.Run(() => result != null, 20f), "no guest");
        Assert.NotEqual("error", result[0]);
        return result;
    }

    private static void Rooms(string login, string hash)
    {
        bool ready = false, failed = false;
        // A failure also ends the wait, so a refused login fails at once instead of after the full
        // 20 s; only the ready callback passes the test.
        ConnectionManager.Instance.Initialize(() => ready = true, () => failed = true, 3000, 0, HOST, login, hash, 400385, "en", 0);
        Assert.True(EngineLoop.Run(() => ready || failed, 20f));
        Assert.True(ready);
    }

    private static void ConnectLobby()
    {
        string[] guest = NewGuest();
        Rooms(guest[0], guest[2]);
        bool connected = false; string rejected = null;
        // The close callback is ignored here; any rejection reason fails the test through
        // Assert.Null.
        ConnectionManager.Instance.ConnectToVirtualLobby(() => connected = true, () => { }, r => rejected = r);
        Assert.True(EngineLoop.Run(() => connected || rejected != null, 20f), "no lobby");
        Assert.Null(rejected);
    }

    [Fact]
    public void LobbyLoginGivesSessionDataAndBalances()
    {
        ConnectLobby();

        Assert.True(MobileAppParams.Instance.GetSessionParams().PlayerID > 0);
        Assert.False(string.IsNullOrEmpty(MobileAppParams.Instance.GetSessionParams().SID));
        // Balances can arrive after the lobby connects, so they are polled for up to 5 s instead
        // of being read once.
        Assert.True(EngineLoop.Run(() => PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value > 0, 5f), "balances");
        ConnectionManager.Instance.CloseAllConnections();
    }

    [Fact]
    public void GameLogicReplyReachesItsConsumer()
    {
        ConnectLobby();
        ClientSettingsService.Instance.Initialize();
        // The test passes only if the settings reply from the server carries a MuteMusic value
        // that differs from the local one read here.
        bool before = ClientSettingsService.Instance.MuteMusic.Value;

        ClientSettingsService.Instance.RequestSettings();

        Assert.True(EngineLoop.Run(() => ClientSettingsService.Instance.MuteMusic.Value != before, 5f), "settings not routed");
        ConnectionManager.Instance.CloseAllConnections();
    }

    [Fact]
    public void WrongPasswordIsRejectedWithReason()
    {
        string[] guest = NewGuest();
        // 32 hex characters, the shape of a hash, but not the guest's, so the lobby must refuse
        // the login.
        Rooms(guest[0], "0123456789abcdef0123456789abcdef");
        bool connected = false, closed = false; string rejected = null;
        ConnectionManager.Instance.ConnectToVirtualLobby(() => connected = true, () => closed = true, r => rejected = r);
        Assert.True(EngineLoop.Run(() => rejected != null, 20f), "no reject");
        Assert.False(connected);
        Assert.Equal("Wrong login or password.", rejected);
        // A rejection must also call the close callback, not only the reject callback.
        Assert.True(closed);
    }

    [Fact]
    public void RefusedConnectEndsWithItsErrorAtOnce()
    {
        // Nothing listens on port 1: the stream reports the refusal, not a timeout at the end.
        var stream = new SocketDataStream(new Uri(HOST).Host, 1);
        GlobalCoroutineRunner.Instance.StartCoroutine(stream.Connect(5f));
        // The 3 s wait is shorter than the 5 s connect timeout, so an error that only came from
        // the timeout could not arrive in time.
        Assert.True(EngineLoop.Run(() => !string.IsNullOrEmpty(stream.Error), 3f), "no error");
        Assert.DoesNotContain("Timeout", stream.Error);
    }

    [Fact]
    public void ServerClosingItsSideIsReportedAndTheStreamClosesToo()
    {
        // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint for the
        // client.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var stream = new SocketDataStream(new Uri(HOST).Host, (ushort)((IPEndPoint)listener.LocalEndpoint).Port);
        bool closed = false;
        stream.OnClose = () => closed = true;
        GlobalCoroutineRunner.Instance.StartCoroutine(stream.Connect(5f));
        using (Socket server = listener.AcceptSocket())
        {
            // Shutdown(Send) closes only the server's sending side, so the client sees end of
            // stream while the socket stays readable.
            server.Shutdown(SocketShutdown.Send);
            Assert.True(EngineLoop.Run(() => closed, 3f), "the close was not reported");
            server.ReceiveTimeout = 3000;
            // Receive returns 0 only once the client has closed its side as well. The 3 s receive
            // timeout turns a missing close into an exception instead of a hang.
            Assert.Equal(0, server.Receive(new byte[1]));
        }
        listener.Stop();
    }

    [Fact]
    public void CompressedBatchIsHandledAsItsMessages()
    {
        // Two messages (the balances, a tournament removal) zlib-compressed into one IGM_COMPRESSED.
        var inner = new MemoryStream();
        var writer = new BinaryWriter(inner);
        // 32 = 4-byte length + 4-byte type + 8-byte tokens + four 4-byte ints. The asserts read 7
        // as gold and the last int, 3, as golden arena tickets.
        writer.Write(32);
        writer.Write((int)MessageType.IGM_GAME_TOKENS);
        writer.Write(4321L);
        writer.Write(7);
        writer.Write(1);
        writer.Write(2);
        writer.Write(3);
        writer.Write(ConnectionMessageSerializer.SerializeMessage<int>(MessageType.IGM_TOURNAMENT_REMOVE, 77));
        writer.Flush();
        byte[] plain = inner.ToArray();

        var compressed = new MemoryStream();
        // leaveOpen is true so that the MemoryStream can still be read after disposing the zlib
        // stream, which is what writes out the compressed tail.
        using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
        {
            zlib.Write(plain);
        }
        byte[] zipped = compressed.ToArray();

        var outer = new MemoryStream();
        var batch = new BinaryWriter(outer);
        // 20 counts the header's five ints: length, type, plain length, zipped length, and plain
        // length again. The zipped bytes follow.
        batch.Write(20 + zipped.Length);
        batch.Write((int)MessageType.IGM_COMPRESSED);
        batch.Write(plain.Length);
        batch.Write(zipped.Length);
        batch.Write(plain.Length);
        batch.Write(zipped);
        batch.Flush();

        // The connection is given no ports and is never connected; the batch is passed straight to
        // HandleMessage.
        var lobby = new VirtualLobbyConnection(new ConnectionConfig(), "localhost", new List<ushort>());
        lobby.HandleMessage(outer.ToArray());

        Assert.Equal(4321, PlayerManager.Instance.OurPlayerInfoMoney.Gamechips.Value);
        Assert.Equal(7, PlayerManager.Instance.OurPlayerInfoMoney.Gold.Value);
        Assert.Equal(3, PlayerManager.Instance.OurPlayerInfoMoney.GoldenArenaTickets.Value);
    }
}
