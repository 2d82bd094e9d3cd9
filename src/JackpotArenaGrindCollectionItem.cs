/*
 * One arena milestone with its claimed flag and prizes.
 */
using System.Collections.Generic;

public class JackpotArenaGrindCollectionItem
{
    public string item;
    public bool claimed;
    public List<CashGrindPrize> prizes;
}
