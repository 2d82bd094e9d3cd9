/// <summary>
/// A mission card's data, set by MissionService from a MissionConfig and the mission's
/// description.
/// </summary>
public class MissionModel
{
    public string ID;
    public int Slot;
    public int Counter;
    public int Target;
    public string Group;
    public string PrizeType;
    public long PrizeValue;
    public long DeadlineTimestamp;
    public int VipPoints;
    public bool Abortable;
    public string Description;
}
