// Stand-in for the game server: answers to the lobby's game-logic commands (command string + JSON), computed
// from LobbyState, in the JSON shapes the client's consumers read. Answer commands: client_settings_request,
// crm_promotion_info, missions, cash_grind, cash_grind_basic_info, cash_grind_stakes_modifiers,
// arena_grind_stakes_modifiers, vip_program_config, vip_program_info, vip_bundles, auto_stakes, server_time;
// get_planned_tournaments is answered with the IGM_TOURNAMENTS list.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class LobbyGameLogic
{
	public const string ClientSettingsCommand = "client_settings_request";

	private static readonly (string id, int target, string prizeType, long prize, int vipPoints)[] MissionTemplates =
	{
		("play_hands", 20, "gc", 500, 5),
		("win_hands", 5, "gc", 1000, 10),
		("play_tournament", 1, "gift_points", 5, 15),
	};

	public static void Handle(TcpSession session, string command, string json)
	{
		JsonElement data;
		try
		{
			data = string.IsNullOrEmpty(json) ? default : JsonDocument.Parse(json).RootElement.Clone();
		}
		catch (JsonException)
		{
			Console.WriteLine("Lobby: bad JSON for " + command);
			return;
		}

		switch (command)
		{
			case ClientSettingsCommand:
				ClientSettings(session, data);
				break;
			case "crm_promotion_info_request":
				SendPromotions(session);
				break;
			case "missions_request":
				Missions(session, data);
				break;
			case "cash_grind_request":
				CashGrind(session, data);
				break;
			case "vip_program_request":
				Vip(session, data);
				break;
			case LobbyOffers.Command:
				LobbyOffers.Handle(session, Text(data, "action"));
				break;
			case LobbyPlayerInfo.Command:
				LobbyPlayerInfo.Send(session);
				break;
			case "get_planned_tournaments":
				session.Send(LobbyUserCommands.TournamentsMessage(session));
				break;
			default:
				Console.WriteLine("Lobby: no answer for game-logic command " + command);
				break;
		}
	}

	/// <summary>The CRM promotions offered to every player until claimed: id, action (its item, URL or location), chips credited on claim.</summary>
	public static readonly (int id, string title, string action, string followUp, string location, long chips)[] Promotions =
	{
		(1, "Welcome chips", "OPEN_SHOP", null, "OPEN_SHOP_GAMECHIPS", 2000),
		(2, "Chips pack", "BUY_ITEM", "com.example.poker.texas.chips1", null, 0),
		(3, "Our forum", "OPEN_URL", "http://forum.poker.example/", null, 0),
		(4, "VIP benefits", "OPEN_LOCATION", null, "OPEN_VIP_BENEFITS", 0),
	};

	/// <summary>
	/// crm_promotion_info: [{promotion_id, banner_url (the portal's CrmBanners), action_type, payload:{view_type,
	/// location, autoclaim, claim}, end_timestamp}] of the promotions the player has not claimed.
	/// </summary>
	public static void SendPromotions(TcpSession session)
	{
		LobbyPlayer player = session.Player;
		long end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 7 * 86400;
		List<object> list = LobbyOffers.Promotions(session);
		lock (LobbyState.SyncRoot)
		{
			foreach (var promotion in Promotions.Where(p => !player.ClaimedPromotions.Contains(p.id)))
			{
				list.Add(new Dictionary<string, object>
				{
					{ "promotion_id", promotion.id },
					{ "banner_url", CrmBanners.UrlFor(promotion.id) },
					{ "action_type", promotion.action },
					{ "payload", new Dictionary<string, object> { { "view_type", 0 }, { "location", promotion.location }, { "follow_up_action", promotion.followUp }, { "autoclaim", false }, { "claim", true } } },
					{ "end_timestamp", end },
				});
			}
		}
		session.SendGameLogic("crm_promotion_info", JsonSerializer.Serialize(list));
	}

	/// <summary>Gives the portal's banner of each promotion its texts.</summary>
	public static void RegisterPromotions()
	{
		foreach (var promotion in Promotions)
		{
			CrmBanners.Register(promotion.id, promotion.title, promotion.chips + " chips are waiting for you.", promotion.action == "BUY_ITEM" ? "Buy for {0}" : "Claim");
		}
	}

	/// <summary>EUCMD_PROMOTION_CLAIM: credits the promotion's chips once.</summary>
	public static void ClaimPromotion(TcpSession session, int promotionId)
	{
		var promotion = Promotions.FirstOrDefault(p => p.id == promotionId);
		if (promotion.id == 0)
		{
			return;
		}
		LobbyPlayer player = session.Player;
		lock (LobbyState.SyncRoot)
		{
			if (!player.ClaimedPromotions.Add(promotionId))
			{
				return;
			}
			Credit(player.Account, promotion.chips);
		}
		LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
	}

	/// <summary>auto_stakes: {"cash":[{tables_count, stakes_id, lb, sb}], "cash_omaha":[...]}: the stake picked for n open tables.</summary>
	public static void SendAutoStakes(TcpSession session)
	{
		long chips;
		lock (AccountStore.SyncRoot)
		{
			chips = session.Account.Chips;
		}
		var answer = new Dictionary<string, object>
		{
			{ "cash", AutoStakes(LobbyStake.GameTexas, chips) },
			{ "cash_omaha", AutoStakes(LobbyStake.GameOmaha, chips) },
		};
		session.SendGameLogic("auto_stakes", JsonSerializer.Serialize(answer));
	}

	/// <summary>For 1..4 tables: the highest stake whose default buy-in fits the chips split over the tables.</summary>
	private static List<object> AutoStakes(int gameType, long chips)
	{
		List<LobbyStake> stakes = LobbyStake.Configured.Where(s => s.GameType == gameType).OrderBy(s => s.BigBlind).ToList();
		var list = new List<object>();
		if (stakes.Count == 0)
		{
			return list;
		}
		for (int tables = 1; tables <= 4; tables++)
		{
			LobbyStake pick = stakes.LastOrDefault(s => s.MinBuyin * tables <= chips) ?? stakes[0];
			list.Add(new { tables_count = tables, stakes_id = pick.StakesId, lb = pick.BigBlind, sb = pick.SmallBlind });
		}
		return list;
	}

	/// <summary>server_time: {"timestamp": Unix seconds}.</summary>
	public static void SendServerTime(TcpSession session)
	{
		session.SendGameLogic("server_time", JsonSerializer.Serialize(new { timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() }));
	}

	/// <summary>{"action":"get"} answers the stored ClientSettings JSON ("null" when none); {"action":"set","settings":{..}} stores it.</summary>
	private static void ClientSettings(TcpSession session, JsonElement data)
	{
		string action = Text(data, "action");
		LobbyPlayer player = session.Player;
		if (action == "set" && data.TryGetProperty("settings", out JsonElement settings))
		{
			lock (LobbyState.SyncRoot)
			{
				player.SettingsJson = settings.GetRawText();
			}
			return;
		}
		string stored;
		lock (LobbyState.SyncRoot)
		{
			stored = player.SettingsJson;
		}
		session.SendGameLogic(ClientSettingsCommand, stored ?? "null");
	}

	/// <summary>missions_request: info, abort, claim, cancel, client_action; answered with the player's missions.</summary>
	private static void Missions(TcpSession session, JsonElement data)
	{
		string action = Text(data, "client_action");
		int slot = Int(data, "slot", -1);
		LobbyPlayer player = session.Player;
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		bool tokensChanged = false;
		lock (LobbyState.SyncRoot)
		{
			RefreshMissions(player, now);
			LobbyMission mission = player.Missions.Find(m => m.Slot == slot);
			switch (action)
			{
				case "abort":
					if (mission != null && mission.Abortable && mission.Group != "waiting" && player.MissionAbortBlockUntil <= now)
					{
						Wait(mission, now + 3600);
						player.MissionAbortBlockUntil = now + 600;
					}
					break;
				case "cancel":
					if (mission != null && mission.Group != "waiting" && mission.DeadlineTimestamp <= now)
					{
						Wait(mission, now + 3600);
					}
					break;
				case "claim":
					if (mission != null && mission.Group != "waiting" && mission.Counter >= mission.Target)
					{
						lock (AccountStore.SyncRoot)
						{
							if (mission.PrizeType == "gc")
							{
								player.Account.Chips += mission.PrizeValue;
							}
							else
							{
								player.Account.Gold += (int)mission.PrizeValue;
							}
						}
						player.VipPoints += mission.VipPoints;
						Wait(mission, now + 3600);
						tokensChanged = true;
					}
					break;
			}
		}
		SendMissions(session);
		if (tokensChanged)
		{
			LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
		}
	}

	/// <summary>missions: {"missions":[{id, slot, counter, target, group, prize_type, prize_value, deadline_timestamp, vip_points, abortable}], "abort_block_timestamp"}.</summary>
	public static void SendMissions(TcpSession session)
	{
		LobbyPlayer player = session.Player;
		string json;
		lock (LobbyState.SyncRoot)
		{
			RefreshMissions(player, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			json = JsonSerializer.Serialize(new
			{
				missions = player.Missions.Select(m => new
				{
					id = m.Id,
					slot = m.Slot,
					counter = m.Counter,
					target = m.Target,
					group = m.Group,
					prize_type = m.PrizeType,
					prize_value = m.PrizeValue,
					deadline_timestamp = m.DeadlineTimestamp,
					vip_points = m.VipPoints,
					abortable = m.Abortable ? 0 : 1, // the client's MissionAbortable: 0 allows aborting
				}).ToList(),
				abort_block_timestamp = player.MissionAbortBlockUntil,
			});
		}
		session.SendGameLogic("missions", json);
	}

	/// <summary>Fills the three slots: a new mission in each empty slot and in each slot whose waiting time is over.</summary>
	private static void RefreshMissions(LobbyPlayer player, long now)
	{
		for (int slot = 0; slot < MissionTemplates.Length; slot++)
		{
			LobbyMission mission = player.Missions.Find(m => m.Slot == slot);
			if (mission != null && !(mission.Group == "waiting" && mission.DeadlineTimestamp <= now))
			{
				continue;
			}
			player.Missions.Remove(mission);
			var template = MissionTemplates[(slot + player.MissionsMade) % MissionTemplates.Length];
			player.MissionsMade++;
			player.Missions.Add(new LobbyMission
			{
				Id = template.id + "_" + player.MissionsMade,
				Slot = slot,
				Target = template.target,
				Group = "daily",
				PrizeType = template.prizeType,
				PrizeValue = template.prize,
				DeadlineTimestamp = now + 86400,
				VipPoints = template.vipPoints,
				Abortable = true,
			});
		}
	}

	private static void Wait(LobbyMission mission, long until)
	{
		// The slot's next mission is a new one: the waiting slot is told apart by its id.
		mission.Id = "waiting_" + mission.Id;
		mission.Group = "waiting";
		mission.Counter = 0;
		mission.DeadlineTimestamp = until;
	}

	/// <summary>cash_grind_request: info (own or other_user's), stakes_modifiers, arena_modifiers and the claims.</summary>
	private static void CashGrind(TcpSession session, JsonElement data)
	{
		string action = Text(data, "action");
		LobbyPlayer player = session.Player;
		switch (action)
		{
			case "info":
				int other = Int(data, "other_user", 0);
				if (other > 0)
				{
					SendGrindBasicInfo(session, other);
				}
				else
				{
					SendCashGrind(session);
				}
				break;
			case "stakes_modifiers":
				session.SendGameLogic("cash_grind_stakes_modifiers", JsonSerializer.Serialize(new object[]
				{
					new { bb_min = 0, bb_max = 50, modifier = 1.0 },
					new { bb_min = 51, bb_max = 500, modifier = 1.5 },
					new { bb_min = 501, bb_max = 100000, modifier = 2.0 },
				}));
				break;
			case "arena_modifiers":
				session.SendGameLogic("arena_grind_stakes_modifiers", JsonSerializer.Serialize(new
				{
					points_per_arena_preliminary = new long[] { 5, 10, 20 },
					points_per_jackpot_arena = new long[] { 10, 25, 50 },
				}));
				break;
			case "claim_level":
				ClaimGrindLevel(player, Int(data, "level", -1));
				SendCashGrind(session);
				LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
				break;
			case "claim_milestone":
				ClaimGrindMilestone(player);
				SendCashGrind(session);
				LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
				break;
			case "claim_arena_milestone":
				ClaimArenaMilestone(player);
				SendCashGrind(session);
				LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
				break;
			default:
				Console.WriteLine("Lobby: no answer for cash_grind_request " + action);
				break;
		}
	}

	private static long LevelPrize(int level)
	{
		return 100 * (level + 1);
	}

	private static long CollectionPrize(int index)
	{
		return 1000 * (index + 1);
	}

	private static long ArenaPrize(int index)
	{
		return 2000 * (index + 1);
	}

	public static long ArenaPointsRequired(int index)
	{
		return 50 * (index + 1);
	}

	/// <summary>
	/// cash_grind: {collection:[{item, claimed, levels_count, prizes}], points_per_stake, modifiers, milestone:[{item,
	/// claimed, points_required, points, prizes}], arena_collection:[{item, claimed, prizes}], arena_milestone:{points,
	/// points_required}, points_per_arena_type}.
	/// </summary>
	public static void SendCashGrind(TcpSession session)
	{
		LobbyPlayer p = session.Player;
		string json;
		lock (LobbyState.SyncRoot)
		{
			int arena = p.ArenaMilestone;
			json = JsonSerializer.Serialize(new
			{
				collection = Enumerable.Range(0, LobbyPlayer.GrindCollection).Select(i => new
				{
					item = "ring_" + (i + 1),
					claimed = p.GrindCollectionClaimed[i],
					levels_count = LobbyPlayer.GrindLevels,
					prizes = new[] { new { type = "gc", value = CollectionPrize(i) } },
				}).ToList(),
				points_per_stake = LobbyStake.Configured.Where(s => s.GameType == LobbyStake.GameTexas).Select(s => s.StakesId * 1L).ToList(),
				modifiers = new object[0],
				milestone = Enumerable.Range(0, LobbyPlayer.GrindLevels).Select(i => new
				{
					item = "card_" + (i + 1),
					claimed = p.GrindLevelClaimed[i],
					points_required = LobbyPlayer.GrindPointsRequired(i),
					points = p.GrindPoints[i],
					prizes = new[] { new { type = "gc", value = LevelPrize(i) } },
				}).ToList(),
				arena_collection = Enumerable.Range(0, LobbyPlayer.ArenaCollection).Select(i => new
				{
					item = "cup_" + (i + 1),
					claimed = p.ArenaClaimed[i],
					prizes = new[] { new { type = "gc", value = ArenaPrize(i) } },
				}).ToList(),
				arena_milestone = new { points = p.ArenaPoints[arena], points_required = ArenaPointsRequired(arena) },
				points_per_arena_type = new long[] { 10, 25, 50 },
			});
		}
		session.SendGameLogic("cash_grind", json);
	}

	/// <summary>cash_grind_basic_info: {playerId, milestone (rings claimed), arena_milestone (cups claimed)}.</summary>
	private static void SendGrindBasicInfo(TcpSession session, int playerId)
	{
		Account account = AccountStore.FindById(playerId);
		int milestone = 0;
		int arena = 0;
		if (account != null)
		{
			lock (LobbyState.SyncRoot)
			{
				LobbyPlayer other = LobbyState.Player(account);
				milestone = other.GrindCollectionClaimed.Count(c => c);
				arena = other.ArenaClaimed.Count(c => c);
			}
		}
		session.SendGameLogic("cash_grind_basic_info", JsonSerializer.Serialize(new { playerId, milestone, arena_milestone = arena }));
	}

	private static void ClaimGrindLevel(LobbyPlayer p, int level)
	{
		lock (LobbyState.SyncRoot)
		{
			if (level < 0 || level >= LobbyPlayer.GrindLevels || p.GrindLevelClaimed[level] || p.GrindPoints[level] < LobbyPlayer.GrindPointsRequired(level))
			{
				return;
			}
			p.GrindLevelClaimed[level] = true;
			Credit(p.Account, LevelPrize(level));
		}
	}

	private static void ClaimGrindMilestone(LobbyPlayer p)
	{
		lock (LobbyState.SyncRoot)
		{
			int index = p.GrindMilestone;
			if (p.GrindCollectionClaimed[index] || p.GrindLevelClaimed.Any(c => !c))
			{
				return;
			}
			p.GrindCollectionClaimed[index] = true;
			Credit(p.Account, CollectionPrize(index));
			Array.Clear(p.GrindPoints, 0, p.GrindPoints.Length);
			Array.Clear(p.GrindLevelClaimed, 0, p.GrindLevelClaimed.Length);
		}
	}

	private static void ClaimArenaMilestone(LobbyPlayer p)
	{
		lock (LobbyState.SyncRoot)
		{
			int index = p.ArenaMilestone;
			if (p.ArenaClaimed[index] || p.ArenaPoints[index] < ArenaPointsRequired(index))
			{
				return;
			}
			p.ArenaClaimed[index] = true;
			Credit(p.Account, ArenaPrize(index));
		}
	}

	private static void Credit(Account account, long chips)
	{
		lock (AccountStore.SyncRoot)
		{
			account.Chips += chips;
		}
	}

	/// <summary>vip_program_request: config, info, claim, and {"request_type":"bundles", currency, values}.</summary>
	private static void Vip(TcpSession session, JsonElement data)
	{
		LobbyPlayer p = session.Player;
		if (Text(data, "request_type") == "bundles")
		{
			string currency = Text(data, "currency") ?? "gc";
			List<long> values = new List<long>();
			if (data.TryGetProperty("values", out JsonElement array) && array.ValueKind == JsonValueKind.Array)
			{
				values.AddRange(array.EnumerateArray().Where(v => v.ValueKind == JsonValueKind.Number).Select(v => v.GetInt64()));
			}
			session.SendGameLogic("vip_bundles", JsonSerializer.Serialize(values.Select(value => new
			{
				value,
				currency,
				vip_points = LobbyOffers.VipPoints(currency, value),
				prizes = LobbyOffers.Prizes(currency, value),
			}).ToList()));
			return;
		}

		switch (Text(data, "action"))
		{
			case "config":
				session.SendGameLogic("vip_program_config", JsonSerializer.Serialize(Enumerable.Range(0, 5).Select(level => new
				{
					level,
					points_required = LobbyPlayer.VipPointsRequired(level),
					prizes = new[] { new { type = "gc", value = LobbyPlayer.VipPrize(level) } },
					level_bonus = LobbyPlayer.VipPrize(level),
					happy_hours_percent = 100 + 10 * level,
					daily_bonus_factor = 1 + 0.25 * level,
					missions_factor = 1 + 0.1 * level,
					grind_case_factor = 1 + 0.2 * level,
					free_arena = LobbyBonuses.ArenaTypes[Math.Min(level / 2, LobbyBonuses.ArenaTypes.Length - 1)],
				}).ToList()));
				break;
			case "info":
				SendVipInfo(session);
				break;
			case "claim":
				lock (LobbyState.SyncRoot)
				{
					long required = LobbyPlayer.VipPointsRequired(p.VipLevel);
					if (p.VipPoints >= required)
					{
						Credit(p.Account, LobbyPlayer.VipPrize(p.VipLevel));
						p.VipPoints -= required;
						p.VipLevel++;
					}
				}
				SendVipInfo(session);
				LobbyUserCommands.SendTokensToPlayer(session.Account.Id);
				break;
			default:
				Console.WriteLine("Lobby: no answer for vip_program_request " + Text(data, "action"));
				break;
		}
	}

	/// <summary>vip_program_info: {CurrentLevel, Points, PointRequired, Prizes:[{Type, Value}]} (prizes ready to claim).</summary>
	public static void SendVipInfo(TcpSession session)
	{
		LobbyPlayer p = session.Player;
		string json;
		lock (LobbyState.SyncRoot)
		{
			long required = LobbyPlayer.VipPointsRequired(p.VipLevel);
			var prizes = p.VipPoints >= required
				? new[] { new { Type = "gc", Value = LobbyPlayer.VipPrize(p.VipLevel) } }.ToList()
				: new[] { new { Type = "gc", Value = 0 } }.Take(0).ToList();
			json = JsonSerializer.Serialize(new { CurrentLevel = p.VipLevel, Points = p.VipPoints, PointRequired = required, Prizes = prizes });
		}
		session.SendGameLogic("vip_program_info", json);
	}

	private static string Text(JsonElement data, string name)
	{
		return data.ValueKind == JsonValueKind.Object && data.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.String
			? value.GetString()
			: null;
	}

	private static int Int(JsonElement data, string name, int fallback)
	{
		return data.ValueKind == JsonValueKind.Object && data.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.Number
			? value.GetInt32()
			: fallback;
	}
}
