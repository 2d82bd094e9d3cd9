/// <summary>
/// Tournament stages in order; CLOSE and ABORT hold the highest values, so a check of CLOSE or
/// higher matches both.
/// </summary>
public enum TournamentStatusType
{
    NONE = 0,
    OPEN = 1,
    SIGNUP = 2,
    LATE_SIGNUP = 3,
    AFTER_SIGNUP = 4,
    PUSH_TABLES = 5,
    ROUND = 6,
    CLOSE = 7,
    ABORT = 8
}
