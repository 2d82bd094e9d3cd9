/// <summary>
/// Player level, experience points and progress, each in an observable field.
/// </summary>
public class PlayerInformation
{
	public ObservableField<int> Level = new ObservableField<int>();
	public ObservableField<long> XPPoints = new ObservableField<long>();
	public ObservableField<double> Progress = new ObservableField<double>();

}
