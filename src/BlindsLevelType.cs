/// <summary>
/// Classifies a tournament blinds level as normal play, rebuys, a break, or tournament over.
/// </summary>
public enum BlindsLevelType
{
    NONE = 0,
    NORMAL = 1,
    REBUYS = 2,
    ADDON_BREAK = 3,
    BREAK = 4,
    TOURNAMENT_OVER = 5
}
