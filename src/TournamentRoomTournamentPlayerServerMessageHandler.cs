using System.IO;

/// <summary>
/// A player's state during play: the tournament id, the player id, then status, table, stack and
/// place.
/// </summary>
public class TournamentRoomTournamentPlayerServerMessageHandler : MessageHandler
{
    public TournamentRoomTournamentPlayerServerMessageHandler(TournamentRoomConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int tournamentId = reader.ReadInt32();
        int playerId = reader.ReadInt32();
        var player = new TournamentPlayer();
        player.DeserializeServer(reader);
        Singleton<TournamentsManager>.Instance.UpdateTournamentPlayerServer(tournamentId, playerId, player);
    }
}
