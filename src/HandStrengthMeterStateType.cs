/// <summary>
/// Whether the hand strength meter is disabled, active or not active.
/// </summary>
public enum HandStrengthMeterStateType
{
    DISABLED = 0,
    ACTIVE = 1,
    NOT_ACTIVE = 2
}
