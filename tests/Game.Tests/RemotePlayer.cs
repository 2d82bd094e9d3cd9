using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;

/// <summary>
/// Another player's device, for the tests: a new guest account (the portal's guest feed) and its own
/// connections to the server stand-in in the wire format, without the engine, so that a test can act as
/// the player's friend while the client under test runs.
/// </summary>
public sealed class RemotePlayer : IDisposable
{
    public readonly int Id;

    private readonly string _login;
    private readonly string _hash;
    private readonly int _port;
    private readonly List<TcpClient> _connections = new List<TcpClient>();
    private readonly BlockingCollection<byte[]> _received = new BlockingCollection<byte[]>();

    public RemotePlayer()
    {
        using var http = new HttpClient();
        JObject guest = JObject.Parse(http.GetStringAsync(ServerFixture.PORTAL + "/games_api.php?action=ApiGuest&method=create&aff=0").Result);
        _login = (string)guest["login"];
        _hash = Crypto.GetMD5String((string)guest["password"]);
        _port = (int)JObject.Parse(http.GetStringAsync(ServerFixture.PORTAL + "/rooms").Result)["ports"][0];
        Connect(ConnectionConfig.SERVICE_LOBBY, null);
        BinaryReader session = WaitFor(MessageType.IGM_SESSION_DATA);
        Id = session.ReadInt32();
    }

    /// <summary>Sends on the lobby connection.</summary>
    public void Send(byte[] message)
    {
        _connections[0].GetStream().Write(message);
    }

    /// <summary>Opens a table connection to the table of a seat ticket, as a client does.</summary>
    public void JoinTable(int tableId, string gid)
    {
        TableConfig table = new TableConfig();
        table.Server = new TableConfigServer { Mode = (byte)TableServerMode.REQUESTED_BY_TICKET, TableID = tableId, GID = gid };
        Connect(ConnectionConfig.SERVICE_TABLE, table);
    }

    /// <summary>The payload of the next message of that type (earlier ones of other types are dropped).</summary>
    public BinaryReader WaitFor(MessageType type)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        byte[] message;
        while (_received.TryTake(out message, end - DateTime.UtcNow > TimeSpan.Zero ? end - DateTime.UtcNow : TimeSpan.Zero))
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message));
            reader.ReadInt32();
            if ((MessageType)reader.ReadInt32() == type)
            {
                return reader;
            }
        }
        throw new TimeoutException("no " + type + " for " + _login);
    }

    private void Connect(byte service, TableConfig table)
    {
        TcpClient client = new TcpClient("127.0.0.1", _port);
        _connections.Add(client);
        ConnectionConfig config = new ConnectionConfig
        {
            Service = service, Login = _login, Password = _hash, GameNumber = 3000, AffiliateID = 400385, Locale = "en",
        };
        NetworkStream stream = client.GetStream();
        stream.Write(ConnectionMessageSerializer.SerializeMessage(MessageType.IGM_CODE_OFF));
        stream.Write(ConnectionMessageSerializer.SerializeMessage<ConnectionConfig, byte, TableConfig>(MessageType.IGM_ACCESS, config, 0, table));
        new Thread(() => Read(stream)) { IsBackground = true }.Start();
    }

    private void Read(NetworkStream stream)
    {
        try
        {
            byte[] head = new byte[4];
            while (true)
            {
                stream.ReadExactly(head);
                byte[] message = new byte[BitConverter.ToInt32(head, 0)];
                head.CopyTo(message, 0);
                stream.ReadExactly(message, 4, message.Length - 4);
                _received.Add(message);
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is EndOfStreamException || e is InvalidOperationException)
        {
        }
    }

    public void Dispose()
    {
        foreach (TcpClient client in _connections)
        {
            client.Dispose();
        }
    }
}
