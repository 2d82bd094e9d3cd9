using System.Collections.Generic;

/// <summary>
/// VIP points and extra prizes that come with buying value of currency ("gc" or "gift_points") in
/// the shop (JSON).
/// </summary>
public class VipBundle
{
    public long value;
    public string currency;
    public int vip_points;
    public List<BundlePrize> prizes;
}
