// Stand-in for the game server: the tables in a friend's record (those where the friend has a table connection,
// watching or seated), and what the friends are told when a player joins a table: the player's new record and
// the social event "a friend joined a cash table" (which the client offers to join).
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class LobbyFriends
{
	public const int BuddyJoinedCashTable = 0;

	/// <summary>The GIDs of the tables the player is at.</summary>
	public static List<string> Tables(int accountId)
	{
		return LobbyState.TableSessions(accountId).Select(s => s.TableGid).Where(g => g != null).Distinct().ToList();
	}

	/// <summary>int32 count, then each table's GID and fast-poker flag.</summary>
	public static void WriteTables(BinaryWriter w, int accountId)
	{
		List<string> tables = Tables(accountId);
		w.Write(tables.Count);
		foreach (string gid in tables)
		{
			w.WriteUtf(gid);
			w.Write(false);
		}
	}

	/// <summary>A player's table connection was accepted: the friends get the player's record and, at a cash table, the social event.</summary>
	public static void JoinedTable(TcpSession session)
	{
		Account player = session.Account;
		LobbyUserCommands.NotifyFriendsOfPresence(player.Id);
		int tableId;
		TableGame table = int.TryParse((session.TableGid ?? string.Empty).TrimStart('T'), out tableId) ? TableServer.Find(tableId) : null;
		if (table == null || table.IsTournament)
		{
			return;
		}
		List<int> friends;
		lock (LobbyState.SyncRoot)
		{
			friends = LobbyState.Player(player).Friends.ToList();
		}
		foreach (int friendId in friends)
		{
			LobbyState.SendToPlayer(friendId, s => TcpWire.Build(MessageType.IGM_SOCIAL_EVENT, w =>
			{
				w.Write(BuddyJoinedCashTable);
				w.Write(player.Id);
				w.WriteUtf(player.Nick);
				w.WriteUtf(table.SmallBlind + "/" + table.BigBlind);
				w.Write(table.Id);
				w.Write(30u);
			}));
		}
	}
}
