/// <summary>
/// Tournament list filters: none, sit-and-go, or events.
/// </summary>
public enum TournamentsFilterType
{
    NONE,
    SIT_AND_GO,
    EVENTS
}
