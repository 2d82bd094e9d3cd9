public enum TournamentStatusType
{
    /// <summary>
    /// Order matters: the window controller treats CLOSE and every higher value as finished.
    /// </summary>
    NONE = 0,
    OPEN = 1,
    SIGNUP = 2,
    LATE_SIGNUP = 3,
    AFTER_SIGNUP = 4,
    ROUND = 5,
    CLOSE = 6,
    ABORT = 7
}
