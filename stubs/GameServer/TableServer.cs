// Stand-in for the game server: the tables (TableGame) in memory, by id. Quick start and seat
// reservations pick or make a table and hand out its ticket (LobbyUserCommands.SendTicket); a table
// connection (its access names the table's GID, "T<id>" or "T<id>.<tournament id>") joins that table;
// its messages go to the table; closing it leaves the table. GAMESERVER_TABLE_BOTS sets how many
// stand-in opponents a new table gets (default 2).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class TableServer
{
	public static int Bots = ReadBots();

	/// <summary>Tournament tables' blinds.</summary>
	public const long TournamentSmallBlind = 10;
	public const long TournamentBigBlind = 20;

	private static readonly object _sync = new object();
	private static readonly Dictionary<int, TableGame> _tables = new Dictionary<int, TableGame>();
	private static readonly Dictionary<TcpSession, TableGame> _bySession = new Dictionary<TcpSession, TableGame>();

	private static int ReadBots()
	{
		int bots;
		return int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_TABLE_BOTS"), out bots) && bots >= 1 ? bots : 2;
	}

	public static TableGame Find(int tableId)
	{
		lock (_sync)
		{
			TableGame table;
			return _tables.TryGetValue(tableId, out table) && !table.IsClosed ? table : null;
		}
	}

	/// <summary>
	/// IGM_QUICK_START: a seat at the stake (a five-card draw game takes the blinds of the Hold'em
	/// stake with the same id): a table of that stake where a player sits and a seat is free, else a
	/// new one; the lobby answers with its ticket.
	/// </summary>
	public static void QuickStart(TcpSession session, int stakesId, int gameType, long buyIn)
	{
		LobbyStake stake = LobbyStake.Find(stakesId, gameType);
		if (stake == null && gameType == TableGame.GameDraw)
		{
			stake = LobbyStake.Find(stakesId, LobbyStake.GameTexas);
		}
		if (stake == null)
		{
			Console.WriteLine("Lobby: quick start at unknown stake " + stakesId + "/" + gameType);
			return;
		}
		TableGame table;
		lock (_sync)
		{
			table = _tables.Values.FirstOrDefault(t => !t.IsClosed && !t.IsTournament && t.GameType == gameType
				&& t.BigBlind == stake.BigBlind && t.SmallBlind == stake.SmallBlind && t.FreeSeats > 0 && t.HasPlayers
				&& !t.HasPlayer(session.Account.Id));
			if (table == null)
			{
				table = Open(new TableGame(LobbyState.NewTableId(), gameType, stake.SmallBlind, stake.BigBlind, stake.MinBuyin,
					stake.MaxBuyin, null, Bots));
			}
		}
		table.Reserve(session.Account.Id, buyIn);
		LobbyUserCommands.SendTicket(session, table.Id);
	}

	/// <summary>EUCMD_RESERVE_RANDOM_SEAT: the named table when it is open, else a quick start at the first stake.</summary>
	public static void ReserveSeat(TcpSession session, int tableId)
	{
		TableGame table = Find(tableId);
		if (table != null && !table.IsTournament)
		{
			table.Reserve(session.Account.Id, 0);
			LobbyUserCommands.SendTicket(session, table.Id);
			return;
		}
		LobbyStake first = LobbyStake.Configured[0];
		QuickStart(session, first.StakesId, first.GameType, first.TargetBuyin);
	}

	private static TableGame Open(TableGame table)
	{
		table.Closed = Remove;
		_tables[table.Id] = table;
		table.Start();
		return table;
	}

	private static void Remove(TableGame table)
	{
		lock (_sync)
		{
			TableGame known;
			if (_tables.TryGetValue(table.Id, out known) && known == table)
			{
				_tables.Remove(table.Id);
			}
		}
	}

	/// <summary>
	/// A table connection's access was accepted: it joins the table its GID names (a tournament's table
	/// is made on first use); an unknown table is refused.
	/// </summary>
	public static bool Join(TcpSession session)
	{
		string gid = session.TableGid ?? string.Empty;
		string[] parts = gid.TrimStart('T').Split('.');
		int tableId;
		int tournamentId = 0;
		if (!int.TryParse(parts[0], out tableId) || (parts.Length > 1 && !int.TryParse(parts[1], out tournamentId)))
		{
			return false;
		}
		TableGame table;
		lock (_sync)
		{
			table = Find(tableId);
			if (table == null && tournamentId > 0)
			{
				LobbyTournament tournament = LobbyState.Tournament(tournamentId);
				if (tournament != null)
				{
					table = Open(new TableGame(tableId, tournament.Omaha ? TableGame.GameOmaha : TableGame.GameTexas, TournamentSmallBlind,
						TournamentBigBlind, 0, 0, tournament, Bots));
				}
			}
			if (table == null || table.Gid != gid)
			{
				return false;
			}
			_bySession[session] = table;
		}
		return table.Join(session);
	}

	public static void Leave(TcpSession session)
	{
		TableGame table;
		lock (_sync)
		{
			if (!_bySession.TryGetValue(session, out table))
			{
				return;
			}
			_bySession.Remove(session);
		}
		table.Leave(session);
	}

	/// <summary>A message on a table connection, read here (structures after their presence byte) and applied by the table.</summary>
	public static void Handle(TcpSession session, MessageType type, BinaryReader reader)
	{
		TableGame table;
		lock (_sync)
		{
			_bySession.TryGetValue(session, out table);
		}
		if (table == null)
		{
			Console.WriteLine("Table: " + type + " on a connection without a table");
			return;
		}
		switch (type)
		{
			case MessageType.IGM_POKER_QUERY:
				if (reader.ReadBoolean())
				{
					int queryType = reader.ReadInt32();
					int step = reader.ReadInt32();
					int category = reader.ReadInt32();
					table.Answer(session, queryType, step, category, reader.ReadInt64());
				}
				break;
			case MessageType.IGM_BUYIN:
				if (reader.ReadBoolean())
				{
					reader.ReadInt64();
					reader.ReadInt64();
					reader.ReadInt64();
					table.BuyIn(session, reader.ReadInt64());
				}
				break;
			case MessageType.IGM_BUTTON_CLICKED:
				reader.ReadInt32();
				int action = reader.ReadInt32();
				table.Button(session, action, reader.ReadInt32());
				break;
			case MessageType.IGM_AUTOREBUY_CONFIG:
				bool enabled = reader.ReadBoolean();
				int rebuyValue = reader.ReadInt32();
				table.AutoRebuyConfig(session, enabled, rebuyValue, reader.ReadInt32());
				break;
			case MessageType.IGM_TABLE_CHAT:
				reader.ReadInt32();
				int toPlayer = reader.ReadInt32();
				table.Chat(session, toPlayer, reader.ReadUtf());
				break;
			case MessageType.IGM_USER_COMMAND:
				int command = reader.ReadInt32();
				if (command == LobbyRewards.HandStrengthMeterBonusInfoGet)
				{
					LobbyRewards.SendHandStrengthMeterBonus(session);
					break;
				}
				table.UserCommand(session, command, reader.ReadInt32());
				break;
			case MessageType.IGM_GAME_LOGIC_MESSAGE:
				LobbyGameLogic.Handle(session, reader.ReadUtf(), reader.ReadUtf());
				break;
			default:
				Console.WriteLine("Table " + table.Gid + ": no answer for " + type);
				break;
		}
	}
}
