/// <summary>
/// Identifies the grind item kinds (card, ring, trophy), numbered from one.
/// </summary>
public enum CashGrindItemType
{
    CARD = 1,
    RING = 2,
    TROPHY = 3
}
