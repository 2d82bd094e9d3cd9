using System.IO;

/// <summary>
/// A tournament's running state: its id, then the server part of its config.
/// </summary>
public class VirtualLobbyTournamentServerMessageHandler : MessageHandler
{
    public VirtualLobbyTournamentServerMessageHandler(VirtualLobbyConnection connection) : base(connection)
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
