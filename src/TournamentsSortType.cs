/// <summary>
/// Sort keys for the tournament list: name, buy-in, start time, or players signed.
/// </summary>
public enum TournamentsSortType
{
    NAME,
    BUYIN,
    TOURNAMENT_START,
    PLAYERS_SIGNED
}
