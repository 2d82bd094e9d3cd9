using System.IO;

/// <summary>
/// The whole tournaments list: an int32 count, then that many tournament configs.
/// </summary>
public class VirtualLobbyTournamentsMessageHandler : MessageHandler
{
    public VirtualLobbyTournamentsMessageHandler(VirtualLobbyConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            var config = new TournamentConfig();
            config.Deserialize(reader);
            Singleton<TournamentsManager>.Instance.UpdateTournament(config);
        }
    }
}
