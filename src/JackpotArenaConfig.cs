/*
 * Holds one arena round's settings; GetMaxPrize sorts Prizes ascending in place and returns the
 * last element.
 */
using System.Collections.Generic;

public class JackpotArenaConfig
{
	public int Round;
	public string ArenaType;
	public string BuyinType;
	public long BuyinValue;
	public List<long> Prizes;
	public int TemplateId;
	public bool IsActive;
	public long StartingTimestamp;
	public long ClosingTimestamp;

	public long GetMaxPrize()
	{
        Prizes.Sort();

		return Prizes[Prizes.Count - 1];
	}
}
