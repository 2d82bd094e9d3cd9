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
            { "vip_program_config", (connection, command, payload) =>
                Singleton<VIPManager>.Instance.Configs = JsonConvert.DeserializeObject<List<VIPProgramConfig>>(payload) },
            { "vip_program_info", (connection, command, payload) =>
                Singleton<VIPManager>.Instance.UpdateVIPStatus(JsonConvert.DeserializeObject<VIPProgramInfo>(payload)) },
            { "vip_bundles", (connection, command, payload) =>
                Singleton<ShopService>.Instance.UpdateVipData(JsonConvert.DeserializeObject<List<VipBundle>>(payload)) },
            { GameLogicClientSettingsCommand.COMMAND, GameLogicClientSettingsCommand.Execute },
            { "server_time", UpdateServerTime },
            { "jackpot_arena_info", UpdateJackpotArenas },
            { "progressive_bonus_info", UpdateProgressiveBonus },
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
        if (command == null || !_commands.TryGetValue(command, out consumer))
        {
            Debug.LogWarning("Game logic command without consumer: " + command);
            return false;
        }

        consumer(connection, command, payload);
        return true;
    }

    /// <summary>
    /// Reads command and JSON; a big message carries the JSON with an int32 byte count.
    /// </summary>
    public static void Read(Connection connection, BinaryReader reader, out string command, out string payload)
    {
        command = reader.ReadUTFString();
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
        Route(_connection, command, payload);
    }

    /// <summary>
    /// {"table_gid": "...", "status": CashGrindStatus}: points earned at a table.
    /// </summary>
    private static void UpdateCashGrindStatus(Connection connection, string command, string payload)
    {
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

        model.JackpotArenaTypes = data["arena_types"].ToObject<List<string>>();
        model.JackpotArenaTypeConfig = new Dictionary<string, List<JackpotArenaConfig>>();
        foreach (string arenaType in model.JackpotArenaTypes)
        {
            model.JackpotArenaTypeConfig[arenaType] = new List<JackpotArenaConfig>();
        }

        foreach (JackpotArenaConfig config in data["arenas"].ToObject<List<JackpotArenaConfig>>())
        {
            if (!model.JackpotArenaTypeConfig.ContainsKey(config.ArenaType))
            {
                model.JackpotArenaTypeConfig[config.ArenaType] = new List<JackpotArenaConfig>();
            }

            model.JackpotArenaTypeConfig[config.ArenaType].Add(config);
        }

        model.JackpotArenaBonusTypeConfig = data["bonus_timestamps"].ToObject<Dictionary<string, long>>();
    }

    /// <summary>
    /// {"ready", "ready_timestamp", "days_claimed", "level", "week_prizes": [{"type", "value"}]}: the daily
    /// bonus state; BonusStatusReady follows.
    /// </summary>
    private static void UpdateProgressiveBonus(Connection connection, string command, string payload)
    {
        JObject data = JObject.Parse(payload);
        ProgressiveBonusModel model = Singleton<DashboardModelsContainer>.Instance.ProgressiveBonusModel;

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
    /// {"timestamp": seconds}: the server's clock, which TimeUtils.GetCurrentServerTime follows.
    /// </summary>
    private static void UpdateServerTime(Connection connection, string command, string payload)
    {
        JObject data = JObject.Parse(payload);
        TimeUtils.ServerTimestamp = (long)data["timestamp"];
        TimeUtils.OurTimestamp = TimeUtils.GetTimestampNow();
    }
}
