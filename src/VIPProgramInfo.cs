using System.Collections.Generic;

/// <summary>
/// The player's VIP status: the zero-based level, the points collected and the points the next
/// level requires, and the prizes waiting to be claimed.
/// </summary>
public class VIPProgramInfo
{
    public int CurrentLevel;
    public long Points;
    public long PointRequired;
    public List<VIPPrize> Prizes = new List<VIPPrize>();
}
