// Stand-in for the game server: the TCP side's memory while it runs: players' lobby state, the tournaments,
// the quick-start tables handed out, and the open sessions (to push messages to a player's lobby).
using System;
using System.Collections.Generic;

public static class LobbyState
{
	public static readonly object SyncRoot = new object();

	public static readonly List<LobbyTournament> Tournaments = TournamentPlay.WithArenas(LobbyTournament.CreateConfigured());

	private static readonly Dictionary<int, LobbyPlayer> _players = new Dictionary<int, LobbyPlayer>();

	private static readonly List<TcpSession> _sessions = new List<TcpSession>();

	private static int _nextTableId = 1;

	/// <summary>The player's lobby state; made on first use (isNew tells).</summary>
	public static LobbyPlayer Player(Account account, out bool isNew)
	{
		lock (SyncRoot)
		{
			LobbyPlayer player;
			isNew = !_players.TryGetValue(account.Id, out player);
			if (isNew)
			{
				player = new LobbyPlayer(account);
				_players[account.Id] = player;
			}
			return player;
		}
	}

	public static LobbyPlayer Player(Account account)
	{
		bool isNew;
		return Player(account, out isNew);
	}

	public static LobbyTournament Tournament(int id)
	{
		lock (SyncRoot)
		{
			return Tournaments.Find(t => t.Id == id);
		}
	}

	public static int NewTableId()
	{
		lock (SyncRoot)
		{
			return _nextTableId++;
		}
	}

	public static void AddSession(TcpSession session)
	{
		lock (SyncRoot)
		{
			_sessions.Add(session);
		}
	}

	public static void RemoveSession(TcpSession session)
	{
		lock (SyncRoot)
		{
			_sessions.Remove(session);
		}
	}

	/// <summary>The accepted lobby sessions, all or of one player (accountId &gt; 0).</summary>
	public static List<TcpSession> LobbySessions(int accountId = 0)
	{
		lock (SyncRoot)
		{
			return _sessions.FindAll(s => s.Service == TcpSession.ServiceLobby && s.Account != null
				&& (accountId <= 0 || s.Account.Id == accountId));
		}
	}

	/// <summary>The accepted table sessions of a player.</summary>
	public static List<TcpSession> TableSessions(int accountId)
	{
		lock (SyncRoot)
		{
			return _sessions.FindAll(s => s.Service == TcpSession.ServiceTable && s.Account != null && s.Account.Id == accountId);
		}
	}

	public static bool IsOnline(int accountId)
	{
		return LobbySessions(accountId).Count > 0;
	}

	/// <summary>Sends to every lobby session of the player a message made for that session.</summary>
	public static void SendToPlayer(int accountId, Func<TcpSession, byte[]> message)
	{
		foreach (TcpSession session in LobbySessions(accountId))
		{
			session.Send(message(session));
		}
	}

	/// <summary>Sends to every lobby session a message made for that session.</summary>
	public static void Broadcast(Func<TcpSession, byte[]> message)
	{
		foreach (TcpSession session in LobbySessions())
		{
			session.Send(message(session));
		}
	}

	/// <summary>Sends the message to every tournament room open on the tournament.</summary>
	public static void SendToRooms(int tournamentId, byte[] message)
	{
		List<TcpSession> rooms;
		lock (SyncRoot)
		{
			rooms = _sessions.FindAll(s => s.Service == TcpSession.ServiceTournamentRoom && s.TournamentId == tournamentId);
		}
		rooms.ForEach(room => room.Send(message));
	}
}
