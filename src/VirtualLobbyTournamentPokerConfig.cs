using System.IO;

/// <summary>
/// One tournament's details: prizes, blinds, clock and table settings.
/// </summary>
public class VirtualLobbyTournamentPokerConfig : MessageHandler
{
    public VirtualLobbyTournamentPokerConfig(VirtualLobbyConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var config = new TournamentPokerConfig();
        config.Deserialize(reader);
        Singleton<TournamentsManager>.Instance.UpdateTournamentPokerConfig(config);
    }
}
