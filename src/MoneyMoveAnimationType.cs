/// <summary>
/// Chip movement animation choice: none, out of the pot, or into it.
/// </summary>
public enum MoneyMoveAnimationType
{
    ANIMATION_NONE,
    ANIMATION_FROM_POT,
    ANIMATION_INTO_POT
}
