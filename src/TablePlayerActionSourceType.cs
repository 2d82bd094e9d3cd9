/// <summary>
/// Where a table action came from: game, dialog, list or config.
/// </summary>
public enum TablePlayerActionSourceType
{
    GAME = 0,
    DIALOG = 1,
    LIST = 2,
    CONFIG = 3
}
