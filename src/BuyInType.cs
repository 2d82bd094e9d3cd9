/// <summary>
/// Distinguishes an initial buy-in from a rebuy.
/// </summary>
public enum BuyInType
{
    BUY_IN,
    REBUY
}
