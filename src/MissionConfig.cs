/// <summary>
/// A mission as the server sends it (JSON). abortable is 0 when the mission may be aborted.
/// </summary>
public class MissionConfig
{
    public string id;
    public int slot;
    public int counter;
    public int target;
    public string group;
    public string prize_type;
    public long prize_value;
    public long deadline_timestamp;
    public int vip_points;
    public int abortable;
}
