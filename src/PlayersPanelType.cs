/// <summary>
/// Selects which players panel is shown: buddies, table players, or table buddies.
/// </summary>
public enum PlayersPanelType
{
    BUDDIES_PANEL = 0,
    TABLE_PLAYERS_PANEL = 1,
    TABLE_BUDDIES_PANEL = 2
}
