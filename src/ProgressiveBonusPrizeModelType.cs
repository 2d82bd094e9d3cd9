/// <summary>
/// How a progressive bonus prize is modelled: unknown, game chips, or random.
/// </summary>
public enum ProgressiveBonusPrizeModelType
{
    EPBPT_UNKNOWN = 0,
    EPBPT_GAMECHIPS = 1,
    EPBPT_RANDOM = 2
}
