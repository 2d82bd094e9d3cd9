/// <summary>
/// Kinds of entries that make up a recorded hand history.
/// </summary>
public enum HandHistoryElementType
{
    GAME_ACTION = 0,
    ROUND = 1,
    INFO = 2,
    CARDS = 3,
    WIN = 4,
    SETUP = 5,
    TABLE_ACTION = 6
}
