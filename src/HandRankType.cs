/// <summary>
/// Poker hand ranks in order from weakest to strongest, starting at one.
/// </summary>
public enum HandRankType
{
    HIGH_CARD = 1,
    ONE_PAIR,
    TWO_PAIRS,
    THREE_OF_A_KIND,
    STRAIGHT,
    FLUSH,
    FULL_HOUSE,
    FOUR_OF_A_KIND,
    STRAIGHT_FLUSH,
    ROYAL_STRAIGHT_FLUSH
}
