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

        TournamentRoomTournamentPlayersMessageHandler.ReadPlayers(reader);
    }
}
