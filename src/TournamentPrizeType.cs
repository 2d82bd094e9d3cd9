/// <summary>
/// Prize kinds a tournament can award, numbered 0 to 19. The win window sums game chips, gift
/// points, the three arena tickets, VIP points and arena grind points, and ignores every other
/// kind.
/// </summary>
public enum TournamentPrizeType
{
    ETP_NONE = 0,
    ETP_VIP = 1,
    ETP_GAME_CHIPS = 2,
    ETP_REAL_MONEY = 3,
    ETP_BUYIN = 4,
    ETP_SPECIAL = 5,
    ETP_VIP_GOLD = 6,
    ETP_MEDAL_BLUE = 7,
    ETP_MEDAL_GREEN = 8,
    ETP_MEDAL_RED = 9,
    ETP_MEDAL_GOLD = 10,
    ETP_MEDAL_SILVER = 11,
    ETP_MEDAL_PURPLE = 12,
    ETP_PRIZE_POOL_SHARE = 13,
    ETP_POKER_TICKET_BRONZE_ARENA = 14,
    ETP_POKER_TICKET_SILVER_ARENA = 15,
    ETP_POKER_TICKET_GOLDEN_ARENA = 16,
    ETP_VIP_POINTS = 17,
    ETP_GIFT_POINTS = 18,
    ETP_ARENA_GRIND_POINTS = 19
}
