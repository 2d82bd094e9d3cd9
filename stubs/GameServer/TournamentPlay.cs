// Stand-in for the game server: the tournaments' life beyond sign-up. The jackpot arenas (a preliminary
// paid in chips and a jackpot round paid in gold or a ticket, per tier) are sit-and-go tournaments
// kept open for sign-up; UNLOCK_USER_TOURNAMENT(_FREE_ENTRY) and EUCMD_TOURNAMENT_JOIN_BY_TEMPLATE sign
// up by template. A sit-and-go starts StartDelayMs after it reached its minimum, an event at its start
// time (or is aborted and paid back below its minimum): its players get a
// ticket to the tournament's table ("T<table>.<tournament>", played by TableServer/TableGame with
// stand-in opponents), an arena draws its pot from its prizes and a new arena of the template opens.
// When the table has no player left in it, the tournament closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

public static class TournamentPlay
{
	public record ArenaTemplate(int TemplateId, int Round, string Type, string BuyinType, long Buyin, List<long> Prizes);

	public const int StartDelayMs = 1500;
	public const int ArenaPlayersMax = 3;
	public const long FreeTicketInterval = 4 * 3600;
	public const int StatusAbort = 8;

	/// <summary>Per tier (bronze, silver, golden): the preliminary (round 0, chips) and the jackpot round (round 1, gold).</summary>
	public static readonly List<ArenaTemplate> Arenas = LobbyBonuses.ArenaTypes.SelectMany((type, tier) =>
	{
		long scale = (long)Math.Pow(10, tier);
		return new[]
		{
			new ArenaTemplate(9100 + tier * 10, 0, type, "gc", 100 * scale, new List<long> { 300 * scale, 600 * scale }),
			new ArenaTemplate(9101 + tier * 10, 1, type, "gift_points", 5 * scale, new List<long> { 1000 * scale, 5000 * scale, 25000 * scale }),
		};
	}).ToList();

	private static int _nextId = 601;
	private static readonly Dictionary<int, Timer> _starting = new Dictionary<int, Timer>();

	private static Timer _clock;

	/// <summary>The configured tournaments plus one open arena per arena template; events start on a clock.</summary>
	public static List<LobbyTournament> WithArenas(List<LobbyTournament> tournaments)
	{
		tournaments.AddRange(Arenas.Select(NewArena));
		_clock = new Timer(_ => StartDueEvents(), null, 1000, 1000);
		return tournaments;
	}

	/// <summary>Events whose start time came: started with their minimum of players, else aborted (buy-ins paid back).</summary>
	private static void StartDueEvents()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		List<LobbyTournament> due;
		lock (LobbyState.SyncRoot)
		{
			due = LobbyState.Tournaments.Where(t => t.Mode == LobbyTournament.ModeEvent && t.Status == LobbyTournament.StatusSignup
				&& t.Start > 0 && t.Start <= now).ToList();
			foreach (LobbyTournament t in due.Where(t => t.Signed.Count < t.PlayersMin))
			{
				t.Status = StatusAbort;
				lock (AccountStore.SyncRoot)
				{
					t.Signed.Select(AccountStore.FindById).Where(a => a != null).ToList().ForEach(a => a.Chips += (long)t.BuyIn);
				}
			}
		}
		foreach (LobbyTournament t in due)
		{
			if (t.Status == StatusAbort)
			{
				SendServer(t);
				t.Signed.ForEach(LobbyUserCommands.SendTokensToPlayer);
			}
			else
			{
				Start(t);
			}
		}
	}

	public static ArenaTemplate ArenaOf(LobbyTournament tournament)
	{
		return tournament == null ? null : Arenas.Find(a => a.TemplateId == tournament.TemplateId);
	}

	private static LobbyTournament NewArena(ArenaTemplate arena)
	{
		return new LobbyTournament
		{
			Id = Interlocked.Increment(ref _nextId) - 1, TemplateId = arena.TemplateId, Mode = LobbyTournament.ModeSitAndGo,
			Name = arena.Type + (arena.Round == 0 ? " preliminary" : " jackpot arena"), Description = "Jackpot arena",
			EntryFee = arena.BuyinType == "gc" ? (ulong)arena.Buyin : 0, PlayersMin = 1, PlayersMax = ArenaPlayersMax,
			SignupStart = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, StackStart = 1500,
		};
	}

	public static void Handle(TcpSession session, int command, int templateId)
	{
		LobbyTournament tournament;
		lock (LobbyState.SyncRoot)
		{
			tournament = LobbyState.Tournaments.Where(t => t.TemplateId == templateId && t.Status == LobbyTournament.StatusSignup)
				.OrderBy(t => t.Id).FirstOrDefault();
		}
		if (tournament == null)
		{
			Console.WriteLine("Lobby: no tournament open for template " + templateId);
			return;
		}
		if (command == (int)UserCommandType.EUCMD_TOURNAMENT_JOIN_BY_TEMPLATE && ArenaOf(tournament) == null)
		{
			LobbyUserCommands.Handle(session, LobbyUserCommands.TournamentJoin, tournament.Id);
			return;
		}
		if (SignUp(session, tournament, command == (int)UserCommandType.UNLOCK_USER_TOURNAMENT_FREE_ENTRY))
		{
			LobbyUserCommands.TournamentChanged(tournament, session.Account);
			LobbyBonuses.SendJackpotArenas(session);
			CheckStart(tournament);
		}
	}

	/// <summary>
	/// Signs up for an arena: a free entry when asked for (and its time has come), else a ticket of the tier
	/// for the jackpot round, else the preliminary's free entry when due, else the buy-in in its currency.
	/// </summary>
	private static bool SignUp(TcpSession session, LobbyTournament tournament, bool freeEntry)
	{
		ArenaTemplate arena = ArenaOf(tournament);
		LobbyPlayer player = session.Player;
		Account account = session.Account;
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		lock (LobbyState.SyncRoot)
		{
			if (arena == null || tournament.Signed.Contains(account.Id) || tournament.Signed.Count >= tournament.PlayersMax)
			{
				return false;
			}
			long freeAt;
			bool freeDue = player.FreeTicketAt.TryGetValue(arena.Type, out freeAt) && freeAt <= now;
			if (freeEntry || (arena.Round == 0 && freeDue))
			{
				if (!freeDue)
				{
					return false;
				}
				player.FreeTicketAt[arena.Type] = now + FreeTicketInterval;
			}
			else if (arena.Round == 1 && TakeTicket(player, arena.Type))
			{
			}
			else
			{
				lock (AccountStore.SyncRoot)
				{
					bool chips = arena.BuyinType == "gc";
					if ((chips ? account.Chips : account.Gold) < arena.Buyin)
					{
						return false;
					}
					if (chips)
					{
						account.Chips -= arena.Buyin;
					}
					else
					{
						account.Gold -= (int)arena.Buyin;
					}
				}
			}
			tournament.Signed.Add(account.Id);
			return true;
		}
	}

	private static bool TakeTicket(LobbyPlayer player, string type)
	{
		int tier = Array.IndexOf(LobbyBonuses.ArenaTypes, type);
		int[] tickets = { player.BronzeTickets, player.SilverTickets, player.GoldenTickets };
		if (tier < 0 || tickets[tier] <= 0)
		{
			return false;
		}
		if (tier == 0) player.BronzeTickets--;
		else if (tier == 1) player.SilverTickets--;
		else player.GoldenTickets--;
		return true;
	}

	/// <summary>A sit-and-go that reached its minimum starts after StartDelayMs (others may still sign up).</summary>
	public static void CheckStart(LobbyTournament tournament)
	{
		lock (LobbyState.SyncRoot)
		{
			if (tournament.Mode != LobbyTournament.ModeSitAndGo || tournament.Status != LobbyTournament.StatusSignup
				|| tournament.Signed.Count < tournament.PlayersMin || _starting.ContainsKey(tournament.Id))
			{
				return;
			}
			_starting[tournament.Id] = new Timer(_ => Start(tournament), null, StartDelayMs, Timeout.Infinite);
		}
	}

	private static void Start(LobbyTournament tournament)
	{
		int tableId = LobbyState.NewTableId();
		ArenaTemplate arena = ArenaOf(tournament);
		List<Account> players;
		LobbyTournament next = null;
		lock (LobbyState.SyncRoot)
		{
			_starting.Remove(tournament.Id);
			if (tournament.Status != LobbyTournament.StatusSignup || tournament.Signed.Count < tournament.PlayersMin)
			{
				return;
			}
			tournament.Status = LobbyTournament.StatusRound;
			tournament.Start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			tournament.TableId = tableId;
			if (arena != null)
			{
				tournament.GuaranteedPot = arena.Prizes[Random.Shared.Next(arena.Prizes.Count)];
				next = NewArena(arena);
				LobbyState.Tournaments.Add(next);
			}
			players = tournament.Signed.Select(AccountStore.FindById).Where(a => a != null).ToList();
		}
		SendServer(tournament);
		if (next != null)
		{
			LobbyState.Broadcast(s => TcpWire.Build(MessageType.IGM_TOURNAMENT, w =>
			{
				lock (LobbyState.SyncRoot)
				{
					next.WriteConfig(w, s.Account.Id);
				}
			}));
		}
		string gid = "T" + tableId + "." + tournament.Id;
		foreach (Account player in players)
		{
			LobbyState.SendToPlayer(player.Id, s => Ticket(gid, tableId));
			SendPlayerState(tournament, player.Id, 0);
		}
	}

	/// <summary>The player's tournament is over (the result sent): the player's signed list drops it, its rooms see the place.</summary>
	public static void Out(LobbyTournament tournament, int playerId, int place)
	{
		lock (LobbyState.SyncRoot)
		{
			tournament.Out.Add(playerId);
		}
		LobbyState.SendToPlayer(playerId, LobbyUserCommands.SignedMessage);
		SendPlayerState(tournament, playerId, place);
	}

	/// <summary>IGM_TOURNAMENT_PLAYER_SERVER to the tournament's rooms: the id, the player, the player's state.</summary>
	private static void SendPlayerState(LobbyTournament tournament, int playerId, int place)
	{
		LobbyState.SendToRooms(tournament.Id, TcpWire.Build(MessageType.IGM_TOURNAMENT_PLAYER_SERVER, w =>
		{
			w.Write(tournament.Id);
			w.Write(playerId);
			lock (LobbyState.SyncRoot)
			{
				tournament.WritePlayerState(w, playerId, place);
			}
		}));
	}

	/// <summary>The tournament's table has no player left: the tournament is over, its players' signed lists drop it.</summary>
	public static void Finished(LobbyTournament tournament)
	{
		lock (LobbyState.SyncRoot)
		{
			if (tournament.Status != LobbyTournament.StatusRound)
			{
				return;
			}
			tournament.Status = LobbyTournament.StatusClose;
		}
		SendServer(tournament);
		tournament.Signed.ForEach(id => LobbyState.SendToPlayer(id, LobbyUserCommands.SignedMessage));
	}

	/// <summary>IGM_TOURNAMENT_SERVER to every lobby.</summary>
	private static void SendServer(LobbyTournament tournament)
	{
		LobbyState.Broadcast(s => TcpWire.Build(MessageType.IGM_TOURNAMENT_SERVER, w =>
		{
			lock (LobbyState.SyncRoot)
			{
				tournament.WriteServer(w, s.Account.Id);
			}
		}));
	}

	/// <summary>What a tournament table sends after IGM_TABLE: the tournament's config, state and details.</summary>
	public static void SendToTable(TcpSession session, LobbyTournament tournament)
	{
		lock (LobbyState.SyncRoot)
		{
			session.Send(TcpWire.Build(MessageType.IGM_TOURNAMENT, w => tournament.WriteConfig(w, session.Account.Id)));
			session.Send(TcpWire.Build(MessageType.IGM_TOURNAMENT_SERVER, w => tournament.WriteServer(w, session.Account.Id)));
			session.Send(TcpWire.Build(MessageType.IGM_TOURNAMENT_POKER_CONFIG, tournament.WritePokerConfig));
		}
	}

	/// <summary>The clock section: seconds played, the current level, when the next one starts, two zeros.</summary>
	public static void WriteClock(BinaryWriter w, LobbyTournament tournament)
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		long levelSeconds = tournament.MinutesPerLevel * 60L;
		bool running = tournament.Status == LobbyTournament.StatusRound;
		long played = running ? Math.Max(0, now - tournament.Start) : 0;
		w.Write(played);
		w.Write((int)(played / levelSeconds));
		w.Write(running ? tournament.Start + (played / levelSeconds + 1) * levelSeconds : tournament.Start);
		w.Write(0);
		w.Write(0);
	}

	/// <summary>IGM_FAST_CONNECT to a tournament table (the lobby's ticket form, with the tournament's GID).</summary>
	private static byte[] Ticket(string gid, int tableId)
	{
		return TcpWire.Build(MessageType.IGM_FAST_CONNECT, w =>
		{
			w.WriteUtf(gid);
			w.Write(tableId);
			w.Write(-1);
			w.Write(false);
			w.WriteUtf(TcpSide.Host);
			w.Write(TcpSide.Ports.Length);
			foreach (int port in TcpSide.Ports)
			{
				w.Write((ushort)port);
			}
		});
	}
}
