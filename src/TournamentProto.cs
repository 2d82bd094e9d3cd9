/*
 * Binary tournament messages read from a BinaryReader. Each NetStructure overrides Deserialize and
 * reads its fields in a fixed wire order, so any reordering desynchronises every later read.
 * Variable-length parts are prefixed by an Int32 count, and nested structures (rooms, payout
 * lines, blinds levels, player info) deserialize themselves from the same reader.
 * TournamentPokerConfig is a partial update: each section is preceded by a presence flag, and
 * UpdateData records which sections arrived. TournamentResults adds lookups over its fixed two
 * prize slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;


public class TournamentConfig : NetStructure
{
	public int TournamentID;
	public int TemplateID;
	public int RoomConfig;
	public TournamentType Type;
	public TournamentModeType Mode;
	public TournamentStatusType Status;
	public string Name;
	public string Description;
	public int[] Affiliates;
	public bool GameChipsGame;
	public bool RealMoneyGame;
	public string Currency;
	public ulong EntryFee;
	public ulong MaintenanceFee;
	public ulong RebuyFee;
	public ulong RebuyMaintenanceFee;
	public ulong PotTotal;
	public int TargetTournamentID;

	public ulong OpenTime;
	public long GameSignupStart;
	public long GameSignupEnd;
	public long TournamentStart;
	public long TournamentEnd;
	public ulong RoundStart;
	public ulong CloseTime;
	public int GamesPerRound;
	public int RoundCompleted;
	public int RoundCount;
	public int PlayersSigned;
	public int PlayersPlaying;
	public int PlayersMin;
	public int PlayersMax;
	public BitArray32 Flags;
	public RoomInfoShort[] Rooms;

	public TournamentConfig()
	{
	}
	
	public override void Deserialize(BinaryReader reader)
	{
		TournamentID = reader.ReadInt32();
		TemplateID = reader.ReadInt32();
		Type = (TournamentType)reader.ReadInt32();
		Mode = (TournamentModeType)reader.ReadInt32();
		Status = (TournamentStatusType)reader.ReadInt32();
		Name = reader.ReadUTFString();
		Description = reader.ReadUTFString();
		// RoomConfig comes after Name and Description on the wire, even though it is declared
		// earlier.
		RoomConfig = reader.ReadInt32();
		// Of these eight flag bits, bit 0 sets the game-chips flag and bit 1 the real-money flag;
		// the other bits are ignored.
		BitArray8 bitArray = reader.ReadBitArray8();
		GameChipsGame =  bitArray[0];
		RealMoneyGame = bitArray[1];
		Currency = reader.ReadUTFString();
		EntryFee = reader.ReadUInt64();
		MaintenanceFee = reader.ReadUInt64();
		RebuyFee = reader.ReadUInt64();
		RebuyMaintenanceFee = reader.ReadUInt64();
		PotTotal = reader.ReadUInt64();
		TargetTournamentID = reader.ReadInt32();

		// The time fields mix unsigned and signed 64-bit reads, and each read width must match the
		// sender.
		OpenTime = reader.ReadUInt64();
		GameSignupStart = reader.ReadInt64();
		GameSignupEnd = reader.ReadInt64();
		TournamentStart = reader.ReadInt64();
		TournamentEnd = reader.ReadInt64();
		RoundStart = reader.ReadUInt64();
		CloseTime = reader.ReadUInt64();
		GamesPerRound = reader.ReadInt32();
		RoundCompleted = reader.ReadInt32();
		RoundCount = reader.ReadInt32();
		PlayersSigned = reader.ReadInt32();
		PlayersPlaying = reader.ReadInt32();
		PlayersMin = reader.ReadInt32();
		PlayersMax = reader.ReadInt32();
		Flags = reader.ReadBitArray32();
		// Rooms precede affiliates, each sent as an Int32 count followed by that many entries. A
		// count of 0 gives an empty array, while a negative count makes the array allocation
		// throw.
		int roomCount = reader.ReadInt32();
		Rooms = new RoomInfoShort[roomCount];
		for(int i = 0; i < roomCount; i++)
		{
			RoomInfoShort room = new RoomInfoShort();
			room.Deserialize(reader);
			Rooms[i] = room;
		}
		int affiliatesCount = reader.ReadInt32();
		Affiliates = new int[affiliatesCount];
		for(int i = 0; i < affiliatesCount; i++)
		{
			Affiliates[i] = reader.ReadInt32();
		}
	}

}

/// <summary>
/// A subset of TournamentConfig carrying the changing values; unlike TournamentConfig, it reads
/// RoundStart and CloseTime as signed 64-bit values.
/// </summary>
public class TournamentConfigServer : NetStructure
{
	public TournamentStatusType Status;
	public ulong PotTotal;
	public long TournamentStart;
	public long TournamentEnd;
	public long RoundStart;
	public long CloseTime;
	public int RoundCompleted;
	public int RoundCount;
	public int PlayersSigned;
	public int PlayersPlaying;
	public BitArray32 Flags;

	public TournamentConfigServer()
	{
	}
	
	public override void Deserialize(BinaryReader reader)
	{
		Status = (TournamentStatusType)reader.ReadInt32();
		PotTotal = reader.ReadUInt64();
		TournamentStart = reader.ReadInt64();
		TournamentEnd = reader.ReadInt64();
		RoundStart = reader.ReadInt64();
		CloseTime = reader.ReadInt64();
		RoundCompleted = reader.ReadInt32();
		RoundCount = reader.ReadInt32();
		PlayersSigned = reader.ReadInt32();
		PlayersPlaying = reader.ReadInt32();
		Flags = reader.ReadBitArray32();
	}

}

/// <summary>
/// One hand-for-hand entry: two Int32 player counts, start then end.
/// </summary>
public class TournamentHand4Hand : NetStructure
{
	public int		PlayersStart;
	public int		PlayersEnd;

	public TournamentHand4Hand()
	{
	}
		
	public override void Deserialize(BinaryReader reader)
	{
		PlayersStart = reader.ReadInt32();
		PlayersEnd = reader.ReadInt32();
	}
}

public class TournamentPayoutLine : NetStructure
{
	public int MinPlace;
	public int MaxPlace;
	public TournamentPrizeType[] PrizeType;
	public long[] PrizeValue;

	public TournamentPayoutLine()
	{
	}

	public override void Deserialize(BinaryReader reader)
	{
		MinPlace = reader.ReadInt32();
		MaxPlace = reader.ReadInt32();
		// This count applies to both arrays. Entries arrive as interleaved pairs of an Int32 prize
		// type and an Int64 value, so PrizeType[i] pairs with PrizeValue[i].
		int count = reader.ReadInt32();

		PrizeType = new TournamentPrizeType[count];
		PrizeValue = new long[count];

		for (int i = 0; i < count; i++)
		{
			PrizeType[i] = (TournamentPrizeType)reader.ReadInt32();
			PrizeValue[i] = reader.ReadInt64();
		}
	}

	/// <summary>
	/// Maps a prize name to its enum value. Matching is exact and case-sensitive. Both "gift_point"
	/// and "gift_points" give gift points, and anything else, including null, gives ETP_NONE.
	/// </summary>
	public static TournamentPrizeType ParseTournamentPrizeType(string prizeType)
	{
		switch(prizeType)	
		{
		case "vip":
			return TournamentPrizeType.ETP_VIP;
		case "gc":
			return TournamentPrizeType.ETP_GAME_CHIPS;
		case "real_money":
			return TournamentPrizeType.ETP_REAL_MONEY;
		case "buyin":
			return TournamentPrizeType.ETP_BUYIN;
		case  "special":
			return TournamentPrizeType.ETP_SPECIAL;
		case "gift_point":
		case "gift_points":
			return TournamentPrizeType.ETP_GIFT_POINTS;
		case "medal_blue":
			return TournamentPrizeType.ETP_MEDAL_BLUE;
		case "medal_green":
			return TournamentPrizeType.ETP_MEDAL_GREEN;
		case "medal_red":
			return TournamentPrizeType.ETP_MEDAL_RED;
		case "medal_gold":
			return TournamentPrizeType.ETP_MEDAL_GOLD;
		case "medal_silver":
			return TournamentPrizeType.ETP_MEDAL_SILVER;
		case "medal_purple":
			return TournamentPrizeType.ETP_MEDAL_PURPLE;
		case "prize_shere":
			return TournamentPrizeType.ETP_PRIZE_POOL_SHARE;
		case "bronze_ticket":
			return TournamentPrizeType.ETP_POKER_TICKET_BRONZE_ARENA;
		case "silver_ticket":
			return TournamentPrizeType.ETP_POKER_TICKET_SILVER_ARENA;
		case "golden_ticket":
			return TournamentPrizeType.ETP_POKER_TICKET_GOLDEN_ARENA;
		default:
			return TournamentPrizeType.ETP_NONE;
		}
	}

}

public class TournamentPlayer : NetStructure
{
	public TournamentPlayerStatus Status;
	public int TableNumber;
	public ulong Stack;
	public int PlaceFinished;
	public PlayerInfoMini PlayerInfoMini;
	public String Flag;
	public int VIP;
	public uint StatusEmoticon;

	public TournamentPlayer()
	{
	}
	
	/// <summary>
	/// Reads only the server-side part (status, table, stack, finish place), and can be used on its
	/// own for updates that leave the identity fields untouched.
	/// </summary>
	public void DeserializeServer(BinaryReader reader)
	{
		Status = (TournamentPlayerStatus)reader.ReadInt32();
		TableNumber = reader.ReadInt32();
		Stack = reader.ReadUInt64();
		PlaceFinished = reader.ReadInt32();
	}
	
	public override void Deserialize(BinaryReader reader)
	{
		PlayerInfoMini = new PlayerInfoMini();
		PlayerInfoMini.Deserialize(reader);

		Flag = reader.ReadUTFString();
		VIP = reader.ReadInt32();
		StatusEmoticon = reader.ReadUInt32();
		// The server part comes last on the wire, after the player identity, flag, VIP and
		// emoticon.
		DeserializeServer(reader);
	}
}

public class TournamentPokerConfig : NetStructure
{
	/// <summary>
	/// Bit indices into UpdateData, one per optional section; index 0 is unused.
	/// </summary>
	public const int UPDATE_TOURNAMENT_PRIZE = 1;
	public const int UPDATE_TOURNAMENT_BLINDS = 2;
	public const int UPDATE_TOURNAMENT_HAND4HAND = 3;
	public const int UPDATE_TOURNAMENT_CLOCK = 4;
	public const int UPDATE_TOURNAMENT_MISC_CONFIGURATION = 5;

	public int RebuysCount;
	public int AddonsCount;
	public int RebuyKingPlayerId;
	public int RebuyKingRebuysCount;
	public TournamentPayoutLine[] PrizesList;
	public TournamentBlindsLevel[] BlindsStructure;
	public TournamentHand4Hand[] Hand4HandList;
	public long TimeElapsed;
	public int CurrentBlindsLevel;
	public long EstimatedNextRoundTime;
	public int PendingGamesCountBeforeBreak;
	public int PendingGamesCountBeforeResume;
	public long LastTimeElapsedUpdateTime;
	public string StructureName;
	public int MaxPlayersAtTable;
	public int BettingLimit;
	public int StackStart;
	public int StackAddon;
	public int TimebankSeconds;
	public int TimePerMoveSeconds;
	public int TournamentID;
	public BitArray32 UpdateData;
	
	public TournamentPokerConfig()
	{
	}
	
	public override void Deserialize(BinaryReader reader)
	{
		// A fresh BitArray32 is made on each call, so UpdateData reports only the sections of this
		// message, while fields of absent sections keep their previous values.
		UpdateData = new BitArray32();

		TournamentID = reader.ReadInt32();
		// Each section starts with an Int32 flag. Only the value 1 means the section follows; any
		// other value skips straight to the next flag. The first check uses
		// UPDATE_TOURNAMENT_PRIZE, which is also 1.
		int test = reader.ReadInt32();
		if (test == UPDATE_TOURNAMENT_PRIZE)
		{
			RebuysCount = reader.ReadInt32();
			AddonsCount = reader.ReadInt32();
			RebuyKingPlayerId = reader.ReadInt32();
			RebuyKingRebuysCount = reader.ReadInt32();
			int prizesSize = reader.ReadInt32();
			PrizesList = new TournamentPayoutLine[prizesSize];
			for(int i = 0; i < prizesSize; i++)
			{
				TournamentPayoutLine payout = new TournamentPayoutLine();
				payout.Deserialize(reader);
				PrizesList[i] = payout;
			}

			// Example: a message with flags 1,0,0,1,0 reads the prize and clock sections and sets
			// UpdateData bits 1 and 4.
			UpdateData[UPDATE_TOURNAMENT_PRIZE] = true;
		}

		test = reader.ReadInt32();
		if (test == 1)
		{
			int blindsSize = reader.ReadInt32();
			BlindsStructure = new TournamentBlindsLevel[blindsSize];
			for(int i = 0; i < blindsSize; i++)
			{
				TournamentBlindsLevel blindsLevel = new TournamentBlindsLevel();
				blindsLevel.Deserialize(reader);
				BlindsStructure[i] = blindsLevel;
			}

			UpdateData[UPDATE_TOURNAMENT_BLINDS] = true;
		}

		test = reader.ReadInt32();
		if (test == 1)
		{
			int hand4handSize = reader.ReadInt32();
			Hand4HandList = new TournamentHand4Hand[hand4handSize];
			for(int i = 0; i < hand4handSize; i++)
			{
				TournamentHand4Hand hand4hand = new TournamentHand4Hand();
				hand4hand.Deserialize(reader);
				Hand4HandList[i] = hand4hand;
			}

			UpdateData[UPDATE_TOURNAMENT_HAND4HAND] = true;
		}
		
		test = reader.ReadInt32();
		if (test == 1)
		{
			TimeElapsed = reader.ReadInt64();
			CurrentBlindsLevel = reader.ReadInt32();
			EstimatedNextRoundTime = reader.ReadInt64();
			PendingGamesCountBeforeBreak = reader.ReadInt32();
			PendingGamesCountBeforeResume = reader.ReadInt32();

			UpdateData[UPDATE_TOURNAMENT_CLOCK] = true;
		}

		// Misc section: the structure name, then six Int32 table and timing settings.
		test = reader.ReadInt32();
		if(test == 1)
		{
			StructureName = reader.ReadUTFString();
			MaxPlayersAtTable = reader.ReadInt32();
			BettingLimit = reader.ReadInt32();
			StackStart = reader.ReadInt32();
			StackAddon = reader.ReadInt32();
			TimebankSeconds = reader.ReadInt32();
			TimePerMoveSeconds = reader.ReadInt32();

			UpdateData[UPDATE_TOURNAMENT_MISC_CONFIGURATION] = true;
		}
	}
}

/// <summary>
/// Results for one player. The prize block has a fixed size rather than a count prefix.
/// </summary>
public class TournamentResults : NetStructure
{
	private const int MAX_PRIZE_COUNT = 2;

	public int CurrentPlace;
	public int TotalScore;
	public TournamentPrizeType[] PrizeTypes;
	public long[] PrizeValues;
	public PlayerInfoMini PlayerInfo = new PlayerInfoMini();

	public TournamentResults()
	{
	}
	
	public override void Deserialize(BinaryReader reader)
	{
		CurrentPlace = reader.ReadInt32();
		TotalScore = reader.ReadInt32();
		// Exactly MAX_PRIZE_COUNT pairs are always read, each as an Int32 type and an Int32 value,
		// with the value widened into the long array.
		PrizeTypes = new TournamentPrizeType[MAX_PRIZE_COUNT];
		PrizeValues = new long[MAX_PRIZE_COUNT];

		for (int i = 0; i < MAX_PRIZE_COUNT; ++i)
		{
			PrizeTypes[i] = (TournamentPrizeType)reader.ReadInt32();
			PrizeValues[i] = reader.ReadInt32();
		}

		// PlayerInfo is created with the object, so repeated Deserialize calls overwrite the same
		// instance.
		PlayerInfo.Deserialize(reader);
	}

	/// <summary>
	/// Returns the value of the first slot with a matching type, or 0 when none matches. For
	/// example, types {ETP_GAME_CHIPS, ETP_NONE} with values {500, 0} return 500 for game chips and
	/// 0 for VIP.
	/// </summary>
	public long GetPrize(TournamentPrizeType prizeType)
	{
		for (int i = 0; i < PrizeTypes.Length; i++)
		{
			if (PrizeTypes[i] == prizeType)
			{
				return PrizeValues[i];
			}
		}

		return 0;
	}

	/// <summary>
	/// True when any prize value is positive; a slot with a type but a value of 0 does not count.
	/// Throws if Deserialize has not run, since PrizeValues is null until then.
	/// </summary>
	public bool IsPrize()
	{
		foreach (long prizeValue in PrizeValues)
		{
			if (prizeValue > 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the first bronze, silver or golden arena ticket type among the slots, or ETP_NONE
	/// otherwise. Values are not checked, so a ticket slot with a value of 0 still counts.
	/// </summary>
	public TournamentPrizeType GetAvailableTicketType()
	{
		for (int i = 0; i < PrizeTypes.Length; i++)
		{
			TournamentPrizeType type = PrizeTypes[i];
			if (type == TournamentPrizeType.ETP_POKER_TICKET_BRONZE_ARENA ||
			    type == TournamentPrizeType.ETP_POKER_TICKET_SILVER_ARENA ||
			    type == TournamentPrizeType.ETP_POKER_TICKET_GOLDEN_ARENA)
			{
				return type;
			}
		}

		return TournamentPrizeType.ETP_NONE;
	}
}
