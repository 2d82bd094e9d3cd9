/*
 * Keeps the player's credentials and the server host and ports read from a room-list feed, and
 * opens every game connection with them: one lobby, any number of tables keyed by ticket GID, and
 * one tournament room per tournament. Initialize must end in roomsReady before lobby or tournament
 * connections are opened, since they are built from the stored host and ports. Each connection's
 * ConnectionClosed callback removes it from the collections it was added to. Closing a table also
 * closes its tournament room once no open table of that tournament is left.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Owns the connections to the game server: asks the portal's room list for the server's host and
/// ports, then opens the lobby, the tables and the tournament rooms there.
/// </summary>
public class ConnectionManager : Singleton<ConnectionManager>
{
    private const int ROOMS_FEED_RETRIES = 2;

    private readonly List<TableConnection> _tableConnections = new List<TableConnection>();
    /// <summary>
    /// Maps a ticket's GID to its table; GetTableConnection falls back to searching the list when a
    /// GID is not found here.
    /// </summary>
    private readonly Dictionary<string, TableConnection> _tableConnectionsByTicket = new Dictionary<string, TableConnection>();
    private readonly Dictionary<int, TournamentRoomConnection> _tournamentRoomConnections = new Dictionary<int, TournamentRoomConnection>();

    private Action _roomsReady;
    private Action _roomsFailed;
    /// <summary>
    /// Counts Initialize calls; each feed callback carries the count of its own call, so only the
    /// latest call's answer is used.
    /// </summary>
    private int _roomsRequest;
    private int _gameNumber;
    private uint _virtualLobbyRoom;
    private string _login;
    private string _hash;
    private int _affiliateId;
    private string _locale;
    private int _gameInstance;
    private string _host;
    /// <summary>
    /// Empty until a room list is parsed; a lobby or tournament room connection made before that
    /// gets no ports and fails at once.
    /// </summary>
    private List<ushort> _ports = new List<ushort>();

    public VirtualLobbyConnection VirtualLobbyConnection { get; set; }

    public int GameNumber
    {
        get { return _gameNumber; }
    }

    public GameType DefaultGameType
    {
        // Only the Omaha game number maps to Omaha; every other number gives Texas.
        get { return _gameNumber == Constants.GAME_TYPE_OMAHA ? GameType.POKER_OMAHA : GameType.POKER_TEXAS; }
    }

    /// <summary>
    /// True once the server answered the lobby's access with "this client is too old".
    /// </summary>
    public bool GetOldVersion { get; private set; }

    public List<TableConnection> TableConnections
    {
        // The live list is returned, so changes made through it also change what the manager
        // tracks.
        get { return _tableConnections; }
    }

    /// <summary>
    /// Keeps the credentials and asks the portal's room list
    /// (GET xmlHost/rooms?game_number=n&amp;room=r, JSON {"host":..,"ports":[..]}); roomsReady or
    /// roomsFailed follows.
    /// </summary>
    public void Initialize(Action roomsReady, Action roomsFailed, int gameNumber, uint virtualLobbyRoom, string xmlHost,
        string login, string hash, int affiliateId, string locale, int gameInstance)
    {
        _roomsReady = roomsReady;
        _roomsFailed = roomsFailed;
        _gameNumber = gameNumber;
        _virtualLobbyRoom = virtualLobbyRoom;
        _login = login;
        _hash = hash;
        _affiliateId = affiliateId;
        _locale = locale;
        _gameInstance = gameInstance;

        // A later Initialize makes the answer of an earlier one stale.
        int request = ++_roomsRequest;
        Debug.Log("ConnectionManager: asking the room list for " + login);
        string url = xmlHost + "/rooms?game_number=" + gameNumber + "&room=" + virtualLobbyRoom;
        // Example: two Initialize calls make requests 1 and 2; if the answer to request 1 arrives
        // after the second call, OnRoomsData compares 1 with 2 and drops it.
        Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url,
            data => OnRoomsData(request, data), () => OnRoomsFailed(request), ROOMS_FEED_RETRIES);
    }

    public void ConnectToVirtualLobby(Action connected, Action closed, Action<string> reject)
    {
        if (VirtualLobbyConnection != null)
        {
            VirtualLobbyConnection oldConnection = VirtualLobbyConnection;
            VirtualLobbyConnection = null;
            // The old lobby's closed callback is cleared before it is closed, so replacing the
            // lobby does not report a lost connection to the caller.
            oldConnection.ConnectionClosed = null;
            oldConnection.Close();
        }

        // Reset for each new lobby, so only the current lobby's access answer can set it.
        GetOldVersion = false;

        Debug.Log("ConnectionManager: connecting to the lobby at " + _host + ":" + string.Join(",", _ports));
        var connection = new VirtualLobbyConnection(CreateConfig(ConnectionConfig.SERVICE_LOBBY, 0), _host, _ports);
        connection.ConnectionAccepted = connected;
        connection.ConnectionClosed = closed;
        connection.ConnectionReject = message =>
        {
            Debug.Log("ConnectionManager: lobby access rejected: " + message);
            if (reject != null)
            {
                reject(message);
            }
        };
        VirtualLobbyConnection = connection;
        connection.Connect();
    }

    /// <summary>
    /// Called by the session data handler when the server says the client is too old: shows the
    /// old-version screen, whose only way out is Exit.
    /// </summary>
    public void SetOldVersion(string message)
    {
        GetOldVersion = true;
        Singleton<MobileAuthenticationViewsManager>.Instance.ShowOldVersionErrorView(message);
    }

    /// <summary>
    /// Asks the lobby for count quick-start seats at the stake.
    /// </summary>
    public void RequestTableConnection(int count, int stakeId, GameType gameType, long buyIn)
    {
        if (VirtualLobbyConnection == null)
        {
            return;
        }

        // Each seat is a separate quick-start message; a count of zero or less sends nothing.
        for (int i = 0; i < count; i++)
        {
            VirtualLobbyConnection.SendQuickStartMessage(stakeId, gameType, buyIn);
        }
    }

    /// <summary>
    /// Opens the table the ticket names, on the ticket's host and ports (the lobby's when the ticket
    /// has none); a table already open is left as it is.
    /// </summary>
    public void ConnectToTable(TicketReconnection ticketReconnection, bool isReconnect)
    {
        // A null GID is not matched against open tables and is filed under the empty key.
        if (ticketReconnection == null || GetTableConnection(ticketReconnection.GID) != null)
        {
            return;
        }

        // Example: a ticket with no host and an empty port list uses the lobby's host and ports.
        string host = string.IsNullOrEmpty(ticketReconnection.Host) ? _host : ticketReconnection.Host;
        List<ushort> ports = ticketReconnection.Ports != null && ticketReconnection.Ports.Count > 0
            ? ticketReconnection.Ports
            : _ports;

        var connection = new TableConnection(CreateConfig(ConnectionConfig.SERVICE_TABLE, 0), ticketReconnection, host, ports);
        connection.IsReconnect = isReconnect;
        string ticketGid = ticketReconnection.GID ?? string.Empty;
        connection.ConnectionClosed = () => RemoveTableConnection(connection);
        _tableConnections.Add(connection);
        _tableConnectionsByTicket[ticketGid] = connection;
        connection.Connect();
    }

    public TableConnection GetTableConnection(string tableGID)
    {
        if (tableGID == null)
        {
            return null;
        }

        TableConnection connection;
        if (_tableConnectionsByTicket.TryGetValue(tableGID, out connection))
        {
            return connection;
        }

        // Fallback for tables whose ticket key differs from their TableGID; only connections that
        // already have game logic are searched.
        return _tableConnections.Find(c => c.GameTableLogic != null && c.TableGID == tableGID);
    }

    public void DisconnectFromTable(string tableGID)
    {
        TableConnection connection = GetTableConnection(tableGID);
        if (connection == null)
        {
            return;
        }

        // Removed before Close, so the ConnectionClosed callback that Close raises finds nothing
        // left to remove.
        RemoveTableConnection(connection);
        connection.Close();
    }

    /// <summary>
    /// The tournament room connection of a tournament, opened on first use (a tournament table's
    /// config); the server then sends the tournament's players on it. It closes with the player's
    /// last table of the tournament.
    /// </summary>
    public void ConnectToTournamentRoom(int tournamentId)
    {
        if (_tournamentRoomConnections.ContainsKey(tournamentId))
        {
            return;
        }

        var connection = new TournamentRoomConnection(CreateConfig(ConnectionConfig.SERVICE_TOURNAMENT_ROOM, tournamentId), _host, _ports);
        // A closed room drops out of the map, so the next call for the same tournament opens a new
        // one.
        connection.ConnectionClosed = () => _tournamentRoomConnections.Remove(tournamentId);
        _tournamentRoomConnections[tournamentId] = connection;
        connection.Connect();
    }

    private void DisconnectFromTournamentRoom(int tournamentId)
    {
        TournamentRoomConnection connection;
        if (_tournamentRoomConnections.TryGetValue(tournamentId, out connection))
        {
            _tournamentRoomConnections.Remove(tournamentId);
            connection.Close();
        }
    }

    public void CloseAllConnections()
    {
        Debug.Log("ConnectionManager: closing all connections");
        // The loops run over copies, because RemoveTableConnection and the closed callbacks change
        // the collections while they are walked.
        foreach (TableConnection connection in new List<TableConnection>(_tableConnections))
        {
            RemoveTableConnection(connection);
            connection.Close();
        }

        _tableConnections.Clear();
        _tableConnectionsByTicket.Clear();

        foreach (int tournamentId in new List<int>(_tournamentRoomConnections.Keys))
        {
            DisconnectFromTournamentRoom(tournamentId);
        }

        if (VirtualLobbyConnection != null)
        {
            // Unlike a lobby replaced in ConnectToVirtualLobby, this lobby's closed callback stays
            // set, so the caller can still be told it closed.
            VirtualLobbyConnection connection = VirtualLobbyConnection;
            VirtualLobbyConnection = null;
            connection.Close();
        }
    }

    /// <summary>
    /// Leaves every table and the lobby, and quits.
    /// </summary>
    public void Exit()
    {
        CloseAllConnections();
        Application.Quit();
    }

    private ConnectionConfig CreateConfig(byte service, int tournamentId)
    {
        // Each connection gets a fresh config from the stored credentials; the service byte and
        // the tournament ID are the only values that differ between connections.
        return new ConnectionConfig
        {
            Service = service,
            Login = _login,
            Password = _hash,
            GameNumber = _gameNumber,
            AffiliateID = _affiliateId,
            Locale = _locale,
            Room = _virtualLobbyRoom,
            GameInstance = _gameInstance,
            TournamentID = tournamentId,
        };
    }

    private void RemoveTableConnection(TableConnection connection)
    {
        _tableConnections.Remove(connection);
        // Walks a copy of the ticket map, since entries cannot be removed from a Dictionary while
        // it is enumerated; every key that points at this connection is removed.
        foreach (KeyValuePair<string, TableConnection> entry in new List<KeyValuePair<string, TableConnection>>(_tableConnectionsByTicket))
        {
            if (entry.Value == connection)
            {
                _tableConnectionsByTicket.Remove(entry.Key);
            }
        }

        int tournamentId = connection.GameTableLogic.TournamentID;
        // The tournament room closes only when no remaining table has this tournament's ID.
        // Example: with two tables of tournament 7 open, closing one keeps the room and closing
        // the second closes it.
        if (connection.GameTableLogic.IsTournamentTable && !_tableConnections.Exists(c => c.GameTableLogic.TournamentID == tournamentId))
        {
            DisconnectFromTournamentRoom(tournamentId);
        }
    }

    private void OnRoomsData(int request, string data)
    {
        if (request != _roomsRequest)
        {
            return;
        }

        // A feed answer that does not parse is treated like a failed download.
        if (!ParseRooms(data))
        {
            OnRoomsFailed(request);
            return;
        }

        Debug.Log("ConnectionManager: rooms ready");
        if (_roomsReady != null)
        {
            _roomsReady();
        }
    }

    private void OnRoomsFailed(int request)
    {
        // A stale failure is dropped just like a stale answer, so only the latest Initialize hears
        // roomsFailed.
        if (request == _roomsRequest && _roomsFailed != null)
        {
            Debug.LogWarning("ConnectionManager: no room list");
            _roomsFailed();
        }
    }

    private bool ParseRooms(string data)
    {
        try
        {
            JObject rooms = JObject.Parse(data);
            string host = (string)rooms["host"];
            JArray ports = rooms["ports"] as JArray;
            // Host and ports must both be present; the stored values change only after the whole
            // list has converted, so a bad answer keeps the previous host and ports.
            if (string.IsNullOrEmpty(host) || ports == null || ports.Count == 0)
            {
                Debug.LogWarning("ConnectionManager: room list without host or ports: " + data);
                return false;
            }

            var portList = new List<ushort>();
            foreach (JToken port in ports)
            {
                // A token that cannot convert to ushort throws, and the catch below rejects the
                // whole room list.
                portList.Add((ushort)port);
            }

            _host = host;
            _ports = portList;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("ConnectionManager: bad room list: " + e.Message);
            return false;
        }
    }
}
