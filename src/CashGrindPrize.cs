/// <summary>
/// A prize given as a type string and an amount.
/// </summary>
public class CashGrindPrize
{
    public string type;
    public long value;
}
