// Stand-in for the game server: the daily (progressive) bonus and the jackpot arenas' configuration, answered as
// game-logic messages "progressive_bonus_info" and "jackpot_arena_info" from LobbyState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class LobbyBonuses
{
	/// <summary>Chips of the seven days of the daily bonus week.</summary>
	public static readonly long[] WeekPrizes = { 500, 750, 1000, 1500, 2000, 3000, 5000 };

	/// <summary>Seconds between two daily bonus claims.</summary>
	public const long BonusInterval = 86400;

	/// <summary>The client's ProgressiveBonusPrizeModelType for chips.</summary>
	public const int PrizeGameChips = 1;

	/// <summary>The arena tiers, in the order the client indexes them.</summary>
	public static readonly string[] ArenaTypes = { "bronze", "silver", "golden" };

	/// <summary>
	/// progressive_bonus_info: {ready, ready_timestamp, days_claimed, level, week_prizes:[{type, value}]}.
	/// </summary>
	public static void SendProgressiveBonus(TcpSession session)
	{
		LobbyPlayer player = session.Player;
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		string json;
		lock (LobbyState.SyncRoot)
		{
			json = JsonSerializer.Serialize(new
			{
				ready = player.BonusNextAt <= now,
				ready_timestamp = Math.Max(player.BonusNextAt, now),
				days_claimed = player.BonusDaysClaimed,
				level = player.VipLevel,
				week_prizes = WeekPrizes.Select(value => new { type = PrizeGameChips, value }).ToList(),
			});
		}
		session.SendGameLogic("progressive_bonus_info", json);
	}

	/// <summary>Credits today's prize when the bonus is ready, then answers the new state and balance.</summary>
	public static void ClaimProgressiveBonus(TcpSession session)
	{
		LobbyPlayer player = session.Player;
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		lock (LobbyState.SyncRoot)
		{
			if (player.BonusNextAt <= now)
			{
				lock (AccountStore.SyncRoot)
				{
					player.Account.Chips += WeekPrizes[player.BonusDaysClaimed];
				}
				player.BonusDaysClaimed = (player.BonusDaysClaimed + 1) % WeekPrizes.Length;
				player.BonusNextAt = now + BonusInterval;
			}
		}
		SendProgressiveBonus(session);
		LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
	}

	/// <summary>
	/// jackpot_arena_info: {arena_types:[..], arenas:[{Round, ArenaType, BuyinType, BuyinValue, Prizes, TemplateId,
	/// IsActive, StartingTimestamp, ClosingTimestamp}], bonus_timestamps:{type: free ticket time}}. Each tier has a
	/// preliminary (round 0, chips) and a jackpot arena (round 1, gold).
	/// </summary>
	public static void SendJackpotArenas(TcpSession session)
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		LobbyPlayer player = session.Player;
		var arenas = new List<object>();
		var bonus = new Dictionary<string, long>();
		lock (LobbyState.SyncRoot)
		{
			for (int tier = 0; tier < ArenaTypes.Length; tier++)
			{
				string type = ArenaTypes[tier];
				foreach (TournamentPlay.ArenaTemplate a in TournamentPlay.Arenas.Where(a => a.Type == type))
				{
					arenas.Add(Arena(a.TemplateId, a.Round, type, a.BuyinType, a.Buyin, a.Prizes, now));
				}
				if (!player.FreeTicketAt.ContainsKey(type))
				{
					player.FreeTicketAt[type] = now + 4 * 3600 * tier; // bronze: due at once
				}
				bonus[type] = player.FreeTicketAt[type];
			}
		}
		session.SendGameLogic("jackpot_arena_info", JsonSerializer.Serialize(new { arena_types = ArenaTypes, arenas, bonus_timestamps = bonus }));
	}

	private static object Arena(int templateId, int round, string type, string buyinType, long buyin, List<long> prizes, long now)
	{
		return new
		{
			Round = round,
			ArenaType = type,
			BuyinType = buyinType,
			BuyinValue = buyin,
			Prizes = prizes,
			TemplateId = templateId,
			IsActive = true,
			StartingTimestamp = now - 3600,
			ClosingTimestamp = now + 7 * 86400,
		};
	}
}
