/// <summary>
/// Maintenance state from MaintenanceFeed: error text, in-progress flag, start and end timestamps.
/// </summary>
public class MaintenanceInfo
{
	public string Error;

	public bool InProgress;

	public long Start;

	public long End;
}
