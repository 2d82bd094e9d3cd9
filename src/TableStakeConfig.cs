/// <summary>
/// A cash table stake: its blinds and the buy-in range, with the buy-in asked for by default.
/// </summary>
public class TableStakeConfig
{
    public int StakesID;
    public long SmallBlind;
    public long BigBlind;
    public long MinBuyin;
    public long MaxBuyin;
    public long TargetBuyin;
}
