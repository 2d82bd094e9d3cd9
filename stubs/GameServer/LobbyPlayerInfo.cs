// Stand-in for the game server: our player's info, the game-logic command "player_info_request" (the client's
// PlayerManager.PLAYER_INFO_COMMAND, answered under the same name as client settings are): nick, avatar and the
// cash game records the lobby keeps per player (hands played, chips won, biggest pot won, highest big blind,
// biggest bankroll), counted at the end of each cash hand and sent again to the player's lobby.
using System;
using System.Text.Json;

public static class LobbyPlayerInfo
{
	public const string Command = "player_info_request";

	/// <summary>{"nick","avatar_url","stats":{"cash_games_played","cash_games_money_won","cash_games_biggest_pot_won","cash_games_biggest_stake_bb","biggest_bankroll"}}.</summary>
	public static void Send(TcpSession session)
	{
		LobbyPlayer player = session.Player;
		Account account = session.Account;
		string json;
		lock (LobbyState.SyncRoot)
		{
			lock (AccountStore.SyncRoot)
			{
				player.BiggestBankroll = Math.Max(player.BiggestBankroll, account.Chips);
			}
			json = JsonSerializer.Serialize(new
			{
				nick = account.Nick,
				avatar_url = account.AvatarUrl,
				stats = new
				{
					cash_games_played = player.HandsPlayed,
					cash_games_money_won = player.ChipsWon,
					cash_games_biggest_pot_won = player.BiggestPotWon,
					cash_games_biggest_stake_bb = player.BiggestBlind,
					biggest_bankroll = player.BiggestBankroll,
				},
			});
		}
		session.SendGameLogic(Command, json);
	}

	/// <summary>A seat of a cash table won a pot.</summary>
	public static void Won(TableGame table, TableSeat seat, long amount)
	{
		if (table.IsTournament || seat.IsBot)
		{
			return;
		}
		LobbyPlayer player = LobbyState.Player(seat.Account);
		lock (LobbyState.SyncRoot)
		{
			player.ChipsWon += amount;
			player.BiggestPotWon = Math.Max(player.BiggestPotWon, amount);
		}
	}

	/// <summary>A seat of a cash table played the hand to its end: counted, then the player's lobby gets the new records.</summary>
	public static void Played(TableGame table, TableSeat seat)
	{
		if (table.IsTournament || seat.IsBot)
		{
			return;
		}
		LobbyPlayer player = LobbyState.Player(seat.Account);
		lock (LobbyState.SyncRoot)
		{
			player.HandsPlayed++;
			player.BiggestBlind = Math.Max(player.BiggestBlind, table.BigBlind);
			lock (AccountStore.SyncRoot)
			{
				player.BiggestBankroll = Math.Max(player.BiggestBankroll, seat.Account.Chips + seat.Stack);
			}
		}
		LobbyState.LobbySessions(seat.Account.Id).ForEach(Send);
	}
}
