/// <summary>
/// Whether a mission may be aborted, refused kindly, or refused by force.
/// </summary>
public enum MissionAbortable
{
    allow = 0,
    disallow_kindly = 1,
    disallow_force = 2
}
