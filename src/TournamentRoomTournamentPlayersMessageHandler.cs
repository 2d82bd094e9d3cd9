using System.Collections.Generic;
using System.IO;

/// <summary>
/// All players of the room's tournament: the tournament id, an int32 count, then the players.
/// </summary>
public class TournamentRoomTournamentPlayersMessageHandler : MessageHandler
{
    public TournamentRoomTournamentPlayersMessageHandler(TournamentRoomConnection connection) : base(connection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        ReadPlayers(reader);
    }

    /// <summary>
    /// Reads a tournament id and its players (count, then each player) and hands them on to
    /// TournamentsManager; the table's standing carries the same payload.
    /// </summary>
    public static void ReadPlayers(BinaryReader reader)
    {
        int tournamentId = reader.ReadInt32();
        int count = reader.ReadInt32();
        var players = new List<TournamentPlayer>(count);
        for (int i = 0; i < count; i++)
        {
            var player = new TournamentPlayer();
            player.Deserialize(reader);
            players.Add(player);
        }

        Singleton<TournamentsManager>.Instance.UpdateTournamentPlayers(tournamentId, players);
    }
}
