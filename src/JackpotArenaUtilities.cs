/*
 * Maps an arena type to localization keys and ticket counts by its position in the dashboard
 * model's JackpotArenaTypes list, and reads timestamps for free tickets and open arenas. Positions
 * 0, 1 and 2 are read as bronze, silver and golden, so the results depend on the order of that
 * list. A type missing from the list falls back to the generic jackpot key or to zero tickets.
 */
using UnityEngine;

public static class JackpotArenaUtilities
{
	/// <summary>
	/// Arena type of the cheapest arena, and the buy-in and prize kinds of the arenas.
	/// </summary>
	public const string BRONZE = "bronze";
	public const string GC = "gc";
	public const string GIFT_POINTS = "gift_points";
	public const string ARENA_GRIND_POINTS = "arena_grind_points";

	/// <summary>
	/// Values of JackpotArenaConfig.Round, and the index of each round in an arena's list of rounds.
	/// </summary>
	public const int ROUND_PRELIMINARY = 0;
	public const int ROUND_JACKPOT = 1;

	public static string GetArenaTypeIDSFromType(string arenaType)
	{
		switch (DashboardModelsContainer.Instance.JackpotArenaModel.JackpotArenaTypes.IndexOf(arenaType))
		{
			case 0:		return "IDS_BRONZE_ARENA";
			case 1:		return "IDS_SILVER_ARENA";
			case 2:		return "IDS_GOLDEN_ARENA";
			default:	return "IDS_JACKPOT_ARENA";
		}
	}

	public static string GetArenaDashboardIDSFromType(string arenaType)
	{
		switch (DashboardModelsContainer.Instance.JackpotArenaModel.JackpotArenaTypes.IndexOf(arenaType))
		{
			case 0:		return "IDS_MOBILE_BRONZE_ARENA";
			case 1:		return "IDS_MOBILE_SILVER_ARENA";
			case 2:		return "IDS_MOBILE_GOLDEN_ARENA";
			default:	return "IDS_MOBILE_JACKPOT_ARENA";
		}
	}

	public static string GetArenaTypeIDSFromConfig(JackpotArenaConfig config)
	{
		return GetArenaTypeIDSFromType(config.ArenaType);
	}

	internal static long GetTimeLeftToFreeTicket(string arenaType)
	{
		// The dictionary indexer throws for a type with no bonus entry; a negative result means
		// the bonus time has already passed.
		long bonusTimestamp = DashboardModelsContainer.Instance.JackpotArenaModel.JackpotArenaBonusTypeConfig[arenaType];
		long timestampNow = TimeUtils.GetTimestampNow();
		return bonusTimestamp - timestampNow;
	}

	public static int GetTicketCount(string arenaType)
	{
		switch (DashboardModelsContainer.Instance.JackpotArenaModel.JackpotArenaTypes.IndexOf(arenaType))
		{
			case 0:
				return PlayerManager.Instance.OurPlayerInfoMoney.BronzeArenaTickets.Value;
			case 1:
				return PlayerManager.Instance.OurPlayerInfoMoney.SilverArenaTickets.Value; ;
			case 2:
				return PlayerManager.Instance.OurPlayerInfoMoney.GoldenArenaTickets.Value; ;
			default:
				return 0;

		}
	}

	public static bool CheckIfClosePanel(long startingTimestamp, long closingTimestamp)
	{
		long currentTimestamp = TimeUtils.GetTimestampNow();

		// The result is true only inside the half-open window from start to close: with start 100
		// and close 200, it is true at 100 and false at 200.
		if(closingTimestamp > currentTimestamp && currentTimestamp >= startingTimestamp)
		{
			return true;
		}

		return false;
	}
}
