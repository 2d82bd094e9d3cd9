/*
 * One level of the current milestone, complete once points reach points_required.
 */
using System.Collections.Generic;

public class CashGrindMilestoneItem
{
    public string item;
    public bool claimed;
    public long points_required;
    public long points;
    public List<CashGrindPrize> prizes;
}
