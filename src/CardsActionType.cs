/// <summary>
/// Names card actions: show, muck, deal, or not show.
/// </summary>
public enum CardsActionType
{
    SHOW = 0,
    MUCK = 1,
    DEAL = 2,
    NOSHOW = 3
}
