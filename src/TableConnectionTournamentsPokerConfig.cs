using System.IO;

/// <summary>
/// IGM_TOURNAMENTS_POKER_CONFIG on a table: several tournaments' details. Payload: int32 n, n x
/// TournamentPokerConfig.
/// </summary>
public class TableConnectionTournamentsPokerConfig : TableConnectionMessageHandler
{
    public TableConnectionTournamentsPokerConfig(TableConnection tableConnection)
        : base(tableConnection)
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
