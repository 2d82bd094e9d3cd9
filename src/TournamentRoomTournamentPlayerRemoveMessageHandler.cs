using System.IO;

/// <summary>
/// A player gone from the room's tournament: the tournament id, then the player id.
/// </summary>
public class TournamentRoomTournamentPlayerRemoveMessageHandler : MessageHandler
{
    public TournamentRoomTournamentPlayerRemoveMessageHandler(TournamentRoomConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int tournamentId = reader.ReadInt32();
        int playerId = reader.ReadInt32();
        Singleton<TournamentsManager>.Instance.RemoveTournamentPlayer(tournamentId, playerId);
    }
}
