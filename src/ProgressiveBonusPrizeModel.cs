/// <summary>
/// One day's prize of the progressive daily bonus.
/// </summary>
public class ProgressiveBonusPrizeModel : Model
{
    public ProgressiveBonusPrizeModelType Type;
    public long Value;
}
