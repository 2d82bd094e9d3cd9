/// <summary>
/// Prize kind keys as strings; GOLD maps to "gift_points" and VIP to "vip_points", so the names and
/// values differ.
/// </summary>
public static class PrizeType
{
    public const string GAMECHIPS = "gc";
    public const string GOLD = "gift_points";
    public const string FREE = "free";
    public const string BRONZE_TICKET = "bronze_ticket";
    public const string SILVER_TICKET = "silver_ticket";
    public const string GOLDEN_TICKET = "golden_ticket";
    public const string VIP = "vip_points";
}
