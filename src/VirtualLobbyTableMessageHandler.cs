using System.Collections.Generic;
using System.IO;

/// <summary>
/// A cash table stake of the lobby: int32 game type, int32 stake id, then int64 small blind, big
/// blind, minimum, maximum and default buy-in.
/// </summary>
public class VirtualLobbyTableMessageHandler : MessageHandler
{
    public VirtualLobbyTableMessageHandler(VirtualLobbyConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var gameType = (GameType)reader.ReadInt32();
        var config = new TableStakeConfig();
        config.StakesID = reader.ReadInt32();
        config.SmallBlind = reader.ReadInt64();
        config.BigBlind = reader.ReadInt64();
        config.MinBuyin = reader.ReadInt64();
        config.MaxBuyin = reader.ReadInt64();
        config.TargetBuyin = reader.ReadInt64();

        TablesSummaryModel model = Singleton<DashboardModelsContainer>.Instance.TablesSummaryModel;
        Dictionary<int, TableStakeConfig> configs = model.GetStakesConfig(Singleton<ConnectionManager>.Instance.GameNumber, gameType);
        configs[config.StakesID] = config;

        if (model.OnStakesConfigChanges != null)
        {
            model.OnStakesConfigChanges();
        }
    }
}
