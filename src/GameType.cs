/// <summary>
/// Poker variants numbered from zero, with UNDEFINED placed last at eleven, after dealer's choice.
/// </summary>
public enum GameType
{
    POKER_TEXAS = 0,
    POKER_OMAHA = 1,
    POKER_OMAHA_HI_LOW = 2,
    POKER_TAHOE = 3,
    POKER_PINEAPPLE = 4,
    POKER_CRAZYPINEAPPLE = 5,
    POKER_5CARD_DRAW = 6,
    POKER_7CARD_STUD = 7,
    POKER_7CARD_STUD_HI_LOW = 8,
    POKER_5CARD_STUD = 9,
    POKER_DEALERS_CHOICE = 10,
    UNDEFINED = 11
}
