/// <summary>
/// Hand strength meter bonus outcomes, split into first-time and repeat cases.
/// </summary>
public enum HandStrengthMeterBonusStatusType
{
    NONE = 0,
    AWARDED_FIRST_TIME = 1,
    AWARDED = 2,
    NOT_ELIGIBLE_FIRST_TIME = 3,
    NOT_ELIGIBLE = 4
}
