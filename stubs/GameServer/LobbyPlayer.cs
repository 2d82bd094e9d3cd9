// Stand-in for the game server: what the lobby keeps for one player besides the account (sign-ups live on the
// tournaments): friends, stored client settings, arena tickets, missions, cash grind and VIP progress.
// Change fields under LobbyState.SyncRoot.
using System;
using System.Collections.Generic;

public class LobbyPlayer
{
	public const int GrindLevels = 5;
	public const int GrindCollection = 4;
	public const int ArenaCollection = 3;

	public Account Account;
	public readonly HashSet<int> Friends = new HashSet<int>();
	public readonly HashSet<int> PendingInvitationsFrom = new HashSet<int>();
	/// <summary>The ClientSettings JSON the client stored, or null.</summary>
	public string SettingsJson;
	public int BronzeTickets;
	public int SilverTickets;
	public int GoldenTickets;
	public readonly List<LobbyMission> Missions = new List<LobbyMission>();
	public long MissionAbortBlockUntil;
	public int MissionsMade;
	public readonly long[] GrindPoints = new long[GrindLevels];
	public readonly bool[] GrindLevelClaimed = new bool[GrindLevels];
	public readonly bool[] GrindCollectionClaimed = new bool[GrindCollection];
	public readonly long[] ArenaPoints = new long[ArenaCollection];
	public readonly bool[] ArenaClaimed = new bool[ArenaCollection];
	public int VipLevel;
	public long VipPoints;
	public bool VipClaimed;
	/// <summary>Daily bonus: days claimed in the current week, and when the next claim opens (0: now).</summary>
	public int BonusDaysClaimed;
	public long BonusNextAt;
	/// <summary>When each arena type's free ticket comes (Unix seconds), set on first use.</summary>
	public readonly Dictionary<string, long> FreeTicketAt = new Dictionary<string, long>();
	/// <summary>CRM promotions (LobbyGameLogic.Promotions ids) the player has claimed.</summary>
	public readonly HashSet<int> ClaimedPromotions = new HashSet<int>();
	/// <summary>Bonuses (LobbyRewards): the start bonus given; the meter's free trial start (0: never) and its end told.</summary>
	public bool StartBonusGiven;
	public long HsmTrialStart;
	public bool HsmTrialEndTold;
	/// <summary>Cash game records (LobbyPlayerInfo): hands played, chips won, biggest pot won, highest big blind, biggest bankroll.</summary>
	public long HandsPlayed, ChipsWon, BiggestPotWon, BiggestBlind, BiggestBankroll;

	public LobbyPlayer(Account account)
	{
		Account = account;
	}

	/// <summary>Points a VIP level needs: 100, 300, 900, ...</summary>
	public static long VipPointsRequired(int level)
	{
		return 100 * (long)Math.Pow(3, level);
	}

	/// <summary>Chips the VIP level's claim pays.</summary>
	public static int VipPrize(int level)
	{
		return 500 * (level + 1);
	}

	/// <summary>Points a grind level needs: 100, 200, ...</summary>
	public static long GrindPointsRequired(int level)
	{
		return 100 * (level + 1);
	}

	public int GrindMilestone
	{
		get
		{
			int index = Array.IndexOf(GrindCollectionClaimed, false);
			return index < 0 ? GrindCollection - 1 : index;
		}
	}

	public int ArenaMilestone
	{
		get
		{
			int index = Array.IndexOf(ArenaClaimed, false);
			return index < 0 ? ArenaCollection - 1 : index;
		}
	}
}

/// <summary>A mission in one of the player's slots.</summary>
public class LobbyMission
{
	public string Id;
	public int Slot;
	public int Counter;
	public int Target;
	/// <summary>"daily" while it runs, "waiting" for an empty slot until DeadlineTimestamp.</summary>
	public string Group;
	public string PrizeType;
	public long PrizeValue;
	public long DeadlineTimestamp;
	public int VipPoints;
	public bool Abortable;
}
