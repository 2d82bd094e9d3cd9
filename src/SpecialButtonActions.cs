/// <summary>
/// Actions a special button can trigger, such as a bonus, offers or the shop.
/// </summary>
public enum SpecialButtonActions
{
    PROGRESSIVE_BONUS = 0,
    CONNECT_PROFILE = 1,
    FIRST_TIME_OFFER = 2,
    FIRST_TIME_SUB_OFFER = 3,
    GRINDER_CASE = 4,
    SHOP = 5,
    JACKPOT_ARENA_TUTORIAL = 6
}
