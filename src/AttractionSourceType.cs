/// <summary>
/// Enumerates reasons a player is drawn to a table, including reserving only a seat.
/// </summary>
public enum AttractionSourceType
{
    ATTRACT_PLAYER_TO_LONELY_TABLE = 0,
    ATTRACT_LONELY_PLAYER_TO_OTHER_TABLE = 1,
    ATTRACT_INVITED_PLAYER_TO_TABLE = 2,
    ATTRACT_INVITED_OFFLINE_PLAYER = 3,
    RESERVE_PLAYER_SEAT_ONLY = 4
}
