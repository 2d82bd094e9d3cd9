/// <summary>
/// Whether leaving next hand means sitting out or standing up.
/// </summary>
public enum LeaveTableActionType
{
    SIT_OUT_NEXT_HAND = 0,
    STAND_UP_NEXT_HAND = 1
}
