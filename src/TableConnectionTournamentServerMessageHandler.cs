using System.IO;

/// <summary>
/// IGM_TOURNAMENT_SERVER on a table: the running state of the table's tournament. Payload: int32
/// tournament id, TournamentConfigServer.
/// </summary>
public class TableConnectionTournamentServerMessageHandler : TableConnectionMessageHandler
{
    public TableConnectionTournamentServerMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int tournamentId = reader.ReadInt32();
        var server = new TournamentConfigServer();
        server.Deserialize(reader);
        Singleton<TournamentsManager>.Instance.UpdateTournamentServer(tournamentId, server);
    }
}
