/*
 * Reads a lobby game-logic message as a command name plus a JSON payload and dispatches it through
 * a static table to handlers. Most handlers parse the JSON, write it into shared singleton models,
 * then notify those models' listeners. Read and Route are public and static, so callers can decode
 * or dispatch without a handler instance; HandleInternal simply chains them. Unknown or null
 * commands are logged and dropped. Handlers run synchronously inside Route, so a parse exception
 * from a malformed payload passes out through Route.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Game-logic messages of the lobby: a command string, then its JSON (with an int32 byte count in
/// a big message). Each command goes to the part of the client that consumes it.
/// </summary>
public class VirtualLobbyGameLogicMessageHandler : MessageHandler
{
    /// <summary>
    /// Keys are exact, case-sensitive command strings, and each consumer gets the connection, the
    /// command name and the raw JSON. A duplicate key here would throw during type initialisation,
    /// so every command must appear only once.
    /// </summary>
    private static readonly Dictionary<string, Action<Connection, string, string>> _commands =
        new Dictionary<string, Action<Connection, string, string>>
        {
            { "auto_stakes", GameLogicAutoStakesCommand.Execute },
            { "cash_grind", GameLogicCashGrindCommand.Execute },
            { "cash_grind_basic_info", GameLogicCashGrindBasicInfoCommand.Execute },
            { "cash_grind_stakes_modifiers", GameLogicCashGrindStakesModifiersCommand.Execute },
            { "arena_grind_stakes_modifiers", GameLogicArenaGrindStakesModifiersCommand.Execute },
            { "cash_grind_status", UpdateCashGrindStatus },
            { "ab_tests", ABTestsMessageHandler.Execute },
            { "crm_promotion_info", (connection, command, payload) => Singleton<CrmService>.Instance.Parse(payload) },
            { "missions", (connection, command, payload) =>
                Singleton<MissionService>.Instance.DownloadData(JsonConvert.DeserializeObject<MissionConfigList>(payload)) },
            { "vip_program_config", UpdateVipConfig },
            { "vip_program_info", UpdateVipStatus },
            { "vip_bundles", (connection, command, payload) =>
                Singleton<ShopService>.Instance.UpdateVipData(JsonConvert.DeserializeObject<List<VipBundle>>(payload)) },
            { GameLogicClientSettingsCommand.COMMAND, GameLogicClientSettingsCommand.Execute },
            { "server_time", UpdateServerTime },
            { "jackpot_arena_info", UpdateJackpotArenas },
            { "progressive_bonus_info", UpdateProgressiveBonus },
            { PlayerManager.PLAYER_INFO_COMMAND, (connection, command, payload) => Singleton<PlayerManager>.Instance.UpdatePlayerInfo(payload) },
            { SpecialOfferManager.FIRST_TIME_OFFER_COMMAND, (connection, command, payload) => Singleton<SpecialOfferManager>.Instance.UpdateFirstTimeOfferData(payload) },
        };

    public VirtualLobbyGameLogicMessageHandler(VirtualLobbyConnection connection) : base(connection)
    {
    }

    /// <summary>
    /// Hands the command to its consumer; false when no consumer knows it.
    /// </summary>
    public static bool Route(Connection connection, string command, string payload)
    {
        Action<Connection, string, string> consumer;
        // The null check comes first because TryGetValue throws on a null key.
        if (command == null || !_commands.TryGetValue(command, out consumer))
        {
            Debug.LogWarning("Game logic command without consumer: " + command);
            return false;
        }

        Debug.Log("Game logic answer: " + command);
        consumer(connection, command, payload);
        return true;
    }

    /// <summary>
    /// Reads command and JSON; a big message carries the JSON with an int32 byte count.
    /// </summary>
    public static void Read(Connection connection, BinaryReader reader, out string command, out string payload)
    {
        command = reader.ReadUTFString();
        // Only IGM_GAME_LOGIC_BIG_MESSAGE reads the long string form; every other message type
        // takes the normal form, so both message types can share this reader.
        payload = connection.HandledMessageType == MessageType.IGM_GAME_LOGIC_BIG_MESSAGE
            ? reader.ReadBigUTFString()
            : reader.ReadUTFString();
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        string command;
        string payload;
        Read(_connection, reader, out command, out payload);
        // Route's false result is ignored because an unknown command has already been logged.
        Route(_connection, command, payload);
    }

    /// <summary>
    /// {"table_gid": "...", "status": CashGrindStatus}: points earned at a table.
    /// </summary>
    private static void UpdateCashGrindStatus(Connection connection, string command, string payload)
    {
        // The table id and status are both read before the manager is called. A missing key yields
        // a null token, so both keys are needed.
        JObject data = JObject.Parse(payload);
        string tableGid = (string)data["table_gid"];
        CashGrindStatus status = data["status"].ToObject<CashGrindStatus>();
        Singleton<GrindManager>.Instance.UpdateCashGrindStatus(tableGid, status);
    }

    /// <summary>
    /// {"arena_types": [names in tier order], "arenas": [JackpotArenaConfig fields], "bonus_timestamps":
    /// {type: free-ticket time}}: replaces the jackpot arena configs.
    /// </summary>
    private static void UpdateJackpotArenas(Connection connection, string command, string payload)
    {
        JObject data = JObject.Parse(payload);
        JackpotArenaModel model = Singleton<DashboardModelsContainer>.Instance.JackpotArenaModel;

        // The type list is replaced first, and a fresh map gets an empty list for each listed
        // type. A type with no arenas therefore still has an entry that UpdateArenaButtons can
        // look up.
        model.JackpotArenaTypes = data["arena_types"].ToObject<List<string>>();
        model.JackpotArenaTypeConfig = new Dictionary<string, List<JackpotArenaConfig>>();
        foreach (string arenaType in model.JackpotArenaTypes)
        {
            model.JackpotArenaTypeConfig[arenaType] = new List<JackpotArenaConfig>();
        }

        // An arena whose type is missing from arena_types still gets a list, but only listed types
        // get a button below. Within a type, arenas keep payload order.
        foreach (JackpotArenaConfig config in data["arenas"].ToObject<List<JackpotArenaConfig>>())
        {
            if (!model.JackpotArenaTypeConfig.ContainsKey(config.ArenaType))
            {
                model.JackpotArenaTypeConfig[config.ArenaType] = new List<JackpotArenaConfig>();
            }

            model.JackpotArenaTypeConfig[config.ArenaType].Add(config);
        }

        // The bonus map is set before UpdateArenaButtons, which reads all three model fields.
        model.JackpotArenaBonusTypeConfig = data["bonus_timestamps"].ToObject<Dictionary<string, long>>();
        UpdateArenaButtons(model);
    }

    /// <summary>
    /// The play view's arena buttons (prize pool, open and close times, free entry, tickets) from the
    /// jackpot rounds; then the play and choose-arena models' listeners.
    /// </summary>
    private static void UpdateArenaButtons(JackpotArenaModel model)
    {
        DashboardModelsContainer container = Singleton<DashboardModelsContainer>.Instance;
        foreach (string arenaType in model.JackpotArenaTypes)
        {
            PlayArenaButtonModel button = container.PlayModel.GetArenaButtonModel(arenaType);
            // Only the jackpot round feeds the button; if no such round exists, the prize pool and
            // both timestamps fall back to 0.
            JackpotArenaConfig jackpot = model.JackpotArenaTypeConfig[arenaType].Find(x => x.Round == JackpotArenaUtilities.ROUND_JACKPOT);
            // A prize pool shows only for an active jackpot with at least one prize; an inactive
            // jackpot with prizes still gets 0.
            button.MaxPrizePool = jackpot != null && jackpot.IsActive && jackpot.Prizes != null && jackpot.Prizes.Count > 0 ? jackpot.GetMaxPrize() : 0;
            button.OpenTimestamp = jackpot != null ? jackpot.StartingTimestamp : 0;
            button.CloseTimestamp = jackpot != null ? jackpot.ClosingTimestamp : 0;
            long freeEntry;
            // A type without a bonus timestamp gets CanHaveFreeEntry false and FreeEntryTimestamp
            // 0, because TryGetValue sets the out value to its default on a miss.
            button.CanHaveFreeEntry = model.JackpotArenaBonusTypeConfig.TryGetValue(arenaType, out freeEntry);
            button.FreeEntryTimestamp = freeEntry;
            button.TicketsCount = JackpotArenaUtilities.GetTicketCount(arenaType);
        }
        // ArenaOrder is filled only while empty, so the first message fixes the order and later
        // messages neither append nor reorder.
        if (container.PlayModel.ArenaOrder.Count == 0)
        {
            container.PlayModel.ArenaOrder.AddRange(model.JackpotArenaTypes);
        }

        // Each of the four listeners is invoked if set, and only after every button has been
        // updated.
        foreach (Action listener in new[] { container.PlayModel.OnArenaInfoUpdated, container.PlayModel.OnArenaBonusUpdated,
            container.ChooseArenaModel.OnArenaInfoUpdated, container.ChooseArenaModel.OnArenaBonusUpdated })
        {
            if (listener != null)
            {
                listener();
            }
        }
    }

    /// <summary>
    /// {"ready", "ready_timestamp", "days_claimed", "level", "week_prizes": [{"type", "value"}]}: the daily
    /// bonus state; BonusStatusReady follows.
    /// </summary>
    private static void UpdateProgressiveBonus(Connection connection, string command, string payload)
    {
        JObject data = JObject.Parse(payload);
        ProgressiveBonusModel model = Singleton<DashboardModelsContainer>.Instance.ProgressiveBonusModel;

        // The level and prize list are set before the three Value fields, so code reacting to
        // those values finds the new level and week prizes already in place.
        model.CurrentLevel = (int)data["level"];
        model.WeekPrizes = new List<ProgressiveBonusPrizeModel>();
        foreach (JToken prize in (JArray)data["week_prizes"])
        {
            model.WeekPrizes.Add(new ProgressiveBonusPrizeModel
            {
                Type = (ProgressiveBonusPrizeModelType)(int)prize["type"],
                Value = (long)prize["value"],
            });
        }

        model.DaysClaimed.Value = (int)data["days_claimed"];
        model.BonusReadyTimestamp.Value = (long)data["ready_timestamp"];
        model.BonusReady.Value = (bool)data["ready"];

        if (model.BonusStatusReady != null)
        {
            model.BonusStatusReady();
        }
    }

    /// <summary>
    /// [VIPProgramConfig]: the levels; the VIP page's model gets their benefits.
    /// </summary>
    private static void UpdateVipConfig(Connection connection, string command, string payload)
    {
        // The manager gets the full config list and the page model gets a projection of it; both
        // replace what was there before rather than merging.
        List<VIPProgramConfig> configs = JsonConvert.DeserializeObject<List<VIPProgramConfig>>(payload);
        Singleton<VIPManager>.Instance.Configs = configs;
        VipProgramModel model = Singleton<DashboardModelsContainer>.Instance.VipProgramModel;
        // ConvertAll keeps list order, so LevelsInfo[i] describes the same level as Configs[i].
        model.LevelsInfo = configs.ConvertAll(c => new VipProgramModel.LevelInfo
        {
            LevelBonus = c.level_bonus,
            HappyHoursPercent = c.happy_hours_percent,
            DailyBonusFactor = c.daily_bonus_factor,
            MissionsFactor = c.missions_factor,
            GrindCaseFactor = c.grind_case_factor,
            FreeArenaName = c.free_arena,
        });
        if (model.OnConfigReady != null)
        {
            model.OnConfigReady();
        }
    }

    /// <summary>
    /// VIPProgramInfo: the player's level, points and prizes to claim, for the manager and the VIP page.
    /// </summary>
    private static void UpdateVipStatus(Connection connection, string command, string payload)
    {
        VIPProgramInfo status = JsonConvert.DeserializeObject<VIPProgramInfo>(payload);
        VipProgramModel model = Singleton<DashboardModelsContainer>.Instance.VipProgramModel;
        model.VipLevel = status.CurrentLevel;
        model.CurrentPoints = (int)status.Points;
        model.LevelPoints = (int)status.PointRequired;
        // A null prize list counts the same as an empty one.
        model.ClaimPrizes = status.Prizes != null && status.Prizes.Count > 0;
        // The page model is filled before the manager update, and OnDataChanged runs last.
        Singleton<VIPManager>.Instance.UpdateVIPStatus(status);
        if (model.OnDataChanged != null)
        {
            model.OnDataChanged();
        }
    }

    /// <summary>
    /// {"timestamp": seconds}: the server's clock, which TimeUtils.GetCurrentServerTime follows.
    /// </summary>
    private static void UpdateServerTime(Connection connection, string command, string payload)
    {
        JObject data = JObject.Parse(payload);
        // The server stamp and a local stamp taken on receipt form one pair, and both are always
        // written together here.
        TimeUtils.ServerTimestamp = (long)data["timestamp"];
        TimeUtils.OurTimestamp = TimeUtils.GetTimestampNow();
    }
}
