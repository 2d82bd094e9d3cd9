/// <summary>
/// One level of the VIP program config (JSON): the points it needs and its benefits, which the VIP
/// page shows (VipProgramModel.LevelInfo).
/// </summary>
public class VIPProgramConfig
{
    public int level;
    public long points_required;
    public long level_bonus;
    public int happy_hours_percent;
    public float daily_bonus_factor;
    public float missions_factor;
    public float grind_case_factor;
    public string free_arena;
}
