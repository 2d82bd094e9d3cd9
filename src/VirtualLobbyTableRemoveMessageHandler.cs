/*
 * Drops one stake config from the lobby tables model for the current game number and the given
 * game type. The model's listeners are notified only when an entry was actually removed.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A cash table stake gone from the lobby: int32 game type, int32 stake id.
/// </summary>
public class VirtualLobbyTableRemoveMessageHandler : MessageHandler
{
    public VirtualLobbyTableRemoveMessageHandler(VirtualLobbyConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var gameType = (GameType)reader.ReadInt32();
        int stakesId = reader.ReadInt32();

        TablesSummaryModel model = Singleton<DashboardModelsContainer>.Instance.TablesSummaryModel;
        Dictionary<int, TableStakeConfig> configs = model.GetStakesConfig(Singleton<ConnectionManager>.Instance.GameNumber, gameType);
        // Remove returns false for an unknown stake id, so a repeated or stale removal changes
        // nothing and raises no event.
        if (configs.Remove(stakesId) && model.OnStakesConfigChanges != null)
        {
            model.OnStakesConfigChanges();
        }
    }
}
