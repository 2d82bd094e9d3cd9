/// <summary>
/// Holds one tournament's state as a data record, with predicates built on it. A positive
/// TournamentID marks a tournament, and a positive TargetID as well makes it a satellite. SITANDGO
/// mode marks a sit-and-go, and EVENT or SPECIAL mode marks an event. IsJackpotArena looks up a
/// config by TemplateID in the dashboard's jackpot arena model and is false while the
/// DashboardModelsContainer instance is null. CanShowInTournaments needs nonzero template and
/// tournament ids, a non-empty name, no jackpot arena config, and a status of NONE, OPEN, SIGNUP or
/// LATE_SIGNUP.
/// </summary>
public class TournamentData
{
    public bool Initialized;
    public bool DetailsReceived;

    public int TournamentID;
    public int TemplateID;
    public TournamentStatusType TournamentStatus;
    public bool Registered;
    public int PlayersSigned;
    public int PlayersPlaying;
    public ulong PotTotal;
    public int PlayersMax;
    public int RoomNumber;
    public string Name;
    public int CurrentStanding;
    public TournamentPayoutLine[] PrizesList;
    public long EstimatedNextRoundTime;
    public TournamentBlindsLevel[] BlindsStructure;
    public int CurrentBlindsLevel;
    public ulong MinStack;
    public ulong MaxStack;
    public ulong AverageStack;
    public ulong BuyIn;
    public ulong Rebuy;
    public long TournamentStart;
    public string Description;
    public long StartingStack;
    public long SignupStart;
    public long SignupEnd;
    public int TargetID;
    public bool CanJoin;
    public bool CanLeave;
    public bool IsSpecial;
    public ulong RebuyFee;
    public int StackStart;
    public int StackAddon;
    public TournamentModeType TournamentModeType;
    public bool TournamentLeft;
    public int SpecialType;
    public bool IsPromoted;

    public GameType GameType;

    public bool IsTournament()
    {
        return TournamentID > 0;
    }

    public bool IsSatellite()
    {
        return IsTournament() && TargetID > 0;
    }

    public bool IsSitAndGo()
    {
        return TournamentModeType == TournamentModeType.SITANDGO;
    }

    public bool IsEvent()
    {
        return TournamentModeType == TournamentModeType.EVENT || TournamentModeType == TournamentModeType.SPECIAL;
    }

    public bool IsJackpotArena()
    {
        return Singleton<DashboardModelsContainer>.Instance != null &&
               Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel.GetJackpotArenaConfig(TemplateID) != null;
    }

    public bool CanShowInTournaments()
    {
        return TemplateID != 0 &&
               !string.IsNullOrEmpty(Name) &&
               TournamentID != 0 &&
               !IsJackpotArena() &&
               (
                   TournamentStatus == TournamentStatusType.NONE ||
                   TournamentStatus == TournamentStatusType.OPEN ||
                   TournamentStatus == TournamentStatusType.SIGNUP ||
                   TournamentStatus == TournamentStatusType.LATE_SIGNUP
               );
    }
}
