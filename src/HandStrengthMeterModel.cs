/// <summary>
/// The hand strength meter of a table: its state, the hero's chance to win in percent and the best
/// hand rank so far. The bonus status is the player's, shared by all tables.
/// </summary>
public class HandStrengthMeterModel : Model
{
    public static HandStrengthMeterBonusStatusType HandStrengthMeterBonusStatusType;

    public ObservableField<HandStrengthMeterStateType> State = new ObservableField<HandStrengthMeterStateType>(HandStrengthMeterStateType.DISABLED);
    public ObservableField<int> Percentage = new ObservableField<int>();
    public ObservableField<string> BestRank = new ObservableField<string>(string.Empty);
}
