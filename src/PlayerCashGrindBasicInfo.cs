/// <summary>
/// Cached counts of another player's completed grind and arena milestones, with the cache expiry.
/// </summary>
public class PlayerCashGrindBasicInfo
{
    public ObservableField<int> MilestonesCompleted = new ObservableField<int>();
    public ObservableField<int> ArenaMilestonesCompleted = new ObservableField<int>();
    public long CacheExpireTimestamp;
}
