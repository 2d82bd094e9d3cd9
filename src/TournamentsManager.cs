using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The client's copy of the tournaments the lobby announces, which of them we are signed up to,
/// and the players of the tournament rooms we are in. The lobby and tournament-room message
/// handlers feed it (UpdateTournament, UpdateTournamentServer, UpdateTournamentPokerConfig,
/// RemoveTournament, UpdateSignedTournaments, UpdateTournamentPlayer(s)...); views read it and
/// listen to its events.
/// </summary>
public class TournamentsManager : Singleton<TournamentsManager>
{
    public static class TournamentsStatuses
    {
        /// <summary>
        /// This status and every later one mean the tournament is over.
        /// </summary>
        public const TournamentStatusType FINISHED = TournamentStatusType.CLOSE;
    }

    /// <summary>
    /// Raised after a tournament's data changed.
    /// </summary>
    public Action<TournamentData> OnTournamentDataChanged;
    /// <summary>
    /// Raised with the ids of the tournaments we are signed up to, after that list changed.
    /// </summary>
    public Action<List<int>> OnTournamentsSingedChanged;
    /// <summary>
    /// Raised with the ids of the tournaments that have just started.
    /// </summary>
    public Action<List<int>> OnTournamentsStartedChanged;

    private readonly Dictionary<int, TournamentData> _tournaments = new Dictionary<int, TournamentData>();
    private readonly Dictionary<int, Dictionary<int, TournamentPlayer>> _players = new Dictionary<int, Dictionary<int, TournamentPlayer>>();
    private List<int> _signedTournaments = new List<int>();

    /// <summary>
    /// All known tournaments, in no particular order; a new list each call.
    /// </summary>
    public List<TournamentData> GetTournaments()
    {
        return new List<TournamentData>(_tournaments.Values);
    }

    /// <summary>
    /// Null for an unknown tournament.
    /// </summary>
    public TournamentData GetTournamentData(int tournamentId)
    {
        TournamentData data;
        return _tournaments.TryGetValue(tournamentId, out data) ? data : null;
    }

    /// <summary>
    /// The tournament of this template that is not over, the earliest to start first; null when
    /// there is none.
    /// </summary>
    public TournamentData GetTournamentDataByTemplateId(int templateId)
    {
        return FindFirst(x => x.TemplateID == templateId && x.TournamentStatus < TournamentsStatuses.FINISHED);
    }

    /// <summary>
    /// The tournament of this template that we are signed up to and is not over; null when there
    /// is none.
    /// </summary>
    public TournamentData GetFirstRegisteredTournamentData(int templateId)
    {
        return FindFirst(x => x.TemplateID == templateId && x.Registered && x.TournamentStatus < TournamentsStatuses.FINISHED);
    }

    /// <summary>
    /// The satellites leading to the given tournament.
    /// </summary>
    public List<TournamentData> GetSatellitesForTournament(int tournamentId)
    {
        List<TournamentData> satellites = GetTournaments().FindAll(x => x.TargetID == tournamentId && x.IsSatellite());
        satellites.Sort(CompareByStart);
        return satellites;
    }

    /// <summary>
    /// Where our player is in the tournament (room, table, status); null when we are not among
    /// its known players.
    /// </summary>
    public HeroTournamentState GetHeroTournamentState(int tournamentId)
    {
        Dictionary<int, TournamentPlayer> players;
        TournamentPlayer hero;
        if (Singleton<PlayerManager>.Instance == null || !_players.TryGetValue(tournamentId, out players) ||
            !players.TryGetValue(Singleton<PlayerManager>.Instance.OurPlayerID.Value, out hero))
        {
            return null;
        }

        TournamentData data = GetTournamentData(tournamentId);
        return new HeroTournamentState
        {
            RoomNumber = data != null ? (uint)data.RoomNumber : 0,
            TableNumber = hero.TableNumber,
            Status = hero.Status
        };
    }

    /// <summary>
    /// Asks the lobby for the tournament's prizes, blinds, clock and structure; they come back to
    /// UpdateTournamentPokerConfig.
    /// </summary>
    public void RequestTournamentDetails(int tournamentId)
    {
        ConnectionManager connectionManager = Singleton<ConnectionManager>.Instance;
        if (connectionManager == null || connectionManager.VirtualLobbyConnection == null)
        {
            Debug.LogWarning("TournamentsManager: no lobby connection to ask for tournament " + tournamentId);
            return;
        }

        connectionManager.VirtualLobbyConnection.SendUserCommandMessage(UserCommandType.EUCMD_TOURNAMENT_POKER_CONFIG, tournamentId);
    }

    /// <summary>
    /// A tournament's whole configuration (IGM_TOURNAMENT, IGM_TOURNAMENTS).
    /// </summary>
    public void UpdateTournament(TournamentConfig config)
    {
        TournamentData data = GetOrAdd(config.TournamentID);
        TournamentStatusType oldStatus = data.TournamentStatus;
        bool wasInitialized = data.Initialized;

        data.TemplateID = config.TemplateID;
        data.TournamentStatus = config.Status;
        data.Name = config.Name;
        data.Description = config.Description;
        data.PlayersSigned = config.PlayersSigned;
        data.PlayersPlaying = config.PlayersPlaying;
        data.PlayersMax = config.PlayersMax;
        data.PotTotal = config.PotTotal;
        data.BuyIn = config.EntryFee + config.MaintenanceFee;
        data.Rebuy = config.RebuyFee + config.RebuyMaintenanceFee;
        data.RebuyFee = config.RebuyFee;
        data.TournamentStart = config.TournamentStart;
        data.SignupStart = config.GameSignupStart;
        data.SignupEnd = config.GameSignupEnd;
        data.TargetID = config.TargetTournamentID;
        data.TournamentModeType = config.Mode;
        data.RoomNumber = config.Rooms != null && config.Rooms.Length > 0 ? config.Rooms[0].RoomID : 0;
        ApplyFlags(data, config.Flags);
        data.Registered = _signedTournaments.Contains(data.TournamentID);
        data.Initialized = true;

        Changed(data, wasInitialized ? oldStatus : data.TournamentStatus);
    }

    /// <summary>
    /// The changing part of a tournament (IGM_TOURNAMENT_SERVER); ignored for an unknown one.
    /// </summary>
    public void UpdateTournamentServer(int tournamentId, TournamentConfigServer server)
    {
        TournamentData data = GetTournamentData(tournamentId);
        if (data == null)
        {
            return;
        }

        TournamentStatusType oldStatus = data.TournamentStatus;
        data.TournamentStatus = server.Status;
        data.PotTotal = server.PotTotal;
        data.TournamentStart = server.TournamentStart;
        data.PlayersSigned = server.PlayersSigned;
        data.PlayersPlaying = server.PlayersPlaying;
        ApplyFlags(data, server.Flags);

        Changed(data, oldStatus);
    }

    /// <summary>
    /// Prizes, blinds, clock and structure (IGM_TOURNAMENT(S)_POKER_CONFIG); only the sections the
    /// message carries change.
    /// </summary>
    public void UpdateTournamentPokerConfig(TournamentPokerConfig config)
    {
        TournamentData data = GetOrAdd(config.TournamentID);

        if (config.UpdateData[TournamentPokerConfig.UPDATE_TOURNAMENT_PRIZE])
        {
            data.PrizesList = config.PrizesList;
        }
        if (config.UpdateData[TournamentPokerConfig.UPDATE_TOURNAMENT_BLINDS])
        {
            data.BlindsStructure = config.BlindsStructure;
        }
        if (config.UpdateData[TournamentPokerConfig.UPDATE_TOURNAMENT_CLOCK])
        {
            data.CurrentBlindsLevel = config.CurrentBlindsLevel;
            data.EstimatedNextRoundTime = config.EstimatedNextRoundTime;
        }
        if (config.UpdateData[TournamentPokerConfig.UPDATE_TOURNAMENT_MISC_CONFIGURATION])
        {
            data.StackStart = config.StackStart;
            data.StackAddon = config.StackAddon;
            data.StartingStack = config.StackStart;
        }
        data.DetailsReceived = true;

        Changed(data, data.TournamentStatus);
    }

    /// <summary>
    /// The tournament is gone from the lobby (IGM_TOURNAMENT_REMOVE).
    /// </summary>
    public void RemoveTournament(int tournamentId)
    {
        TournamentData data = GetTournamentData(tournamentId);
        if (data == null)
        {
            return;
        }

        _tournaments.Remove(tournamentId);
        _players.Remove(tournamentId);
        data.TournamentLeft = true;

        if (OnTournamentDataChanged != null)
        {
            OnTournamentDataChanged(data);
        }
    }

    /// <summary>
    /// The ids of all tournaments we are signed up to (IGM_TOURNAMENTS_SIGNED).
    /// </summary>
    public void UpdateSignedTournaments(List<int> tournamentIds)
    {
        _signedTournaments = new List<int>(tournamentIds ?? new List<int>());

        foreach (TournamentData data in _tournaments.Values)
        {
            data.Registered = _signedTournaments.Contains(data.TournamentID);
        }

        if (OnTournamentsSingedChanged != null)
        {
            OnTournamentsSingedChanged(new List<int>(_signedTournaments));
        }
    }

    /// <summary>
    /// All players of a tournament room (IGM_TOURNAMENT_PLAYERS).
    /// </summary>
    public void UpdateTournamentPlayers(int tournamentId, List<TournamentPlayer> players)
    {
        Dictionary<int, TournamentPlayer> byId = new Dictionary<int, TournamentPlayer>();
        foreach (TournamentPlayer player in players)
        {
            if (player != null && player.PlayerInfoMini != null)
            {
                byId[player.PlayerInfoMini.ID] = player;
            }
        }
        _players[tournamentId] = byId;

        PlayersChanged(tournamentId);
    }

    /// <summary>
    /// One player joined or changed (IGM_TOURNAMENT_PLAYER).
    /// </summary>
    public void UpdateTournamentPlayer(int tournamentId, TournamentPlayer player)
    {
        if (player == null || player.PlayerInfoMini == null)
        {
            return;
        }

        GetOrAddPlayers(tournamentId)[player.PlayerInfoMini.ID] = player;
        PlayersChanged(tournamentId);
    }

    /// <summary>
    /// The changing part of one player (IGM_TOURNAMENT_PLAYER_SERVER): status, table, stack,
    /// place. The player's identity stays as known.
    /// </summary>
    public void UpdateTournamentPlayerServer(int tournamentId, int playerId, TournamentPlayer player)
    {
        Dictionary<int, TournamentPlayer> players = GetOrAddPlayers(tournamentId);
        TournamentPlayer known;
        if (players.TryGetValue(playerId, out known))
        {
            known.Status = player.Status;
            known.TableNumber = player.TableNumber;
            known.Stack = player.Stack;
            known.PlaceFinished = player.PlaceFinished;
        }
        else
        {
            if (player.PlayerInfoMini == null)
            {
                player.PlayerInfoMini = new PlayerInfoMini();
            }
            player.PlayerInfoMini.ID = playerId;
            players[playerId] = player;
        }

        PlayersChanged(tournamentId);
    }

    public void RemoveTournamentPlayer(int tournamentId, int playerId)
    {
        Dictionary<int, TournamentPlayer> players;
        if (_players.TryGetValue(tournamentId, out players) && players.Remove(playerId))
        {
            PlayersChanged(tournamentId);
        }
    }

    private TournamentData GetOrAdd(int tournamentId)
    {
        TournamentData data;
        if (!_tournaments.TryGetValue(tournamentId, out data))
        {
            data = new TournamentData();
            data.TournamentID = tournamentId;
            data.CanJoin = true;
            data.Registered = _signedTournaments.Contains(tournamentId);
            _tournaments.Add(tournamentId, data);
        }
        return data;
    }

    private Dictionary<int, TournamentPlayer> GetOrAddPlayers(int tournamentId)
    {
        Dictionary<int, TournamentPlayer> players;
        if (!_players.TryGetValue(tournamentId, out players))
        {
            players = new Dictionary<int, TournamentPlayer>();
            _players.Add(tournamentId, players);
        }
        return players;
    }

    private TournamentData FindFirst(Predicate<TournamentData> match)
    {
        List<TournamentData> found = GetTournaments().FindAll(match);
        if (found.Count == 0)
        {
            return null;
        }
        found.Sort(CompareByStart);
        return found[0];
    }

    private static int CompareByStart(TournamentData x, TournamentData y)
    {
        int byStart = x.TournamentStart.CompareTo(y.TournamentStart);
        return byStart != 0 ? byStart : x.TournamentID.CompareTo(y.TournamentID);
    }

    /// <summary>
    /// Bits as numbered by TournamentFlagType; the special type is the number in its four bits.
    /// </summary>
    private static void ApplyFlags(TournamentData data, BitArray32 flags)
    {
        data.CanJoin = flags[(int)TournamentFlagType.CAN_JOIN_TOURNAMENT_BUTTON];
        data.CanLeave = flags[(int)TournamentFlagType.CAN_LEAVE_TOURNAMENT_BUTTON];
        data.IsSpecial = flags[(int)TournamentFlagType.SPECIAL_TOURNAMENT];
        data.IsPromoted = flags[(int)TournamentFlagType.PROMOTED_TOURNAMENT];
        data.GameType = flags[(int)TournamentFlagType.GAMETYPE_OMAHA] ? GameType.POKER_OMAHA
            : flags[(int)TournamentFlagType.GAMETYPE_5CARD_DRAW] ? GameType.POKER_5CARD_DRAW
            : GameType.POKER_TEXAS;

        int specialType = 0;
        for (int bit = 0; bit < 4; bit++)
        {
            if (flags[(int)TournamentFlagType.SPECIAL_TYPE_1_BIT + bit])
            {
                specialType |= 1 << bit;
            }
        }
        data.SpecialType = specialType;
    }

    /// <summary>
    /// Stacks and our standing from the room's players still in play.
    /// </summary>
    private void PlayersChanged(int tournamentId)
    {
        TournamentData data = GetTournamentData(tournamentId);
        Dictionary<int, TournamentPlayer> players;
        if (data == null || !_players.TryGetValue(tournamentId, out players))
        {
            return;
        }

        List<TournamentPlayer> playing = new List<TournamentPlayer>();
        foreach (TournamentPlayer player in players.Values)
        {
            if (player.Status == TournamentPlayerStatus.PLAYING)
            {
                playing.Add(player);
            }
        }
        playing.Sort((x, y) => y.Stack.CompareTo(x.Stack));

        ulong total = 0;
        foreach (TournamentPlayer player in playing)
        {
            total += player.Stack;
        }
        data.MaxStack = playing.Count > 0 ? playing[0].Stack : 0;
        data.MinStack = playing.Count > 0 ? playing[playing.Count - 1].Stack : 0;
        data.AverageStack = playing.Count > 0 ? total / (ulong)playing.Count : 0;

        int ourId = Singleton<PlayerManager>.Instance != null ? Singleton<PlayerManager>.Instance.OurPlayerID.Value : 0;
        data.CurrentStanding = playing.FindIndex(x => x.PlayerInfoMini != null && x.PlayerInfoMini.ID == ourId) + 1;

        if (OnTournamentDataChanged != null)
        {
            OnTournamentDataChanged(data);
        }
    }

    /// <summary>
    /// Raises the data event, and the started event when the tournament has just started.
    /// </summary>
    private void Changed(TournamentData data, TournamentStatusType oldStatus)
    {
        if (OnTournamentDataChanged != null)
        {
            OnTournamentDataChanged(data);
        }

        if (!IsStarted(oldStatus) && IsStarted(data.TournamentStatus) && OnTournamentsStartedChanged != null)
        {
            OnTournamentsStartedChanged(new List<int> { data.TournamentID });
        }
    }

    private static bool IsStarted(TournamentStatusType status)
    {
        return status >= TournamentStatusType.LATE_SIGNUP && status < TournamentsStatuses.FINISHED;
    }
}
