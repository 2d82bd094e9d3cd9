// Stand-in for the game server: the lobby's pushes and its answers to user commands (int32 command, int32
// value; the client's UserCommandType values) and to quick start, computed from LobbyState.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class LobbyUserCommands
{
	// The client's UserCommandType values.
	public const int TournamentJoin = (int)UserCommandType.EUCMD_TOURNAMENT_JOIN;
	public const int TournamentLeave = (int)UserCommandType.EUCMD_TOURNAMENT_LEAVE;
	public const int CheckForReincarnationBonus = (int)UserCommandType.EUCMD_CHECK_FOR_REINCARNATION_BONUS;
	public const int AddToFriendsInvitation = (int)UserCommandType.EUCMD_ADD_TO_FRIENDS_INVITATION;
	public const int AddToFriendsInvitationAccept = (int)UserCommandType.EUCMD_ADD_TO_FRIENDS_INVITATION_ACCEPT;
	public const int RemoveFromFriends = (int)UserCommandType.EUCMD_REMOVE_FROM_FRIENDS;
	public const int ReserveRandomSeat = (int)UserCommandType.EUCMD_RESERVE_RANDOM_SEAT;
	public const int ProgressiveDailyBonusInfoGet = (int)UserCommandType.EUCMD_PROGRESSIVE_DAILY_BONUS_INFO_GET;
	public const int ProgressiveDailyBonusClaim = (int)UserCommandType.EUCMD_PROGRESSIVE_DAILY_BONUS_CLAIM;
	public const int PromotionClaim = (int)UserCommandType.EUCMD_PROMOTION_CLAIM;
	public const int JackpotArenaInfoGet = (int)UserCommandType.EUCMD_JACKPOT_ARENA_INFO_GET;
	public const int AbTestInfoGet = (int)UserCommandType.EUCMD_ABTEST_INFO_GET;
	public const int TournamentPokerConfig = (int)UserCommandType.EUCMD_TOURNAMENT_POKER_CONFIG;

	/// <summary>The A/B tests every player is in; the group follows the player id.</summary>
	public static readonly string[] AbTests = { "unity_lobby_button" };

	public static void Handle(TcpSession session, int command, int value)
	{
		switch (command)
		{
			case AbTestInfoGet:
				SendAbTests(session);
				break;
			case ProgressiveDailyBonusInfoGet:
				LobbyBonuses.SendProgressiveBonus(session);
				break;
			case ProgressiveDailyBonusClaim:
				LobbyBonuses.ClaimProgressiveBonus(session);
				break;
			case JackpotArenaInfoGet:
				LobbyBonuses.SendJackpotArenas(session);
				break;
			case PromotionClaim:
				LobbyGameLogic.ClaimPromotion(session, value);
				break;
			case CheckForReincarnationBonus:
				LobbyRewards.CheckForReincarnationBonus(session);
				break;
			case TournamentPokerConfig:
				SendPokerConfig(session, value);
				break;
			case TournamentJoin:
				JoinTournament(session, value);
				break;
			case TournamentLeave:
				LeaveTournament(session, value);
				break;
			case (int)UserCommandType.EUCMD_TOURNAMENT_JOIN_BY_TEMPLATE:
			case (int)UserCommandType.UNLOCK_USER_TOURNAMENT:
			case (int)UserCommandType.UNLOCK_USER_TOURNAMENT_FREE_ENTRY:
				TournamentPlay.Handle(session, command, value);
				break;
			case AddToFriendsInvitation:
				InviteFriend(session, value);
				break;
			case AddToFriendsInvitationAccept:
				AcceptFriend(session, value);
				break;
			case RemoveFromFriends:
				RemoveFriend(session, value);
				break;
			case ReserveRandomSeat:
				TableServer.ReserveSeat(session, value);
				break;
			default:
				Console.WriteLine("Lobby: no answer for user command " + command + " (" + value + ")");
				break;
		}
	}

	/// <summary>What the lobby sends right after the session data.</summary>
	public static void SendLobbyStart(TcpSession session)
	{
		SendTokens(session);
		foreach (LobbyStake stake in LobbyStake.Configured)
		{
			session.Send(TcpWire.Build(MessageType.IGM_TABLE, stake.Write));
		}
		session.Send(TournamentsMessage(session));
		session.Send(SignedMessage(session));
		session.Send(FriendsMessage(session));
		session.Send(MaintenanceMessage());
		LobbyGameLogic.SendAutoStakes(session);
		LobbyGameLogic.SendServerTime(session);
		NotifyFriendsOfPresence(session.Account.Id);
	}

	/// <summary>IGM_GAME_TOKENS: int64 chips, int32 gold, int32 bronze, silver and golden tickets.</summary>
	public static void SendTokens(TcpSession session)
	{
		LobbyPlayer player = session.Player;
		session.Send(TcpWire.Build(MessageType.IGM_GAME_TOKENS, w =>
		{
			lock (AccountStore.SyncRoot)
			{
				w.Write(player.Account.Chips);
				w.Write(player.Account.Gold);
			}
			w.Write(player.BronzeTickets);
			w.Write(player.SilverTickets);
			w.Write(player.GoldenTickets);
		}));
	}

	public static void SendTokensToPlayer(int accountId)
	{
		foreach (TcpSession session in LobbyState.LobbySessions(accountId))
		{
			SendTokens(session);
		}
	}

	/// <summary>IGM_TOURNAMENTS: int32 count, then the tournament configs as this player sees them.</summary>
	public static byte[] TournamentsMessage(TcpSession session)
	{
		return TcpWire.Build(MessageType.IGM_TOURNAMENTS, w =>
		{
			lock (LobbyState.SyncRoot)
			{
				w.Write(LobbyState.Tournaments.Count);
				foreach (LobbyTournament tournament in LobbyState.Tournaments)
				{
					tournament.WriteConfig(w, session.Account.Id);
				}
			}
		});
	}

	/// <summary>IGM_TOURNAMENTS_SIGNED: int32 count, then the ids of the tournaments the player signed up for and is still in.</summary>
	public static byte[] SignedMessage(TcpSession session)
	{
		return TcpWire.Build(MessageType.IGM_TOURNAMENTS_SIGNED, w =>
		{
			lock (LobbyState.SyncRoot)
			{
				List<int> ids = LobbyState.Tournaments.Where(t => t.Signed.Contains(session.Account.Id) && !t.Out.Contains(session.Account.Id)
					&& t.Status < LobbyTournament.StatusClose).Select(t => t.Id).ToList();
				w.Write(ids.Count);
				foreach (int id in ids)
				{
					w.Write(id);
				}
			}
		});
	}

	/// <summary>IGM_GAME_MAINTENANCE_TIMES: int64 start and end (Unix seconds), 0 and 0 when none.</summary>
	public static byte[] MaintenanceMessage()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		int seconds = Maintenance.Seconds();
		long start = 0;
		long end = 0;
		if (seconds > 0)
		{
			start = now;
			end = now + seconds;
		}
		else if (seconds < 0)
		{
			start = now - seconds;
			end = start + Maintenance.DefaultSeconds;
		}
		return TcpWire.Build(MessageType.IGM_GAME_MAINTENANCE_TIMES, w =>
		{
			w.Write(start);
			w.Write(end);
		});
	}

	/// <summary>A friend record: int32 id, nick, online flag, int32 count of tables (GID, fast-poker flag).</summary>
	public static void WriteFriend(BinaryWriter w, Account friend)
	{
		w.Write(friend.Id);
		w.WriteUtf(friend.Nick);
		w.Write(LobbyState.IsOnline(friend.Id));
		LobbyFriends.WriteTables(w, friend.Id);
	}

	public static byte[] FriendsMessage(TcpSession session)
	{
		List<Account> friends;
		lock (LobbyState.SyncRoot)
		{
			friends = session.Player.Friends.Select(AccountStore.FindById).Where(a => a != null).ToList();
		}
		return TcpWire.Build(MessageType.IGM_ONLINE_FRIENDS, w =>
		{
			w.Write(friends.Count);
			foreach (Account friend in friends)
			{
				WriteFriend(w, friend);
			}
		});
	}

	/// <summary>Tells the player's friends (their lobbies) the player's current record.</summary>
	public static void NotifyFriendsOfPresence(int accountId)
	{
		Account account = AccountStore.FindById(accountId);
		if (account == null)
		{
			return;
		}
		List<int> friends;
		lock (LobbyState.SyncRoot)
		{
			friends = LobbyState.Player(account).Friends.ToList();
		}
		foreach (int friendId in friends)
		{
			LobbyState.SendToPlayer(friendId, s => TcpWire.Build(MessageType.IGM_ONLINE_FRIEND, w => WriteFriend(w, account)));
		}
	}

	/// <summary>ab_tests: [{"ab-test": name, "group": "a"|"b"}].</summary>
	public static void SendAbTests(TcpSession session)
	{
		string group = session.Account.Id % 2 == 0 ? "a" : "b";
		var tests = AbTests.Select(name => new Dictionary<string, string> { { "ab-test", name }, { "group", group } }).ToList();
		session.SendGameLogic("ab_tests", System.Text.Json.JsonSerializer.Serialize(tests));
	}

	private static void SendPokerConfig(TcpSession session, int tournamentId)
	{
		LobbyTournament tournament = LobbyState.Tournament(tournamentId);
		if (tournament == null)
		{
			return;
		}
		session.Send(TcpWire.Build(MessageType.IGM_TOURNAMENT_POKER_CONFIG, w =>
		{
			lock (LobbyState.SyncRoot)
			{
				tournament.WritePokerConfig(w);
			}
		}));
	}

	private static void JoinTournament(TcpSession session, int tournamentId)
	{
		LobbyTournament tournament = LobbyState.Tournament(tournamentId);
		if (tournament == null)
		{
			return;
		}
		Account account = session.Account;
		lock (LobbyState.SyncRoot)
		{
			if (tournament.Status != LobbyTournament.StatusSignup || tournament.Signed.Contains(account.Id)
				|| tournament.Signed.Count >= tournament.PlayersMax)
			{
				return;
			}
			lock (AccountStore.SyncRoot)
			{
				if (account.Chips < (long)tournament.BuyIn)
				{
					return;
				}
				account.Chips -= (long)tournament.BuyIn;
			}
			tournament.Signed.Add(account.Id);
		}
		TournamentChanged(tournament, account);
		LobbyState.SendToRooms(tournamentId, TcpWire.Build(MessageType.IGM_TOURNAMENT_PLAYER, w =>
		{
			w.Write(tournamentId);
			lock (LobbyState.SyncRoot)
			{
				tournament.WritePlayer(w, account);
			}
		}));
		TournamentPlay.CheckStart(tournament);
	}

	private static void LeaveTournament(TcpSession session, int tournamentId)
	{
		LobbyTournament tournament = LobbyState.Tournament(tournamentId);
		if (tournament == null)
		{
			return;
		}
		Account account = session.Account;
		lock (LobbyState.SyncRoot)
		{
			if (tournament.Status != LobbyTournament.StatusSignup || !tournament.Signed.Remove(account.Id))
			{
				return;
			}
			lock (AccountStore.SyncRoot)
			{
				account.Chips += (long)tournament.BuyIn;
			}
		}
		TournamentChanged(tournament, account);
		LobbyState.SendToRooms(tournamentId, TcpWire.Build(MessageType.IGM_TOURNAMENT_PLAYER_REMOVE, w =>
		{
			w.Write(tournamentId);
			w.Write(account.Id);
		}));
	}

	/// <summary>After a sign-up change: the player's signed list and balance, and the tournament's state to every lobby.</summary>
	public static void TournamentChanged(LobbyTournament tournament, Account account)
	{
		LobbyState.SendToPlayer(account.Id, SignedMessage);
		SendTokensToPlayer(account.Id);
		LobbyState.Broadcast(s => TcpWire.Build(MessageType.IGM_TOURNAMENT_SERVER, w =>
		{
			lock (LobbyState.SyncRoot)
			{
				tournament.WriteServer(w, s.Account.Id);
			}
		}));
	}

	/// <summary>IGM_TOURNAMENT_PLAYERS on a tournament room: the id, an int32 count, then the players.</summary>
	public static void SendTournamentPlayers(TcpSession session, int tournamentId)
	{
		LobbyTournament tournament = LobbyState.Tournament(tournamentId);
		if (tournament == null)
		{
			return;
		}
		session.Send(TcpWire.Build(MessageType.IGM_TOURNAMENT_PLAYERS, w =>
		{
			lock (LobbyState.SyncRoot)
			{
				List<Account> players = tournament.Signed.Select(AccountStore.FindById).Where(a => a != null).ToList();
				w.Write(tournamentId);
				w.Write(players.Count);
				foreach (Account player in players)
				{
					tournament.WritePlayer(w, player);
				}
			}
		}));
	}

	/// <summary>IGM_FRIEND_ADD_INVITATION (the inviter's PlayerInfoMini) to the invited player's lobby.</summary>
	private static void InviteFriend(TcpSession session, int playerId)
	{
		Account invited = AccountStore.FindById(playerId);
		if (invited == null || invited.Id == session.Account.Id)
		{
			return;
		}
		lock (LobbyState.SyncRoot)
		{
			LobbyState.Player(invited).PendingInvitationsFrom.Add(session.Account.Id);
		}
		Account inviter = session.Account;
		LobbyState.SendToPlayer(invited.Id, s => TcpWire.Build(MessageType.IGM_FRIEND_ADD_INVITATION, w =>
		{
			w.Write(inviter.Id);
			w.WriteUtf(inviter.Nick);
		}));
	}

	private static void AcceptFriend(TcpSession session, int inviterId)
	{
		Account inviter = AccountStore.FindById(inviterId);
		if (inviter == null)
		{
			return;
		}
		Account account = session.Account;
		lock (LobbyState.SyncRoot)
		{
			LobbyPlayer player = LobbyState.Player(account);
			if (!player.PendingInvitationsFrom.Remove(inviterId))
			{
				return;
			}
			player.Friends.Add(inviterId);
			LobbyState.Player(inviter).Friends.Add(account.Id);
		}
		LobbyState.SendToPlayer(account.Id, s => TcpWire.Build(MessageType.IGM_ONLINE_FRIEND, w => WriteFriend(w, inviter)));
		LobbyState.SendToPlayer(inviterId, s => TcpWire.Build(MessageType.IGM_ONLINE_FRIEND, w => WriteFriend(w, account)));
	}

	private static void RemoveFriend(TcpSession session, int friendId)
	{
		Account account = session.Account;
		Account friend = AccountStore.FindById(friendId);
		lock (LobbyState.SyncRoot)
		{
			if (!LobbyState.Player(account).Friends.Remove(friendId))
			{
				return;
			}
			if (friend != null)
			{
				LobbyState.Player(friend).Friends.Remove(account.Id);
			}
		}
		LobbyState.SendToPlayer(account.Id, s => TcpWire.Build(MessageType.IGM_ONLINE_FRIEND_REMOVE, w => w.Write(friendId)));
		LobbyState.SendToPlayer(friendId, s => TcpWire.Build(MessageType.IGM_ONLINE_FRIEND_REMOVE, w => w.Write(account.Id)));
	}

	/// <summary>Quick start at a stake: a seat ticket at a new table of that stake. Game type 11 (undefined, as the
	/// play view's quick play sends it) is the client's own game: Omaha for game number 3001, else Hold'em.</summary>
	public static void QuickStart(TcpSession session, int stakesId, int gameType, long buyIn)
	{
		if (gameType == 11) gameType = session.GameNumber == 3001 ? LobbyStake.GameOmaha : LobbyStake.GameTexas;
		TableServer.QuickStart(session, stakesId, gameType, buyIn);
	}

	/// <summary>
	/// IGM_FAST_CONNECT with a TicketReconnection: GID, PlayerInfoTable (table id, seat -1), keep-limit flag, host,
	/// int32 count of uint16 ports. The table's own server part answers the table connection.
	/// </summary>
	public static void SendTicket(TcpSession session, int tableId)
	{
		session.Send(TcpWire.Build(MessageType.IGM_FAST_CONNECT, w =>
		{
			w.WriteUtf("T" + tableId);
			w.Write(tableId);
			w.Write(-1);
			w.Write(false);
			w.WriteUtf(TcpSide.Host);
			w.Write(TcpSide.Ports.Length);
			foreach (int port in TcpSide.Ports)
			{
				w.Write((ushort)port);
			}
		}));
	}

	/// <summary>IGM_SOCIAL_EVENT "invited to table" to the invited player's lobby.</summary>
	public static void InviteToTable(TcpSession session, int playerId, int tableId)
	{
		Account inviter = session.Account;
		TableGame table = TableServer.Find(tableId);
		LobbyState.SendToPlayer(playerId, s => TcpWire.Build(MessageType.IGM_SOCIAL_EVENT, w =>
		{
			w.Write(1);
			w.Write(inviter.Id);
			w.WriteUtf(inviter.Nick);
			w.WriteUtf(table != null ? table.SmallBlind + "/" + table.BigBlind : string.Empty);
			w.Write(tableId);
			w.Write(60u);
		}));
	}
}
