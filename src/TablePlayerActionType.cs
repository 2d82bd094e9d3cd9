/// <summary>
/// Actions a player takes at a table. Values jump from 14 to 20 and from 22 to 27, and the last two
/// follow implicitly as 28 and 29.
/// </summary>
public enum TablePlayerActionType
{
    QUICK_START = 0,
    CANCEL_QUICK_START = 1,
    SIT_DOWN = 2,
    STAND_UP = 3,
    SIT_OUT = 4,
    IM_BACK = 5,
    TAKE_SEAT = 6,
    ADD_MONEY = 7,
    REBUY = 8,
    REBUY_DOUBLE = 9,
    ADDON = 10,
    REBUY_PLUS_ADDON = 11,
    JOIN_WAITING_LIST = 12,
    LEAVE_WAITING_LIST = 13,
    FAST_NOW = 14,
    TRANSFER = 20,
    BOOT = 21,
    INVITE = 22,
    HAND_STRENGTH_METER = 27,
    STAND_UP_NEXT_HAND,
    SIT_OUT_NEXT_HAND
}
