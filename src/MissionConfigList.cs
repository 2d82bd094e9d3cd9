/// <summary>
/// The server's mission list (JSON); no mission may be aborted until abort_block_timestamp.
/// </summary>
public class MissionConfigList
{
    public MissionConfig[] missions;
    public long abort_block_timestamp;
}
