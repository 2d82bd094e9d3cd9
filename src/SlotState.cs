/// <summary>
/// States of a table slot. Values 0 to 10 mirror SeatStatusType, 11 to 21 equal GameActionType plus
/// eleven (POST_SB 0 becomes 11, RAISE_DOUBLE 10 becomes 21), and 22 onward are slot-only states.
/// </summary>
public enum SlotState
{
    NONE = 0,
    EMPTY = 1,
    RESERVED = 2,
    SITTING_DOWN = 3,
    ACTIVE = 4,
    SIT_OUT = 5,
    NOT_PRESENT = 6,
    DISCONNECT = 7,
    DISCONNECT_PROTECTED = 8,
    WAITING_FOR_BB = 9,
    AUTO_REBUY = 10,
    POST_SB = 11,
    POST_BB = 12,
    RAISE = 13,
    BET = 14,
    CALL = 15,
    CHECK = 16,
    FOLD = 17,
    POST_JOIN = 18,
    POST_DEAD = 19,
    POST_ANTE = 20,
    RAISE_DOUBLE = 21,
    SIT_DOWN = 22,
    INVITE = 23,
    NORMAL = 24,
    SHOWDOWN = 25,
    TIMER = 26,
    POST_FOLD = 27,
    ALL_IN = 28,
    POST_ALL_IN = 29,
    WIN = 30,
    SHOW_CARDS = 31,
    NOSHOW_CARDS = 32,
    DRAW_CARDS = 33,
    CLEAN = 34,
    DEALER_CARD = 35
}
