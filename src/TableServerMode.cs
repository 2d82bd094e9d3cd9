/// <summary>
/// How a table is asked for in the access message.
/// </summary>
public enum TableServerMode : byte
{
    REQUESTED_BY_RESERVATION = 0,
    REQUESTED_BY_TICKET = 1,
    REQUESTED_BY_BUDDY = 2,
}
