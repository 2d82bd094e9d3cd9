using System.IO;

/// <summary>
/// Details of several tournaments: an int32 count, then that many tournament poker configs.
/// </summary>
public class VirtualLobbyTournamentsPokerConfig : MessageHandler
{
    public VirtualLobbyTournamentsPokerConfig(VirtualLobbyConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            var config = new TournamentPokerConfig();
            config.Deserialize(reader);
            Singleton<TournamentsManager>.Instance.UpdateTournamentPokerConfig(config);
        }
    }
}
