/// <summary>
/// The points and requirement for the current arena milestone.
/// </summary>
public class JackpotArenaGrindMilestoneItem 
{
    public long points;
    public long points_required;
}
