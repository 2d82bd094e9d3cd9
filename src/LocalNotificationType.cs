/// <summary>
/// Categories of local notifications: bonus, jackpot arena, mission and tournament.
/// </summary>
public enum LocalNotificationType
{
    BONUS = 0,
    JACKPOT_ARENA = 1,
    MISSION = 2,
    TOURNAMENT = 3
}
