/*
 * One collection milestone with its claimed flag, level count and prizes.
 */
using System.Collections.Generic;

public class CashGrindCollectionItem
{
    public string item;
    public bool claimed;
    public int levels_count;
    public List<CashGrindPrize> prizes;
}
