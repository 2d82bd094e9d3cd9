using System.IO;

/// <summary>
/// IGM_TOURNAMENT on a table: the config of the table's tournament. Payload: TournamentConfig.
/// </summary>
public class TableConnectionTournamentMessageHandler : TableConnectionMessageHandler
{
    public TableConnectionTournamentMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var config = new TournamentConfig();
        config.Deserialize(reader);
        Singleton<TournamentsManager>.Instance.UpdateTournament(config);
    }
}
