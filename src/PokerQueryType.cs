/// <summary>
/// Query answers and actions, with NONE at zero and values running up through show and muck.
/// </summary>
public enum PokerQueryType
{
    NONE = 0,
    YES = 1,
    NO = 2,
    CHECK = 3,
    CALL = 4,
    RAISE = 5,
    RAISE_DOUBLE = 6,
    BRING_IN = 7,
    COMPLETE = 8,
    FOLD = 9,
    DRAW = 10,
    DEAL = 11,
    SHOW = 12,
    MUCK = 13
}
