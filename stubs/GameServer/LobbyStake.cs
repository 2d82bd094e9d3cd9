// Stand-in for the game server: the cash table stakes the lobby offers (its table list). Edit Configured to
// change them; each goes to the client as an IGM_TABLE message.
using System.Collections.Generic;
using System.IO;

public class LobbyStake
{
	public const int GameTexas = 0;
	public const int GameOmaha = 1;

	public int StakesId;
	public int GameType;
	public long SmallBlind;
	public long BigBlind;

	public static readonly List<LobbyStake> Configured = new List<LobbyStake>
	{
		new LobbyStake { StakesId = 1, GameType = GameTexas, SmallBlind = 5, BigBlind = 10 },
		new LobbyStake { StakesId = 2, GameType = GameTexas, SmallBlind = 25, BigBlind = 50 },
		new LobbyStake { StakesId = 3, GameType = GameTexas, SmallBlind = 100, BigBlind = 200 },
		new LobbyStake { StakesId = 4, GameType = GameTexas, SmallBlind = 500, BigBlind = 1000 },
		new LobbyStake { StakesId = 1, GameType = GameOmaha, SmallBlind = 5, BigBlind = 10 },
		new LobbyStake { StakesId = 2, GameType = GameOmaha, SmallBlind = 25, BigBlind = 50 },
	};

	/// <summary>Buy-in limits in big blinds, as the client's Constants (40..100).</summary>
	public long MinBuyin
	{
		get { return BigBlind * 40; }
	}

	public long MaxBuyin
	{
		get { return BigBlind * 100; }
	}

	public long TargetBuyin
	{
		get { return BigBlind * 100; }
	}

	public static LobbyStake Find(int stakesId, int gameType)
	{
		return Configured.Find(s => s.StakesId == stakesId && s.GameType == gameType);
	}

	/// <summary>IGM_TABLE payload: int32 game type, int32 stake id, int64 small blind, big blind, min, max and default buy-in.</summary>
	public void Write(BinaryWriter writer)
	{
		writer.Write(GameType);
		writer.Write(StakesId);
		writer.Write(SmallBlind);
		writer.Write(BigBlind);
		writer.Write(MinBuyin);
		writer.Write(MaxBuyin);
		writer.Write(TargetBuyin);
	}
}
