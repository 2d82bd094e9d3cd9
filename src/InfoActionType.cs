/// <summary>
/// Informational hand events: rake variants, no low hand, and a cancelled hand.
/// </summary>
public enum InfoActionType
{
    RAKE,
    RAKE_RAKE_HSM,
    NO_LOW_HAND,
    CANCEL_HAND
}
