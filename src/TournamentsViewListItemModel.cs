/// <summary>
/// A tournament as an entry of the tournament lists; its values are read from the tournament's
/// current data.
/// </summary>
public class TournamentsViewListItemModel
{
    /// <summary>
    /// Every property below reads through this reference on each access. The item therefore
    /// reflects later changes to the same TournamentData object, and a null reference makes every
    /// getter throw.
    /// </summary>
    public TournamentData TournamentData { get; private set; }

    public TournamentsViewListItemModel(TournamentData tournamentData)
    {
        TournamentData = tournamentData;
    }

    public int TournamentID
    {
        get { return TournamentData.TournamentID; }
    }

    public int TemplateID
    {
        get { return TournamentData.TemplateID; }
    }

    public string Name
    {
        get { return TournamentData.Name; }
    }

    /// <summary>
    /// BuyIn and Rebuy are unsigned 64-bit values passed through unchanged.
    /// </summary>
    public ulong BuyIn
    {
        get { return TournamentData.BuyIn; }
    }

    public ulong Rebuy
    {
        get { return TournamentData.Rebuy; }
    }

    public int PlayersSigned
    {
        get { return TournamentData.PlayersSigned; }
    }

    public int PlayersMax
    {
        get { return TournamentData.PlayersMax; }
    }

    /// <summary>
    /// The start is passed through as the raw long, with no conversion.
    /// </summary>
    public long TournamentStart
    {
        get { return TournamentData.TournamentStart; }
    }

    /// <summary>
    /// Whether a tournament is sit and go is decided by TournamentData itself.
    /// </summary>
    public bool IsSitAndGo()
    {
        return TournamentData.IsSitAndGo();
    }
}
