/// <summary>
/// IsOpen is false when MaxPrizePool is zero, before OpenTimestamp or from CloseTimestamp onward; a
/// zero or negative timestamp sets no bound. Free entry needs CanHaveFreeEntry and server time
/// strictly after FreeEntryTimestamp.
/// </summary>
public class PlayArenaButtonModel : Model
{
	public bool Placeholder;
	public long MaxPrizePool;
	public long OpenTimestamp;
	public long CloseTimestamp;
	public bool CanHaveFreeEntry;
	public long FreeEntryTimestamp;
	public int TicketsCount;

	public bool IsOpen
	{
		get
		{
			if (MaxPrizePool == 0)
			{
				return false;
			}

			long currentTime = TimeUtils.GetCurrentServerTime();
			if (OpenTimestamp > 0 && currentTime < OpenTimestamp)
			{
				return false;
			}

			if (CloseTimestamp > 0 && currentTime >= CloseTimestamp)
			{
				return false;
			}

			return true;
		}
	}

	public bool FreeEntryAvailable
	{
		get
		{
			long currentTime = TimeUtils.GetCurrentServerTime();
			return CanHaveFreeEntry && currentTime > FreeEntryTimestamp;
		}
	}
}
