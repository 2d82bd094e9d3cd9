// Stand-in for the game server: what playing does to a player's lobby progress (mission counters, cash grind
// points, VIP points, arena grind points), and the stand-in's admin route
// POST https://www.garvotia.example/_standin/progress?login=<login>&hands=<n>&arena=<points>&expire=1&lost=<chips>
// that plays n hands for a test (expire=1: a day passes, running missions reach their deadline; lost: chips lost at
// the tables); the player's lobby connections get the new missions, grind, VIP state and balance.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public static class LobbyProgress
{
	public const string Path = "/_standin/progress";

	/// <summary>Cash grind points one hand earns.</summary>
	public const long GrindPointsPerHand = 25;

	/// <summary>
	/// Counts played hands: mission counters, grind points into the first levels not full, one VIP point each; arena
	/// points into the first cups not full.
	/// </summary>
	public static void HandsPlayed(LobbyPlayer player, int hands, long arenaPoints, bool expire)
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		lock (LobbyState.SyncRoot)
		{
			foreach (LobbyMission mission in player.Missions)
			{
				if (mission.Group == "waiting")
				{
					continue;
				}
				mission.Counter = Math.Min(mission.Target, mission.Counter + hands);
				if (expire)
				{
					mission.DeadlineTimestamp = now - 1;
				}
			}
			long points = hands * GrindPointsPerHand;
			for (int level = 0; level < LobbyPlayer.GrindLevels && points > 0; level++)
			{
				long add = Math.Min(points, Math.Max(0, LobbyPlayer.GrindPointsRequired(level) - player.GrindPoints[level]));
				player.GrindPoints[level] += add;
				points -= add;
			}
			player.VipPoints += hands;
			player.HandsPlayed += hands;
			for (int cup = 0; cup < LobbyPlayer.ArenaCollection && arenaPoints > 0; cup++)
			{
				long add = Math.Min(arenaPoints, Math.Max(0, LobbyGameLogic.ArenaPointsRequired(cup) - player.ArenaPoints[cup]));
				player.ArenaPoints[cup] += add;
				arenaPoints -= add;
			}
		}
	}

	public static Task HandleAsync(HttpContext context, FormData query)
	{
		Account account = AccountStore.FindByLogin(query["login"] ?? string.Empty);
		if (context.Request.Method != "POST" || account == null)
		{
			return Router.WriteAsync(context, 400, "text/plain", "POST ?login=<known login>&hands=<n>&arena=<points>&expire=1");
		}
		int.TryParse(query["hands"], out int hands);
		long.TryParse(query["arena"], out long arena);
		HandsPlayed(LobbyState.Player(account), hands, arena, query["expire"] == "1");
		long.TryParse(query["lost"], out long lost);
		lock (AccountStore.SyncRoot)
		{
			account.Chips = Math.Max(0, account.Chips - lost);
		}
		if (query["expire"] == "1")
		{
			LobbyOffers.DayPassed(account);
		}
		foreach (TcpSession session in LobbyState.LobbySessions(account.Id))
		{
			LobbyGameLogic.SendMissions(session);
			LobbyGameLogic.SendCashGrind(session);
			LobbyGameLogic.SendVipInfo(session);
			LobbyUserCommands.SendTokens(session);
			LobbyPlayerInfo.Send(session);
		}
		return Router.WriteAsync(context, 200, "text/plain", "ok");
	}
}
