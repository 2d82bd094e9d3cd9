using System.IO;

/// <summary>
/// One tournament's config (new or changed) for the tournaments list.
/// </summary>
public class VirtualLobbyTournamentMessageHandler : MessageHandler
{
    public VirtualLobbyTournamentMessageHandler(VirtualLobbyConnection connection) : base(connection)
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
