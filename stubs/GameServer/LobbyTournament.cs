// Stand-in for the game server: the tournaments the lobby lists, and their wire forms (the client's
// TournamentConfig, TournamentConfigServer, TournamentPokerConfig and TournamentPlayer, field by field).
// Edit CreateConfigured to change them.
using System;
using System.Collections.Generic;
using System.IO;

public class LobbyTournament
{
	// Client enums (values as in src): TournamentType, TournamentModeType, TournamentStatusType, flag bits.
	public const int TypeFreezeout = 4;
	public const int ModeSitAndGo = 1;
	public const int ModeEvent = 2;
	public const int StatusSignup = 2;
	public const int StatusRound = 6;
	public const int StatusClose = 7;
	public const int FlagCanJoin = 1;
	public const int FlagCanLeave = 2;
	public const int FlagOmaha = 11;
	public const int BlindsNormal = 1;
	public const int PrizeGameChips = 2;
	public const int PlayerAccepted = 2;
	public const int PlayerPlaying = 5;
	public const int PlayerFinished = 7;

	public int Id;
	public int TemplateId;
	public int Type = TypeFreezeout;
	public int Mode;
	public int Status = StatusSignup;
	public string Name;
	public string Description;
	public ulong EntryFee;
	public ulong MaintenanceFee;
	public int PlayersMin;
	public int PlayersMax;
	public long SignupStart;
	public long SignupEnd;
	public long Start;
	public int StackStart;
	public bool Omaha;
	public int MinutesPerLevel = 5;
	public const int BlindLevels = 10;
	public long GuaranteedPot;
	/// <summary>The tournament's table once it runs.</summary>
	public int TableId;
	/// <summary>Signed players by id; change under LobbyState.SyncRoot.</summary>
	public readonly List<int> Signed = new List<int>();
	/// <summary>Signed players whose tournament is over (their result sent); change under LobbyState.SyncRoot.</summary>
	public readonly List<int> Out = new List<int>();

	public static List<LobbyTournament> CreateConfigured()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		return new List<LobbyTournament>
		{
			new LobbyTournament
			{
				Id = 501, TemplateId = 9001, Mode = ModeEvent, Name = "Daily Freeroll",
				Description = "Free entry, 5000 chips guaranteed.", EntryFee = 0, MaintenanceFee = 0,
				PlayersMin = 2, PlayersMax = 100, SignupStart = now - 3600, SignupEnd = now + 7200, Start = now + 7200,
				StackStart = 1500, GuaranteedPot = 5000,
			},
			new LobbyTournament
			{
				Id = 502, TemplateId = 9002, Mode = ModeSitAndGo, Name = "Sit & Go 6",
				Description = "Six players, starts when full.", EntryFee = 500, MaintenanceFee = 50,
				PlayersMin = 6, PlayersMax = 6, SignupStart = now - 3600, SignupEnd = 0, Start = 0,
				StackStart = 1500,
			},
			new LobbyTournament
			{
				Id = 503, TemplateId = 9003, Mode = ModeEvent, Name = "Omaha Evening",
				Description = "Pot-limit Omaha, evening event.", EntryFee = 1000, MaintenanceFee = 100,
				PlayersMin = 4, PlayersMax = 50, SignupStart = now - 3600, SignupEnd = now + 14400, Start = now + 14400,
				StackStart = 3000, Omaha = true,
			},
		};
	}

	public ulong BuyIn
	{
		get { return EntryFee + MaintenanceFee; }
	}

	public ulong Pot
	{
		get { return Math.Max((ulong)GuaranteedPot, EntryFee * (ulong)Signed.Count); }
	}

	/// <summary>Flags as the given player sees them (join/leave buttons, game type).</summary>
	public uint FlagsFor(int playerId)
	{
		uint flags = 0;
		bool signed = Signed.Contains(playerId);
		if (Status == StatusSignup && !signed && Signed.Count < PlayersMax)
		{
			flags |= 1u << FlagCanJoin;
		}
		if (Status == StatusSignup && signed)
		{
			flags |= 1u << FlagCanLeave;
		}
		if (Omaha)
		{
			flags |= 1u << FlagOmaha;
		}
		return flags;
	}

	/// <summary>The client's TournamentConfig.</summary>
	public void WriteConfig(BinaryWriter w, int playerId)
	{
		w.Write(Id);
		w.Write(TemplateId);
		w.Write(Type);
		w.Write(Mode);
		w.Write(Status);
		w.WriteUtf(Name);
		w.WriteUtf(Description);
		w.Write(0);
		w.Write((byte)1);
		w.WriteUtf("gc");
		w.Write(EntryFee);
		w.Write(MaintenanceFee);
		w.Write(EntryFee); // rebuys cost the entry fee (TableGame.UserCommand)
		w.Write(0UL);
		w.Write(Pot);
		w.Write(0);
		w.Write((ulong)SignupStart);
		w.Write(SignupStart);
		w.Write(SignupEnd);
		w.Write(Start);
		w.Write(0L);
		w.Write(0UL);
		w.Write(0UL);
		w.Write(0);
		w.Write(0);
		w.Write(0);
		w.Write(Signed.Count);
		w.Write(Status == StatusRound ? Signed.Count : 0);
		w.Write(PlayersMin);
		w.Write(PlayersMax);
		w.Write(FlagsFor(playerId));
		w.Write(1);
		w.Write(Id);
		w.Write(0);
		w.Write(0);
	}

	/// <summary>IGM_TOURNAMENT_SERVER payload: the id, then the client's TournamentConfigServer.</summary>
	public void WriteServer(BinaryWriter w, int playerId)
	{
		w.Write(Id);
		w.Write(Status);
		w.Write(Pot);
		w.Write(Start);
		w.Write(0L);
		w.Write(0L);
		w.Write(0L);
		w.Write(0);
		w.Write(0);
		w.Write(Signed.Count);
		w.Write(Status == StatusRound ? Signed.Count : 0);
		w.Write(FlagsFor(playerId));
	}

	/// <summary>The small blind of the level the tournament's clock is at (the structure that WriteConfig sends).</summary>
	public long SmallBlindNow()
	{
		long played = Status == StatusRound ? Math.Max(0, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - Start) : 0;
		return Math.Max(1, StackStart / 100) << (int)Math.Min(BlindLevels - 1, played / (MinutesPerLevel * 60L));
	}

	/// <summary>The client's TournamentPokerConfig with all five sections.</summary>
	public void WritePokerConfig(BinaryWriter w)
	{
		w.Write(Id);

		// Prizes: rebuys, addons, rebuy king id and count, then the payout lines.
		w.Write(1);
		w.Write(0);
		w.Write(0);
		w.Write(0);
		w.Write(0);
		List<(int min, int max, long value)> payouts = Payouts();
		w.Write(payouts.Count);
		foreach ((int min, int max, long value) line in payouts)
		{
			w.Write(line.min);
			w.Write(line.max);
			w.Write(1);
			w.Write(PrizeGameChips);
			w.Write(line.value);
		}

		// Blinds: ten levels doubling from StackStart / 100.
		w.Write(1);
		w.Write(BlindLevels);
		long small = Math.Max(1, StackStart / 100);
		for (int i = 0; i < BlindLevels; i++)
		{
			w.Write(BlindsNormal);
			w.Write(small);
			w.Write(small * 2);
			w.Write(i >= 4 ? small / 5 : 0L);
			w.Write(MinutesPerLevel);
			small *= 2;
		}

		// Hand-for-hand: none.
		w.Write(1);
		w.Write(0);

		// Clock: elapsed, current level, next round estimate, games before break / resume.
		w.Write(1);
		TournamentPlay.WriteClock(w, this);

		// Misc: structure name, players per table, betting limit, stacks, time bank, time per move.
		w.Write(1);
		w.WriteUtf(Omaha ? "Pot Limit" : "No Limit");
		w.Write(Math.Min(PlayersMax, 9));
		w.Write(Omaha ? 1 : 0);
		w.Write(StackStart);
		w.Write(0);
		w.Write(30);
		w.Write(15);
	}

	/// <summary>Payout lines: half, 30 % and 20 % of the pot to the first three places.</summary>
	public List<(int, int, long)> Payouts()
	{
		long pot = (long)Pot;
		return new List<(int, int, long)>
		{
			(1, 1, pot / 2),
			(2, 2, pot * 3 / 10),
			(3, 3, pot / 5),
		};
	}

	/// <summary>The client's TournamentPlayer: PlayerInfoMini, flag, VIP, emoticon, then the player's state.</summary>
	public void WritePlayer(BinaryWriter w, Account account)
	{
		w.Write(account.Id);
		w.WriteUtf(account.Nick);
		w.WriteUtf(string.Empty);
		w.Write(0);
		w.Write(0u);
		WritePlayerState(w, account.Id, 0);
	}

	/// <summary>
	/// The client's TournamentPlayer.DeserializeServer: status (accepted, playing at the table, or finished),
	/// table, stack, place. Call under LobbyState.SyncRoot.
	/// </summary>
	public void WritePlayerState(BinaryWriter w, int playerId, int place)
	{
		bool finished = Out.Contains(playerId);
		bool playing = Status == StatusRound && !finished;
		w.Write(finished ? PlayerFinished : playing ? PlayerPlaying : PlayerAccepted);
		w.Write(playing ? TableId : 0);
		w.Write((ulong)(finished ? 0 : StackStart));
		w.Write(place);
	}
}
