using System.IO;

/// <summary>
/// A tournament gone from the list: its id.
/// </summary>
public class VirtualLobbyTournamentRemoveMessageHandler : MessageHandler
{
    public VirtualLobbyTournamentRemoveMessageHandler(VirtualLobbyConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int tournamentId = reader.ReadInt32();
        Singleton<TournamentsManager>.Instance.RemoveTournament(tournamentId);
    }
}
