using System.Collections.Generic;

/// <summary>
/// Grind points after a hand (JSON): the points of each card level of the current ring, and the
/// points given per stake.
/// </summary>
public class CashGrindStatus
{
    public List<long> level_points;
    public List<long> points_per_stake;
}
