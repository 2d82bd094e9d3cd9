/*
 * Keeps a cache of Player objects by id and holds our player's money, level and statistics as
 * observable fields. Initialize must run first, because it builds the profile feed and records our
 * id; profile requests made before it are dropped. UpdatePlayerInfo writes into the existing
 * ObservableField instances, so listeners keep their subscriptions, and any key missing from the
 * JSON leaves its field unchanged. Profile requests go through DataFeedDownloader. A parsed
 * profile refreshes the nick of an already cached player before the caller's callback runs, while
 * failures are only logged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Our player's id, money, level and statistics, and what is known of other players.
/// Our player's data comes from the game server: Initialize asks for it on the lobby's game-logic
/// channel (PLAYER_INFO_COMMAND), and the answer, or any later push, goes to UpdatePlayerInfo.
/// Public profiles (nick, avatar, best hand) of any player come from the portal feed
/// "PlayerBasicInfo", fetched at each request.
/// </summary>
public class PlayerManager : Singleton<PlayerManager>
{
    public const string PLAYER_INFO_COMMAND = "player_info_request";

    /// <summary>
    /// Handed to DataFeedDownloader.RequestFeedDataAsync with every profile request.
    /// </summary>
    private const int PROFILE_RETRIES = 2;

    public ObservableField<int> OurPlayerID = new ObservableField<int>();
    public PlayerInfoMoney OurPlayerInfoMoney = new PlayerInfoMoney();
    public PlayerInfo PlayerInfo = new PlayerInfo();
    public PlayerStats PlayerStats = new PlayerStats();

    /// <summary>
    /// Filled only by GetOrAddPlayer and never emptied here, so GetPlayer returns null for any id
    /// that was never added.
    /// </summary>
    private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();
    private PlayerProfileFeed _profileFeed;

    /// <summary>
    /// Called once the session data is in: takes our player's id from it and asks the lobby for
    /// our player's info.
    /// </summary>
    public void Initialize(string xmlHost, int gameNumber)
    {
        // A second Initialize replaces the feed; requests already sent through the old feed still
        // call back as before.
        _profileFeed = new PlayerProfileFeed(xmlHost, gameNumber);

        MobileSessionParams sessionParams = Singleton<MobileAppParams>.Instance.GetSessionParams();
        // The entry is created before OurPlayerID is set, because setting Value notifies listeners
        // at once, and a listener that calls GetPlayer then already finds our player.
        Player ourPlayer = GetOrAddPlayer(sessionParams.PlayerID);
        ourPlayer.NewUserInfo = sessionParams.NewUserInfo;
        // If the session id equals the current value, no listener is notified, since
        // ObservableField.Value skips equal values.
        OurPlayerID.Value = sessionParams.PlayerID;

        RequestPlayerInfo();
    }

    /// <summary>
    /// Asks the game server for our player's info; the answer goes to UpdatePlayerInfo.
    /// </summary>
    public void RequestPlayerInfo()
    {
        ConnectionManager connectionManager = Singleton<ConnectionManager>.Instance;
        // Without a lobby connection the request is dropped after a warning, with no retry;
        // RequestPlayerInfo must be called again later.
        if (connectionManager == null || connectionManager.VirtualLobbyConnection == null)
        {
            Debug.LogWarning("PlayerManager: no lobby connection to ask for the player info");
            return;
        }

        // The body sent is {"action":"info"}; the answer arrives elsewhere and is passed to
        // UpdatePlayerInfo.
        connectionManager.VirtualLobbyConnection.SendGameLogicMessage(PLAYER_INFO_COMMAND, JsonConvert.SerializeObject(new { action = "info" }));
    }

    /// <summary>
    /// Our player's info as JSON; every key is optional, and only the keys present change:
    /// {"nick","pro","level","xp","gamechips","gold","bronze_tickets","silver_tickets",
    /// "golden_tickets","stats":{"cash_games_played","cash_games_money_won","cash_games_biggest_pot_won",
    /// "cash_games_biggest_stake_bb","biggest_bankroll"},"jackpot_arena_stats":{"&lt;arena type&gt;":{"arena_played"}}}.
    /// </summary>
    public void UpdatePlayerInfo(string json)
    {
        // A JSON literal null also deserializes to null, so it is ignored just like an empty
        // string.
        PlayerInfoData data = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<PlayerInfoData>(json);
        if (data == null)
        {
            return;
        }

        // The entry for the current OurPlayerID is added if it is missing, so the nick and pro
        // flag always have somewhere to go.
        Player ourPlayer = GetOrAddPlayer(OurPlayerID.Value);
        if (data.nick != null)
        {
            ourPlayer.Nick = data.nick;
        }
        if (data.pro.HasValue)
        {
            ourPlayer.Pro = data.pro.Value;
        }

        // Each value goes through the Value setter, so only a value that differs from the stored
        // one reaches listeners.
        if (data.level.HasValue) PlayerInfo.Level.Value = data.level.Value;
        if (data.xp.HasValue) PlayerInfo.XPPoints.Value = data.xp.Value;

        if (data.gamechips.HasValue) OurPlayerInfoMoney.Gamechips.Value = data.gamechips.Value;
        if (data.gold.HasValue) OurPlayerInfoMoney.Gold.Value = data.gold.Value;
        if (data.bronze_tickets.HasValue) OurPlayerInfoMoney.BronzeArenaTickets.Value = data.bronze_tickets.Value;
        if (data.silver_tickets.HasValue) OurPlayerInfoMoney.SilverArenaTickets.Value = data.silver_tickets.Value;
        if (data.golden_tickets.HasValue) OurPlayerInfoMoney.GoldenArenaTickets.Value = data.golden_tickets.Value;

        if (data.stats != null)
        {
            if (data.stats.cash_games_played.HasValue) PlayerStats.CashGamesPlayed.Value = data.stats.cash_games_played.Value;
            if (data.stats.cash_games_money_won.HasValue) PlayerStats.CashGamesMoneyWon.Value = data.stats.cash_games_money_won.Value;
            if (data.stats.cash_games_biggest_pot_won.HasValue) PlayerStats.CashGamesBiggestPotWon.Value = data.stats.cash_games_biggest_pot_won.Value;
            if (data.stats.cash_games_biggest_stake_bb.HasValue) PlayerStats.CashGamesBiggestStakeBB.Value = data.stats.cash_games_biggest_stake_bb.Value;
            if (data.stats.biggest_bankroll.HasValue) PlayerStats.BiggestBankroll.Value = data.stats.biggest_bankroll.Value;
        }

        if (data.jackpot_arena_stats != null)
        {
            // The map is rebuilt from scratch whenever the key is present and handed over whole.
            // For example, {"bronze":{"arena_played":4},"silver":null} gives one entry, bronze
            // with 4; silver is left out.
            Dictionary<string, JackpotArenaStatistics> arenaStatistics = new Dictionary<string, JackpotArenaStatistics>();
            foreach (KeyValuePair<string, JackpotArenaStatsData> pair in data.jackpot_arena_stats)
            {
                if (pair.Value != null)
                {
                    // arena_played is a plain int, so an arena object without that key counts as 0
                    // played.
                    arenaStatistics[pair.Key] = new JackpotArenaStatistics { ArenaPlayed = pair.Value.arena_played };
                }
            }
            PlayerStats.SetJackpotArenaStatistics(arenaStatistics);
        }
    }

    /// <summary>
    /// Null for a player not met yet.
    /// </summary>
    public Player GetPlayer(int playerId)
    {
        Player player;
        return _players.TryGetValue(playerId, out player) ? player : null;
    }

    /// <summary>
    /// Calls back with the player's nick and avatar URL; not at all when the portal cannot give them.
    /// </summary>
    public void RequestBasicPlayerInfoAsync(int playerId, Action<BasicPlayerInfo> onInfo)
    {
        // A JSON null avatar_url casts to null and becomes an empty string. The nick key itself is
        // always present, because OnProfileReceived rejects profiles without it.
        RequestProfile(playerId, profile => onInfo(new BasicPlayerInfo
        {
            ID = playerId,
            Nick = (string)profile["nick"] ?? string.Empty,
            AvatarURL = (string)profile["avatar_url"] ?? string.Empty
        }));
    }

    /// <summary>
    /// Calls back with the player's results; not at all when the portal cannot give them.
    /// </summary>
    public void RequestBasicPlayerResultsAsync(int playerId, Action<BasicPlayersResults> onResults)
    {
        // Only best_hand is read from the same profile; a JSON null gives an empty string.
        RequestProfile(playerId, profile => onResults(new BasicPlayersResults
        {
            ID = playerId,
            BestHand = (string)profile["best_hand"] ?? string.Empty
        }));
    }

    private Player GetOrAddPlayer(int playerId)
    {
        Player player;
        if (!_players.TryGetValue(playerId, out player))
        {
            player = new Player { ID = playerId };
            _players.Add(playerId, player);
        }
        return player;
    }

    private void RequestProfile(int playerId, Action<JObject> onProfile)
    {
        // Before Initialize the feed is null, so the callback never runs.
        if (_profileFeed == null)
        {
            Debug.LogWarning("PlayerManager: profile of player " + playerId + " asked for before Initialize");
            return;
        }

        // The success and failure callbacks both capture playerId for logging. On failure
        // onProfile is not called, so callers get no answer at all.
        _profileFeed.RequestAsync(playerId, payload => OnProfileReceived(playerId, payload, onProfile), () => OnProfileFailed(playerId, "no answer"), PROFILE_RETRIES);
    }

    private void OnProfileReceived(int playerId, string payload, Action<JObject> onProfile)
    {
        JObject profile;
        try
        {
            // JObject.Parse throws a JsonReaderException, which derives from JsonException, for
            // malformed text or a top-level array, and both end in OnProfileFailed.
            profile = JObject.Parse(payload);
        }
        catch (JsonException e)
        {
            OnProfileFailed(playerId, e.Message);
            return;
        }

        // Matches the feed's error shape {"errors":[...]}. A body without nick is treated the same
        // way, so onProfile only ever sees profiles that have a nick key.
        if (profile["errors"] != null || profile["nick"] == null)
        {
            OnProfileFailed(playerId, payload);
            return;
        }

        // Only players already in the cache get the new nick; profiles of unknown ids are passed
        // on without being cached.
        Player player = GetPlayer(playerId);
        if (player != null)
        {
            player.Nick = (string)profile["nick"];
        }
        onProfile(profile);
    }

    private static void OnProfileFailed(int playerId, string reason)
    {
        Debug.LogWarning("PlayerManager: no profile for player " + playerId + ": " + reason);
    }

    /// <summary>
    /// action=PlayerBasicInfo&amp;player_id=N&amp;mode=json gives {"playerId","nick","avatar_url","best_hand"},
    /// or {"errors":[{"error","msg"}]}.
    /// </summary>
    private class PlayerProfileFeed : GDAPIDataFeed
    {
        public PlayerProfileFeed(string xmlHost, int gameNumber)
            : base(xmlHost, gameNumber)
        {
        }

        public void RequestAsync(int playerId, Action<string> onData, Action onFail, int retries)
        {
            // A SortedDictionary hands the parameters to FormatFeedURL ordered by key: action,
            // aff, mode, player_id.
            SortedDictionary<string, List<string>> urlParams = new SortedDictionary<string, List<string>>();
            urlParams.Add("action", GetSingleURLElement("PlayerBasicInfo"));
            urlParams.Add("player_id", GetSingleURLElement(playerId.ToString()));
            urlParams.Add("mode", GetSingleURLElement("json"));
            urlParams.Add("aff", GetSingleURLElement("0"));
            string url = FormatFeedURL(urlParams, true);
            Singleton<DataFeedDownloader>.Instance.RequestFeedDataAsync(url, onData, onFail, retries);
        }
    }

    /// <summary>
    /// Every member is nullable or a reference, so a key absent from the JSON stays null and
    /// UpdatePlayerInfo leaves the matching field alone.
    /// </summary>
    private class PlayerInfoData
    {
        public string nick;
        public bool? pro;
        public int? level;
        public long? xp;
        public long? gamechips;
        public int? gold;
        public int? bronze_tickets;
        public int? silver_tickets;
        public int? golden_tickets;
        public PlayerStatsData stats;
        public Dictionary<string, JackpotArenaStatsData> jackpot_arena_stats;
    }

    private class PlayerStatsData
    {
        public long? cash_games_played;
        public long? cash_games_money_won;
        public long? cash_games_biggest_pot_won;
        public long? cash_games_biggest_stake_bb;
        public long? biggest_bankroll;
    }

    private class JackpotArenaStatsData
    {
        public int arena_played;
    }
}
