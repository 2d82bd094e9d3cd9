/// <summary>
/// Player action choices numbered implicitly from zero, covering folds, checks, calls, sized
/// raises, draws and all-in.
/// </summary>
public enum PokerPlayerActionType
{
    CHECK_FOLD,
    FOLD,
    CHECK,
    CHECK_CALL_ANY,
    CALL,
    CALL_ANY,
    RAISE,
    RAISE_ANY,
    BET_POT,
    BRING_IN,
    COMPLETE,
    RAISE_DOUBLE,
    JOIN_QUERY_YES,
    JOIN_QUERY_NO,
    DRAW,
    ALLIN,
    RAISE_BET,
    RAISE_RAISE,
    RAISE_RERAISE,
    RAISE_CAP,
}
