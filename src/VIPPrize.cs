/// <summary>
/// A VIP prize waiting to be claimed; Type is a prize kind such as "gc" or "gift_points".
/// </summary>
public class VIPPrize
{
    public string Type;
    public int Value;
}
