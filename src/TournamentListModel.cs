using System;

/// <summary>
/// State of the tournaments list: the filter and the tournament to select; -1 selects none.
/// </summary>
public class TournamentListModel : Model
{
    public TournamentsFilterType Filter = TournamentsFilterType.NONE;
    public int TournamentIdToSelect = -1;
    public int MainTournamentId = -1;

    /// <summary>
    /// Raised after the fields above change.
    /// </summary>
    public Action Update;
}
