using System.Collections.Generic;
using System.IO;

/// <summary>
/// IGM_TOURNAMENT_POKER_STANDINGS: the players of the table's tournament with stacks and places.
/// Payload: int32 tournament id, int32 n, n x TournamentPlayer.
/// </summary>
public class TableConnectionTournamentPokerStanding : TableConnectionMessageHandler
{
    public TableConnectionTournamentPokerStanding(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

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
