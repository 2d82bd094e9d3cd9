/// <summary>
/// Loads the TournamentIcons asset from Resources on the first request and caches it in a static
/// field, so later calls return the cached asset.
/// </summary>
public class TournamentUtilities
{
    private static TournamentIcons _tournamentIcons;

    public static TournamentIcons GetTournamentIcons()
    {
        Initialize();
        return _tournamentIcons;
    }
    
    private static void Initialize()
    {
        if (_tournamentIcons == null)
        {
            _tournamentIcons = UnityEngine.Resources.Load<TournamentIcons>("TournamentIcons");
        }
    }
}
