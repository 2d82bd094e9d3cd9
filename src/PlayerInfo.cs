/// <summary>
/// Our player's level and experience points.
/// </summary>
public class PlayerInfo
{
    public ObservableField<int> Level = new ObservableField<int>();
    public ObservableField<long> XPPoints = new ObservableField<long>();
}
