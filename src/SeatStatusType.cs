/// <summary>
/// Seat statuses zero to ten whose numbers line up with the same-meaning SlotState values, so an
/// integer cast between them keeps the meaning.
/// </summary>
public enum SeatStatusType
{
    None = 0,
    Empty = 1,
    Reserved = 2,
    PlayerSittingDown = 3,
    PlayerActive = 4,
    PlayerSitOut = 5,
    PlayerNotPresent = 6,
    Disconnected = 7,
    DisconnectProtected = 8,
    WaitForBB = 9,
    AutoRebuy = 10
}
