/// <summary>
/// Betting actions a seat can take, with NONE last at eleven.
/// </summary>
public enum GameActionType
{
    POST_SB = 0,
    POST_BB = 1,
    RAISE = 2,
    BET = 3,
    CALL = 4,
    CHECK = 5,
    FOLD = 6,
    POST_JOIN = 7,
    POST_DEAD = 8,
    POST_ANTE = 9,
    RAISE_DOUBLE = 10,
    NONE = 11
}
