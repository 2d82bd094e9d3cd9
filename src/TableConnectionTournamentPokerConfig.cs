using System.IO;

/// <summary>
/// IGM_TOURNAMENT_POKER_CONFIG on a table: the details (prizes, blinds, clock) of the table's
/// tournament. Payload: TournamentPokerConfig.
/// </summary>
public class TableConnectionTournamentPokerConfig : TableConnectionMessageHandler
{
    public TableConnectionTournamentPokerConfig(TableConnection tableConnection)
        : base(tableConnection)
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
