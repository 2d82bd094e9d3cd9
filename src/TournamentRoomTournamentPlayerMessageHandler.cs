using System.IO;

/// <summary>
/// One player of the room's tournament, new or changed: the tournament id, then the player.
/// </summary>
public class TournamentRoomTournamentPlayerMessageHandler : MessageHandler
{
    public TournamentRoomTournamentPlayerMessageHandler(TournamentRoomConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int tournamentId = reader.ReadInt32();
        var player = new TournamentPlayer();
        player.Deserialize(reader);
        Singleton<TournamentsManager>.Instance.UpdateTournamentPlayer(tournamentId, player);
    }
}
